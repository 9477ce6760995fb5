/*
 * Runs the optimization window end to end and checks parts of the genetic algorithm behind it. The
 * two long facts open the optimization dialog from the menu inside a loop that pumps window
 * messages, while a second lambda sets each window's result by its type: the setup dialog, the
 * objective prompts, message boxes, the progress dialog and the result plot. The loop ends once
 * the plot has been handled or after two minutes, so a run that never shows its plot fails on the
 * final checks rather than hanging. The short facts check genome decoding and the min or max
 * choice of an objective.
 */
using System;
using System.Linq;
using System.Windows.Forms;

using DASY.Blocks;
using DASY.Optimization;
using DASY.Optimization.GeneticAlgorithm;
using DASY.UI;
using DASY.UI.Controls;
using DASY.UI.Optimization;
using DASY.UI.Parameters;
using Xunit;

namespace DASY.Tests
{
    public class OptimizationTests
    {
        [Fact]
        public void AnOptimizationRunsToItsEndAndTheChosenSolutionIsWrittenIntoTheModel()
        {
            using (MainForm form = Ui.NewMainForm())
            {
                // Two relations give the outputs y and z, both fed by the one input x.
                ComponentBlock block = Ui.Component(Ui.ActiveView(form), 100, 100, "y = 2*x + 1\nz = 10 - x", "y", "z");
                Parameter x = block.LeftParameters[0], y = block.RightParameters[0];
                x.Value = 4;
                var windows = new System.Collections.Generic.List<string>();
                // NaN marks that no solution has been chosen yet; setting it ends the waiting
                // loop.
                double chosenY = double.NaN;
                Ui.Modal(() =>
                {
                    Ui.Get<ToolStripMenuItem>(form, "optimizeToolStripMenuItem").PerformClick();
                    DateTime end = DateTime.Now.AddMinutes(2);
                    while (double.IsNaN(chosenY) && DateTime.Now < end)
                    {
                        Application.DoEvents();
                        System.Threading.Thread.Sleep(10);
                    }
                }, window =>
                {
                    // Message boxes are recorded by their caption and other windows by their type,
                    // giving the order checked at the end.
                    windows.Add(window.GetType().Name == "MessageBoxForm" ? window.Text : window.GetType().Name);
                    switch (window)
                    {
                        case OptimizationForm dialog:
                            ListView parameters = Ui.Get<ListView>(dialog, "parametersListView");
                            Func<string, ListViewItem> row = name => parameters.Items.Cast<ListViewItem>().Single(i => i.Text == name);
                            Action<string> drop = name => Ui.Call(dialog, "optimizationObjectivesListView_DragDrop", null, new DragEventArgs(new DataObject(row(name)), 0, 0, 0, DragDropEffects.Move, DragDropEffects.Move));
                            // x is checked as the variable; y and z are dropped in as objectives,
                            // each drop raising an objective prompt.
                            row("x").Checked = true;
                            drop("y");
                            drop("z");
                            ListView options = Ui.Get<ListView>(dialog, "optionsListView");
                            // Options 2 and 3 are set to 20 and 10 through the handler that a cell
                            // edit uses, with column 1 and an empty old text.
                            foreach ((int option, string value) in new[] { (2, "20"), (3, "10") })
                            {
                                Ui.Call(dialog, "optionsListView_AfterFieldEdit", null, new AfterFieldEditEventArgs(options.Items[option], 1, MyListView.FieldType.TextBox, null, "", value));
                            }

                            // A variable without limits is refused.
                            Ui.Call(dialog, "startButton_Click", null, EventArgs.Empty);
                            Assert.Equal(DialogResult.None, dialog.DialogResult);
                            // Setting limits with a maximum of 10 lets the second start go ahead.
                            x.HasLimits = true;
                            x.MaxValue = 10;
                            Ui.Call(dialog, "startButton_Click", null, EventArgs.Empty);
                            break;
                        case XYPlotForm plot:
                            Assert.Equal(new[] { "y", "z" }, plot.DataSets.Select(d => d.Name));
                            // Only z is a chart series; the y values are read from the first data
                            // set.
                            Assert.Equal("z", plot.Chart.Series.Single().Name);
                            // A solution found twice, a few last digits apart, is drawn twice on one
                            // spot, and the later one lies on top and takes the click.
                            var ys = plot.DataSets[0].Points;
                            // Worked through: for y values 5, 3.0000004, 7 and 3.0000001, the last
                            // one within 1e-6 of the minimum is index 3.
                            int best = Enumerable.Range(0, ys.Count).Last(i => ys[i] - ys.Min() < 1e-6);
                            Ui.ClickPoint(plot, "z", best);
                            chosenY = ys[best];
                            break;
                        case OptimizationObjectiveDialog objective:
                            objective.DialogResult = DialogResult.Yes;
                            break;
                        case ProgressDialog progress:
                            break;
                        default:
                            // Any other window is a message box: the solution prompt is answered
                            // Yes and all others OK.
                            window.DialogResult = window.Text == "Select solution" ? DialogResult.Yes : DialogResult.OK;
                            break;
                    }
                });

                // The order has one objective prompt per dropped objective and the "Optimization"
                // message after the start.
                Assert.Equal(new[] { "OptimizationForm", "OptimizationObjectiveDialog", "OptimizationObjectiveDialog", "Optimization", "ProgressDialog", "XYPlotForm", "Select solution" }, windows);
                Assert.Equal(chosenY, y.Value);
                // x is checked through y = 2*x + 1: a chosen y of 7 gives x = (7 - 1) / 2 = 3,
                // compared within 1e-3.
                Assert.Equal((chosenY - 1) / 2, x.Value, 1e-3);
                Assert.InRange(x.Value, 0, 10);
                Assert.Contains("Optimization is finished", Ui.Get<RichTextBox>(form, "logRichTextBox").Text);
            }
        }

