using System.Windows.Forms;

namespace DASY.UI
{
    internal partial class SettingsDialog : Form
    {
        private System.ComponentModel.IContainer components = null;
        private Button cancelButton;
        private Button okButton;
        private GroupBox optionsGroupBox;
        private TextBox toleranceTextBox;
        private Label toleranceLabel;
        private TextBox maxIterTextBox;
        private Label maxIterLabel;
        private TextBox diffStepTextBox;
        private Label diffStepLabel;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.cancelButton = new Button();
            this.okButton = new Button();
            this.optionsGroupBox = new GroupBox();
            this.diffStepTextBox = new TextBox();
            this.diffStepLabel = new Label();
            this.maxIterTextBox = new TextBox();
            this.maxIterLabel = new Label();
            this.toleranceTextBox = new TextBox();
            this.toleranceLabel = new Label();
            this.optionsGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.cancelButton.DialogResult = DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(145, 176);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 0;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // okButton
            // 
            this.okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.okButton.Location = new System.Drawing.Point(64, 176);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 1;
            this.okButton.Text = "OK";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // optionsGroupBox
            // 
            this.optionsGroupBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.optionsGroupBox.Controls.Add(this.diffStepTextBox);
            this.optionsGroupBox.Controls.Add(this.diffStepLabel);
            this.optionsGroupBox.Controls.Add(this.maxIterTextBox);
            this.optionsGroupBox.Controls.Add(this.maxIterLabel);
            this.optionsGroupBox.Controls.Add(this.toleranceTextBox);
            this.optionsGroupBox.Controls.Add(this.toleranceLabel);
            this.optionsGroupBox.Location = new System.Drawing.Point(6, 6);
            this.optionsGroupBox.Name = "optionsGroupBox";
            this.optionsGroupBox.Size = new System.Drawing.Size(214, 164);
            this.optionsGroupBox.TabIndex = 2;
            this.optionsGroupBox.TabStop = false;
            this.optionsGroupBox.Text = "Solver options:";
            // 
            // diffStepTextBox
            // 
            this.diffStepTextBox.Location = new System.Drawing.Point(6, 132);
            this.diffStepTextBox.Name = "diffStepTextBox";
            this.diffStepTextBox.Size = new System.Drawing.Size(60, 20);
            this.diffStepTextBox.TabIndex = 5;
            // 
            // diffStepLabel
            // 
            this.diffStepLabel.AutoSize = true;
            this.diffStepLabel.Location = new System.Drawing.Point(6, 113);
            this.diffStepLabel.Margin = new Padding(3, 5, 3, 3);
            this.diffStepLabel.Name = "diffStepLabel";
            this.diffStepLabel.Size = new System.Drawing.Size(146, 13);
            this.diffStepLabel.TabIndex = 4;
            this.diffStepLabel.Text = "Numerical differentiation step:";
            // 
            // maxIterTextBox
            // 
            this.maxIterTextBox.Location = new System.Drawing.Point(6, 85);
            this.maxIterTextBox.Name = "maxIterTextBox";
            this.maxIterTextBox.Size = new System.Drawing.Size(60, 20);
            this.maxIterTextBox.TabIndex = 3;
            // 
            // maxIterLabel
            // 
            this.maxIterLabel.AutoSize = true;
            this.maxIterLabel.Location = new System.Drawing.Point(6, 66);
            this.maxIterLabel.Margin = new Padding(3, 5, 3, 3);
            this.maxIterLabel.Name = "maxIterLabel";
            this.maxIterLabel.Size = new System.Drawing.Size(149, 13);
            this.maxIterLabel.TabIndex = 2;
            this.maxIterLabel.Text = "Maximum number of iterations:";
            // 
            // toleranceTextBox
            // 
            this.toleranceTextBox.Location = new System.Drawing.Point(6, 38);
            this.toleranceTextBox.Name = "toleranceTextBox";
            this.toleranceTextBox.Size = new System.Drawing.Size(60, 20);
            this.toleranceTextBox.TabIndex = 1;
            // 
            // toleranceLabel
            // 
            this.toleranceLabel.AutoSize = true;
            this.toleranceLabel.Location = new System.Drawing.Point(6, 19);
            this.toleranceLabel.Margin = new Padding(3);
            this.toleranceLabel.Name = "toleranceLabel";
            this.toleranceLabel.Size = new System.Drawing.Size(95, 13);
            this.toleranceLabel.TabIndex = 0;
            this.toleranceLabel.Text = "Solution tolerance:";
            // 
            // SettingsDialog
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleMode = AutoScaleMode.None;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(226, 205);
            this.Controls.Add(this.optionsGroupBox);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SettingsDialog";
            this.Padding = new Padding(3);
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Settings";
            this.optionsGroupBox.ResumeLayout(false);
            this.optionsGroupBox.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
