/*
 * Tests the main window's parameter list, the limits dialog and the values-sets dialog. Each test
 * builds a new main window holding one component with the relation "y = 2*x + 1", where y goes to
 * the right list and x stays on the left. The Ui helpers reach private handlers and controls by
 * reflection. They answer the modal windows that these handlers open from a timer, so each test
 * runs without a user.
 */
using System;
using System.Linq;
using System.Windows.Forms;

using DASY.Blocks;
using DASY.UI;
using DASY.UI.Controls;
using DASY.UI.Parameters;
using Xunit;

namespace DASY.Tests
{
    public class ParametersTests
    {
        [Fact]
        public void TheParameterListSetsValuesKnownFlagsAndLimitsAndShowsTheSolution()
        {
            using (MainForm form = Ui.NewMainForm())
            {
                ComponentBlock block = Ui.Component(Ui.ActiveView(form), 100, 100, "y = 2*x + 1", "y");
                Parameter x = block.LeftParameters[0];
                ListView list = Ui.Get<ListView>(form, "parametersListView");
                Func<string, ListViewItem> row = name => list.Items.Cast<ListViewItem>().Single(i => i.Text == name);
                // The x row has five columns: name, owning component (its text starts with
                // "Component" and is reduced to "Component 1" here), value "0", and two empty
                // columns; column 4 later shows the limits.
                Assert.Equal(new[] { "x", "Component 1", "0", "", "" }, row("x").SubItems.Cast<ListViewItem.ListViewSubItem>().Select(c => c.Text).Select(t => t.StartsWith("Component") ? "Component 1" : t));

                // Cleared first, so the assert below proves that ticking the box is what marks the
                // model modified.
                form.GetActiveModel().Modified = false;
                row("x").Checked = true;
                Assert.True(x.IsKnown);
                Assert.True(form.GetActiveModel().Modified);

                // Simulates finishing an edit of column 2 (the value) from "0" to "3"; the handler
                // is called directly because no real edit box is open.
                var edit = new AfterFieldEditEventArgs(row("x"), 2, MyListView.FieldType.TextBox, null, "0", "3");
                Ui.Call(form, "parametersListView_AfterFieldEdit", null, edit);
                Assert.Equal(3, x.Value);

                // Starting an edit of column 4 opens the limits dialog instead of an edit box; the
                // handler fills it in and presses OK.
                Ui.Dialog<SetParameterLimitsDialog>(
                    () => Ui.Call(form, "parametersListView_BeforeFieldEdit", null, new BeforeFieldEditEventArgs(row("x"), 4)),
                    dialog =>
                    {
                        dialog.HasLimits = true;
                        Ui.Get<TextBox>(dialog, "maxTextBox").Text = "10";
                        Ui.Call(dialog, "okButton_Click", null, EventArgs.Empty);
                    });
                // Only the maximum was typed, yet the minimum comes out as 0.
                Assert.Equal(new[] { 0, 10.0 }, new[] { x.MinValue, x.MaxValue });
                Assert.True(x.HasLimits);
                Assert.Equal("[0; 10]", row("x").SubItems[4].Text);

                // Every message box that Solve shows is answered No.
                Ui.Answer(DialogResult.No, Ui.Get<ToolStripMenuItem>(form, "solveToolStripMenuItem").PerformClick);
                // With x known and equal to 3, the solver finds y = 2*3 + 1 = 7, and the list
                // shows it.
                Assert.Equal("7", row("y").SubItems[2].Text);
            }
        }

