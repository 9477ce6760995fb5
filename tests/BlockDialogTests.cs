/*
 * Drives the block edit dialogs of a main form through the Ui test helpers. Each test drops or
 * builds a block, opens its editor with Ui.Modal or Ui.Dialog, and inside the callback changes
 * controls or calls private handlers by name. After the dialog closes, it checks the block's
 * parameters, relations and connections and the model's Modified flag. Ui.Dialog returns a list of
 * strings that the tests compare with message texts, so a refused edit shows both in the event's
 * Cancel flag and in that list. Where a handler accepts a rename, the test writes the new text
 * into the list item itself.
 */
using System;
using System.Linq;
using System.Windows.Forms;

using DASY.Blocks;
using DASY.UI;
using DASY.UI.Blocks;
using DASY.UI.Controls;
using Xunit;

namespace DASY.Tests
{
    public class BlockDialogTests
    {
        [Fact]
        public void ComponentRelationsBecomeParametersThatAreArrangedInTheDialog()
        {
            using (MainForm form = Ui.NewMainForm())
            {
                // The block is created by dropping its type name on the active view at 100, 100,
                // and Edit opens the dialog that the callback receives.
                var block = (ComponentBlock)Ui.Drop(Ui.ActiveView(form), "Component", 100, 100);
                Ui.Modal(block.Edit, dialog =>
                {
                    ListView left = Ui.Get<ListView>(dialog, "leftParametersListView");
                    // Parameters that the relations no longer use leave both lists.
                    Ui.Get<TextBox>(dialog, "relationsTextBox").Text = "y = a*b + c*d";
                    Ui.Call(dialog, "ParseRelations");
                    // c and d are moved from the left list to the right one by hand, so the next
                    // parse must drop them from the right list too.
                    foreach (ListViewItem item in left.Items.Cast<ListViewItem>().Where(i => i.Text == "c" || i.Text == "d").ToList())
                    {
                        left.Items.Remove(item);
                        Ui.Get<ListView>(dialog, "rightParametersListView").Items.Add(item);
                    }
                    Ui.Get<TextBox>(dialog, "relationsTextBox").Text = "y = 2*x + 1";
                    Ui.Call(dialog, "ParseRelations");
                    Assert.Empty(Ui.Get<ListView>(dialog, "rightParametersListView").Items);
                    // After parsing y = 2*x + 1, both names stand in the left list, x first.
                    Assert.Equal(new[] { "x", "y" }, left.Items.Cast<ListViewItem>().Select(i => i.Text));
                    // Moving y to the right list makes it an output; sub-items 1 and 2 hold its
                    // units and description, as the checks after the dialog show.
                    ListViewItem y = left.Items[1];
                    left.Items.Remove(y);
                    Ui.Get<ListView>(dialog, "rightParametersListView").Items.Add(y);
                    y.SubItems[1].Text = "m";
                    y.SubItems[2].Text = "Height";
                    // Unchecking x keeps it as an input but leaves LeftParametersToShow empty.
                    left.Items[0].Checked = false;
                    Ui.Call(dialog, "okButton_Click", null, EventArgs.Empty);
                });

                Assert.Equal("x", block.LeftParameters.Single().Name);
                Assert.Empty(block.LeftParametersToShow);
                Parameter right = block.RightParameters.Single();
                Assert.Equal(new[] { "y", "m", "Height" }, new[] { right.Name, right.Units, right.Description });
                Assert.Equal(new[] { "y = 2*x + 1" }, block.Relations);
                // One relation gives exactly one entry in BlocksExpressions.
                Assert.Single(block.BlocksExpressions);
                Assert.True(form.GetActiveModel().Modified);

                // A name edited in place renames the parameter and its relations, and stays.
                Ui.Modal(block.Edit, dialog =>
                {
                    // The arguments name the edited item, column 0, a text-box field, and then the
                    // old name y and the new name h.
                    var rename = new AfterFieldEditEventArgs(Ui.Get<ListView>(dialog, "rightParametersListView").Items[0], 0, MyListView.FieldType.TextBox, null, "y", "h");
                    Ui.Call(dialog, "OnAfterFieldEdit", null, rename);
                    // The test calls the handler instead of editing the cell, so it writes the
                    // accepted name into the item itself before pressing OK.
                    rename.Item.Text = "h";
                    Ui.Call(dialog, "okButton_Click", null, EventArgs.Empty);
                });
                // Reopening and confirming without changes checks that the rename survives a fresh
                // parse of the stored relation and that the same Parameter object is kept.
                Ui.Modal(block.Edit, dialog => Ui.Call(dialog, "okButton_Click", null, EventArgs.Empty));
                Assert.Same(right, block.RightParameters.Single());
                Assert.Equal("h", right.Name);
                Assert.Equal(new[] { "h = 2*x + 1" }, block.Relations);
            }
        }

