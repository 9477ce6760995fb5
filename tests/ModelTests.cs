using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml.Linq;

using DASY.Blocks;
using DASY.UI;
using DASY.UI.Controls;
using Xunit;

namespace DASY.Tests
{
    public class ModelTests
    {
        [Fact]
        public void ASavedModelReopensAsTheSameModel()
        {
            string file = Path.GetFullPath("saved.DASYModel");
            File.Delete(file);
            using (MainForm form = Ui.NewMainForm())
            {
                ModelView view = Ui.ActiveView(form);
                (ComponentBlock a, ComponentBlock _) = ModelViewTests.TwoWiredComponents(view);
                Ui.Drop(view, "Splitter", 200, 250);
                a.LeftParameters[0].Value = 3;
                a.LeftParameters[0].IsKnown = true;
                a.LeftParameters[0].HasLimits = true;
                a.LeftParameters[0].MaxValue = 10;
                view.Model.ParameterSets.Add(new ParametersValuesSet("set", view.Model.GetAllParameters()));

                Ui.Modal(() => Ui.Call(form, "saveAsToolStripMenuItem_Click", null, EventArgs.Empty), Ui.FileDialog(file));
                Assert.Equal("saved", form.GetActiveModel().Name);
                Assert.False(form.GetActiveModel().Modified);
                // A text that is not set is written as an empty element and read back as an empty text.
                Func<Model, string> xml = m => Regex.Replace(m.ToXml().ToString(), @"<(\w+)></\1>", "<$1 />");
                string saved = xml(view.Model);

                Ui.Call(form, "closeToolStripMenuItem_Click", null, EventArgs.Empty);
                Ui.Modal(() => Ui.Call(form, "openToolStripMenuItem_Click", null, EventArgs.Empty), Ui.FileDialog(file));
                Model opened = form.GetActiveModel();
                Assert.NotSame(view.Model, opened);
                Assert.Equal(saved, xml(opened));
                Assert.Equal("saved", opened.ModifiedName);

                // Save writes the changes of a reopened model to its own file.
                opened.Blocks.OfType<ComponentBlock>().First().LeftParameters[0].Value = 5;
                opened.Save();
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

                string error = Ui.Answer(DialogResult.OK, check.PerformClick).Single();
                Assert.StartsWith("Model check: parameters: Model is not fully defined.", error);
                Assert.EndsWith("y, x", error);

                block.LeftParameters[0].IsKnown = true;
                Assert.Equal(new[] { "Model check: Model is correct." }, Ui.Answer(DialogResult.OK, check.PerformClick));
            }
        }
    }
}
