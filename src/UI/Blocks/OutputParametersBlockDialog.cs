using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

using DASY.Blocks;
using DASY.UI.Controls;

namespace DASY.UI.Blocks
{
	/// <summary>Dialog window for editing the parameters of an output parameters block.</summary>
	internal partial class OutputParametersBlockDialog : Form
	{
		/// <summary>Edited block.</summary>
		private readonly OutputParametersBlock block;

		#region Constructor

		/// <summary>Constructor for output parameters block dialog.</summary>
		/// <param name="block">Block</param>
		public OutputParametersBlockDialog(OutputParametersBlock block)
		{
			InitializeComponent();

			this.block = block;

			foreach (var parameter in this.block.Parameters)
			{
				// The Tag keeps a reference to the existing parameter, so OK can tell edited rows
				// (Tag set) from rows added in this dialog (Tag null).
				var lvi = new ListViewItem(new string[] { parameter.Name, parameter.Units, parameter.Description }) { Tag = parameter };
				this.parametersListView.Items.Add(lvi);
			}
		}

		#endregion


		#region Properties

		/// <summary>List of parameter names in the list view.</summary>
		private List<string> ParameterNames
		{
			// Takes only the first column's text, which is the parameter name; the comparison
			// against it is case-sensitive.
			get { return this.parametersListView.Items.Cast<ListViewItem>().Select(lvi => lvi.Text).ToList(); }
		}

		#endregion


		#region Methods

		/// <summary>Create a name for a new parameter.</summary>
		/// <returns>Parameter name.</returns>
		private string GetNewParameterName()
		{
			// Tries p1, p2, ... until no existing name matches ignoring case. With p1 and P2
			// present this returns p3.
			string name = null;
			int index = 1;
			bool loop = true;

			while (loop)
			{
				name = String.Format("p{0}", index++);
				// The loop always runs at least once and ends because the item count is finite, so
				// some index is free.
				loop = this.parametersListView.Items.Cast<ListViewItem>().Select(lvi => lvi.Text.ToUpper()).Contains(name.ToUpper());
			}

			return name;
		}

		#endregion


		#region Event handlers

		/// <summary>Resize columns of the list view proportionally.</summary>
		/// <param name="sender">Form</param>
		/// <param name="e">Event data</param>
		private void OutputParametersBlockDialog_Resize(object sender, EventArgs e)
		{
			// The description column fills the remaining width; the constant 32 leaves room for
			// the border and scroll bar. A narrow form can make this width negative.
			this.parametersListView.Columns[2].Width = this.parametersListView.Width - this.parametersListView.Columns[0].Width - this.parametersListView.Columns[1].Width - 32;
		}

		/// <summary>Add a new item to the list view.</summary>
		/// <param name="sender">Context menu item</param>
		/// <param name="e">Event data</param>
		private void addToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// A new row has no Tag, so OK creates a new parameter for it rather than editing one.
			this.parametersListView.Items.Add(new ListViewItem(new string[] { GetNewParameterName(), String.Empty, String.Empty}));
		}

		/// <summary>Delete the selected items from the list view.</summary>
		/// <param name="sender">Context menu item</param>
		/// <param name="e">Event data</param>
		private void deleteToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// Rows removed here are dropped from the block by OK.
			foreach (var lvi in this.parametersListView.SelectedItems.Cast<ListViewItem>().ToList())
			{
				this.parametersListView.Items.Remove(lvi);
			}
		}

		/// <summary>Save all changes and close this window.</summary>
		/// <param name="sender">OK button</param>
		/// <param name="e">Event data</param>
		private void okButton_Click(object sender, EventArgs e)
		{
			// Every name is validated before anything is changed, so a single invalid name leaves
			// the block untouched and the dialog open.
			var names = this.parametersListView.Items.Cast<ListViewItem>().Select(lvi => lvi.SubItems[0].Text);
			if (names.Any(name => !Global.CheckParameterName(name, false)))
			{
				return;
			}

			// A removed row is a change as well, which a count that differs shows.
			bool modified = this.block.Parameters.Count != this.parametersListView.Items.Count;
			// The list is rebuilt from the rows; parameters whose rows are gone are dropped and
			// the rest follow the list view's sorted order.
			this.block.Parameters.Clear();
			foreach (ListViewItem lvi in this.parametersListView.Items)
			{
				var parameter = lvi.Tag as Parameter;
				var name = lvi.SubItems[0].Text;
				var units = lvi.SubItems[1].Text;
				var description = lvi.SubItems[2].Text;

				// Existing parameter objects are reused instead of replaced, so connections and
				// expressions that refer to them stay attached.
				if (parameter != null)
				{
					// parameter modified
					if (!parameter.Name.Equals(name))
					{
						parameter.Name = name;
						modified = true;
					}
					if (!parameter.Units.Equals(units))
					{
						parameter.Units = units;
						modified = true;
					}
					if (!parameter.Description.Equals(description))
					{
						parameter.Description = description;
						modified = true;
					}

					// The order of parameters can change here without setting the modified flag.
					this.block.Parameters.Add(parameter);
				}
				else
				{
					parameter = new Parameter(name) { Units = units, Description = description, Block = this.block };
					this.block.Parameters.Add(parameter);

					// parameter added
					modified = true;
				}
			}

			// The model is flagged only on a real change, which keeps its save marker accurate.
			if (modified)
			{
				Program.MainForm.GetActiveModel().Modified = true;
			}
			// The main form is redrawn even with no change, so renamed parameters show on the
			// diagram.
			Program.MainForm.Refresh();
			this.DialogResult = DialogResult.OK;
		}

		/// <summary>Check new content of edited cells for correct syntax and duplicities.</summary>
		/// <param name="sender">List view</param>
		/// <param name="e">Event data</param>
		private void parametersListView_AfterFieldEdit(object sender, AfterFieldEditEventArgs e)
		{
			switch (e.Column)
			{
				case 0:
					{
						// check parameter name syntax
						if (!Global.CheckParameterName(e.NewValue, false))
						{
							e.Cancel = true;
							return;
						}

						// check parameter name duplicities
						if (this.ParameterNames.Contains(e.NewValue) && !e.NewValue.Equals(e.OldValue))
						{
							Global.Error("Duplicate parameter name", String.Format("Parameter with name {0} already exists in this block.", e.NewValue), false);
							e.Cancel = true;
						}
						break;
					}
				// Units and description take any text.
				case 1:
				case 2:
					break;
			}
		}

		#endregion
	}
}
