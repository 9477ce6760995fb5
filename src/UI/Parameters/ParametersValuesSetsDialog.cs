/*
 * Lets the user manage the active model's named parameter value sets: create and delete them from
 * a context menu, rename them in place, save every parameter's current value into the selected
 * set, or load the set's values back into the parameters, matched by UID. Each change marks the
 * model as modified, and a successful load or save sets DialogResult.OK.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using DASY.UI.Controls;

namespace DASY.UI.Parameters
{
  internal class ParametersValuesSetsDialog : Form
  {
    private readonly Model model;

    private IContainer components;

    private Button cancelButton;
    private Button saveButton;
    private Button loadButton;
    private ContextMenuStrip setsContextMenuStrip;
    private ToolStripMenuItem newToolStripMenuItem;
    private ToolStripMenuItem deleteToolStripMenuItem;
    private MyListView setsListView;
    private ColumnHeader nameColumnHeader;

    public ParametersValuesSetsDialog()
    {
      this.InitializeComponent();

      this.model = Program.MainForm.GetActiveModel();
      this.UpdateSetsList();

      this.DialogResult = DialogResult.None;
    }

    private void UpdateSetsList()
    {
      this.setsListView.Items.Clear();
      foreach (ParametersValuesSet set in this.model.ParameterSets)
      {
        // The set is kept in Tag so that the handlers can act on the selected item's set directly.
        this.setsListView.Items.Add(new ListViewItem(set.Name) { Tag = set });
      }
    }

    private void deleteToolStripMenuItem_Click(object sender, EventArgs e)
    {
      if (this.setsListView.SelectedItems.Count == 0)
      {
        Global.Information("Delete set", "Select parameters values set from the list.");
        return;
      }
      
      var item = this.setsListView.SelectedItems[0];
      bool result = Global.YesNoQuestion("Delete set",
                                         string.Format("Do you want to delete parameters values set \"{0}\"?", item.Text));
      if (result)
      {
        this.model.ParameterSets.Remove((ParametersValuesSet)item.Tag);
        this.model.Modified = true;
        this.UpdateSetsList();
      }
    }

    private void loadButton_Click(object sender, EventArgs e)
    {
      // Clicking the button has already set the form's DialogResult to Cancel, taken from the
      // button's own DialogResult. Resetting it to None keeps the dialog open when the handler
      // returns early, and it becomes OK only after a load.
      this.DialogResult = DialogResult.None;

      if (this.setsListView.SelectedItems.Count == 0)
      {
        Global.Information("Load set", "Select parameters values set to from the list.");
        return;
      }

      var allParameters = this.model.GetAllParameters().ToList();
      if (allParameters.Count == 0)
      {
        Global.Information("Load set", "Model has no parameters.");
        return;
      }

      var set = (ParametersValuesSet)this.setsListView.SelectedItems[0].Tag;
      
      var noValueParameters = new List<Parameter>();
      foreach (var parameter in allParameters)
      {
        double value;
        // Parameters missing from the set keep their current value and are collected, so the user
        // can add them to the set with those values.
        if (set.Parameters.TryGetValue(parameter.UID, out value))
        {
          parameter.Value = value;
        }
        else
        {
          noValueParameters.Add(parameter);
        }
      }

      if (noValueParameters.Count > 0)
      {
        string message = string.Format("There are no values for some parameters in selected set. Do you want to add these parameters to set \"{0}\":\n{1}", 
          set.Name,
          noValueParameters.Select(p=>p.Name).Aggregate((w,n)=> w + ", " + n));
        bool result = Global.YesNoQuestion("New parameters", message);
        if (result)
        {
          noValueParameters.ForEach(p => set.Parameters.Add(p.UID, p.Value));
        }
      }

      this.model.Modified = true;
      this.DialogResult = DialogResult.OK;
    }

    private void newToolStripMenuItem_Click(object sender, EventArgs e)
    {
      var allParameters = this.model.GetAllParameters().ToList();
      if (allParameters.Count == 0)
      {
        Global.Information("New set", "Model has no parameters.");
        return;
      }

      // The new name is made unique against the names currently shown in the list.
      var newName = Global.GetUniqueName("set", this.setsListView.Items.Cast<ListViewItem>().Select(lvi => lvi.Text).ToList());

      var set = new ParametersValuesSet(newName, allParameters);
      this.model.ParameterSets.Add(set);
      this.model.Modified = true;
      this.UpdateSetsList();
    }

    private void saveButton_Click(object sender, EventArgs e)
    {
      this.DialogResult = DialogResult.None;
      
      if (this.setsListView.SelectedItems.Count == 0)
      {
        Global.Information("Save set", "Select parameters values set to from the list.");
        return;
      }

      var allParameters = this.model.GetAllParameters().ToList();
      if (allParameters.Count == 0)
      {
        Global.Information("Save set", "Model has no parameters.");
        return;
      }

      var set = (ParametersValuesSet)this.setsListView.SelectedItems[0].Tag;
      
      // The set is rebuilt rather than updated, so values for parameters no longer in the model
      // are dropped.
      set.Parameters.Clear();
      allParameters.ForEach(p => set.Parameters.Add(p.UID, p.Value));

      this.model.Modified = true;
      this.DialogResult = DialogResult.OK;
    }

    private void setsListView_AfterFieldEdit(object sender, Controls.AfterFieldEditEventArgs e)
    {
      // A change of letter case alone skips the duplicate check, because the only match would be
      // the item itself; renaming Set1 to SET1 is accepted, and an unchanged name does nothing.
      if (e.OldValue.ToUpper() == e.NewValue.ToUpper())
      {
        if (e.OldValue != e.NewValue)
        {
          var set = (ParametersValuesSet)e.Item.Tag;
          set.Name = e.NewValue;
          this.model.Modified = true;
        }
        return;
      }

      // Names are compared ignoring case; the edited item still shows its old name, which differs
      // here and so cannot match itself.
      var names = this.setsListView.Items.Cast<ListViewItem>().Select(lvi => lvi.Text.ToUpper()).ToList();
      if (names.Contains(e.NewValue.ToUpper()))
      {
        Global.Error("Set name", string.Format("Set with name {0} already exists.", e.NewValue), false);
        e.Cancel = true;
        return;
      }

      if (!Global.CheckParametersSetName(e.NewValue, false))
      {
        e.Cancel = true;
        return;
      }

      var setToRename = (ParametersValuesSet)e.Item.Tag;
      setToRename.Name = e.NewValue;
      this.model.Modified = true;
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && (this.components != null))
      {
        this.components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Builds the layout: the list view allows one selected row and in-place editing, and its
    /// context menu offers New and Delete. Cancel is the form's CancelButton; Load also carries
    /// DialogResult.Cancel, which loadButton_Click overrides.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      this.setsContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
      this.newToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.deleteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.cancelButton = new System.Windows.Forms.Button();
      this.saveButton = new System.Windows.Forms.Button();
      this.loadButton = new System.Windows.Forms.Button();
      this.setsListView = new DASY.UI.Controls.MyListView();
      this.nameColumnHeader = new System.Windows.Forms.ColumnHeader();
      this.setsContextMenuStrip.SuspendLayout();
      this.SuspendLayout();
      // 
      // setsContextMenuStrip
      // 
      this.setsContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.newToolStripMenuItem,
            this.deleteToolStripMenuItem});
      this.setsContextMenuStrip.Name = "setsContextMenuStrip";
      this.setsContextMenuStrip.Size = new System.Drawing.Size(108, 48);
      // 
      // newToolStripMenuItem
      // 
      this.newToolStripMenuItem.Name = "newToolStripMenuItem";
      this.newToolStripMenuItem.Size = new System.Drawing.Size(107, 22);
      this.newToolStripMenuItem.Text = "New";
      this.newToolStripMenuItem.Click += new System.EventHandler(this.newToolStripMenuItem_Click);
      // 
      // deleteToolStripMenuItem
      // 
      this.deleteToolStripMenuItem.Name = "deleteToolStripMenuItem";
      this.deleteToolStripMenuItem.Size = new System.Drawing.Size(107, 22);
      this.deleteToolStripMenuItem.Text = "Delete";
      this.deleteToolStripMenuItem.Click += new System.EventHandler(this.deleteToolStripMenuItem_Click);
      // 
      // cancelButton
      // 
      this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.cancelButton.Location = new System.Drawing.Point(168, 198);
      this.cancelButton.Name = "cancelButton";
      this.cancelButton.Size = new System.Drawing.Size(75, 23);
      this.cancelButton.TabIndex = 1;
      this.cancelButton.Text = "Cancel";
      this.cancelButton.UseVisualStyleBackColor = true;
      // 
      // saveButton
      // 
      this.saveButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.saveButton.Location = new System.Drawing.Point(87, 198);
      this.saveButton.Name = "saveButton";
      this.saveButton.Size = new System.Drawing.Size(75, 23);
      this.saveButton.TabIndex = 2;
      this.saveButton.Text = "Save";
      this.saveButton.UseVisualStyleBackColor = true;
      this.saveButton.Click += new System.EventHandler(this.saveButton_Click);
      // 
      // loadButton
      // 
      this.loadButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.loadButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.loadButton.Location = new System.Drawing.Point(6, 198);
      this.loadButton.Name = "loadButton";
      this.loadButton.Size = new System.Drawing.Size(75, 23);
      this.loadButton.TabIndex = 3;
      this.loadButton.Text = "Load";
      this.loadButton.UseVisualStyleBackColor = true;
      this.loadButton.Click += new System.EventHandler(this.loadButton_Click);
      // 
      // setsListView
      // 
      this.setsListView.Anchor = ((System.Windows.Forms.AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom)
                            | AnchorStyles.Left)
                            | AnchorStyles.Right)));
      this.setsListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.nameColumnHeader});
      this.setsListView.ContextMenuStrip = this.setsContextMenuStrip;
      this.setsListView.EditInPlace = true;
      this.setsListView.FullRowSelect = true;
      this.setsListView.HideSelection = false;
      this.setsListView.Location = new System.Drawing.Point(6, 6);
      this.setsListView.MultiSelect = false;
      this.setsListView.Name = "setsListView";
      this.setsListView.Size = new System.Drawing.Size(237, 186);
      this.setsListView.SortByColumn = 0;
      this.setsListView.Sorted = false;
      this.setsListView.TabIndex = 0;
      this.setsListView.UseCompatibleStateImageBehavior = false;
      this.setsListView.View = System.Windows.Forms.View.Details;
      this.setsListView.AfterFieldEdit += new DASY.UI.Controls.MyListView.AfterFieldEditEventHandler(this.setsListView_AfterFieldEdit);
      // 
      // nameColumnHeader
      // 
      this.nameColumnHeader.Text = "Name";
      this.nameColumnHeader.Width = 210;
      // 
      // ParametersValuesSetsDialog
      // 
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
      this.CancelButton = this.cancelButton;
      this.ClientSize = new System.Drawing.Size(249, 227);
      this.Controls.Add(this.loadButton);
      this.Controls.Add(this.saveButton);
      this.Controls.Add(this.cancelButton);
      this.Controls.Add(this.setsListView);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "ParametersValuesSetsDialog";
      this.Padding = new System.Windows.Forms.Padding(3);
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "Parameters Values Sets";
      this.setsContextMenuStrip.ResumeLayout(false);
      this.ResumeLayout(false);
    }
  }
}
