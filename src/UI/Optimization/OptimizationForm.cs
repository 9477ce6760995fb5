/*
 * Lets the user choose optimization objectives and variables from a model's parameters and edit
 * the algorithm's options, then checks the choices before the dialog closes with OK.
 * UpdateParametersList rebuilds the parameter list from the model's block expressions and leaves
 * out parameters already taken as objectives. UpdateParametersData must run before each rebuild so
 * that the user's checkmarks, kept in modelHelper.ParametersData, survive it. Dragging a parameter
 * onto the objectives list asks for Min or Max and moves it out of the variables. The results are
 * exposed through the Objectives and Variables properties, which are built from the list items'
 * tags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using DASY.UI.Controls;
using DASY.Optimization;
using DASY.Expressions;

namespace DASY.UI.Optimization
{
  internal sealed partial class OptimizationForm : Form
  {
    readonly OptimizationAlgorithmBase algorithm;
    readonly ModelHelper modelHelper;

    /// <summary>
    /// Parameters now used as objectives, kept in step with optimizationObjectivesListView;
    /// UpdateParametersList hides these from the variables list.
    /// </summary>
    readonly List<Parameter> objectives;

    /// <summary>
    /// True while UpdateParametersList fills the list, so the check handlers ignore check changes
    /// made by code and do not start another rebuild from inside this one.
    /// </summary>
    bool updatingList;

    public OptimizationForm( Model model, OptimizationAlgorithmBase algorithm )
    {
      InitializeComponent();

      modelHelper = new ModelHelper( model );

      // Clears every stored checkmark so the form opens with no variables chosen.
      foreach( ModelHelper.ParameterData parData in modelHelper.ParametersData.Values )
        parData.Checked = false;

      this.algorithm = algorithm;
      Text = string.Format( "Optimization ({0})", algorithm.Name );
      optionsListView.Items.Clear();
      // Each option row keeps its AlgorithmOption in Tag; optionsListView_AfterFieldEdit writes
      // column 1 edits back through it.
      optionsListView.Items.AddRange( ( from p in algorithm.Options select new ListViewItem( new string[] { p.Name, p.Value } ) { Tag = p } ).ToArray() );

      objectives = new List<Parameter>();
      UpdateParametersList();
    }

    public List<OptimizationObjective> Objectives
    {
      get
      {
        var q = from ListViewItem lvi in optimizationObjectivesListView.Items
                select (OptimizationObjective)lvi.Tag;
        return q.ToList();
      }
    }

    /// <summary>
    /// Only checked items in group 0 (Independent) count; dependent items can't stay checked
    /// because parametersListView_ItemCheck refuses them.
    /// </summary>
    public List<Parameter> Variables
    {
      get
      {
        var q = from ListViewItem lvi in parametersListView.Groups[0].Items
                where lvi.Checked
                select (Parameter)lvi.Tag;

        return q.ToList();
      }
    }

    void UpdateParametersData()
    {
      // store the latest checked values to current model from parameters list view 
      foreach( ListViewItem item in parametersListView.Items )
      {
        // Reads the on-screen checks into the model data; it must run before UpdateParametersList
        // clears the items, or the latest checks are lost.
        ModelHelper.ParameterData parData = modelHelper.ParametersData[(Parameter)item.Tag];
        parData.Checked = item.Checked;
      }
    }

    void UpdateParametersList()
    {
      updatingList = true;

      parametersListView.Items.Clear();
      // The dependent set is refreshed before grouping, because the group each item joins below
      // depends on it.
      modelHelper.UpdateDependentParameters();

      List<Parameter> allModelParameters = new List<Parameter>();
      // Gathers distinct parameters across all blocks in first-seen order and skips objectives.
      // For example, blocks {x,y} and {y,z} with objective z give x, y.
      foreach( Expression blockExp in modelHelper.BlocksExpressions )
      {
        var q = blockExp.GetParameters().Where( 
          ( Parameter p ) => !allModelParameters.Contains( p ) &&
                             !objectives.Contains( p ) );

        allModelParameters.AddRange( q );
      }

      foreach( Parameter par in allModelParameters )
      {
        // Index 1 is the Dependent group and 0 the Independent one, in the order the designer adds
        // them.
        var lvig = parametersListView.Groups[modelHelper.DependentParameters.Contains( par ) ? 1 : 0];
        bool chk = modelHelper.ParametersData[par].Checked;
        // The checked state comes from ParametersData, so the checks carry over from the cleared
        // items.
        ListViewItem lvi = new ListViewItem( new string[] { par.Name, par.GetPath() } ) { Tag = par, Checked = chk, Group = lvig };

        parametersListView.Items.Add( lvi );
      }

      updatingList = false;
    }

    private void deleteToolStripMenuItem_Click( object sender, EventArgs e )
    {
      if( optimizationObjectivesListView.SelectedItems.Count == 0 )
      {
        Global.Information( "Delete optimization objective", "Select optimization objective to delete." );
        return;
      }

      ListViewItem lvi = optimizationObjectivesListView.SelectedItems[0];
      OptimizationObjective oo = (OptimizationObjective)lvi.Tag;
      // Once the parameter is out of objectives, the rebuild below shows it again as a possible
      // variable.
      objectives.Remove( oo.Parameter );
      optimizationObjectivesListView.Items.Remove( lvi );
      UpdateParametersList();
    }

    private void editToolStripMenuItem_Click( object sender, EventArgs e )
    {
      if( optimizationObjectivesListView.SelectedItems.Count == 0 )
      {
        Global.Information( "Edit optimization objective", "Select optimization objective to edit." );
        return;
      }

      ListViewItem lvi = optimizationObjectivesListView.SelectedItems[0];
      OptimizationObjective oo = (OptimizationObjective)lvi.Tag;
      OptimizationObjectiveDialog dlg = new OptimizationObjectiveDialog();

      dlg.Text = string.Format( "Edit optimization objective: {0}", oo.Parameter.Name );
      DialogResult dr = dlg.ShowDialog();
      dlg.Dispose();
      // Yes from the dialog means Min (MinMax 1) and No means Max (-1); any other result leaves
      // the objective as it was.
      if( dr == DialogResult.Yes )
      {
        oo.MinMax = 1;
        lvi.SubItems[1].Text = "Min";
      }
      else if( dr == DialogResult.No )
      {
        oo.MinMax = -1;
        lvi.SubItems[1].Text = "Max";
      }
    }

    private void optimizationObjectivesListView_AfterFieldEdit( object sender, AfterFieldEditEventArgs e )
    {
      if( e.Column == 1 )
      {
        OptimizationObjective oo = (OptimizationObjective)e.Item.Tag;
        // Any value other than "Min" is stored as Max (-1).
        oo.MinMax = e.NewValue.Equals( "Min" ) ? 1 : -1;
      }
    }

    private void optimizationObjectivesListView_BeforeFieldEdit( object sender, BeforeFieldEditEventArgs e )
    {
      if( e.Column != 1 )
      {
        e.FieldType = MyListView.FieldType.None;
        return;
      }

      e.FieldItems = new string[] { "Min", "Max" };
      e.FieldType = MyListView.FieldType.ComboBox;
    }

    private void optimizationObjectivesListView_DragDrop( object sender, DragEventArgs e )
    {
      if( e.Data.GetDataPresent( typeof( ListViewItem ) ) )
      {
        ListViewItem lvi = (ListViewItem)e.Data.GetData( typeof( ListViewItem ) );
        Parameter par = (Parameter)lvi.Tag;

        OptimizationObjectiveDialog dlg = new OptimizationObjectiveDialog();

        dlg.Text = string.Format( "Add optimization objective: {0}", par.Name );
        DialogResult dr = dlg.ShowDialog();
        dlg.Dispose();

        // Cancelling the dialog returns here, before anything is added.
        OptimizationObjective oo = new OptimizationObjective( par );
        if( dr == DialogResult.Yes )
          oo.MinMax = 1;
        else if( dr == DialogResult.No )
          oo.MinMax = -1;
        else
          return;

        optimizationObjectivesListView.Items.Add( new ListViewItem( new string[] { par.Name, oo.MinMax == 1 ? "Min" : "Max" } ) { Tag = oo } );
        objectives.Add( par );

        // Stores the dragged parameter as unchecked, so it comes back unchecked if the objective
        // is deleted. If the item was checked, this also fires ItemChecked, which rebuilds the
        // list itself.
        lvi.Checked = false;
        UpdateParametersData();
        UpdateParametersList();
      }
    }

    private void optimizationObjectivesListView_DragOver( object sender, DragEventArgs e )
    {
      e.Effect = DragDropEffects.None;
      if( e.Data.GetDataPresent( typeof( ListViewItem ) ) )
      {
        ListViewItem lvi = (ListViewItem)e.Data.GetData( typeof( ListViewItem ) );
        // Only items tagged with a Parameter may be dropped; other items get no drop effect.
        if( lvi.Tag is Parameter )
          e.Effect = DragDropEffects.Move;
      }
    }

    private void optimizationObjectivesListView_MouseDoubleClick( object sender, MouseEventArgs e )
    {
      // A double-click reuses the Edit menu handler.
      if( optimizationObjectivesListView.SelectedItems.Count > 0 )
        editToolStripMenuItem_Click( sender, e );
    }

    /// <summary>
    /// The item tags are AlgorithmOption values.
    /// </summary>
    private void optionsListView_AfterFieldEdit( object sender, AfterFieldEditEventArgs e )
    {
      if( e.Column == 1 )
      {
        AlgorithmOption opt = (AlgorithmOption)e.Item.Tag;
        opt.Value = e.NewValue;
      }
    }

    private void optionsListView_BeforeFieldEdit( object sender, BeforeFieldEditEventArgs e )
    {
      if( e.Column != 1 )
      {
        e.FieldType = MyListView.FieldType.None;
        return;
      }

      AlgorithmOption opt = (AlgorithmOption)e.Item.Tag;
      // Options backed by a list get a combo box of their allowed values; other options keep
      // MyListView's default editor.
      if( opt.IsList )
      {
        e.FieldItems = opt.ValuesList.ToArray();
        e.FieldType = MyListView.FieldType.ComboBox;
      }
    }

    private void parametersListView_ColumnWidthChanged( object sender, ColumnWidthChangedEventArgs e )
    {
      // Only first-column changes are handled; setting column 1's width here raises this event
      // with index 1, which is ignored, so no loop forms.
      if( e.ColumnIndex == 0 )
        parametersListView_Resize( sender, new EventArgs() );
    }

    private void parametersListView_ItemCheck( object sender, ItemCheckEventArgs e )
    {
      if( updatingList )
        return;

      Parameter par = (Parameter)parametersListView.Items[e.Index].Tag;
      if( modelHelper.DependentParameters.Contains( par ) )
      {
        Global.Information( "Dependent parameter", "This parameter is dependent and completely depends from other parameters defined in relations. It will be changed during optimization process." );
        // Setting NewValue to Unchecked cancels the check, so a dependent parameter can't become a
        // variable.
        e.NewValue = CheckState.Unchecked;
      }
    }

    private void parametersListView_ItemChecked( object sender, ItemCheckedEventArgs e )
    {
      if( updatingList )
        return;

      // Stores the new checks first, then rebuilds, so the dependent grouping is recomputed from
      // the updated checks.
      UpdateParametersData();
      UpdateParametersList();
    }

    private void parametersListView_ItemDrag( object sender, ItemDragEventArgs e )
    {
      // The ListViewItem itself is the drag data; DragOver and DragDrop read it back by the
      // ListViewItem type.
      DoDragDrop( e.Item, DragDropEffects.Move );
    }

    /// <summary>
    /// Column 1 fills the width left over. For example, with a list width of 409 and a first column
    /// of 120, it gets 409 - 120 - 25 = 264, the designer's starting width.
    /// </summary>
    private void parametersListView_Resize( object sender, EventArgs e )
    {
      // resize second column:
      parametersListView.Columns[1].Width = parametersListView.Width - parametersListView.Columns[0].Width - 25;
    }

    /// <summary>
    /// Checks run in order: objectives, variables, variable limits, algorithm options. The first
    /// failure returns and keeps the form open; only when all pass does setting DialogResult close
    /// the modal dialog with OK.
    /// </summary>
    private void startButton_Click( object sender, EventArgs e )
    {
      if( optimizationObjectivesListView.Items.Count == 0 )
      {
        Global.Information( "Optimization", "Can not start optimization without optimization objectives. Please, add some optimization objectives." );
        return;
      }

      List<Parameter> variables = Variables;
      if( !variables.Any() )
      {
        Global.Information( "Optimization", "Can not start optimization without variables. Please, mark some parameters as variables." );
        return;
      }

      foreach( Parameter p in variables )
      {
        if( !p.HasLimits )
        {
          string s = string.Format( "Optimization variable \"{0}\" (in block \"{1}\") does not have limits. All optimization variables must have limits.", p.Name, p.GetPath() );
          Global.Information( "Optimization", s );
          return;
        }
      }

      // A false result from CheckOptions keeps the form open.
      if( !algorithm.CheckOptions() )
        return;

      DialogResult = DialogResult.OK;
    }
  }
}
