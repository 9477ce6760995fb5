/*
 * Edits the three solver settings. The constructor fills the text boxes from Settings, and the OK
 * handler parses them back, saves them and closes the dialog with OK. Cancel needs no code here,
 * because the designer makes it the cancel button with DialogResult.Cancel.
 */
using System;
using System.Globalization;
using System.Windows.Forms;

namespace DASY.UI
{
    internal partial class SettingsDialog
    {
        public SettingsDialog()
        {
            InitializeComponent();
            // Invariant culture keeps '.' as the decimal point on any locale, matching the
            // invariant parsing in okButton_Click.
            this.maxIterTextBox.Text = Settings.MaxIterationsNumber.ToString(System.Globalization.CultureInfo.InvariantCulture);
            this.diffStepTextBox.Text = Settings.NumericalDifferentiationStep.ToString(System.Globalization.CultureInfo.InvariantCulture);
            this.toleranceTextBox.Text = Settings.SolutionTolerance.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// All three fields are parsed before any is stored, so one bad entry leaves Settings
        /// unchanged and the dialog open. Any parsed number is accepted, including zero or negative
        /// values.
        /// </summary>
        private void okButton_Click(object sender, EventArgs e)
        {
            double tolerance;
            if (!double.TryParse(this.toleranceTextBox.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out tolerance))
            {
                Global.Error("Wrong format", "Solution tolerance must be a number.", false);
                return;
            }
            int maxIter;
            // Unlike the two double fields, this uses the current culture's default integer
            // parsing.
            if (!int.TryParse(this.maxIterTextBox.Text, out maxIter))
            {
                Global.Error("Wrong format", "Maximum number of iterations must be a number.", false);
                return;
            }
            double diffStep;
            if (!double.TryParse(this.diffStepTextBox.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out diffStep))
            {
                Global.Error("Wrong format", "Numerical differentiation step must be a number.", false);
                return;
            }
            Settings.SolutionTolerance = tolerance;
            Settings.MaxIterationsNumber = maxIter;
            Settings.NumericalDifferentiationStep = diffStep;
            Settings.Save();
            // The OK button has no DialogResult of its own, so the dialog closes only here, after
            // a successful save.
            this.DialogResult = DialogResult.OK;
        }
    }
}
