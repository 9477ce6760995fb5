/*
 * Hosts the main window's behaviour: a block library tree, one tab per open model, a parameter
 * list for the selected tab's model, and a coloured log. Each tab page holds exactly one ModelView
 * as its first control, and ViewOf, ActiveModelView, Models and ShowModel all rely on that layout.
 * Menu handlers act on the model returned by GetActiveModel and then rebuild the parameter list
 * through UpdateParametersList. RefreshActiveModel keeps tab captions, the window title and the
 * parameter list in step with the models. The updatingParametersList flag separates check-box
 * changes made by that rebuild from changes made by the user.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using DASY.Optimization;
using DASY.Solver;
using DASY.UI.Blocks;
using DASY.UI.Controls;
using DASY.UI.Parameters;

namespace DASY.UI
{
    /// <summary>
    /// Main window: the block library, one tab with a model view for each open model, the
    /// parameters of the active model, and the log.
    /// </summary>
    internal partial class MainForm : Form
    {
        /// <summary>Set while the parameter list is rebuilt, so that its check boxes change no parameter.</summary>
        private bool updatingParametersList;

        public MainForm()
        {
            InitializeComponent();

            // Each library entry becomes a root node whose Tag holds the block's Type;
            // blocksTreeView_ItemDrag later passes that Tag as the drag payload.
            foreach (KeyValuePair<string, Type> standartBlock in Global.StandartBlocks)
            {
                this.blocksTreeView.Nodes.Add(new TreeNode(standartBlock.Key) { Tag = standartBlock.Value });
            }

            // The window starts with one model tab, so ActiveModelView is not null right after
            // construction.
            this.AddModelTab(new Model { Name = "Model" });
        }

        #region Properties

        /// <summary>Model view of the selected tab, <c>null</c> when no model is open.</summary>
        private ModelView ActiveModelView
        {
            get
            {
                // SelectedTab is null once every tab has been closed, which is how "no model open"
                // is detected.
                TabPage tabPage = this.modelsTabControl.SelectedTab;
                return tabPage == null ? null : ViewOf(tabPage);
            }
        }

        /// <summary>Models of all open tabs.</summary>
        private IEnumerable<Model> Models
        {
            // This is re-evaluated on every read, so callers always see the tabs open at that
            // moment.
            get { return this.modelsTabControl.TabPages.Cast<TabPage>().Select(t => ViewOf(t).Model); }
        }

        #endregion

        #region Public methods

        public void AddLogEntry(string entry, Color color)
        {
            // Entries also come from the optimization thread.
            if (this.InvokeRequired)
            {
                // Invoke blocks the calling thread until the UI thread has appended the entry, so
                // entries keep the order in which they were logged.
                this.Invoke((MethodInvoker)(() => this.AddLogEntry(entry, color)));
                return;
            }

            // Putting an empty selection at the end before setting SelectionColor makes the
            // appended text take that colour without recolouring earlier entries.
            this.logRichTextBox.SelectionStart = this.logRichTextBox.TextLength;
            this.logRichTextBox.SelectionLength = 0;
            this.logRichTextBox.SelectionColor = color;
            this.logRichTextBox.AppendText(entry + Environment.NewLine);
            this.logRichTextBox.ScrollToCaret();
        }

        public Model GetActiveModel()
        {
            ModelView modelView = this.ActiveModelView;
            return modelView == null ? null : modelView.Model;
        }

        /// <summary>Shows the changes of the active model: its view and its parameter list.</summary>
        public override void Refresh()
        {
            // The list is rebuilt before the base repaint, so new parameter values appear in the
            // same refresh.
            this.UpdateParametersList();
            base.Refresh();
        }

        public void RefreshActiveModel()
        {
            // This can also be reached from other threads, so it re-enters itself on the UI
            // thread.
            if (this.InvokeRequired)
            {
                this.Invoke((MethodInvoker)this.RefreshActiveModel);
                return;
            }

            foreach (TabPage tabPage in this.modelsTabControl.TabPages)
            {
                // Every caption is refreshed, not only the active one, because saving or editing
                // can change the ModifiedName of any open model.
                tabPage.Text = ViewOf(tabPage).Model.ModifiedName;
            }

            Model model = this.GetActiveModel();
            this.Text = model == null ? "DASY" : string.Format("DASY - {0}", model.ModifiedName);
            this.UpdateParametersList();
        }

        /// <summary>
        /// Selects the tab of a model with the same UID; otherwise shows the model in the tab of an
        /// empty active model, or in a new tab.
        /// </summary>
        public void ShowModel(Model model)
        {
            // Models are matched by UID, not by reference, so a model that is already open is only
            // brought to the front and never opened twice.
            TabPage tabPage = this.modelsTabControl.TabPages.Cast<TabPage>()
                                  .FirstOrDefault(t => ViewOf(t).Model.UID == model.UID);
            if (tabPage != null)
            {
                this.modelsTabControl.SelectedTab = tabPage;
                return;
            }

            Model activeModel = this.GetActiveModel();
            // An empty active model, such as the initial "Model" tab, is replaced in place rather
            // than left behind next to the new tab.
            if (activeModel != null && activeModel.Empty)
            {
                tabPage = this.modelsTabControl.SelectedTab;
                // The old view is fetched before Controls.Clear, because ViewOf reads Controls[0]
                // and would find nothing afterwards.
                ModelView oldModelView = ViewOf(tabPage);
                tabPage.Controls.Clear();
                // Clear only detaches the old view, so it is disposed explicitly here.
                oldModelView.Dispose();
                tabPage.Controls.Add(new ModelView(model) { Dock = DockStyle.Fill });
                this.RefreshActiveModel();
                return;
            }

            this.AddModelTab(model);
        }

        #endregion

        #region Private methods

        /// <summary>The model view that a model tab holds.</summary>
        private static ModelView ViewOf(TabPage tabPage)
        {
            // This throws if the tab's first control is not a ModelView, so every tab must be
            // built as AddModelTab or ShowModel builds it.
            return (ModelView)tabPage.Controls[0];
        }

        private void AddModelTab(Model model)
        {
            var tabPage = new TabPage(model.ModifiedName);
            tabPage.Controls.Add(new ModelView(model) { Dock = DockStyle.Fill });
            this.modelsTabControl.TabPages.Add(tabPage);
            this.modelsTabControl.SelectedTab = tabPage;
            // Updates the new tab's caption, the window title and the parameter list for the newly
            // selected model.
            this.RefreshActiveModel();
        }

        /// <summary>
        /// Asks whether to save a model with unsaved changes. Returns <c>false</c> when the model
        /// must stay open.
        /// </summary>
        private bool ConfirmClose(Model model)
        {
            if (!model.NeedToSave)
            {
                // A model with nothing to save can always close, and no question is asked.
                return true;
            }

            DialogResult answer = Global.YesNoCancelQuestion(
                "Close model",
                string.Format("Model \"{0}\" has been modified. Do you want to save it?", model.Name));
            if (answer == DialogResult.Yes)
            {
                // Choosing Yes lets the model close only if Save reports success; otherwise it
                // stays open.
                return model.Save();
            }

            // No discards the changes and closes, while Cancel returns false and keeps the model
            // open.
            return answer == DialogResult.No;
        }

        /// <summary>Closes the tabs of a model and of all its submodels.</summary>
        private void CloseModelTabs(Model model)
        {
            // Submodel tabs are closed first, recursively, so no tab of a submodel remains once
            // its parent model is closed.
            foreach (Model submodel in model.Submodels)
            {
                this.CloseModelTabs(submodel);
            }

            // ToList takes a copy, because removing pages from TabPages while enumerating it
            // directly would modify the collection during the loop.
            foreach (TabPage tabPage in this.modelsTabControl.TabPages.Cast<TabPage>().ToList())
            {
                if (ViewOf(tabPage).Model == model)
                {
                    this.modelsTabControl.TabPages.Remove(tabPage);
                    // Disposing the page also disposes the ModelView it contains.
                    tabPage.Dispose();
                }
            }
        }

        /// <summary>Lists the parameters of the active model with their current values.</summary>
        private void UpdateParametersList()
        {
            // Clearing and re-adding items raises ItemChecked; this flag makes
            // parametersListView_ItemChecked ignore those events so they do not mark the model
            // modified.
            this.updatingParametersList = true;
            this.parametersListView.Items.Clear();
            Model model = this.GetActiveModel();
            if (model != null)
            {
                foreach (Parameter parameter in model.GetAllParameters())
                {
                    // Limits are shown as "[min; max]", for example "[0; 10]" for a minimum of 0
                    // and a maximum of 10, and as an empty cell when the parameter has none.
                    string limits = parameter.HasLimits
                                        ? string.Format("[{0}; {1}]", Global.FormatNumber(parameter.MinValue), Global.FormatNumber(parameter.MaxValue))
                                        : string.Empty;
                    // The cell order must match the designer columns Name, Block, Value, Units and
                    // Limits, because the edit handlers use column indexes 2 and 4.
                    var item = new ListViewItem(new[] { parameter.Name, parameter.GetPath(), Global.FormatNumber(parameter.Value), parameter.Units, limits })
                    {
                        Tag = parameter,
                        Checked = parameter.IsKnown
                    };
                    this.parametersListView.Items.Add(item);
                }
            }

            this.updatingParametersList = false;
        }

        #endregion

        #region Event handlers

        private void blocksTreeView_ItemDrag(object sender, ItemDragEventArgs e)
        {
            var node = (TreeNode)e.Item;
            // Only nodes with a Tag carry a block Type, so only they start a drag; the drop side
            // receives the Type wrapped in BlockDragDropData.
            if (node.Tag != null)
            {
                this.DoDragDrop(new BlockDragDropData(DragDropType.BlockFromLibrary, node.Tag), DragDropEffects.Copy);
            }
        }

        private void checkToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Model model = this.GetActiveModel();
            // The success message appears only when Check returns true; the parameter list is
            // rebuilt either way.
            if (model != null && model.Check())
            {
                Global.Information("Model check", "Model is correct.");
            }

            this.UpdateParametersList();
        }

        private void closeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Model model = this.GetActiveModel();
            if (model != null && this.ConfirmClose(model))
            {
                // Tabs close only after ConfirmClose agrees, and then the title and list follow
                // the newly selected tab, or show no model if none is left.
                this.CloseModelTabs(model);
                this.RefreshActiveModel();
            }
        }

        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void MainForm_Activated(object sender, EventArgs e)
        {
            this.UpdateParametersList();
        }

        private void MainForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            // The log file is closed only after the window has actually closed, so entries written
            // during FormClosing are still recorded.
            Global.CloseLogFile();
        }

        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // All stops at the first model that must stay open, so models after it are not asked;
            // a single refusal cancels the whole close.
            e.Cancel = !this.Models.All(this.ConfirmClose);
        }

        private void modelsTabControl_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.RefreshActiveModel();
        }

        private void newToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The default name is made unique against the names of the open models, so a second
            // new model does not reuse "Model".
            string name = Global.GetUniqueName("Model", this.Models.Select(m => m.Name).ToList());
            this.AddModelTab(new Model { Name = name });
        }

        private void openToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Model.LoadFromFile();
        }

        private void optimizeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Model model = this.GetActiveModel();
            if (model != null)
            {
                OptimizationAlgorithmBase.NewOptimization(model);
            }
        }

        private void parametersValuesSetsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (this.GetActiveModel() == null)
            {
                return;
            }

            // The dialog receives no model here, and the list is rebuilt afterwards so that it
            // matches the model once the dialog closes.
            var dialog = new ParametersValuesSetsDialog();
            dialog.ShowDialog();
            dialog.Dispose();
            this.UpdateParametersList();
        }

        private void parametersListView_AfterFieldEdit(object sender, AfterFieldEditEventArgs e)
        {
            double value;
            // TryParse uses the current culture, so the decimal separator the user types must
            // match it.
            if (!double.TryParse(e.NewValue, out value))
            {
                Global.Error("Wrong format", "Parameter value must be a number.", false);
                // Cancelling the edit rejects non-numeric text and leaves the parameter unchanged.
                e.Cancel = true;
                return;
            }

            ((Parameter)e.Item.Tag).Value = value;
            // Writing back the formatted value makes the cell look like the others, so "1.50" is
            // shown the same way FormatNumber shows 1.5.
            e.NewValue = Global.FormatNumber(value);
            // The list only holds items while a model is active, so GetActiveModel is not null
            // here.
            this.GetActiveModel().Modified = true;
        }

        /// <summary>The Value cell is edited in place; the Limits cell opens the limits dialog.</summary>
        private void parametersListView_BeforeFieldEdit(object sender, BeforeFieldEditEventArgs e)
        {
            // Column 2 (Value) gets an in-place text box; every other column gets no editor.
            e.FieldType = e.Column == 2 ? MyListView.FieldType.TextBox : MyListView.FieldType.None;
            // Only column 4 (Limits) goes on to the dialog; all other columns are finished at this
            // point.
            if (e.Column != 4)
            {
                return;
            }

            var parameter = (Parameter)e.Item.Tag;
            var dialog = new SetParameterLimitsDialog
                         {
                             HasLimits = parameter.HasLimits,
                             MinValue = parameter.MinValue,
                             MaxValue = parameter.MaxValue,
                             Value = parameter.Value
                         };
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                parameter.HasLimits = dialog.HasLimits;
                parameter.MinValue = dialog.MinValue;
                parameter.MaxValue = dialog.MaxValue;
                this.GetActiveModel().Modified = true;
                // The list is rebuilt so that the Limits cell shows the new range.
                this.UpdateParametersList();
            }

            dialog.Dispose();
        }

        private void parametersListView_ItemChecked(object sender, ItemCheckedEventArgs e)
        {
            // Changes coming from the rebuild do not describe user intent and must not touch the
            // parameter or mark the model modified.
            if (this.updatingParametersList)
            {
                return;
            }

            ((Parameter)e.Item.Tag).IsKnown = e.Item.Checked;
            this.GetActiveModel().Modified = true;
        }

        private void saveAsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Model model = this.GetActiveModel();
            if (model != null)
            {
                model.SaveAs();
            }
        }

        private void saveToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Model model = this.GetActiveModel();
            if (model != null)
            {
                model.Save();
            }
        }

        private void settingsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            var dialog = new SettingsDialog();
            dialog.ShowDialog();
            dialog.Dispose();
        }

        private void solveToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Model model = this.GetActiveModel();
            if (model != null)
            {
                SolverAlgorithmBase.NewSolution(model);
                // The list is rebuilt after solving so that it shows the values the solver
                // computed.
                this.UpdateParametersList();
            }
        }

        #endregion
    }
}
