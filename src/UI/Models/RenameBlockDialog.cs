using System;
using System.Windows.Forms;

using DASY.Blocks;

namespace DASY.UI.Models
{
    /// <summary>Dialog for renaming a block.</summary>
    internal partial class RenameBlockDialog : Form
    {
        /// <summary>Renamed block.</summary>
        private readonly Block block;

        /// <summary>Constructor.</summary>
        /// <param name="block">Block to rename</param>
        public RenameBlockDialog(Block block)
        {
            InitializeComponent();

            this.block = block;
            this.nameTextBox.Text = block.Name;
        }

        /// <summary>Rename the block; an empty name keeps the dialog open.</summary>
        private void okButton_Click(object sender, EventArgs e)
        {
            if (!Global.CheckBlockName(this.nameTextBox.Text))
            {
                this.nameTextBox.Select();
                return;
            }

            this.block.Name = this.nameTextBox.Text;
            this.block.ParentModel.Modified = true;
            Program.MainForm.Refresh();
            this.DialogResult = DialogResult.OK;
        }
    }
}