        [Fact]
        public void AnOddPopulationThatAgreesOnItsObjectiveIsBredWithItsArchives()
        {
            using (MainForm form = Ui.NewMainForm())
            {
                ModelView view = Ui.ActiveView(form);
                ComponentBlock a = Ui.Component(view, 100, 100, "y = 2*x + 1", "y");
                ComponentBlock b = Ui.Component(view, 300, 200, "z = u - 1", "z");
                // The wire joins a's input x to b's input u, so u takes x's value.
                ModelViewTests.Wire(view, a, a.LeftParameters[0], b.LeftParameters[0]);
                // Equal limits give every solution the same x, and so the same objective u = x. Only u is
                // taken: y and z come from the solver and differ in their last digits.
                a.LeftParameters[0].HasLimits = true;
                int points = 0;
                Ui.Modal(() =>
                {
                    Ui.Get<ToolStripMenuItem>(form, "optimizeToolStripMenuItem").PerformClick();
                    DateTime end = DateTime.Now.AddMinutes(2);
                    while (points == 0 && DateTime.Now < end)
                    {
                        Application.DoEvents();
                        System.Threading.Thread.Sleep(10);
                    }
                }, window =>
                {
                    if (window is OptimizationForm dialog)
                    {
                        ListView parameters = Ui.Get<ListView>(dialog, "parametersListView");
                        foreach (ListViewItem parameter in parameters.Items.Cast<ListViewItem>().ToList())
                        {
                            // Only x is left checked as a variable.
                            parameter.Checked = parameter.Text == "x";
                        }
                        foreach (ListViewItem objective in parameters.Items.Cast<ListViewItem>().Where(i => i.Text == "u").ToList())
                        {
                            Ui.Call(dialog, "optimizationObjectivesListView_DragDrop", null, new DragEventArgs(new DataObject(objective), 0, 0, 0, DragDropEffects.Move, DragDropEffects.Move));
                        }
                        ListView options = Ui.Get<ListView>(dialog, "optionsListView");
                        // Options 2 and 3 are set to 5 and 3 here; the point count at the end is
                        // read against the 5.
                        Ui.Call(dialog, "optionsListView_AfterFieldEdit", null, new AfterFieldEditEventArgs(options.Items[2], 1, MyListView.FieldType.TextBox, null, "", "5"));
                        Ui.Call(dialog, "optionsListView_AfterFieldEdit", null, new AfterFieldEditEventArgs(options.Items[3], 1, MyListView.FieldType.TextBox, null, "", "3"));
                        Ui.Call(dialog, "startButton_Click", null, EventArgs.Empty);
                    }
                    else if (window is XYPlotForm plot)
                    {
                        points = plot.DataSets[0].Points.Count;
                        // The plot is closed so the modal loop can finish; a non-zero count also
                        // ends the wait.
                        plot.Close();
                    }
                    else if (!(window is ProgressDialog))
                    {
                        window.DialogResult = window is OptimizationObjectiveDialog ? DialogResult.Yes : DialogResult.OK;
                    }
                });

                // The last generation of 5 is shown with the 5 solutions that the archives kept from
                // the generation before, one of which passed on unpaired.
                Assert.InRange(points, 9, 10);
            }
        }

