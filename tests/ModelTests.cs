/*
 * Checks that a model survives saving and reopening, that the model check reports undefined,
 * conflicting or unsolvable parameters, and that numbers are read the same under a culture with a
 * decimal comma. Each fact drives a fresh main form, reaching menu handlers and dialog buttons by
 * their designer names and answering the modal windows the code raises. The culture fact changes
 * the thread culture and restores it in a finally block, so later facts run under the original
 * culture.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;

using DASY.Blocks;
using DASY.Optimization.GeneticAlgorithm;
using DASY.UI;
using DASY.UI.Blocks;
using DASY.UI.Controls;
using DASY.UI.Parameters;
using Xunit;

namespace DASY.Tests
{
    public class ModelTests
    {
        [Fact]
        public void ASavedModelReopensAsTheSameModel()
        {
            // A full path is used because the file is opened again later; deleting it first keeps
            // a file from an earlier run out of the result.
            string file = Path.GetFullPath("saved.DASYModel");
            File.Delete(file);
            using (MainForm form = Ui.NewMainForm())
            {
                ModelView view = Ui.ActiveView(form);
                (ComponentBlock a, ComponentBlock _) = ModelViewTests.TwoWiredComponents(view);
                // The extra splitter, the limits and a parameter set give the saved file more than
                // the default content to round-trip.
                Ui.Drop(view, "Splitter", 200, 250);
                a.LeftParameters[0].Value = 3;
                a.LeftParameters[0].IsKnown = true;
                a.LeftParameters[0].HasLimits = true;
                a.LeftParameters[0].MaxValue = 10;
                view.Model.ParameterSets.Add(new ParametersValuesSet("set", view.Model.GetAllParameters()));

                Ui.Modal(() => Ui.Call(form, "saveAsToolStripMenuItem_Click", null, EventArgs.Empty), Ui.FileDialog(file));
                // The model takes its name from the file name without the extension, and saving
                // clears the changed flag.
                Assert.Equal("saved", form.GetActiveModel().Name);
                Assert.False(form.GetActiveModel().Modified);
                // A text that is not set is written as an empty element and read back as an empty text.
                Func<Model, string> xml = m => Regex.Replace(m.ToXml().ToString(), @"<(\w+)></\1>", "<$1 />");
                string saved = xml(view.Model);

                // Closing needs no answer here because the model was just saved.
                Ui.Call(form, "closeToolStripMenuItem_Click", null, EventArgs.Empty);
                Ui.Modal(() => Ui.Call(form, "openToolStripMenuItem_Click", null, EventArgs.Empty), Ui.FileDialog(file));
                Model opened = form.GetActiveModel();
                Assert.NotSame(view.Model, opened);
                Assert.Equal(saved, xml(opened));
                // ModifiedName carries no trailing star, since the reopened model is unchanged.
                Assert.Equal("saved", opened.ModifiedName);

                // Save writes the changes of a reopened model to its own file.
                opened.Blocks.OfType<ComponentBlock>().First().LeftParameters[0].Value = 5;
                opened.Save();
                // The first Value element in the file belongs to the changed parameter, which
                // shows Save wrote to the file the model was opened from.
                Assert.Equal("5", XDocument.Load(file).Descendants("Value").First().Value);
            }
        }

        [Fact]
        public void CheckNamesTheUndefinedParametersOrReportsACorrectModel()
        {
            using (MainForm form = Ui.NewMainForm())
            {
                ComponentBlock block = Ui.Component(Ui.ActiveView(form), 100, 100, "y = 2*x + 1", "y");
                ToolStripMenuItem check = Ui.Get<ToolStripMenuItem>(form, "checkToolStripMenuItem");

                // With neither y nor x known, a single error is expected, listing the undefined
                // parameters after the message, y before x.
                string error = Ui.Answer(DialogResult.OK, check.PerformClick).Single();
                Assert.StartsWith("Model check: parameters: Model is not fully defined.", error);
                Assert.EndsWith("y, x", error);

                // Knowing x lets the relation give y, so nothing is left undefined.
                block.LeftParameters[0].IsKnown = true;
                Assert.Equal(new[] { "Model check: Model is correct." }, Ui.Answer(DialogResult.OK, check.PerformClick));
            }
        }

        [Fact]
        public void CheckFollowsKnownParametersThroughRelationsAndWires()
        {
            using (MainForm form = Ui.NewMainForm())
            {
                ToolStripMenuItem check = Ui.Get<ToolStripMenuItem>(form, "checkToolStripMenuItem");
                ModelView view = Ui.ActiveView(form);
                // x is known only once z, the other unknown of the first relation, is known from w.
                ComponentBlock block = Ui.Component(view, 100, 100, "y = x + z\nz = 2*w", "y");
                // Worked through: a known w gives z = 2*w, and then known y and z give x = y - z.
                block.Parameters.Where(p => p.Name == "y" || p.Name == "w").ToList().ForEach(p => p.IsKnown = true);
                Assert.Equal(new[] { "Model check: Model is correct." }, Ui.Answer(DialogResult.OK, check.PerformClick));

                // A known input parameter defines the component input wired to it.
                Ui.Get<ToolStripMenuItem>(form, "newToolStripMenuItem").PerformClick();
                view = Ui.ActiveView(form);
                // The dialog adds one parameter, which the check message later names p1.
                var input = (InputParametersBlock)Ui.Drop(view, "Input Parameters", 100, 100);
                Ui.Dialog<InputParametersBlockDialog>(input.Edit, dialog =>
                {
                    Ui.Call(dialog, "addToolStripMenuItem_Click", null, EventArgs.Empty);
                    Ui.Call(dialog, "okButton_Click", null, EventArgs.Empty);
                });
                view.Refresh();
                block = Ui.Component(view, 300, 100, "y = 2*x + 1", "y");
                ModelViewTests.Wire(view, input, input.RightParameters[0], block.LeftParameters[0]);
                // The known p1 flows over the wire into x, and y = 2*x + 1 then gives y.
                input.RightParameters[0].IsKnown = true;
                Assert.Equal(new[] { "Model check: Model is correct." }, Ui.Answer(DialogResult.OK, check.PerformClick));

                // A known y defines x as well, which the known input parameter can not be.
                block.RightParameters[0].IsKnown = true;
                // Known p1 and known y both fix x, and the error names the known input as the
                // parameter that would have to be dependent.
                Assert.StartsWith("Dependent parameters: Known parameter \"p1\" can not be dependent.", Ui.Answer(DialogResult.OK, check.PerformClick).First());

                // A component whose relations can not be simplified any more is reported.
                block.RightParameters[0].IsKnown = false;
                block = Ui.Component(view, 300, 300, "w = asin(q)", "w");
                block.LeftParameters[0].IsKnown = true;
                // The edit replaces the single relation with two, fixing q at 5, which lies
                // outside the range from -1 to 1 where asin has a real value.
                Ui.Modal(block.Edit, dialog =>
                {
                    Ui.Get<TextBox>(dialog, "relationsTextBox").Lines = new[] { "w = asin(q)", "q = 5" };
                    Ui.Call(dialog, "okButton_Click", null, EventArgs.Empty);
                });
                block.LeftParameters[0].IsKnown = false;
                Assert.StartsWith("Function simplification (asin): ", Ui.Answer(DialogResult.OK, check.PerformClick).First());
            }
        }

        [Fact]
        public void NumbersAreReadTheSameWhereTheDecimalSeparatorIsAComma()
        {
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // Under de-DE the comma is the decimal separator; the assertions show that "0.25" and
            // "10.5" are still read with the dot as the separator.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                using (MainForm form = Ui.NewMainForm())
                {
                    Parameter x = Ui.Component(Ui.ActiveView(form), 100, 100, "y = 2*x + 1", "y").LeftParameters[0];
                    x.Value = 0.5;
                    ListViewItem row = Ui.Get<ListView>(form, "parametersListView").Items.Cast<ListViewItem>().Single(i => i.Text == "x");
                    // Column 4 of the parameters list is the one whose edit opens the limits
                    // dialog.
                    Ui.Dialog<SetParameterLimitsDialog>(
                        () => Ui.Call(form, "parametersListView_BeforeFieldEdit", null, new BeforeFieldEditEventArgs(row, 4)),
                        dialog =>
                        {
                            dialog.HasLimits = true;
                            Ui.Get<TextBox>(dialog, "minTextBox").Text = "0.25";
                            Ui.Get<TextBox>(dialog, "maxTextBox").Text = "10.5";
                            Ui.Call(dialog, "okButton_Click", null, EventArgs.Empty);
                            Assert.Equal(DialogResult.OK, dialog.DialogResult);
                        });
                    Assert.Equal(new[] { 0.25, 10.5 }, new[] { x.MinValue, x.MaxValue });

                    // Writing the model to XML and reading it back checks that 0.5, 0.25 and 10.5
                    // also survive the file format under this culture.
                    Parameter read = Model.CreateFromXml(form.GetActiveModel().ToXml(), null).GetAllParameters().Single(p => p.Name == "x");
                    Assert.Equal(new[] { 0.5, 0.25, 10.5 }, new[] { read.Value, read.MinValue, read.MaxValue });

                    bool optionsAreRight = false;
                    // The options of a fresh SPEA2Plus are expected to pass their check without
                    // any message box.
                    Assert.Empty(Ui.Answer(DialogResult.OK, () => optionsAreRight = new SPEA2Plus().CheckOptions()));
                    Assert.True(optionsAreRight);
                }
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }
    }
}
