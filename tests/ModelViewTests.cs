/*
 * Drives the drawing surface of a model with simulated mouse and key events: dropping library
 * blocks, renaming, wiring ports, selecting, moving and deleting blocks, copying and pasting, and
 * grouping blocks into a submodel. Events go to the view's protected and private handlers by name,
 * so coordinates are view pixels, and each step relies on the selection or wire state the step
 * before it left. Two helpers build the fixture most facts share: two components at (100, 100) and
 * (300, 100), and a wire drawn by starting at one port and releasing over another.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

using DASY.Blocks;
using DASY.UI;
using DASY.UI.Controls;
using DASY.UI.Models;
using Xunit;

namespace DASY.Tests
{
    public class ModelViewTests
    {
        [Fact]
        public void EveryLibraryBlockCanBeDroppedOnTheModel()
        {
            using (MainForm form = Ui.NewMainForm())
            {
                ModelView view = Ui.ActiveView(form);
                // Each library entry is dropped at the same point, so blocks overlap; the checks
                // are on type, owner and placement, not on layout.
                foreach (string name in Global.StandartBlocks.Keys)
                {
                    Block block = Ui.Drop(view, name, 200, 150);
                    Assert.IsType(Global.StandartBlocks[name], block);
                    Assert.Same(view.Model, block.ParentModel);
                    // A drop at (200, 150) centres the block there: its location plus half its
                    // size must give back the drop point.
                    Assert.Equal(new Point(200, 150), block.Location + new Size(block.Size.Width / 2, block.Size.Height / 2));
                }
                // One block per library entry, so the library is expected to hold four blocks.
                Assert.Equal(4, view.Model.Blocks.Count);
                Assert.True(view.Model.Modified);
            }
        }

        [Fact]
        public void RenameRefusesAnEmptyNameAndRenamesTheBlock()
        {
            using (MainForm form = Ui.NewMainForm())
            {
                ModelView view = Ui.ActiveView(form);
                Block block = Ui.Drop(view, "Component", 100, 100);
                // Clearing the flag first means the final check proves that the rename itself
                // marks the model as changed.
                view.Model.Modified = false;
                // Pressing and releasing on the block selects it, so the block menu acts on it.
                Ui.Mouse(view, "OnMouseDown", 100, 100);
                Ui.Mouse(view, "OnMouseUp", 100, 100);
                var boxes = Ui.Dialog<RenameBlockDialog>(Ui.Get<ContextMenu>(view, "blockMenu").MenuItems[1].PerformClick, dialog =>
                {
                    // A name of only a space counts as empty: the result stays None, the dialog
                    // stays open and one message box is shown.
                    Ui.Get<TextBox>(dialog, "nameTextBox").Text = " ";
                    Ui.Call(dialog, "okButton_Click", null, EventArgs.Empty);
                    Assert.Equal(DialogResult.None, dialog.DialogResult);
                    Ui.Get<TextBox>(dialog, "nameTextBox").Text = "Gain";
                    Ui.Call(dialog, "okButton_Click", null, EventArgs.Empty);
                });
                Assert.Equal(new[] { "Empty block name" }, boxes);
                Assert.Equal("Gain", block.Name);
                Assert.True(view.Model.Modified);
            }
        }

        [Fact]
        public void PortsAreWiredWithCtrlAndEndsCanBeMovedBetweenPorts()
        {
            using (MainForm form = Ui.NewMainForm())
            {
                ModelView view = Ui.ActiveView(form);
                ComponentBlock a = Ui.Component(view, 100, 100, "y = 2*x + 1", "y");
                ComponentBlock b = Ui.Component(view, 300, 100, "z = u - 1", "z");
                Point y = a.GetPortPosition(a.RightParameters[0]);
                Point u = b.GetPortPosition(b.LeftParameters[0]);

                // Ctrl+press on a free port starts a wire; without Ctrl a free port does nothing.
                Ui.Call(view, "StartMovingPort", a, 0, false, false, y);
                Assert.Empty(view.Model.Connections);
                // The arguments are the block, the port index, whether the port is on the left,
                // whether Ctrl is held, and the port position; here it is port 0 on a's right
                // side, with Ctrl held.
                Ui.Call(view, "StartMovingPort", a, 0, false, true, y);
                Ui.Mouse(view, "OnMouseMove", u.X, u.Y);
                Ui.Mouse(view, "OnMouseUp", u.X, u.Y);
                Connection connection = view.Model.Connections.Single();
                Assert.Same(a.RightParameters[0], connection.BeginParameter);
                Assert.Same(b.LeftParameters[0], connection.EndParameter);

                // Grabbing the wired end and dropping it in empty space leaves it loose.
                Ui.Drag(view, u, new Point(250, 250));
                Assert.Null(connection.EndParameter);
                // The loose end stays where the mouse was released, as the last point of the wire.
                Assert.Equal(new Point(250, 250), new Point(connection.Points.Last().X, connection.Points.Last().Y));

                // The loose end dropped on a port is attached to it.
                Point x = a.GetPortPosition(a.LeftParameters[0]);
                // The loose end lands on a's own input, so a wire may run from a block's output
                // back to its own input.
                Ui.Drag(view, new Point(250, 250), x);
                Assert.Same(a.LeftParameters[0], connection.EndParameter);
            }
        }

        [Fact]
        public void BlocksAreSelectedMovedAndDeleted()
        {
            using (MainForm form = Ui.NewMainForm())
            {
                ModelView view = Ui.ActiveView(form);
                Block a = Ui.Drop(view, "Component", 100, 100);
                Block b = Ui.Drop(view, "Splitter", 300, 100);
                Point start = a.Location;

                // Pressing on the block centre and releasing 30 to the right and 20 down moves the
                // block by that same offset.
                Ui.Drag(view, new Point(100, 100), new Point(130, 120));
                Assert.Equal(start + new Size(30, 20), a.Location);

                // The arrow key nudges the still selected block by one pixel.
                Ui.Call(view, "OnKeyDown", new KeyEventArgs(Keys.Right));
                Assert.Equal(start + new Size(31, 20), a.Location);

                // A rubber band touching both blocks selects both; Delete asks first.
                Ui.Drag(view, new Point(5, 5), new Point(400, 130));
                Assert.Equal(new[] { "Delete blocks: Are you sure you want to delete 2 blocks?" },
                             Ui.Answer(DialogResult.No, () => Ui.Call(view, "OnKeyDown", new KeyEventArgs(Keys.Delete))));
                // No keeps both blocks.
                Assert.Equal(2, view.Model.Blocks.Count);
                Ui.Answer(DialogResult.Yes, () => Ui.Call(view, "OnKeyDown", new KeyEventArgs(Keys.Delete)));
                Assert.Empty(view.Model.Blocks);

                // A deleted block takes along only its own end of a wire, here one begun at its left port.
                ComponentBlock c = Ui.Component(view, 100, 100, "y = 2*x + 1", "y");
                ComponentBlock d = Ui.Component(view, 300, 100, "z = u - 1", "z");
                // The wire starts at c's left port and ends at d's right port, the reverse of the
                // usual direction.
                Wire(view, c, c.LeftParameters[0], d.RightParameters[0]);
                // A drag of zero length on c selects only c.
                Ui.Drag(view, new Point(100, 100), new Point(100, 100));
                Ui.Answer(DialogResult.Yes, () => Ui.Call(view, "OnKeyDown", new KeyEventArgs(Keys.Delete)));
                Connection wire = view.Model.Connections.Single();
                Assert.Null(wire.BeginParameter);
                Assert.Same(d.RightParameters[0], wire.EndParameter);

                // A rubber band drawn on a scrolled view selects the blocks under it.
                Ui.Drop(view, "Splitter", 2000, 1500);
                // Setting AutoScrollPosition takes positive values, so the view scrolls 200 pixels
                // to the right; the far splitter at (2000, 1500) makes the surface large enough to
                // scroll.
                view.AutoScrollPosition = new Point(200, 0);
                // Worked through: d's centre at (300, 100) on the model lies at (100, 100) in the
                // scrolled view, inside the band from (30, 30) to (100, 100), while the splitter
                // lies far outside it.
                Ui.Drag(view, new Point(30, 30), new Point(100, 100));
                Assert.Same(d, Ui.Get<System.Collections.Generic.List<Block>>(view, "selectedBlocks").Single());
            }
        }

        [Fact]
        public void CopiedBlocksArePastedTwiceAsIndependentWiredPairsThatReopenIntact()
        {
            string file = Path.GetFullPath("pasted.DASYModel");
            File.Delete(file);
            using (MainForm form = Ui.NewMainForm())
            {
                ModelView view = Ui.ActiveView(form);
                TwoWiredComponents(view);
                // Saving first gives the model a file, which the later Save writes to without a
                // file dialog.
                Ui.Modal(() => Ui.Call(form, "saveAsToolStripMenuItem_Click", null, EventArgs.Empty), Ui.FileDialog(file));

                Ui.Drag(view, new Point(5, 5), new Point(400, 130));
                Ui.Get<ContextMenu>(view, "blocksMenu").MenuItems[3].PerformClick();
                MenuItem paste = Ui.Get<ContextMenu>(view, "contextMenu").MenuItems[0];
                paste.PerformClick();
                Assert.True(view.Model.Modified);
                paste.PerformClick();
                // Blocks 0 and 1 are the originals, so block 4 is the first block of the second
                // pasted pair, and it keeps the copied relation.
                Assert.Equal("y = 2*x + 1", ((ComponentBlock)view.Model.Blocks[4]).Relations.Single());
                view.Model.Save();

                Ui.Call(form, "closeToolStripMenuItem_Click", null, EventArgs.Empty);
                Ui.Modal(() => Ui.Call(form, "openToolStripMenuItem_Click", null, EventArgs.Empty), Ui.FileDialog(file));
                Model opened = form.GetActiveModel();
                // Three pairs of components give six blocks and, at two parameters each, twelve
                // parameters, all with distinct identifiers after reopening.
                Assert.Equal(6, opened.Blocks.Select(blk => blk.UID).Distinct().Count());
                Assert.Equal(12, opened.GetAllParameters().Select(p => p.UID).Distinct().Count());
                // Each wire joins the two blocks of its own pair, so pasting does not wire copies
                // to the originals.
                Assert.Equal(new[] { "0-1", "2-3", "4-5" }, opened.Connections.Select(c => opened.Blocks.IndexOf(c.BeginBlock) + "-" + opened.Blocks.IndexOf(c.EndBlock)));
                // The end of each wire is the first left port of its end block, as in the original
                // y-to-u wire.
                Assert.All(opened.Connections, c => Assert.Same(c.EndBlock.LeftParameters[0], c.EndParameter));
            }
        }

        [Fact]
        public void SelectedBlocksBecomeASubmodelThatOpensInItsOwnTabAndSavesAsACopy()
        {
            string file = Path.GetFullPath("submodel.DASYModel");
            using (MainForm form = Ui.NewMainForm())
            {
                ModelView view = Ui.ActiveView(form);
                (ComponentBlock a, ComponentBlock b) = TwoWiredComponents(view);

                Ui.Drag(view, new Point(5, 5), new Point(400, 130));
                // Item 0 of the multi-block menu replaces the selection with a single submodel
                // block.
                Ui.Get<ContextMenu>(view, "blocksMenu").MenuItems[0].PerformClick();
                view.Refresh();
                var submodelBlock = (SubmodelBlock)view.Model.Blocks.Single();
                // The submodel holds both components with their parameters x, y and u, z, followed
                // by further blocks whose parameters are x and z.
                Assert.Equal(new[] { "x", "y", "u", "z", "x", "z" }, submodelBlock.Model.Blocks.SelectMany(blk => blk.Parameters).Select(p => p.Name));

                Point centre = submodelBlock.Location + new Size(submodelBlock.Size.Width / 2, submodelBlock.Size.Height / 2);
                Ui.Mouse(view, "OnMouseDown", centre.X, centre.Y);
                Ui.Mouse(view, "OnMouseUp", centre.X, centre.Y);
                // Double-clicking the selected submodel block makes its inner model the active
                // one, in a tab named after the parent path.
                Ui.Mouse(view, "OnMouseDoubleClick", centre.X, centre.Y, MouseButtons.Left, 2);
                Assert.Same(submodelBlock.Model, form.GetActiveModel());
                Assert.Equal(@"Model\Submodel", Ui.Get<TabControl>(form, "modelsTabControl").SelectedTab.Text);

                // A submodel holding a wire with a loose end is copied and pasted with its wires.
                Ui.Drag(Ui.ActiveView(form), a.GetPortPosition(a.LeftParameters[0]), new Point(20, 300));
                // In the parent view the submodel block is still selected; item 4 of the block
                // menu and then a paste add a copy of it as the last block.
                Ui.Get<ContextMenu>(view, "blockMenu").MenuItems[4].PerformClick();
                Ui.Get<ContextMenu>(view, "contextMenu").MenuItems[0].PerformClick();
                var pasted = (SubmodelBlock)view.Model.Blocks.Last();
                Assert.NotSame(submodelBlock, pasted);
                // Inner wires keep their order, and a missing end shows as an empty name, as in
                // "x-".
                Assert.Equal(new[] { "y-u", "x-", "z-z" }, pasted.Model.Connections.Select(c => c.BeginParameter?.Name + "-" + c.EndParameter?.Name));

                File.Delete(file);
                Ui.Modal(() => Ui.Call(form, "saveAsToolStripMenuItem_Click", null, EventArgs.Empty), Ui.FileDialog(file));
                // Save As on the submodel tab adds a third tab, holding the saved model, beside
                // the parent and the submodel.
                Assert.Equal(3, Ui.Get<TabControl>(form, "modelsTabControl").TabCount);
                Assert.Equal("submodel", form.GetActiveModel().Name);
                Assert.Equal(submodelBlock.Model.Blocks.Count, form.GetActiveModel().Blocks.Count);
                // The saved model has as many blocks as the submodel but its own identifier.
                Assert.NotEqual(submodelBlock.Model.UID, form.GetActiveModel().UID);
            }
        }

        /// <summary>Components y = 2*x + 1 and z = u - 1, with y wired to u.</summary>
        internal static (ComponentBlock, ComponentBlock) TwoWiredComponents(ModelView view)
        {
            ComponentBlock a = Ui.Component(view, 100, 100, "y = 2*x + 1", "y");
            ComponentBlock b = Ui.Component(view, 300, 100, "z = u - 1", "z");
            Wire(view, a, a.RightParameters[0], b.LeftParameters[0]);
            return (a, b);
        }

        internal static void Wire(ModelView view, Block from, Parameter begin, Parameter end)
        {
            Point target = view.Model.Blocks.Single(b => b.Parameters.Contains(end)).GetPortPosition(end);
            bool left = from.LeftParameters.Contains(begin);
            Ui.Call(view, "StartMovingPort", from, left ? from.LeftParameters.IndexOf(begin) : from.RightParameters.IndexOf(begin), left, true, from.GetPortPosition(begin));
            Ui.Mouse(view, "OnMouseMove", target.X, target.Y);
            Ui.Mouse(view, "OnMouseUp", target.X, target.Y);
        }
    }
}