        [Fact]
        public void AGenomeIsDecodedWithItsOwnNumberOfBits()
        {
            // A genome of another bit count is made first, so the value below must come from the
            // second genome's own eight bits.
            new Genome(1, 2);
            var genome = new Genome(1, 8);
            for (int i = 0; i < genome.Genes.Length; i++)
            {
                genome.Genes[i] = true;
            }
            // Eight set bits read as 255 of 256 steps over a range of 10: 255 * 10 / 256 =
            // 9.9609375, compared to nine decimal places.
            Assert.Equal(255 * 10.0 / 256, genome.GetVariableValues(new[] { new Parameter("x") { MaxValue = 10 } })[0], 9);
        }

        [Fact]
        public void AnObjectiveSetToMinInItsCellIsMinimizedAndMaxIsMaximized()
        {
            using (MainForm form = Ui.NewMainForm())
            {
                Ui.Component(Ui.ActiveView(form), 100, 100, "y = 2*x + 1", "y");
                Ui.Dialog<OptimizationForm>(Ui.Get<ToolStripMenuItem>(form, "optimizeToolStripMenuItem").PerformClick, dialog =>
                {
                    ListViewItem y = Ui.Get<ListView>(dialog, "parametersListView").Items.Cast<ListViewItem>().Single(i => i.Text == "y");
                    var drop = new DragEventArgs(new DataObject(y), 0, 0, 0, DragDropEffects.Move, DragDropEffects.Move);
                    Ui.Dialog<OptimizationObjectiveDialog>(
                        () => Ui.Call(dialog, "optimizationObjectivesListView_DragDrop", null, drop),
                        objective => objective.DialogResult = DialogResult.No);
                    ListViewItem item = Ui.Get<ListView>(dialog, "optimizationObjectivesListView").Items[0];
                    var objective = (OptimizationObjective)item.Tag;
                    Assert.Equal(-1, objective.MinMax);

                    // Column 1 holds the direction; changing it from Max to Min sets MinMax to 1,
                    // and changing it back to Max sets -1.
                    Ui.Call(dialog, "optimizationObjectivesListView_AfterFieldEdit", null, new AfterFieldEditEventArgs(item, 1, MyListView.FieldType.ComboBox, null, "Max", "Min"));
                    Assert.Equal(1, objective.MinMax);
                    Ui.Call(dialog, "optimizationObjectivesListView_AfterFieldEdit", null, new AfterFieldEditEventArgs(item, 1, MyListView.FieldType.ComboBox, null, "Min", "Max"));
                    Assert.Equal(-1, objective.MinMax);
                    // Cancel closes the dialog without starting a run.
                    dialog.DialogResult = DialogResult.Cancel;
                });
            }
        }
    }
}
