/*
 * Edits an input parameters block's parameter list as list view rows with name, units and
 * description columns, where rows are added, deleted and edited in place. Each row loaded from the
 * block carries its Parameter in Tag, while rows added here carry none. Names are checked as they
 * are edited, but nothing reaches the block until OK, which validates every name, rebuilds the
 * block's list in row order and marks the active model modified if anything changed. Cancel closes
 * through its DialogResult and leaves the block untouched.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Forms;
using DASY.Blocks;
using DASY.UI.Controls;

namespace DASY.UI.Blocks
{
    /// <summary>
    /// Dialog window for editing of input parameters.
    /// </summary>
    internal class InputParametersBlockDialog : Form
    {

        #region Design

        private System.ComponentModel.IContainer components;

        private MyListView parametersListView;
        private Button okButton;
        private Button cancelButton;
        private ColumnHeader columnHeader1;
        private ColumnHeader columnHeader2;
        private ColumnHeader columnHeader3;
        private ContextMenuStrip contextMenuStrip;
        private ToolStripMenuItem addToolStripMenuItem;
        private ToolStripMenuItem deleteToolStripMenuItem;

        /// <summary>
        /// The currently used resources are cleaned.
        /// </summary>
        /// <param name="disposing">
        /// If true, managed resources should be cleaned.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// OK has no DialogResult of its own, so okButton_Click decides whether the dialog closes,
        /// while Cancel closes through its DialogResult and CancelButton.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            okButton = new Button();
            cancelButton = new Button();
            contextMenuStrip = new ContextMenuStrip(components);
            addToolStripMenuItem = new ToolStripMenuItem();
            deleteToolStripMenuItem = new ToolStripMenuItem();
            parametersListView = new MyListView();
            columnHeader1 = new ColumnHeader();
            columnHeader2 = new ColumnHeader();
            columnHeader3 = new ColumnHeader();
            contextMenuStrip.SuspendLayout();
            SuspendLayout();
            // 
            // okButton
            // 
            okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            okButton.Location = new System.Drawing.Point(322, 187);
            okButton.Name = "okButton";
            okButton.Size = new System.Drawing.Size(75, 23);
            okButton.TabIndex = 1;
            okButton.Text = "OK";
            okButton.UseVisualStyleBackColor = true;
            okButton.Click += new EventHandler(okButton_Click);
            // 
            // cancelButton
            // 
            cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            cancelButton.DialogResult = DialogResult.Cancel;
            cancelButton.Location = new System.Drawing.Point(403, 187);
            cancelButton.Name = "cancelButton";
            cancelButton.Size = new System.Drawing.Size(75, 23);
            cancelButton.TabIndex = 2;
            cancelButton.Text = "Cancel";
            cancelButton.UseVisualStyleBackColor = true;
            // 
            // contextMenuStrip
            // 
            contextMenuStrip.Items.AddRange(new ToolStripItem[] {
            addToolStripMenuItem,
            deleteToolStripMenuItem});
            contextMenuStrip.Name = "contextMenuStrip";
            contextMenuStrip.Size = new System.Drawing.Size(153, 70);
            // 
            // addToolStripMenuItem
            // 
            addToolStripMenuItem.Name = "addToolStripMenuItem";
            addToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            addToolStripMenuItem.Text = "Add";
            addToolStripMenuItem.Click += new EventHandler(addToolStripMenuItem_Click);
            // 
            // deleteToolStripMenuItem
            // 
            deleteToolStripMenuItem.Name = "deleteToolStripMenuItem";
            deleteToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            deleteToolStripMenuItem.Text = "Delete";
            deleteToolStripMenuItem.Click += new EventHandler(deleteToolStripMenuItem_Click);
            // 
            // parametersListView
            // 
            parametersListView.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom)
                        | AnchorStyles.Left)
                        | AnchorStyles.Right));
            parametersListView.Columns.AddRange(new ColumnHeader[] {
            columnHeader1,
            columnHeader2,
            columnHeader3});
            parametersListView.ContextMenuStrip = contextMenuStrip;
            parametersListView.EditInPlace = true;
            parametersListView.FullRowSelect = true;
            parametersListView.Location = new System.Drawing.Point(6, 6);
            parametersListView.MultiSelect = false;
            parametersListView.Name = "parametersListView";
            parametersListView.Size = new System.Drawing.Size(472, 175);
            parametersListView.SortByColumn = 0;
            parametersListView.Sorted = true;
            parametersListView.TabIndex = 0;
            parametersListView.UseCompatibleStateImageBehavior = false;
            parametersListView.View = View.Details;
            parametersListView.AfterFieldEdit += new MyListView.AfterFieldEditEventHandler(parametersListView_AfterFieldEdit);
            // 
            // columnHeader1
            // 
            columnHeader1.Text = "Name";
            // 
            // columnHeader2
            // 
            columnHeader2.Text = "Units";
            // 
            // columnHeader3
            // 
            columnHeader3.Text = "Description";
            columnHeader3.Width = 320;
            // 
            // InputParametersBlockDialog
            // 
            AcceptButton = okButton;
            AutoScaleMode = AutoScaleMode.None;
            CancelButton = cancelButton;
            ClientSize = new System.Drawing.Size(484, 216);
            Controls.Add(cancelButton);
            Controls.Add(okButton);
            Controls.Add(parametersListView);
            FormBorderStyle = FormBorderStyle.SizableToolWindow;
            Name = "InputParametersBlockDialog";
            Padding = new Padding(3);
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Input Parameters";
            Resize += new EventHandler(InputParametersBlockDialog_Resize);
            contextMenuStrip.ResumeLayout(false);
            ResumeLayout(false);
        }

        #endregion // Design

        public InputParametersBlockDialog(InputParametersBlock block)
        {
            InitializeComponent();
            this.block = block;
            foreach (Parameter p in this.block.Parameters)
            {
                ListViewItem item = new ListViewItem(new string[] { p.Name, p.Units, p.Description });
                // The Tag links the row back to the Parameter object so OK can update it in place
                // instead of replacing it.
                item.Tag = p;
                parametersListView.Items.Add(item);
            }
        } // Конструктор [õ]

        private List<string> ParameterNames
        {
            get
            {
                return parametersListView.Items.Cast<ListViewItem>().Select(lvi => lvi.Text).ToList();
            }
        }

        /// <summary>
        /// Tries p1, p2 and so on, comparing upper-cased, so with rows p1 and P2 the result is p3.
        /// </summary>
        private string GetNewParameterName()
        {
            string name = null;
            int index = 1;
            bool taken = true;
            while (taken)
            {
                name = string.Format("p{0}", index++);
                taken = parametersListView.Items.Cast<ListViewItem>().Select(lvi => lvi.Text.ToUpper()).Contains(name.ToUpper());
            }
            return name;
        }

        private void addToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The new row has no Tag, so OK turns it into a new Parameter.
            parametersListView.Items.Add(new ListViewItem(new string[] { GetNewParameterName(), string.Empty, string.Empty }));
        }

        private void deleteToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Selected items are copied to a list first, because removing rows while enumerating
            // SelectedItems would change that collection.
            foreach (ListViewItem item in parametersListView.SelectedItems.Cast<ListViewItem>().ToList())
            {
                parametersListView.Items.Remove(item);
            }
        }

        private void InputParametersBlockDialog_Resize(object sender, EventArgs e)
        {
            // Description takes the remaining width; with the list view at 472 and the two other
            // columns at their default 60, it gets 472 - 60 - 60 - 32 = 320, the designer's width.
            parametersListView.Columns[2].Width = parametersListView.Width - parametersListView.Columns[0].Width - parametersListView.Columns[1].Width - 32;
        } // InputParametersBlockDialog_Resize

        private void okButton_Click(object sender, EventArgs e)
        {
            IEnumerable<string> newNames = parametersListView.Items.Cast<ListViewItem>().Select(lvi => lvi.SubItems[0].Text);
            // One invalid name aborts before the block is touched and keeps the dialog open.
            if (newNames.Any(name => !Global.CheckParameterName(name, false)))
            {
                return;
            }
            // A removed row is a change as well, which a count that differs shows.
            bool modified = block.Parameters.Count != parametersListView.Items.Count;
            // The list is rebuilt from the rows, so deleted rows drop out and the row order
            // becomes the parameter order.
            block.Parameters.Clear();
            Parameter p;
            string newName, newUnits, newDescription;
            foreach (ListViewItem item in parametersListView.Items)
            {
                // A null Tag marks a row added in this dialog.
                p = item.Tag as Parameter;
                newName = item.SubItems[0].Text;
                newUnits = item.SubItems[1].Text;
                newDescription = item.SubItems[2].Text;
                if (p != null)
                {
                    if (!p.Name.Equals(newName))
                    {
                        p.Name = newName;
                        modified = true;
                    }
                    if (!p.Units.Equals(newUnits))
                    {
                        p.Units = newUnits;
                        modified = true;
                    }
                    if (!p.Description.Equals(newDescription))
                    {
                        p.Description = newDescription;
                        modified = true;
                    }
                    block.Parameters.Add(p);
                }
                else
                {
                    // New parameters get Block set so they refer back to their owning block.
                    p = new Parameter(newName) { Units = newUnits, Description = newDescription, Block = block };
                    block.Parameters.Add(p);
                    modified = true;
                }
            }
            // The main form is refreshed even when nothing changed.
            if (modified)
                Program.MainForm.GetActiveModel().Modified = true;
            Program.MainForm.Refresh();
            DialogResult = DialogResult.OK;
        }

        private void parametersListView_AfterFieldEdit(object sender, AfterFieldEditEventArgs e)
        {
            switch (e.Column)
            {
                case 0:
                    {
                        if (!Global.CheckParameterName(e.NewValue, false))
                        {
                            e.Cancel = true;
                            break;
                        }
                        // The name is rejected if another row already has it; keeping the old
                        // value unchanged is allowed.
                        if (ParameterNames.Contains(e.NewValue) && !e.NewValue.Equals(e.OldValue))
                        {
                            Global.Error("Duplicate parameter name",
                                string.Format("Parameter with name {0} already exists in this block.", e.NewValue), false);
                            e.Cancel = true;
                            break;
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// The block whose Parameters list OK rewrites.
        /// </summary>
        private readonly InputParametersBlock block;

    } // InputParametersBlockDialog
}
