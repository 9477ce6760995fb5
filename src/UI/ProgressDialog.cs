/*
 * Shows a fixed-size dialog with an iteration counter, a progress bar and a stop button. The owner
 * sets the maximum count first, then calls SetIteration, which may run on any thread and is passed
 * to the controls' thread when needed. The stop button disables itself and then calls the delegate
 * given to the constructor.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DASY.UI
{
    class ProgressDialog : Form
    {
        private IContainer components;

        ProgressBar progressBar;
        Button stopButton;
        Label iterationLabel;

        private readonly ButtonClickDelegate onStopButtonClick;
        /// <summary>
        /// SetIteration divides by this value for both the label and the percentage, so
        /// SetMaxIterationsNum must be called before the first update.
        /// </summary>
        private int maxIterationsNum;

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
            progressBar = new ProgressBar();
            stopButton = new Button();
            iterationLabel = new Label();
            this.SuspendLayout();
            // 
            // progressBar
            // 
            progressBar.Anchor = ((AnchorStyles)(((AnchorStyles.Bottom | AnchorStyles.Left)
                                                  | AnchorStyles.Right)));
            progressBar.Location = new Point(6, 21);
            progressBar.Name = "progressBar";
            progressBar.Size = new Size(239, 23);
            progressBar.TabIndex = 0;
            // 
            // stopButton
            // 
            stopButton.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            stopButton.Location = new Point(251, 21);
            stopButton.Name = "stopButton";
            stopButton.Size = new Size(75, 23);
            stopButton.TabIndex = 1;
            stopButton.Text = "Stop";
            stopButton.UseVisualStyleBackColor = true;
            stopButton.Click += new EventHandler(stopButton_Click);
            // 
            // iterationLabel
            // 
            iterationLabel.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
            iterationLabel.AutoSize = true;
            iterationLabel.Location = new Point(6, 5);
            iterationLabel.Name = "iterationLabel";
            iterationLabel.Size = new Size(42, 13);
            iterationLabel.TabIndex = 3;
            iterationLabel.Text = "0 / 100";
            // 
            // ProgressDialog
            // 
            this.AutoScaleMode = AutoScaleMode.None;
            ClientSize = new Size(332, 50);
            this.Controls.Add(iterationLabel);
            this.Controls.Add(stopButton);
            this.Controls.Add(progressBar);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            this.Name = "GAOptimizationProgress";
            this.Padding = new Padding(3);
            StartPosition = FormStartPosition.CenterParent;
            this.Text = "Optimization progress";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        public delegate void ButtonClickDelegate();

        public ProgressDialog(ButtonClickDelegate onStopButtonClick)
        {
            InitializeComponent();

            this.onStopButtonClick = onStopButtonClick;
        }

        public void SetIteration(int iteration)
        {
            if (iterationLabel.InvokeRequired)
                iterationLabel.Invoke((MethodInvoker)(() =>
                {
                    iterationLabel.Text = string.Format("{0} / {1}", iteration, maxIterationsNum);
                }));
            else
                iterationLabel.Text = string.Format("{0} / {1}", iteration, maxIterationsNum);

            // The bar shows a percentage rounded by Convert.ToInt32. For example, iteration 37 of
            // 200 gives 18.5, which rounds to even, so the bar shows 18.
            if (progressBar.InvokeRequired)
                iterationLabel.Invoke((MethodInvoker)(() =>
                {
                    progressBar.Value = Convert.ToInt32(iteration*100.0/maxIterationsNum);
                }));
            else
                progressBar.Value = Convert.ToInt32(iteration * 100.0 / maxIterationsNum);
        }

        public void SetMaxIterationsNum(int maxIterations)
        {
            maxIterationsNum = maxIterations;
        }

        void stopButton_Click(object sender, EventArgs e)
        {
            // Disabling the button lets it be clicked only once, so the stop delegate runs once.
            // The text shows that the stop is pending until the dialog is closed.
            stopButton.Text = "Stopping...";
            stopButton.Enabled = false;
            if (onStopButtonClick != null)
                onStopButtonClick();
        }
    }
}
