namespace DASY.UI.Optimization
{
    using System.Windows.Forms;

    partial class OptimizationObjectiveDialog : Form
    {
        System.ComponentModel.IContainer components;

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        void InitializeComponent()
        {
            this.cancelButton = new System.Windows.Forms.Button();
            this.maxCommandLink = new DASY.UI.Controls.CommandLink();
            this.minCommandLink = new DASY.UI.Controls.CommandLink();
            this.SuspendLayout();
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(254, 149);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 2;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // maxCommandLink
            // 
            this.maxCommandLink.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.maxCommandLink.DialogResult = System.Windows.Forms.DialogResult.No;
            this.maxCommandLink.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.maxCommandLink.Location = new System.Drawing.Point(8, 74);
            this.maxCommandLink.Name = "maxCommandLink";
            this.maxCommandLink.Note = "Maximaze value of parameter during optimization";
            this.maxCommandLink.Size = new System.Drawing.Size(321, 60);
            this.maxCommandLink.TabIndex = 1;
            this.maxCommandLink.Text = "Maximum";
            this.maxCommandLink.UseVisualStyleBackColor = true;
            // 
            // minCommandLink
            // 
            this.minCommandLink.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.minCommandLink.DialogResult = System.Windows.Forms.DialogResult.Yes;
            this.minCommandLink.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.minCommandLink.Location = new System.Drawing.Point(8, 8);
            this.minCommandLink.Name = "minCommandLink";
            this.minCommandLink.Note = "Minimize value of parameter during optimization";
            this.minCommandLink.Size = new System.Drawing.Size(321, 60);
            this.minCommandLink.TabIndex = 0;
            this.minCommandLink.Text = "Minimum";
            this.minCommandLink.UseVisualStyleBackColor = true;
            // 
            // OptimizationObjectiveDialog
            // 
            this.AcceptButton = this.minCommandLink;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(337, 180);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.maxCommandLink);
            this.Controls.Add(this.minCommandLink);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "OptimizationObjectiveDialog";
            this.Padding = new System.Windows.Forms.Padding(5);
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Optimization Objective";
            this.ResumeLayout(false);
        }

        DASY.UI.Controls.CommandLink minCommandLink;
        DASY.UI.Controls.CommandLink maxCommandLink;
        System.Windows.Forms.Button cancelButton;
    }
}