        [Fact]
        public void AWrongRelationOrADuplicateNameKeepsTheComponentDialogOpen()
        {
            using (MainForm form = Ui.NewMainForm())
            {
                // Builds a component from y = 2*x + 1 with y as its one output, so x is its input.
                ComponentBlock block = Ui.Component(Ui.ActiveView(form), 100, 100, "y = 2*x + 1", "y");
                var boxes = Ui.Dialog<ComponentBlockDialog>(block.Edit, dialog =>
                {
                    ListViewItem y = Ui.Get<ListView>(dialog, "rightParametersListView").Items[0];
                    // Renaming y to X is refused as a duplicate of the input x, so names clash
                    // regardless of case; this raises the first of the two messages.
                    var rename = new AfterFieldEditEventArgs(y, 0, MyListView.FieldType.TextBox, null, "y", "X");
                    Ui.Call(dialog, "OnAfterFieldEdit", null, rename);
                    Assert.True(rename.Cancel);

                    // An incomplete relation leaves DialogResult at None, which keeps the dialog
                    // open, and raises the second message; the test then cancels, so the block
                    // keeps its old relation.
                    Ui.Get<TextBox>(dialog, "relationsTextBox").Text = "y = 2*";
                    Ui.Call(dialog, "okButton_Click", null, EventArgs.Empty);
                    Assert.Equal(DialogResult.None, dialog.DialogResult);
                    dialog.DialogResult = DialogResult.Cancel;
                });
                Assert.Equal(2, boxes.Count);
                Assert.Equal("Duplicate parameter name", boxes[0]);
                Assert.Equal(new[] { "y = 2*x + 1" }, block.Relations);
            }
        }

        [Fact]
        public void ASplitterTakesANewNumberOfOutputsAndDropsTheWiresOfRemovedOnes()
        {
            using (MainForm form = Ui.NewMainForm())
            {
                ModelView view = Ui.ActiveView(form);
                var splitter = (SplitterBlock)Ui.Drop(view, "Splitter", 100, 100);
                // Sets the number of outputs through the dialog's property and closes it with OK.
                Action<int> outputs = n => Ui.Modal(splitter.Edit, dialog =>
                {
                    ((SplitterBlockDialog)dialog).NumberOfOutputs = n;
                    dialog.DialogResult = DialogResult.OK;
                });

                outputs(4);
                Assert.Equal(4, splitter.RightParameters.Count);
                view.Refresh();
                ComponentBlock block = Ui.Component(view, 300, 100, "z = u - 1", "z");
                // Wires splitter output index 2 to the component's only input.
                ModelViewTests.Wire(view, splitter, splitter.RightParameters[2], block.LeftParameters[0]);
                Connection connection = view.Model.Connections.Single();

                // A wire that ends at an output keeps its begin when that output is removed.
                ComponentBlock source = Ui.Component(view, 300, 250, "v = 2*w", "v");
                // Output index 3 is also removed when the count drops to 2.
                ModelViewTests.Wire(view, source, source.RightParameters[0], splitter.RightParameters[3]);
                Connection ending = view.Model.Connections.Last();

                // Going from 4 outputs to 2 removes indices 2 and 3: each wire loses only the end
                // that touched a removed output and keeps its other end.
                outputs(2);
                Assert.Equal(2, splitter.RightParameters.Count);
                Assert.Null(connection.BeginParameter);
                Assert.Same(block.LeftParameters[0], connection.EndParameter);
                Assert.Same(source.RightParameters[0], ending.BeginParameter);
                Assert.Null(ending.EndParameter);
            }
        }
    