        [Fact]
        public void AValueThatIsNotANumberAndWrongLimitsAreRefused()
        {
            using (MainForm form = Ui.NewMainForm())
            {
                Parameter x = Ui.Component(Ui.ActiveView(form), 100, 100, "y = 2*x + 1", "y").LeftParameters[0];
                // Set before the row is read, so the refused edit can be checked against a known
                // old value.
                x.Value = 5;
                MyListView list = Ui.Get<MyListView>(form, "parametersListView");
                ListViewItem item = list.Items.Cast<ListViewItem>().Single(i => i.Text == "x");

                var edit = new AfterFieldEditEventArgs(item, 2, MyListView.FieldType.TextBox, null, "5", "abc");
                // Ui.Answer returns each box as "title: text"; exactly one box is expected.
                Assert.Equal(new[] { "Wrong format: Parameter value must be a number." }, Ui.Answer(DialogResult.OK, () => Ui.Call(form, "parametersListView_AfterFieldEdit", null, edit)));
                // Cancel tells the list to keep the old text, and the parameter also keeps 5.
                Assert.True(edit.Cancel);
                Assert.Equal(5, x.Value);

                var boxes = Ui.Dialog<SetParameterLimitsDialog>(
                    () => Ui.Call(form, "parametersListView_BeforeFieldEdit", null, new BeforeFieldEditEventArgs(item, 4)),
                    dialog =>
                    {
                        dialog.HasLimits = true;
                        // Three pairs are tried in turn: a minimum that is not a number, a minimum
                        // above the maximum, and 0 to 1 while x holds 5.
                        foreach (string[] limits in new[] { new[] { "a", "1" }, new[] { "2", "1" }, new[] { "0", "1" } })
                        {
                            Ui.Get<TextBox>(dialog, "minTextBox").Text = limits[0];
                            Ui.Get<TextBox>(dialog, "maxTextBox").Text = limits[1];
                            Ui.Call(dialog, "okButton_Click", null, EventArgs.Empty);
                            // Each refusal leaves the dialog open, and the message box it raises
                            // is answered OK by Ui.Dialog.
                            Assert.Equal(DialogResult.None, dialog.DialogResult);
                        }
                        // Closing with Cancel discards the limits, so x still has none.
                        dialog.DialogResult = DialogResult.Cancel;
                    });
                Assert.Equal(new[] { "Min value", "Max value", "Max value" }, boxes);
                Assert.False(x.HasLimits);

                // A double click on a row leaves its check box as it was, as on Windows.
                item = list.Items.Cast<ListViewItem>().Single(i => i.Text == "x");
                // A mouse-down with a click count of 2 is a double click; a check change made
                // during it is undone.
                Ui.Call(list, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 2, 0, 0, 0));
                item.Checked = true;
                Assert.False(item.Checked);
                // After a single-click mouse-up, checking works again and makes x known.
                Ui.Call(list, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
                item.Checked = true;
                Assert.True(x.IsKnown);
            }
        }

        [Fact]
        public void ValuesSetsAreCreatedRenamedLoadedSavedAndDeleted()
        {
            using (MainForm form = Ui.NewMainForm())
            {
                ComponentBlock block = Ui.Component(Ui.ActiveView(form), 100, 100, "y = 2*x + 1", "y");
                Parameter x = block.LeftParameters[0];
                Model model = form.GetActiveModel();
                ToolStripMenuItem sets = Ui.Get<ToolStripMenuItem>(form, "parametersValuesSetsToolStripMenuItem");
                // Every change the dialog makes marks the model modified.
                Action<Action<Form>> dialog = handler =>
                {
                    // Reset before each opening, so every call checks that this dialog's own
                    // action marked the model.
                    model.Modified = false;
                    Ui.Modal(sets.PerformClick, handler);
                    Assert.True(model.Modified);
                };

                // The new set captures the current values, so it stores x = 3.
                x.Value = 3;
                dialog(d =>
                {
                    Ui.Call(d, "newToolStripMenuItem_Click", null, EventArgs.Empty);
                    Assert.True(model.Modified);
                    // Reset again, so the model's modified state at the end reflects the rename.
                    model.Modified = false;
                    ListViewItem item = Ui.Get<ListView>(d, "setsListView").Items[0];
                    // The name "a-b" is refused: a message box is answered OK and the edit is
                    // cancelled.
                    var bad = new AfterFieldEditEventArgs(item, 0, MyListView.FieldType.TextBox, null, "set", "a-b");
                    Ui.Answer(DialogResult.OK, () => Ui.Call(d, "setsListView_AfterFieldEdit", null, bad));
                    Assert.True(bad.Cancel);
                    Ui.Call(d, "setsListView_AfterFieldEdit", null, new AfterFieldEditEventArgs(item, 0, MyListView.FieldType.TextBox, null, "set", "Base case"));
                    // Closing with Cancel still keeps the new, renamed set.
                    d.DialogResult = DialogResult.Cancel;
                });
                ParametersValuesSet set = model.ParameterSets.Single();
                Assert.Equal("Base case", set.Name);

                // Changed so that loading the set visibly brings x back to 3.
                x.Value = 5;
                dialog(d =>
                {
                    Ui.Get<ListView>(d, "setsListView").Items[0].Selected = true;
                    Ui.Get<Button>(d, "loadButton").PerformClick();
                });
                Assert.Equal(3, x.Value);

                // Saving into the selected set replaces its stored value, which is looked up by
                // the parameter's UID.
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
                    // Deleting asks for confirmation, answered Yes.
                    Ui.Answer(DialogResult.Yes, () => Ui.Call(d, "deleteToolStripMenuItem_Click", null, EventArgs.Empty));
                    d.DialogResult = DialogResult.Cancel;
                });
                Assert.Empty(model.ParameterSets);
            }
        }
    }
}
