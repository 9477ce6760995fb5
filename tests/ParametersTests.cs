using System;
using System.Linq;
using System.Windows.Forms;

using DASY.Blocks;
using DASY.UI;
using DASY.UI.Controls;
using Xunit;

namespace DASY.Tests
{
    public class ParametersTests
    {
        [Fact]
        public void ValuesSetsAreCreatedRenamedLoadedSavedAndDeleted()
        {
            using (MainForm form = Ui.NewMainForm())
            {
                ComponentBlock block = Ui.Component(Ui.ActiveView(form), 100, 100, "y = 2*x + 1", "y");
                Parameter x = block.LeftParameters[0];
                Model model = form.GetActiveModel();
                ToolStripMenuItem sets = Ui.Get<ToolStripMenuItem>(form, "parametersValuesSetsToolStripMenuItem");
                Action<Action<Form>> dialog = handler => Ui.Modal(sets.PerformClick, handler);

                x.Value = 3;
                dialog(d =>
                {
                    Ui.Call(d, "newToolStripMenuItem_Click", null, EventArgs.Empty);
                    ListViewItem item = Ui.Get<ListView>(d, "setsListView").Items[0];
                    var bad = new AfterFieldEditEventArgs(item, 0, MyListView.FieldType.TextBox, null, "set", "a-b");
                    Ui.Answer(DialogResult.OK, () => Ui.Call(d, "setsListView_AfterFieldEdit", null, bad));
                    Assert.True(bad.Cancel);
                    Ui.Call(d, "setsListView_AfterFieldEdit", null, new AfterFieldEditEventArgs(item, 0, MyListView.FieldType.TextBox, null, "set", "Base case"));
                    d.DialogResult = DialogResult.Cancel;
                });
                ParametersValuesSet set = model.ParameterSets.Single();
                Assert.Equal("Base case", set.Name);

                x.Value = 5;
                dialog(d =>
                {
                    Ui.Get<ListView>(d, "setsListView").Items[0].Selected = true;
                    Ui.Get<Button>(d, "loadButton").PerformClick();
                });
                Assert.Equal(3, x.Value);

                x.Value = 7;
                dialog(d =>
                {
                    Ui.Get<ListView>(d, "setsListView").Items[0].Selected = true;
                    Ui.Get<Button>(d, "saveButton").PerformClick();
                });
                Assert.Equal(7, set.Parameters[x.UID]);

                dialog(d =>
                {
                    Ui.Get<ListView>(d, "setsListView").Items[0].Selected = true;
                    Ui.Answer(DialogResult.Yes, () => Ui.Call(d, "deleteToolStripMenuItem_Click", null, EventArgs.Empty));
                    d.DialogResult = DialogResult.Cancel;
                });
                Assert.Empty(model.ParameterSets);
            }
        }
    }
}
