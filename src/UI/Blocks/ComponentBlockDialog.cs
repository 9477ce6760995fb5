/*
 * Edits a component block in a modal form, with its relation lines on one tab and its parameters,
 * split into a left and a right list, on the other. The constructor copies the block's relations
 * and parameters into the text box and the two list views, and the block is left untouched until
 * OK succeeds. ParseRelations parses and simplifies the relation lines and brings both lists into
 * line with the parameters those expressions use. It runs whenever the Parameters tab is selected
 * and again on OK, and a null result blocks either step. Names can be edited in place and items
 * dragged between the lists.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using DASY.Blocks;
using DASY.Expressions;
using DASY.UI.Controls;

namespace DASY.UI.Blocks
{
    internal sealed class ComponentBlockDialog : Form
    {
        /// <summary>
        /// The block being edited; only okButton_Click writes to it, so closing with Cancel leaves
        /// it as it was.
        /// </summary>
        private readonly ComponentBlock block;
        private IContainer components;

        #region Gui

        private Button okButton;
        private Button cancelButton;
        private TabControl tabControl1;
        private TabPage parametersTabPage;
        private TabPage relationsTabPage;
        private SplitContainer parametersSplitContainer;
        private Label leftParametersLabel;
        private ColumnHeader leftNameColumnHeader;
        private ColumnHeader leftUnitsColumnHeader;
        private ColumnHeader leftDescriptionColumnHeader;
        private Label rightParametersLabel;
        private ColumnHeader rightNameColumnHeader;
        private ColumnHeader rightUnitsColumnHeader;
        private ColumnHeader rightDescriptionColumnHeader;
        /// <summary>
        /// Each item in either list stands for one parameter. Tag is the Parameter, Text is its
        /// name as shown (edits are not written back until OK), sub-items 1 and 2 are units and
        /// description, and Checked mirrors ShowInBlock.
        /// </summary>
        private MyListView leftParametersListView;
        private MyListView rightParametersListView;
        private TextBox relationsTextBox;
        private Label noteLabel;
        #endregion

        public ComponentBlockDialog(ComponentBlock block)
        {
            InitializeComponent();

            this.block = block;
            // Lines are loaded as stored, blank ones included.
            relationsTextBox.Lines = block.Relations.ToArray();
            leftParametersListView.Items.Clear();
            leftParametersListView.Items.AddRange(this.block.LeftParameters.Select(
                                         p =>
                                         {
                                             // Column order (name, units, description) must match
                                             // the SubItems indexes read back in okButton_Click.
                                             var lvi = new ListViewItem(new[] { p.Name, p.Units, p.Description });
                                             lvi.Tag = p;
                                             lvi.Checked = p.ShowInBlock;
                                             return lvi;
                                         }).ToArray());

            rightParametersListView.Items.Clear();
            rightParametersListView.Items.AddRange(this.block.RightParameters.Select(
                                         p =>
                                         {
                                             var lvi = new ListViewItem(new[] { p.Name, p.Units, p.Description });
                                             lvi.Tag = p;
                                             lvi.Checked = p.ShowInBlock;
                                             return lvi;
                                         }).ToArray());
        }

        private List<string> ParameterNames
        {
            get
            {
                var names = new List<string>();
                // Names are upper-cased so that duplicate checks ignore case.
                names.AddRange(leftParametersListView.Items.Cast<ListViewItem>().Select(lvi => lvi.Text.ToUpper()));
                names.AddRange(rightParametersListView.Items.Cast<ListViewItem>().Select(lvi => lvi.Text.ToUpper()));

                return names;
            }
        }

        private void ComponentDialog_Resize(object sender, EventArgs e)
        {
            ResizeListViews();
        }

        private void OnAfterFieldEdit(object sender, AfterFieldEditEventArgs e)
        {
            switch (e.Column)
            {
                // Only the name column is validated; edits to units or description are accepted as
                // typed.
                case 0:
                    if (!Global.CheckParameterName(e.NewValue, false))
                    {
                        e.Cancel = true;
                        return;
                    }

                    // The list still holds the old name, so the second condition lets a name stay
                    // the same or change only in case. For example, "Flow" to "FLOW" passes, but
                    // "Flow" to "p" fails when "P" exists in either list.
                    if (ParameterNames.Contains(e.NewValue.ToUpper()) && !e.NewValue.ToUpper().Equals(e.OldValue.ToUpper()))
                    {
                        Global.Error("Duplicate parameter name", string.Format("Parameter with name {0} already exists in this block.", e.NewValue), false);
                        e.Cancel = true;
                    }
                    break;
            }
        }

        private void OnParameterDragDrop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(typeof(ParameterDragDropData)))
            {
                var data = (ParameterDragDropData)e.Data.GetData(typeof(ParameterDragDropData));
                if (data != null)
                {
                    var lv = sender as ListView;
                    if (lv == null) return;

                    // The target's selection is cleared before the moved items are added to it.
                    lv.SelectedItems.Clear();
     
                    // Items leave the source before joining the target, because a ListViewItem
                    // cannot belong to two ListViews at once and Add would throw.
                    data.Items.ForEach(lvi => data.ListView.Items.Remove(lvi));
                    data.Items.ForEach(lvi => lv.Items.Add(lvi));
                }
            }
        }

        private void OnParameterDragOver(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(typeof(ParameterDragDropData)))
            {
                var data = (ParameterDragDropData)e.Data.GetData(typeof(ParameterDragDropData));
                if (data != null)
                {
                    // Dropping on the list the drag started from keeps the default effect of None,
                    // so no DragDrop follows and nothing moves.
                    if (sender != data.ListView)
                    {
                        e.Effect = DragDropEffects.Move;
                    }
                }
            }
        }

        private void OnParameterItemDrag(object sender, ItemDragEventArgs e)
        {
            if (e.Button != MouseButtons.Left) return;
            var lv = sender as ListView;
            if (lv == null) return;
            var selectedItems = lv.SelectedItems;
            if (selectedItems.Count == 0) return;

            // The selection is copied to a list because SelectedItems is live and changes as items
            // are moved.
            var data = new ParameterDragDropData { ListView = lv, Items = selectedItems.Cast<ListViewItem>().ToList() };
            DoDragDrop(data, DragDropEffects.Move);
        }

        private List<Expression> ParseRelations()
        {
            // Blank and whitespace-only lines are skipped here, though okButton_Click still stores
            // them.
            var lines = new List<string>(relationsTextBox.Lines.Where(l => !string.IsNullOrWhiteSpace(l)));

            var parameters = new List<Parameter>();
            var leftParameters = from lvi in leftParametersListView.Items.Cast<ListViewItem>()
                                 let p = lvi.Tag as Parameter
                                 where p != null
                                 select p;
            var rightParameters = from lvi in rightParametersListView.Items.Cast<ListViewItem>()
                                  let p = lvi.Tag as Parameter
                                  where p != null
                                  select p;
            parameters.AddRange(leftParameters);
            parameters.AddRange(rightParameters);

            // The parser is built from the parameters listed on both sides. Any Parameter in the
            // result that is not among them is treated below as new.
            var parser = new Parser(parameters);

            var unsimplifiedExpressions = new List<Expression>();
            foreach (var line in lines)
            {
                var expression = parser.Parse(line);
                // One line that fails to parse or simplify makes the whole call return null.
                // Callers then keep the dialog open or cancel the tab switch.
                if (expression == null) return null;

                expression = expression.Simplify();
                if (expression == null) return null;

                unsimplifiedExpressions.Add(expression);
            }

            List<Expression> simplifiedExpressions;
            List<Expression> restoreExpressions;
            if (!ExpressionHelper.SimplifyExpressions(unsimplifiedExpressions, out simplifiedExpressions, out restoreExpressions))
                return null;
            // Every relation was reduced away, so nothing is left to solve.
            if (simplifiedExpressions.Count == 0)
            {
                Global.Error("Component block", "There are no unknowns. Please, check the relations.", false);
                return null;
            }

            foreach (var expression in simplifiedExpressions)
            {
                // This check only reports; the expressions are still returned.
                if (!expression.GetParameters().Any())
                {
                    Global.Error("Component block", string.Format("There are no unknowns in expression:\n{0}", expression.OriginalExpression), false);
                }
            }

            // Example: if the lists hold a, b and c and the expressions use b, c and d, then a's
            // item is removed and d gets a new item.
            var newParameters = new List<Parameter>();
            simplifiedExpressions.ForEach(e => newParameters.AddRange(e.GetParameters()));
            newParameters = newParameters.Distinct().ToList();
            var removeParameters = parameters.Where(p => !newParameters.Contains(p));

            var addParameters = newParameters.Where(p => !parameters.Contains(p)).ToList();

            foreach (var p in addParameters)
            {
                // New parameters are attached to the block right away, before OK is pressed.
                p.Block = block;
            }

            // Matches are collected with ToList before removal, because a collection cannot be
            // changed while it is being enumerated.
            var removedItems = leftParametersListView.Items.Cast<ListViewItem>().Where(lvi => removeParameters.Contains(lvi.Tag)).ToList();
            foreach (var lvi in removedItems)
            {
                leftParametersListView.Items.Remove(lvi);
            }
            removedItems = rightParametersListView.Items.Cast<ListViewItem>().Where(lvi => removeParameters.Contains(lvi.Tag)).ToList();
            foreach (var lvi in removedItems)
            {
                rightParametersListView.Items.Remove(lvi);
            }


            // New parameters always go to the left list; the user can drag them across afterwards.
            leftParametersListView.Items.AddRange(addParameters.Select(p =>
                                         {
                                             var lvi = new ListViewItem(new[] { p.Name, p.Units, p.Description });
                                             lvi.Tag = p;
                                             lvi.Checked = p.ShowInBlock;
                                             return lvi;
                                         }).ToArray());

            return simplifiedExpressions;
        }

        private void ResizeListViews()
        {
            // The description column fills what is left after name, units and a 32-pixel margin.
            // For example, a 277-wide list with columns of 80 and 40 gets 125.
            leftParametersListView.Columns[2].Width = leftParametersListView.Width - leftParametersListView.Columns[0].Width -
                                                 leftParametersListView.Columns[1].Width - 32;
            rightParametersListView.Columns[2].Width = rightParametersListView.Width - rightParametersListView.Columns[0].Width -
                                                       rightParametersListView.Columns[1].Width - 32;
        }

        /// <summary>
        /// Drag payload holding the source list and the items taken from it.
        /// </summary>
        private sealed class ParameterDragDropData
        {
            public List<ListViewItem> Items { get; set; }
            public ListView ListView { get; set; }
        }

        private void leftParametersListView_BeforeFieldEdit(object sender, BeforeFieldEditEventArgs e)
        {
            // Attached only to the left list, this sets the name column's field type to
            // MyListView.FieldType.None when an edit begins. The right list's name column keeps
            // MyListView's own behaviour.
            if (e.Column == 0)
            {
                e.FieldType = MyListView.FieldType.None;
            }
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            var simplifiedExpressions = ParseRelations();
            // On a failed parse the dialog stays open and the block is unchanged.
            if (simplifiedExpressions == null) return;

            block.BlocksExpressions.Clear();
            block.BlocksExpressions.AddRange(simplifiedExpressions);
            block.Relations.Clear();
            // The raw lines are stored, including blank ones. Only the parsed expressions ignore
            // blank lines. A name edited in place is written back to its parameter below, and
            // renames the parameter, but no function call, in the stored lines as well.
            var renames = leftParametersListView.Items.Cast<ListViewItem>().Concat(rightParametersListView.Items.Cast<ListViewItem>())
                .Where(lvi => ((Parameter)lvi.Tag).Name != lvi.Text)
                .ToDictionary(lvi => ((Parameter)lvi.Tag).Name.ToUpper(), lvi => lvi.Text);
            // Matches any old name as a whole word, in any case, unless it is followed by an
            // opening parenthesis. For example, with x renamed to Flow, "y = X + x(2)" becomes "y
            // = Flow + x(2)". The renames must be taken before the loops below overwrite
            // Parameter.Name.
            var oldNames = new Regex(@"\b(" + string.Join("|", renames.Keys.Select(Regex.Escape)) + @")\b(?!\s*\()", RegexOptions.IgnoreCase);
            // With no renames the pattern would contain an empty alternative, so lines are copied
            // unchanged instead.
            block.Relations.AddRange(relationsTextBox.Lines.Select(l => renames.Count == 0 ? l : oldNames.Replace(l, m => renames[m.Value.ToUpper()])));

            // The block's parameter lists are rebuilt in list-view order, each taking the item's
            // name, checkbox, units and description.
            block.LeftParameters.Clear();
            foreach (ListViewItem lvi in leftParametersListView.Items)
            {
                var parameter = (Parameter) lvi.Tag;
                parameter.Name = lvi.Text;
                parameter.ShowInBlock = lvi.Checked;
                parameter.Units = lvi.SubItems[1].Text;
                parameter.Description = lvi.SubItems[2].Text;
                block.LeftParameters.Add(parameter);
            }

            block.RightParameters.Clear();
            foreach (ListViewItem lvi in rightParametersListView.Items)
            {
                var parameter = (Parameter)lvi.Tag;
                parameter.Name = lvi.Text;
                parameter.ShowInBlock = lvi.Checked;
                parameter.Units = lvi.SubItems[1].Text;
                parameter.Description = lvi.SubItems[2].Text;
                block.RightParameters.Add(parameter);
            }

            // The active model is flagged as modified and the main form redrawn. Setting
            // DialogResult then closes the modal dialog.
            Program.MainForm.GetActiveModel().Modified = true;
            Program.MainForm.Refresh();
            DialogResult = DialogResult.OK;
        }

        private void parametersSplitContainer_SplitterMoved(object sender, SplitterEventArgs e)
        {
            ResizeListViews();
        }

        private void tabControl1_Selecting(object sender, TabControlCancelEventArgs e)
        {
            // Index 0 is the Parameters tab. Reparsing on entry keeps both lists in step with any
            // edits to the relations.
            if (e.TabPageIndex == 0)
            {
                // A relation that cannot be parsed keeps the user on the Relations tab.
                if (ParseRelations() == null) e.Cancel = true;
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            okButton = new System.Windows.Forms.Button();
            cancelButton = new System.Windows.Forms.Button();
            tabControl1 = new System.Windows.Forms.TabControl();
            parametersTabPage = new System.Windows.Forms.TabPage();
            parametersSplitContainer = new System.Windows.Forms.SplitContainer();
            leftParametersLabel = new System.Windows.Forms.Label();
            rightParametersLabel = new System.Windows.Forms.Label();
            relationsTabPage = new System.Windows.Forms.TabPage();
            relationsTextBox = new System.Windows.Forms.TextBox();
            noteLabel = new System.Windows.Forms.Label();
            leftParametersListView = new MyListView();
            leftNameColumnHeader = new System.Windows.Forms.ColumnHeader();
            leftUnitsColumnHeader = new System.Windows.Forms.ColumnHeader();
            leftDescriptionColumnHeader = new System.Windows.Forms.ColumnHeader();
            rightParametersListView = new MyListView();
            rightNameColumnHeader = new System.Windows.Forms.ColumnHeader();
            rightUnitsColumnHeader = new System.Windows.Forms.ColumnHeader();
            rightDescriptionColumnHeader = new System.Windows.Forms.ColumnHeader();
            tabControl1.SuspendLayout();
            parametersTabPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(parametersSplitContainer)).BeginInit();
            parametersSplitContainer.Panel1.SuspendLayout();
            parametersSplitContainer.Panel2.SuspendLayout();
            parametersSplitContainer.SuspendLayout();
            relationsTabPage.SuspendLayout();
            SuspendLayout();
            // 
            // okButton
            // 
            okButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            okButton.Location = new System.Drawing.Point(422, 333);
            okButton.Name = "okButton";
            okButton.Size = new System.Drawing.Size(75, 23);
            okButton.TabIndex = 0;
            okButton.Text = "OK";
            okButton.UseVisualStyleBackColor = true;
            okButton.Click += okButton_Click;
            // 
            // cancelButton
            // 
            cancelButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            cancelButton.Location = new System.Drawing.Point(503, 333);
            cancelButton.Name = "cancelButton";
            cancelButton.Size = new System.Drawing.Size(75, 23);
            cancelButton.TabIndex = 1;
            cancelButton.Text = "Cancel";
            cancelButton.UseVisualStyleBackColor = true;
            // 
            // tabControl1
            // 
            tabControl1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            tabControl1.Controls.Add(parametersTabPage);
            tabControl1.Controls.Add(relationsTabPage);
            tabControl1.Location = new System.Drawing.Point(6, 6);
            tabControl1.Name = "tabControl1";
            tabControl1.SelectedIndex = 0;
            tabControl1.Size = new System.Drawing.Size(572, 321);
            tabControl1.TabIndex = 2;
            tabControl1.Selecting += tabControl1_Selecting;
            // 
            // parametersTabPage
            // 
            parametersTabPage.Controls.Add(parametersSplitContainer);
            parametersTabPage.Location = new System.Drawing.Point(4, 22);
            parametersTabPage.Name = "parametersTabPage";
            parametersTabPage.Padding = new System.Windows.Forms.Padding(3);
            parametersTabPage.Size = new System.Drawing.Size(564, 295);
            parametersTabPage.TabIndex = 0;
            parametersTabPage.Text = "Parameters";
            parametersTabPage.UseVisualStyleBackColor = true;
            // 
            // parametersSplitContainer
            // 
            parametersSplitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            parametersSplitContainer.Location = new System.Drawing.Point(3, 3);
            parametersSplitContainer.Name = "parametersSplitContainer";
            // 
            // parametersSplitContainer.Panel1
            // 
            parametersSplitContainer.Panel1.Controls.Add(leftParametersLabel);
            parametersSplitContainer.Panel1.Controls.Add(leftParametersListView);
            // 
            // parametersSplitContainer.Panel2
            // 
            parametersSplitContainer.Panel2.Controls.Add(rightParametersLabel);
            parametersSplitContainer.Panel2.Controls.Add(rightParametersListView);
            parametersSplitContainer.Size = new System.Drawing.Size(558, 289);
            parametersSplitContainer.SplitterDistance = 277;
            parametersSplitContainer.TabIndex = 0;
            parametersSplitContainer.SplitterMoved += parametersSplitContainer_SplitterMoved;
            // 
            // leftParametersLabel
            // 
            leftParametersLabel.AutoSize = true;
            leftParametersLabel.Location = new System.Drawing.Point(3, 0);
            leftParametersLabel.Name = "leftParametersLabel";
            leftParametersLabel.Size = new System.Drawing.Size(28, 13);
            leftParametersLabel.TabIndex = 1;
            leftParametersLabel.Text = "Left:";
            // 
            // leftParametersListView
            // 
            leftParametersListView.AllowDrop = true;
            leftParametersListView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            leftParametersListView.CheckBoxes = true;
            leftParametersListView.Columns.AddRange(new[] {
            leftNameColumnHeader,
            leftUnitsColumnHeader,
            leftDescriptionColumnHeader});
            leftParametersListView.EditInPlace = true;
            leftParametersListView.FullRowSelect = true;
            leftParametersListView.HideSelection = false;
            leftParametersListView.Location = new System.Drawing.Point(0, 16);
            leftParametersListView.Name = "leftParametersListView";
            leftParametersListView.Size = new System.Drawing.Size(277, 273);
            leftParametersListView.SortByColumn = 0;
            leftParametersListView.Sorted = true;
            leftParametersListView.TabIndex = 0;
            leftParametersListView.UseCompatibleStateImageBehavior = false;
            leftParametersListView.View = System.Windows.Forms.View.Details;
            leftParametersListView.AfterFieldEdit += OnAfterFieldEdit;
            leftParametersListView.BeforeFieldEdit += leftParametersListView_BeforeFieldEdit;
            leftParametersListView.ItemDrag += OnParameterItemDrag;
            leftParametersListView.DragDrop += OnParameterDragDrop;
            leftParametersListView.DragOver += OnParameterDragOver;
            // 
            // leftNameColumnHeader
            // 
            leftNameColumnHeader.Text = "Name";
            leftNameColumnHeader.Width = 80;
            // 
            // leftUnitsColumnHeader
            // 
            leftUnitsColumnHeader.Text = "Units";
            leftUnitsColumnHeader.Width = 40;
            // 
            // leftDescriptionColumnHeader
            // 
            leftDescriptionColumnHeader.Text = "Description";
            leftDescriptionColumnHeader.Width = 133;
            // 
            // rightParametersLabel
            // 
            rightParametersLabel.AutoSize = true;
            rightParametersLabel.Location = new System.Drawing.Point(3, 0);
            rightParametersLabel.Name = "rightParametersLabel";
            rightParametersLabel.Size = new System.Drawing.Size(35, 13);
            rightParametersLabel.TabIndex = 3;
            rightParametersLabel.Text = "Right:";
            // 
            // rightParametersListView
            // 
            rightParametersListView.AllowDrop = true;
            rightParametersListView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            rightParametersListView.CheckBoxes = true;
            rightParametersListView.Columns.AddRange(new[] {
            rightNameColumnHeader,
            rightUnitsColumnHeader,
            rightDescriptionColumnHeader});
            rightParametersListView.EditInPlace = true;
            rightParametersListView.FullRowSelect = true;
            rightParametersListView.HideSelection = false;
            rightParametersListView.Location = new System.Drawing.Point(0, 16);
            rightParametersListView.Name = "rightParametersListView";
            rightParametersListView.Size = new System.Drawing.Size(277, 273);
            rightParametersListView.SortByColumn = 0;
            rightParametersListView.Sorted = true;
            rightParametersListView.TabIndex = 2;
            rightParametersListView.UseCompatibleStateImageBehavior = false;
            rightParametersListView.View = System.Windows.Forms.View.Details;
            rightParametersListView.AfterFieldEdit += OnAfterFieldEdit;
            rightParametersListView.ItemDrag += OnParameterItemDrag;
            rightParametersListView.DragDrop += OnParameterDragDrop;
            rightParametersListView.DragOver += OnParameterDragOver;
            // 
            // rightNameColumnHeader
            // 
            rightNameColumnHeader.Text = "Name";
            rightNameColumnHeader.Width = 80;
            // 
            // rightUnitsColumnHeader
            // 
            rightUnitsColumnHeader.Text = "Units";
            rightUnitsColumnHeader.Width = 40;
            // 
            // rightDescriptionColumnHeader
            // 
            rightDescriptionColumnHeader.Text = "Description";
            rightDescriptionColumnHeader.Width = 135;
            // 
            // relationsTabPage
            // 
            relationsTabPage.Controls.Add(relationsTextBox);
            relationsTabPage.Location = new System.Drawing.Point(4, 22);
            relationsTabPage.Name = "relationsTabPage";
            relationsTabPage.Padding = new System.Windows.Forms.Padding(3);
            relationsTabPage.Size = new System.Drawing.Size(564, 295);
            relationsTabPage.TabIndex = 1;
            relationsTabPage.Text = "Relations";
            relationsTabPage.UseVisualStyleBackColor = true;
            // 
            // relationsTextBox
            // 
            relationsTextBox.AcceptsReturn = true;
            relationsTextBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            relationsTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
            relationsTextBox.Location = new System.Drawing.Point(3, 3);
            relationsTextBox.Multiline = true;
            relationsTextBox.Name = "relationsTextBox";
            relationsTextBox.Size = new System.Drawing.Size(558, 289);
            relationsTextBox.TabIndex = 0;
            // 
            // noteLabel
            // 
            noteLabel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            noteLabel.AutoSize = true;
            noteLabel.Location = new System.Drawing.Point(6, 330);
            noteLabel.Name = "noteLabel";
            noteLabel.Size = new System.Drawing.Size(272, 13);
            noteLabel.TabIndex = 3;
            noteLabel.Text = "Note: Parameters are added automatically from relations.";
            // 
            // ComponentBlockDialog
            // 
            AcceptButton = okButton;
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            CancelButton = cancelButton;
            ClientSize = new System.Drawing.Size(584, 362);
            Controls.Add(noteLabel);
            Controls.Add(tabControl1);
            Controls.Add(cancelButton);
            Controls.Add(okButton);
            MaximizeBox = false;
            MinimizeBox = false;
            MinimumSize = new System.Drawing.Size(500, 200);
            Name = "ComponentBlockDialog";
            Padding = new System.Windows.Forms.Padding(3);
            ShowInTaskbar = false;
            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            Text = "Component";
            Resize += ComponentDialog_Resize;
            tabControl1.ResumeLayout(false);
            parametersTabPage.ResumeLayout(false);
            parametersSplitContainer.Panel1.ResumeLayout(false);
            parametersSplitContainer.Panel1.PerformLayout();
            parametersSplitContainer.Panel2.ResumeLayout(false);
            parametersSplitContainer.Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(parametersSplitContainer)).EndInit();
            parametersSplitContainer.ResumeLayout(false);
            relationsTabPage.ResumeLayout(false);
            relationsTabPage.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }
        #endregion
    }
}