        [Fact]
        public void InputAndOutputParametersAreAddedRenamedCheckedAndDeleted()
        {
            using (MainForm form = Ui.NewMainForm())
            {
                var input = (InputParametersBlock)Ui.Drop(Ui.ActiveView(form), "Input Parameters", 100, 100);
                var boxes = Ui.Dialog<InputParametersBlockDialog>(input.Edit, dialog =>
                {
                    ListView list = Ui.Get<ListView>(dialog, "parametersListView");
                    // Two adds give the rows the default names p1 and p2.
                    Ui.Call(dialog, "addToolStripMenuItem_Click", null, EventArgs.Empty);
                    Ui.Call(dialog, "addToolStripMenuItem_Click", null, EventArgs.Empty);
                    Assert.Equal(new[] { "p1", "p2" }, list.Items.Cast<ListViewItem>().Select(i => i.Text));
                    // Scrolling with no cell being edited leaves Enter and Escape to the dialog.
                    Ui.Call(list, "OnScroll");
                    Assert.Same(Ui.Get<Button>(dialog, "okButton"), dialog.AcceptButton);
                    // p1 clashes with the first row and 2p is refused as a wrong name, giving the
                    // two messages in that order; speed is accepted.
                    foreach (string name in new[] { "p1", "2p", "speed" })
                    {
                        var rename = new AfterFieldEditEventArgs(list.Items[1], 0, MyListView.FieldType.TextBox, null, "p2", name);
                        Ui.Call(dialog, "parametersListView_AfterFieldEdit", null, rename);
                        Assert.Equal(name != "speed", rename.Cancel);
                    }
                    // The test writes the accepted name and the units into the row itself before
                    // OK.
                    list.Items[1].Text = "speed";
                    list.Items[1].SubItems[1].Text = "m/s";
                    Ui.Call(dialog, "okButton_Click", null, EventArgs.Empty);
                });
                Assert.Equal(new[] { "Duplicate parameter name", "Wrong parameter name" }, boxes);
                Assert.Equal(new[] { "p1", "speed" }, input.RightParameters.Select(p => p.Name));
                Assert.Equal("m/s", input.RightParameters[1].Units);

                Parameter p1 = input.RightParameters[0];
                // Modified is cleared first, so the check after the dialog proves that the
                // deletion set it.
                form.GetActiveModel().Modified = false;
                Ui.Dialog<InputParametersBlockDialog>(input.Edit, dialog =>
                {
                    ListView list = Ui.Get<ListView>(dialog, "parametersListView");
                    list.Items[1].Selected = true;
                    // The second context menu item deletes the selected row, here speed, leaving
                    // p1 as the same Parameter object.
                    Ui.Get<ContextMenuStrip>(dialog, "contextMenuStrip").Items[1].PerformClick();
                    Ui.Call(dialog, "okButton_Click", null, EventArgs.Empty);
                });
                Assert.Same(p1, input.RightParameters.Single());
                Assert.True(form.GetActiveModel().Modified);

                var output = (OutputParametersBlock)Ui.Drop(Ui.ActiveView(form), "Output Parameters", 300, 100);
                Ui.Dialog<OutputParametersBlockDialog>(output.Edit, dialog =>
                {
                    ListView list = Ui.Get<ListView>(dialog, "parametersListView");
                    Ui.Call(dialog, "addToolStripMenuItem_Click", null, EventArgs.Empty);
                    Ui.Call(dialog, "addToolStripMenuItem_Click", null, EventArgs.Empty);
                    // Deleting the first of p1 and p2 leaves p2 with its name unchanged.
                    list.Items[0].Selected = true;
                    Ui.Get<ContextMenuStrip>(dialog, "contextMenuStrip").Items[1].PerformClick();
                    Ui.Call(dialog, "okButton_Click", null, EventArgs.Empty);
                });
                Assert.Equal("p2", output.LeftParameters.Single().Name);

                // Deleting the last parameter leaves the block without inputs and still marks the
                // model modified.
                form.GetActiveModel().Modified = false;
                Ui.Dialog<OutputParametersBlockDialog>(output.Edit, dialog =>
                {
                    Ui.Get<ListView>(dialog, "parametersListView").Items[0].Selected = true;
                    Ui.Get<ContextMenuStrip>(dialog, "contextMenuStrip").Items[1].PerformClick();
                    Ui.Call(dialog, "okButton_Click", null, EventArgs.Empty);
                });
                Assert.Empty(output.LeftParameters);
                Assert.True(form.GetActiveModel().Modified);
            }
        }
    }
}
