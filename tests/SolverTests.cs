/*
 * Tests the Solve command and the settings dialog on a model with one component, "y = 2*x + 1",
 * where x is known. Solve first offers to save the current values, solves, reports the result and
 * opens a convergence plot. The settings test changes the iteration limit, checks that it is
 * written to Settings.xml, and restores it at the end.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;

using DASY.Blocks;
using DASY.UI;
using Xunit;

namespace DASY.Tests
{
    public class SolverTests
    {
        [Fact]
        public void SolveKeepsTheValuesBeforeSolutionFindsTheUnknownsAndPlotsTheConvergence()
        {
            using (MainForm form = Ui.NewMainForm())
            {
                ComponentBlock block = Ui.Component(Ui.ActiveView(form), 100, 100, "y = 2*x + 1", "y");
                Parameter x = block.LeftParameters[0], y = block.RightParameters[0];
                // x is known at 3, while y is unknown and starts at 1; 1 is the value the saved
                // set must show.
                x.IsKnown = true;
                x.Value = 3;
                y.Value = 1;

                var questions = new System.Collections.Generic.List<string>();
                // Every modal window is recorded by its title and answered Yes, so the values are
                // saved before solving.
                Ui.Modal(Ui.Get<ToolStripMenuItem>(form, "solveToolStripMenuItem").PerformClick, box =>
                {
                    questions.Add(box.Text);
                    box.DialogResult = DialogResult.Yes;
                });

                Assert.Equal(new[] { "Save parameter values", "Solution is done" }, questions);
                // Compared to three decimal places; 2*3 + 1 = 7.
                Assert.Equal(7, y.Value, 3);
                ParametersValuesSet set = form.GetActiveModel().ParameterSets.Single();
                Assert.StartsWith("Before solution ", set.Name);
                // The set holds the values from before solving, not the solution.
                Assert.Equal(1, set.Parameters[y.UID]);
                Assert.Equal(3, set.Parameters[x.UID]);

                // The plot window is opened by Solve; disposing it here closes it before the next
                // test.
                using (XYPlotForm plot = Application.OpenForms.OfType<XYPlotForm>().Single())
                {
                    Assert.Equal(new[] { "Iteration", "Error", "y" }, plot.DataSets.Select(d => d.Name));
                    // Checking the third item adds y as a series next to Error.
                    Ui.Get<ListView>(plot, "yListView").Items[2].Checked = true;
                    Assert.Equal(new[] { "Error", "y" }, plot.Chart.Series.Select(s => s.Name));
                    // Every drawn series has one point per entry of the first data set.
                    Assert.All(plot.Chart.Series, s => Assert.Equal(plot.DataSets[0].Points.Count, s.Points.Count));

                    int clicked = -1;
                    plot.DataPointMouseClick += (sender, args) => clicked = args.Index;
                    // Scans the chart's pixels for the drawn point with index 1 of y and passes
                    // that position to the plot's click handler.
                    Ui.ClickPoint(plot, "y", 1);
                    Assert.Equal(1, clicked);
                }
            }
        }

        [Fact]
        public void SettingsAreCheckedSavedAndUsedByTheSolver()
        {
            // Settings is static and saved to a file, so the old limit is kept and restored in the
            // finally block.
            int maxIterations = Settings.MaxIterationsNumber;
            using (MainForm form = Ui.NewMainForm())
            {
                ComponentBlock block = Ui.Component(Ui.ActiveView(form), 100, 100, "y = 2*x + 1", "y");
                block.LeftParameters[0].IsKnown = true;
                block.LeftParameters[0].Value = 3;
                ToolStripMenuItem settings = Ui.Get<ToolStripMenuItem>(form, "settingsToolStripMenuItem");
                try
                {
                    var boxes = Ui.Dialog<SettingsDialog>(settings.PerformClick, dialog =>
                    {
                        Ui.Get<TextBox>(dialog, "maxIterTextBox").Text = "1";
                        Ui.Get<TextBox>(dialog, "toleranceTextBox").Text = "abc";
                        // The tolerance "abc" is refused: the dialog stays open, a "Wrong format"
                        // box appears, and the limit is not changed yet.
                        Ui.Call(dialog, "okButton_Click", null, EventArgs.Empty);
                        Assert.Equal(DialogResult.None, dialog.DialogResult);
                        Assert.Equal(maxIterations, Settings.MaxIterationsNumber);
                        Ui.Get<TextBox>(dialog, "toleranceTextBox").Text = "1e-12";
                        Ui.Call(dialog, "okButton_Click", null, EventArgs.Empty);
                    });
                    Assert.Equal(new[] { "Wrong format" }, boxes);
                    Assert.Equal(1, Settings.MaxIterationsNumber);
                    Assert.Equal("1", XDocument.Load("Settings.xml").Descendants("MaxIterationsNumber").Single().Value);

                    // With only one iteration allowed, the last message box reports that the limit
                    // was reached.
                    var answers = Ui.Answer(DialogResult.No, () => Ui.Get<ToolStripMenuItem>(form, "solveToolStripMenuItem").PerformClick());
                    Assert.Contains("Solver message: Maximum number of iterations (1) is reached.", answers.Last());
                }
                finally
                {
                    Settings.MaxIterationsNumber = maxIterations;
                    Settings.Save();
                }
            }
        }
    }
}
