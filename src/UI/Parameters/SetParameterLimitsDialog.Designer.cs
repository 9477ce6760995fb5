namespace DASY.UI.Parameters
{
    internal partial class SetParameterLimitsDialog
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label minLabel;
        private System.Windows.Forms.TextBox minTextBox;
        private System.Windows.Forms.TextBox maxTextBox;
        private System.Windows.Forms.Label maxLabel;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.CheckBox hasLimitsCheckBox;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.minLabel = new System.Windows.Forms.Label();
            this.minTextBox = new System.Windows.Forms.TextBox();
            this.maxTextBox = new System.Windows.Forms.TextBox();
            this.maxLabel = new System.Windows.Forms.Label();
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.hasLimitsCheckBox = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // minLabel
            // 
            this.minLabel.AutoSize = true;
            this.minLabel.Enabled = false;
            this.minLabel.Location = new System.Drawing.Point(15, 32);
            this.minLabel.Name = "minLabel";
            this.minLabel.Size = new System.Drawing.Size(27, 13);
            this.minLabel.TabIndex = 0;
            this.minLabel.Text = "Min:";
            // 
            // minTextBox
            // 
            this.minTextBox.Enabled = false;
            this.minTextBox.Location = new System.Drawing.Point(51, 29);
            this.minTextBox.Name = "minTextBox";
            this.minTextBox.Size = new System.Drawing.Size(60, 20);
            this.minTextBox.TabIndex = 1;
            this.minTextBox.Text = "0";
            // 
            // maxTextBox
            // 
            this.maxTextBox.Enabled = false;
            this.maxTextBox.Location = new System.Drawing.Point(162, 29);
            this.maxTextBox.Name = "maxTextBox";
            this.maxTextBox.Size = new System.Drawing.Size(60, 20);
            this.maxTextBox.TabIndex = 3;
            this.maxTextBox.Text = "0";
            // 
            // maxLabel
            // 
            this.maxLabel.AutoSize = true;
            this.maxLabel.Enabled = false;
            this.maxLabel.Location = new System.Drawing.Point(126, 32);
            this.maxLabel.Name = "maxLabel";
            this.maxLabel.Size = new System.Drawing.Size(30, 13);
            this.maxLabel.TabIndex = 2;
            this.maxLabel.Text = "Max:";
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(152, 68);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 5;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // okButton
            // 
            this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.okButton.Location = new System.Drawing.Point(71, 68);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 4;
            this.okButton.Text = "OK";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // hasLimitsCheckBox
            // 
            this.hasLimitsCheckBox.AutoSize = true;
            this.hasLimitsCheckBox.Location = new System.Drawing.Point(6, 6);
            this.hasLimitsCheckBox.Name = "hasLimitsCheckBox";
            this.hasLimitsCheckBox.Size = new System.Drawing.Size(122, 17);
            this.hasLimitsCheckBox.TabIndex = 6;
            this.hasLimitsCheckBox.Text = "Parameter has limits:";
            this.hasLimitsCheckBox.UseVisualStyleBackColor = true;
            this.hasLimitsCheckBox.CheckedChanged += new System.EventHandler(this.hasLimitsCheckBox_CheckedChanged);
            // 
            // SetParameterLimitsDialog
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(233, 97);
            this.Controls.Add(this.hasLimitsCheckBox);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.maxTextBox);
            this.Controls.Add(this.maxLabel);
            this.Controls.Add(this.minTextBox);
            this.Controls.Add(this.minLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SetParameterLimitsDialog";
            this.Padding = new System.Windows.Forms.Padding(3);
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Parameter Limits";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
