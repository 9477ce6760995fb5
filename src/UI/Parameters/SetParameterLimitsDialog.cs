/*
 * Dialog that edits a parameter's optional minimum and maximum limits. The caller sets HasLimits,
 * MinValue, MaxValue and the current Value before showing it. OK validates the texts only while
 * limits are on and sets DialogResult.OK only when validation passes, so the dialog stays open
 * otherwise. The limit boxes are enabled only while the checkbox is checked.
 */
using System;
using System.Windows.Forms;
using System.Globalization;

namespace DASY.UI.Parameters
{
    /// <summary>
    /// Dialog for setting maximum and minimum values for a parameter
    /// </summary>
    internal partial class SetParameterLimitsDialog : Form
    {
        #region --- Constructors ---

        public SetParameterLimitsDialog()
        {
            InitializeComponent();
        }

        #endregion

        #region --- Properties ---

        public bool HasLimits
        {
            get { return this.hasLimitsCheckBox.Checked; }
            // Setting this raises CheckedChanged only when the value changes, and that event is
            // what enables the text boxes; the designer starts them disabled.
            set { this.hasLimitsCheckBox.Checked = value; }
        }

        /// <summary>
        /// Returns 0 when the text does not parse, so an invalid entry reads the same as a real
        /// zero. The OK handler re-parses the text itself while limits are on. The texts are
        /// written and read in the invariant culture.
        /// </summary>
        public double MaxValue
        {
            get
            {
                double val;
                return double.TryParse(this.maxTextBox.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out val) ? val : 0;
            }
            set { this.maxTextBox.Text = value.ToString(CultureInfo.InvariantCulture); }
        }

        public double MinValue
        {
            get
            {
                double val;
                return double.TryParse(this.minTextBox.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out val) ? val : 0;
            }
            set { this.minTextBox.Text = value.ToString(CultureInfo.InvariantCulture); }
        }

        /// <summary>
        /// The current parameter value, write-only from outside; it is used only to warn when it
        /// falls outside the new limits.
        /// </summary>
        public double Value { private get; set; }

        #endregion

        #region --- Form events ---

        /// <summary>
        /// Labels and boxes follow the checkbox; their texts are kept while disabled.
        /// </summary>
        private void hasLimitsCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            bool isChecked = this.hasLimitsCheckBox.Checked;
            this.minLabel.Enabled = isChecked;
            this.minTextBox.Enabled = isChecked;
            this.maxLabel.Enabled = isChecked;
            this.maxTextBox.Enabled = isChecked;
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            // With limits off nothing is parsed, so invalid text in the disabled boxes is
            // accepted.
            if (this.HasLimits)
            {
                double min;
                if (!double.TryParse(this.minTextBox.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out min))
                {
                    // Each failure returns without setting DialogResult, so the dialog stays open
                    // with focus on the bad box.
                    Global.Error("Min value", "Minimum value is not a number.", false);
                    this.minTextBox.Select();
                    return;
                }

                double max;
                if (!double.TryParse(this.maxTextBox.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out max))
                {
                    Global.Error("Max value", "Maximum value is not a number.", false);
                    this.maxTextBox.Select();
                    return;
                }

                // Equal limits pass, for example min 5 and max 5.
                if (max < min)
                {
                    Global.Error("Max value", "Maximum value cannot be smaller than minimum value.", false);
                    this.maxTextBox.Select();
                    return;
                }

                // At most one warning is shown: with min 0, max 10 and Value -3 the minimum
                // question is asked and the maximum test is skipped. Answering No keeps the dialog
                // open with focus on the matching box.
                if (this.Value < min)
                {
                    if (!Global.YesNoQuestion("Min value",
                                       "Current parameter value is less than defined minimum. Do you want to set these limits anyway?"))
                    {
                        this.minTextBox.Select();
                        return;
                    }
                }
                else if (this.Value > max)
                {
                    if (!Global.YesNoQuestion("Max value",
                                       "Current parameter value is greater than defined maximum. Do you want to set these limits anyway?"))
                    {
                        this.maxTextBox.Select();
                        return;
                    }
                }
            }

            // Accept - everything is ok
            this.DialogResult = DialogResult.OK;
        }

        #endregion
    }
}
