/*
 * Small fixed-size modal form for choosing a number of outputs. Its numeric box has a minimum and
 * starting value of 2. The OK and Cancel buttons close the form with matching dialog results and
 * also answer the Enter and Escape keys. NumberOfOutputs reads and writes the box directly.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace DASY.UI.Blocks
{
    /// <summary>Splitter block dialog.</summary>
    internal class SplitterBlockDialog : Form
    {
        #region Fields
        /// <summary>Number of outputs.</summary>
        public int NumberOfOutputs
        {
            get
            {
                // The cast truncates the decimal value to an int.
                return (int)numberOfOutputsNumericUpDown.Value;
            }

            set
            {
                // Values below the minimum of 2, or above the box's default maximum of 100, make
                // NumericUpDown throw ArgumentOutOfRangeException.
                numberOfOutputsNumericUpDown.Value = value;
            }
        }
        #endregion

        #region .ctors
        /// <summary>Constructor.</summary>
        public SplitterBlockDialog()
        {
            InitializeComponent();
        }
        #endregion

        #region Methods
        /// <summary>Clean up any resources being used.</summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // InitializeComponent never assigns components, so it stays null and only the base
            // disposal runs.
            if (disposing && (components != null))
                components.Dispose();

            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>Required method for Designer support - do not modify the contents of this method with the code editor.</summary>
        private void InitializeComponent()
        {
            this.numberOfOutputsLabel = new System.Windows.Forms.Label();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.numberOfOutputsNumericUpDown = new System.Windows.Forms.NumericUpDown();
            ((System.ComponentModel.ISupportInitialize)(this.numberOfOutputsNumericUpDown)).BeginInit();
            this.SuspendLayout();
            // 
            // numberOfOutputsLabel
            // 
            this.numberOfOutputsLabel.AutoSize = true;
            this.numberOfOutputsLabel.Location = new System.Drawing.Point(6, 8);
            this.numberOfOutputsLabel.Name = "numberOfOutputsLabel";
            this.numberOfOutputsLabel.Size = new System.Drawing.Size(97, 13);
            this.numberOfOutputsLabel.TabIndex = 0;
            this.numberOfOutputsLabel.Text = "Number of outputs:";
            // 
            // okButton
            // 
            this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Location = new System.Drawing.Point(62, 47);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 1;
            this.okButton.Text = "OK";
            this.okButton.UseVisualStyleBackColor = true;
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(143, 47);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 2;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // numberOfOutputsNumericUpDown
            // 
            this.numberOfOutputsNumericUpDown.Location = new System.Drawing.Point(109, 6);
            this.numberOfOutputsNumericUpDown.Minimum = new decimal(new int[] {
            2,
            0,
            0,
            0});
            this.numberOfOutputsNumericUpDown.Name = "numberOfOutputsNumericUpDown";
            this.numberOfOutputsNumericUpDown.Size = new System.Drawing.Size(48, 20);
            this.numberOfOutputsNumericUpDown.TabIndex = 3;
            this.numberOfOutputsNumericUpDown.Value = new decimal(new int[] {
            2,
            0,
            0,
            0});
            // 
            // SplitterBlockDialog
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(224, 76);
            this.Controls.Add(this.numberOfOutputsNumericUpDown);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.numberOfOutputsLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "SplitterBlockDialog";
            this.Padding = new System.Windows.Forms.Padding(3);
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Splitter";
            ((System.ComponentModel.ISupportInitialize)(this.numberOfOutputsNumericUpDown)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        private IContainer components;
        private Label numberOfOutputsLabel;
        private Button okButton;
        private Button cancelButton;
        private NumericUpDown numberOfOutputsNumericUpDown;
        #endregion
    }
}
