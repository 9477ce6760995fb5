/*
 * Shows a model's blocks and the wires between them, and turns mouse, keyboard, drag-and-drop and
 * context-menu input into edits of that model. Mouse-down decides which gesture starts (dragging a
 * port's wire end, moving selected blocks, moving a loose wire end or a wire segment, or drawing a
 * selection rectangle) and records it in shared fields. Mouse-move advances that gesture, and
 * mouse-up finishes it and resets those fields. Positions are kept in model space and drawn in
 * client space by adding AutoScrollPosition, so hit tests subtract it first. The selected block
 * and connection lists drive copy, delete, arrow-key nudging, editing and the submodel command.
 */
namespace DASY.UI.Controls
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Globalization;
    using System.Linq;
    using System.Windows.Forms;
    using System.Xml.Linq;
    using DASY.Blocks;
    using DASY.UI.Blocks;
    using DASY.UI.Models;

    /// <summary>
    /// Scrolling comes from Panel's AutoScroll; the scrollable extent is recomputed from block
    /// bounds on every paint by UpdateSize.
    /// </summary>
    internal sealed class ModelView : Panel
    {
        /// <summary>
        /// Pixel radius for picking a loose wire end or a wire segment; it is also the half-height
        /// of the arrowheads drawn at wire ends.
        /// </summary>
        private const int ConnectionCatchDistance = 5;
        /// <summary>
        /// Pen width for wires, also used as the horizontal offset of arrowheads that point right.
        /// </summary>
        private const int ConnectionWidth = 1;
        /// <summary>
        /// Extra space added past the farthest block edge when the scrollable size is computed.
        /// </summary>
        private const int InnerPadding = 10;
        private readonly Brush connectionBrush;
        private readonly Pen connectionPen;
        /// <summary>
        /// The model being shown and edited; the constructor rejects null, so it is never null
        /// afterwards.
        /// </summary>
        private readonly Model model;
        /// <summary>
        /// Blocks drawn highlighted; the list feeds copy, delete, nudging, editing and the submodel
        /// command.
        /// </summary>
        private readonly List<Block> selectedBlocks = new List<Block>();
        /// <summary>
        /// Wires that travel with the selected blocks; StopSelectingBlocks fills it only with wires
        /// whose both ends sit on selected blocks.
        /// </summary>
        private readonly List<Connection> selectedConnections = new List<Connection>();
        private readonly Brush selectingBlocksBrush;
        private readonly Pen selectingBlocksPen;
        /// <summary>
        /// Wire under the cursor at the last right-click outside a selection; DeleteConnection
        /// removes it.
        /// </summary>
        private Connection activeConnection;
        private ContextMenu blockMenu;
        private ContextMenu blocksMenu;
        private ContextMenu connectionMenu;
        private ContextMenu contextMenu;
        /// <summary>
        /// True from a mouse-down on a block body until mouse-up, while selected blocks follow the
        /// cursor.
        /// </summary>
        private bool movingBlocks;
        /// <summary>
        /// Wire being dragged by one loose end or by one segment; null when no wire gesture is
        /// running.
        /// </summary>
        private Connection movingConnection;
        /// <summary>
        /// True when the dragged loose point is the wire's last point, so a drop on a port calls
        /// SetEnd; false means SetBegin.
        /// </summary>
        private bool movingConnectionEnd;
        /// <summary>
        /// One element is a single loose end point; two are the end points of a dragged segment.
        /// They are the wire's own point objects, so changing them moves the wire.
        /// </summary>
        private ConnectionPoint[] movingPoints;
        /// <summary>
        /// Client position at which the last move step was applied; each step uses the distance
        /// from here to the cursor.
        /// </summary>
        private Point movingStartPosition;
        private bool selectingBlocks;
        /// <summary>
        /// Origin is the mouse-down point in client coordinates; width and height go negative when
        /// the drag runs up or left.
        /// </summary>
        private Rectangle selectingBlocksRect;

        /// <summary>
        /// Builds the drawing tools and menus once; the menu handlers read the selection when
        /// clicked.
        /// </summary>
        public ModelView(Model model)
        {
            if (model == null)
                throw new ArgumentNullException("model");
            this.model = model;
            // The panel must take focus to get key events; OnMouseDown calls Focus for this.
            SetStyle(ControlStyles.Selectable, true);
            TabStop = true;
            // Lets library blocks be dropped onto the model, handled in OnDragOver and OnDragDrop.
            AllowDrop = true;
            BackColor = Color.White;
            AutoScroll = true;
            AutoScrollMargin = new Size(20, 20);
            connectionPen = new Pen(Color.Black, ConnectionWidth);
            connectionBrush = new SolidBrush(Color.Black);
            // The outline is opaque and the fill below uses the same color at alpha 100, so blocks
            // under the selection rectangle stay visible.
            selectingBlocksPen = new Pen(Color.FromArgb(255, 51, 153, 255));
            selectingBlocksBrush = new SolidBrush(Color.FromArgb(100, 51, 153, 255));
            CreateContextMenus();
        }

        public Model Model
        {
            get { return model; }
        }

        protected override CreateParams CreateParams
        {
            get
            {
                // The base window parameters are returned with one more extended style bit set.
                var cp = base.CreateParams;
                cp.ExStyle |= 0x02000000;
                return cp;
            }
        }

        /// <summary>
        /// Does nothing with an empty selection; the selected wires go along, and CopyBlocks leaves
        /// unattached any wire end that is not on a selected block.
        /// </summary>
        public void Copy()
        {
            if (selectedBlocks.Count == 0)
                return;
            CopyBlocks(selectedBlocks, selectedConnections).CopyToClipboard();
        }

        /// <summary>Copies blocks, with new UIDs, and the connections between them.</summary>
        private static ClipboardData CopyBlocks(List<Block> blocks, IEnumerable<Connection> connections)
        {
            // Copies keep the same order as blocks. This lets a connection copy find its
            // endpoints by index: block i's parameter j maps to copy i's parameter j.
            var blocksCopies = (from b in blocks
                                select b.Copy()).ToList();
            // One copy is made for each wire passed in, even when both its ends fall outside the
            // blocks.
            var connectionsCopies = new List<Connection>();
            foreach (var connection in connections)
            {
                var connectionCopy = new Connection();
                // An endpoint whose block or parameter is not among the blocks stays unattached in
                // the copy.
                if (connection.BeginBlock != null)
                {
                    // IndexOf gives -1 when the begin block is not in the list, which leaves the
                    // copy's begin unset.
                    var beginBlockIndex = blocks.IndexOf(connection.BeginBlock);
                    if (beginBlockIndex != -1)
                    {
                        var beginParameterIndex = blocks[beginBlockIndex].Parameters.IndexOf(connection.BeginParameter);
                        if (beginParameterIndex != -1)
                            connectionCopy.SetBegin(blocksCopies[beginBlockIndex].Parameters[beginParameterIndex],
                                                       blocksCopies[beginBlockIndex]);
                    }
                }
                if (connection.EndBlock != null)
                {
                    var endBlockIndex = blocks.IndexOf(connection.EndBlock);
                    if (endBlockIndex != -1)
                    {
                        var endParameterIndex = blocks[endBlockIndex].Parameters.IndexOf(connection.EndParameter);
                        if (endParameterIndex != -1)
                            connectionCopy.SetEnd(blocksCopies[endBlockIndex].Parameters[endParameterIndex],
                                                     blocksCopies[endBlockIndex]);
                    }
                }
                // The copied points are added unchanged, so a pasted wire keeps the route of its
                // source until Paste offsets it.
                connectionCopy.Points.AddRange(Global.DeepCopy(connection.Points));
                connectionsCopies.Add(connectionCopy);
            }
            var clipboardData = new ClipboardData
                                {
                                    Blocks = blocksCopies,
                                    Connections = connectionsCopies
                                };
            return clipboardData;
        }

        /// <summary>
        /// Asks before removing anything; a No answer leaves model and selection as they were.
        /// </summary>
        public void Delete()
        {
            if (selectedBlocks.Count == 0)
                return;
            // One block reads "selected block"; three read "3 blocks", with the count formatted
            // without culture so digits never change by locale.
            var deleteMsg = selectedBlocks.Count == 1
                                ? "selected block"
                                : (selectedBlocks.Count.ToString(CultureInfo.InvariantCulture) + " blocks");
            if (!Global.YesNoQuestion("Delete blocks", "Are you sure you want to delete " + deleteMsg + "?"))
                return;
            // Connections are removed first. The per-block loop then handles only wires to
            // unselected blocks: this port's own end of the wire, begin or end, is detached, and a
            // wire whose other end is loose as well is removed.
            foreach (var connection in selectedConnections)
                model.Connections.Remove(connection);
            foreach (var block in selectedBlocks)
            {
                // The block leaves the model before its ports are checked; model.GetConnection
                // still finds wires that remain in model.Connections.
                model.Blocks.Remove(block);
                foreach (var parameter in block.LeftParameters.Concat(block.RightParameters))
                {
                    // Ports without a wire are skipped.
                    var conn = model.GetConnection(parameter);
                    if (conn == null) continue;
                    if (conn.BeginParameter == parameter)
                        conn.SetBegin(null, null);
                    else
                        conn.SetEnd(null, null);
                    // A wire with both ends detached is dropped, since it no longer connects
                    // anything.
                    if (conn.BeginParameter == null && conn.EndParameter == null)
                        model.Connections.Remove(conn);
                }
            }
            // The selection is cleared because its blocks are no longer in the model.
            model.Modified = true;
            selectedBlocks.Clear();
            selectedConnections.Clear();
            Refresh();
        }

        public void Paste()
        {
            // Returns early when the clipboard holds no data of this kind.
            var clipboardData = ClipboardData.GetFromClipboard();
            if (clipboardData == null)
                return;
            // Every paste adds copies with UIDs of their own, so that pasting one copy twice gives
            // two independent groups.
            clipboardData = CopyBlocks(clipboardData.Blocks, clipboardData.Connections);
            // Cursor.Position is in screen coordinates; PointToClient turns it into client
            // coordinates. Example: scrolled down by 100 gives AutoScrollPosition.Y = -100, so
            // client y 50 becomes model y 150.
            var cursorPosition = PointToClient(Cursor.Position);
            cursorPosition.Offset(-AutoScrollPosition.X, -AutoScrollPosition.Y);
            // Calculate the minimum X and Y coordinates amongst the blocks to paste
            var xMin = clipboardData.Blocks.Min(b => b.Location.X);
            // Min needs at least one block on the clipboard.
            var yMin = clipboardData.Blocks.Min(b => b.Location.Y);
            // Calculate the offset to apply on each item
            var offsetX = cursorPosition.X - xMin;
            // Example: the top-left of the group at (40, 30) and the cursor at model (200, 120)
            // give an offset of (160, 90), so the group's top-left corner lands under the cursor.
            var offsetY = cursorPosition.Y - yMin;
            // Set the ParentModel to the blocks that are being pasted
            foreach (var block in clipboardData.Blocks)
            {
                // The cursor position was moved from client space into model space above.
                block.Location = new Point(block.Location.X + offsetX, block.Location.Y + offsetY);
                block.ParentModel = Model;
            }
            // Modify the connection coordinates accordingly
            foreach (var connection in clipboardData.Connections)
                foreach (var point in connection.Points)
                    point.Offset(offsetX, offsetY);
            // Blocks and wires join the model only after all offsets are applied.
            model.Blocks.AddRange(clipboardData.Blocks);
            model.Connections.AddRange(clipboardData.Connections);
            model.Modified = true;
            Refresh();
        }

        /// <summary>
        /// Arrow keys normally move focus to another control; returning true delivers them to
        /// OnKeyDown for nudging blocks.
        /// </summary>
        protected override bool IsInputKey(Keys keyData)
        {
            switch (keyData)
            {
                case Keys.Left:
                case Keys.Up:
                case Keys.Right:
                case Keys.Down:
                    return true;
                default:
                    return base.IsInputKey(keyData);
            }
        }

        /// <summary>
        /// Only data marked as coming from the block library is accepted; other drops are ignored.
        /// </summary>
        protected override void OnDragDrop(DragEventArgs drgevent)
        {
            if (drgevent.Data.GetDataPresent(typeof (BlockDragDropData)))
            {
                var blockData = (BlockDragDropData) drgevent.Data.GetData(typeof (BlockDragDropData));
                if (blockData != null && blockData.Type == DragDropType.BlockFromLibrary)
                {
                    // Data holds a block Type, and Activator calls its parameterless constructor.
                    var block = (Block) Activator.CreateInstance((Type) blockData.Data);
                    model.Blocks.Add(block);
                    model.Modified = true;
                    block.ParentModel = model;
                    // A temporary Graphics lets the block measure its size before it is centered;
                    // it is disposed at once.
                    Graphics graphics = CreateGraphics();
                    block.UpdateSize(graphics);
                    graphics.Dispose();
                    var point = PointToClient(new Point(drgevent.X, drgevent.Y));
                    // Centers the block on the drop point in model space. Example: drop at client
                    // (300, 200), size 80 by 40, no scroll gives location (260, 180).
                    point.Offset(-block.Size.Width/2 - AutoScrollPosition.X, -block.Size.Height/2 - AutoScrollPosition.Y);
                    block.Location = point;
                    Refresh();
                    model.Modified = true;
                }
            }
        }

        /// <summary>
        /// Setting Copy shows the drop as allowed; for other data the effect is left unchanged.
        /// </summary>
        protected override void OnDragOver(DragEventArgs drgevent)
        {
            if (drgevent.Data.GetDataPresent(typeof (BlockDragDropData)))
            {
                var blockData = (BlockDragDropData) drgevent.Data.GetData(typeof (BlockDragDropData));
                if (blockData != null && blockData.Type == DragDropType.BlockFromLibrary)
                    drgevent.Effect = DragDropEffects.Copy;
            }
        }

        /// <summary>
        /// Queues a repaint when the control gains focus.
        /// </summary>
        protected override void OnEnter(EventArgs e)
        {
            Invalidate();
            base.OnEnter(e);
        }

        /// <summary>
        /// With no selection every key is ignored, including Delete.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (selectedBlocks.Count == 0)
                return;
            switch (e.KeyCode)
            {
                case Keys.Up:
                    // Resetting the start to (0, 0) makes MoveBlocks treat the passed point as a
                    // one-pixel step; StopMovingBlocks then snaps wire ends on unselected blocks
                    // to the moved ports.
                    movingStartPosition = new Point(0, 0);
                    MoveBlocks(new Point(0, -1));
                    StopMovingBlocks();
                    Refresh();
                    return;
                case Keys.Down:
                    movingStartPosition = new Point(0, 0);
                    MoveBlocks(new Point(0, 1));
                    StopMovingBlocks();
                    Refresh();
                    return;
                case Keys.Left:
                    movingStartPosition = new Point(0, 0);
                    MoveBlocks(new Point(-1, 0));
                    StopMovingBlocks();
                    Refresh();
                    return;
                case Keys.Right:
                    movingStartPosition = new Point(0, 0);
                    MoveBlocks(new Point(1, 0));
                    StopMovingBlocks();
                    Refresh();
                    return;
                case Keys.Delete:
                    Delete();
                    return;
            }
        }

        /// <summary>
        /// Queues a repaint when the control loses focus.
        /// </summary>
        protected override void OnLeave(EventArgs e)
        {
            Invalidate();
            base.OnLeave(e);
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            // OnMouseDown runs first: a right press on empty space has cleared the selection,
            // while a right press on a block keeps it, so the menu matches what is selected.
            if (e.Button == MouseButtons.Right)
            {
                // With nothing selected, the block under the cursor becomes the selection so its
                // menu can act on it.
                if (selectedBlocks.Count == 0)
                {
                    var block = GetBlock(e.Location);
                    if (block != null)
                    {
                        selectedBlocks.Add(block);
                        Refresh();
                    }
                }
                if (selectedBlocks.Count == 1)
                    blockMenu.Show(this, e.Location);
                else if (selectedBlocks.Count > 1)
                    blocksMenu.Show(this, e.Location);
                else
                {
                    ConnectionPoint[] points;
                    // The out argument overwrites activeConnection on each call, setting it to
                    // null when no wire is hit.
                    if (GetConnectionAndPoints(e.X - AutoScrollPosition.X, e.Y - AutoScrollPosition.Y, out activeConnection, out points))
                        connectionMenu.Show(this, e.Location);
                    else
                    {
                        bool clipboardHasData = ClipboardData.ClipboardHasData();
                        // Paste is the only item in this menu, so index 0 is it; it is disabled
                        // when the clipboard holds no block data.
                        contextMenu.MenuItems[0].Enabled = clipboardHasData;
                        contextMenu.Show(this, e.Location);
                    }
                }
            }
        }

        /// <summary>
        /// A left double-click edits a block only when exactly one is selected.
        /// </summary>
        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                if (selectedBlocks.Count == 0)
                {
                    var block = GetBlock(e.Location);
                    if (block != null)
                    {
                        selectedBlocks.Add(block);
                        Refresh();
                    }
                }
                if (selectedBlocks.Count == 1)
                    selectedBlocks[0].Edit();
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Focus is taken so arrow and Delete keys reach OnKeyDown.
            Focus();
            var selectedBlock = GetBlock(e.Location);
            // Snapshots taken before clearing let StartMovingBlocks bring back a group selection
            // when the press lands on one of its blocks.
            var prevSelectedBlocks = new List<Block>(selectedBlocks);
            var prevSelectedConnections = new List<Connection>(selectedConnections);
            // A press on empty space with any button drops the selection.
            if (selectedBlock == null)
            {
                movingBlocks = false;
                selectedBlocks.Clear();
                selectedConnections.Clear();
            }
            // A left press always clears the selection, then the branches below rebuild it for the
            // gesture they start.
            if (e.Button == MouseButtons.Left)
            {
                movingBlocks = false;
                selectedBlocks.Clear();
                selectedConnections.Clear();
                var controlIsPressed = (ModifierKeys & Keys.Control) == Keys.Control;
                if (selectedBlock != null)
                {
                    // Right ports are tested before left ports, and a port hit starts a wire drag
                    // instead of moving the block.
                    var portIndex = selectedBlock.GetRightPort(e.Location.X - AutoScrollPosition.X,
                                                               e.Location.Y - AutoScrollPosition.Y);
                    if (portIndex != -1)
                    {
                        StartMovingPort(selectedBlock, portIndex, false, controlIsPressed, e.Location);
                        return;
                    }
                    portIndex = selectedBlock.GetLeftPort(e.Location.X - AutoScrollPosition.X,
                                                          e.Location.Y - AutoScrollPosition.Y);
                    if (portIndex != -1)
                    {
                        StartMovingPort(selectedBlock, portIndex, true, controlIsPressed, e.Location);
                        return;
                    }
                    // A Ctrl-press on a block body only leaves the selection cleared.
                    if (controlIsPressed) return;
                    StartMovingBlocks(selectedBlock, prevSelectedBlocks, prevSelectedConnections, e.Location);
                    return;
                }
                else
                {
                    if (controlIsPressed) return;
                    // Hit testing uses model coordinates; on success the out arguments set the
                    // wire and points that OnMouseMove will drag.
                    if (GetConnectionAndPoints(e.X - AutoScrollPosition.X, e.Y - AutoScrollPosition.Y,
                                               out movingConnection, out movingPoints))
                    {
                        StartMovingConnection(e.Location);
                        return;
                    }
                    // A left press on empty space that hits no wire starts a selection rectangle.
                    StartSelectingBlocks(e.Location);
                }
            }
            // Reached only for other buttons or after starting a selection rectangle; the other
            // branches return early.
            Refresh();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // Only one gesture runs per move, checked in this order: block move, wire drag,
                // then selection rectangle.
                if (movingBlocks && selectedBlocks.Count != 0)
                    MoveBlocks(e.Location);
                else if (movingConnection != null && movingPoints != null)
                    MoveConnection(e.Location);
                else if (selectingBlocks)
                    ChangeBlockSelection(e.Location);
                Refresh();
            }
        }

        /// <summary>
        /// Finishes the running gesture, then resets all gesture fields so the next press starts
        /// clean.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                if (movingBlocks && selectedBlocks.Count != 0)
                    StopMovingBlocks();
                else if (movingConnection != null)
                    StopMovingConnection(e.Location);
                else if (selectingBlocks)
                    StopSelectingBlocks();
                movingBlocks = false;
                selectingBlocks = false;
                movingConnection = null;
                movingPoints = null;
                Refresh();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // The scroll extent is recomputed on each paint so it follows moved or added blocks.
            UpdateSize();
            base.OnPaint(e);
            var graphics = e.Graphics;
            // Wires are drawn before blocks, so blocks cover any wire that passes beneath them.
            foreach (var connection in model.Connections)
            {
                var points = connection.Points.Select(p => new Point(p.X + AutoScrollPosition.X,
                                                                     p.Y + AutoScrollPosition.Y)).ToArray();
                // DrawLines needs at least two points, and the arrowheads below read the second
                // and second-to-last points.
                graphics.DrawLines(connectionPen, points);
                var first = connection.Points.First();
                var last = connection.Points.Last();
                // Example with catch distance 5: first (100, 50) and second (140, 50) give the
                // triangle (100, 45), (100, 55), (95, 50), with its tip 5 pixels left of the first
                // point.
                if (connection.Points[1].X >= first.X)
                {
                    points = new[]
                             {
                                 new Point(first.X + AutoScrollPosition.X, first.Y - ConnectionCatchDistance + AutoScrollPosition.Y),
                                 new Point(first.X + AutoScrollPosition.X, first.Y + ConnectionCatchDistance + AutoScrollPosition.Y),
                                 new Point(first.X - ConnectionCatchDistance + AutoScrollPosition.X, first.Y + AutoScrollPosition.Y)
                             };
                }
                else
                {
                    // When the wire leaves leftwards the triangle points right: its base lies at
                    // first.X + 1 and its tip at first.X + 6.
                    points = new[]
                             {
                                 new Point(first.X + ConnectionCatchDistance + ConnectionWidth + AutoScrollPosition.X, first.Y + AutoScrollPosition.Y),
                                 new Point(first.X + ConnectionWidth + AutoScrollPosition.X, first.Y - ConnectionCatchDistance + AutoScrollPosition .Y),
                                 new Point(first.X + ConnectionWidth + AutoScrollPosition.X, first.Y + ConnectionCatchDistance + AutoScrollPosition.Y)
                             };
                }
                graphics.FillPolygon(connectionBrush, points);

                // Example: last (200, 80) with previous (160, 80) gives (206, 80), (201, 75),
                // (201, 85), pointing right past the last point; otherwise the tip lies 5 pixels
                // left of it.
                if (connection.Points[connection.Points.Count - 2].X <= last.X)
                {
                    points = new[]
                             {
                                 new Point(last.X + ConnectionCatchDistance + ConnectionWidth + AutoScrollPosition.X, last.Y + AutoScrollPosition.Y),
                                 new Point(last.X + ConnectionWidth + AutoScrollPosition.X, last.Y - ConnectionCatchDistance + AutoScrollPosition.Y),
                                 new Point(last.X + ConnectionWidth + AutoScrollPosition.X, last.Y + ConnectionCatchDistance + AutoScrollPosition.Y)
                             };
                }
                else
                {
                    points = new[]
                             {
                                 new Point(last.X + AutoScrollPosition.X, last.Y - ConnectionCatchDistance + AutoScrollPosition.Y),
                                 new Point(last.X + AutoScrollPosition.X, last.Y + ConnectionCatchDistance + AutoScrollPosition.Y),
                                 new Point(last.X - ConnectionCatchDistance + AutoScrollPosition.X, last.Y + AutoScrollPosition.Y)
                             };
                }
                graphics.FillPolygon(connectionBrush, points);
            }
            foreach (var block in model.Blocks)
                block.Draw(graphics, AutoScrollPosition, selectedBlocks.Contains(block));
            if (selectingBlocks)
            {
                // A negative width or height is turned into a normal rectangle. Example: a drag
                // from (200, 150) to (120, 100) gives width -80 and height -50, drawn at (120,
                // 100) with size 80 by 50.
                var x = selectingBlocksRect.Width > 0 ? selectingBlocksRect.X : selectingBlocksRect.X + selectingBlocksRect.Width;
                var y = selectingBlocksRect.Height > 0 ? selectingBlocksRect.Y : selectingBlocksRect.Y + selectingBlocksRect.Height;
                graphics.DrawRectangle(selectingBlocksPen, x, y,
                                       Math.Abs(selectingBlocksRect.Width),
                                       Math.Abs(selectingBlocksRect.Height));
                graphics.FillRectangle(selectingBlocksBrush, x, y,
                                              Math.Abs(selectingBlocksRect.Width),
                                              Math.Abs(selectingBlocksRect.Height));
            }
        }

        /// <summary>
        /// Returns two flags, one for whether every selected block stays at x &gt;= 0 and one for y
        /// &gt;= 0, so a group pushed against the left edge can still move vertically.
        /// </summary>
        private bool[] CanMoveBlocks(Point location)
        {
            var newCoords = selectedBlocks.Select(block => new
                                                            {
                                                                x = block.Location.X + (location.X - movingStartPosition.X),
                                                                y = block.Location.Y + (location.Y - movingStartPosition.Y)
                                                            }).ToList();
            // Example: blocks at x 3 and 40 with a step of -5 give x -2 and 35, so the x flag is
            // false.
            return new[] { newCoords.All(c => c.x >= 0), newCoords.All(c => c.y >= 0) };
        }

        /// <summary>
        /// The moving corner is clamped at the client origin. Example: origin x 50 and cursor x -20
        /// give width -50, so the rectangle stops at x 0.
        /// </summary>
        private void ChangeBlockSelection(Point location)
        {
            selectingBlocksRect.Width = location.X > 0 ? location.X - selectingBlocksRect.X : -selectingBlocksRect.X;
            selectingBlocksRect.Height = location.Y > 0 ? location.Y - selectingBlocksRect.Y : -selectingBlocksRect.Y;
        }

        private void CreateContextMenus()
        {
            // connection menu
            var deleteConnection = new MenuItem("Delete connection",
                                                (sender, args) => DeleteConnection());
            connectionMenu = new ContextMenu();
            connectionMenu.MenuItems.Add(deleteConnection);
            // block menu
            var editBlock = new MenuItem("Edit block", (sender, args) => EditBlock()) {DefaultItem = true};
            var renameBlock = new MenuItem("Rename block", (sender, args) => RenameBlock());
            var deleteBlock = new MenuItem("Delete block", (sender, args) => Delete());
            var copyBlock = new MenuItem("Copy", (sender, args) => Copy());
            blockMenu = new ContextMenu();
            blockMenu.MenuItems.Add(editBlock);
            blockMenu.MenuItems.Add(renameBlock);
            blockMenu.MenuItems.Add(deleteBlock);
            // A "-" item is shown as a separator line.
            blockMenu.MenuItems.Add("-");
            blockMenu.MenuItems.Add(copyBlock);
            // blocks menu
            var createSubmodel = new MenuItem("Create submodel",
                                              (sender, args) => CreateSubmodel());
            var deleteBlocks = new MenuItem("Delete blocks", (sender, args) => Delete());
            var copyBlocks = new MenuItem("Copy", (sender, args) => Copy());
            blocksMenu = new ContextMenu();
            blocksMenu.MenuItems.Add(createSubmodel);
            blocksMenu.MenuItems.Add(deleteBlocks);
            blocksMenu.MenuItems.Add("-");
            blocksMenu.MenuItems.Add(copyBlocks);
            // model menu
            var paste = new MenuItem("Paste", (sender, args) => Paste());
            contextMenu = new ContextMenu();
            contextMenu.MenuItems.Add(paste);
        }

        /// <summary>
        /// Moves the selected blocks and wires into a new model and puts one SubmodelBlock in their
        /// place. Inside, input and output parameter blocks are wired to every shown port that no
        /// inner wire uses; outer wires are moved onto new ports of the SubmodelBlock.
        /// </summary>
        private void CreateSubmodel()
        {
            if (selectedBlocks.Count <= 0) return;

            var submodel = new Model();
            // The blocks change owner: the submodel becomes their parent and this model drops
            // them.
            submodel.Blocks.AddRange(selectedBlocks);
            submodel.Blocks.ForEach(b => b.ParentModel = submodel);
            selectedBlocks.ForEach(b => model.Blocks.Remove(b));
            selectedBlocks.Clear();
            // Only wires in the selection move inside; wires to unselected blocks stay in this
            // model and are found below.
            submodel.Connections.AddRange(selectedConnections);
            selectedConnections.ForEach(c => model.Connections.Remove(c));
            selectedConnections.Clear();

            // Each maps a left (input) or right (output) parameter not wired inside the selection
            // to its owning block. Add throws if a parameter appears twice.
            var boundaryLeftParameters = new Dictionary<Parameter, Block>();
            var boundaryRightParameters = new Dictionary<Parameter, Block>();

            foreach (var block in submodel.Blocks)
            {
                foreach (var p in block.LeftParametersToShow)
                {
                    // A shown port counts as boundary when no inner wire uses it, whether it has
                    // an outer wire or none.
                    if (submodel.Connections.All(c => c.BeginParameter != p && c.EndParameter != p))
                    {
                        boundaryLeftParameters.Add(p, block);
                    }
                }
                foreach (var p in block.RightParametersToShow)
                {
                    if (submodel.Connections.All(c => c.BeginParameter != p && c.EndParameter != p))
                    {
                        boundaryRightParameters.Add(p, block);
                    }
                }
            }

            var connectionNamedLeftParameters = new Dictionary<Parameter, Connection>();

            foreach (var k in boundaryLeftParameters.Keys)
            {
                // Inner wires were already removed from this model, so any wire found here leads
                // outside the selection.
                var parentConnection = model.Connections.FirstOrDefault(c => c.BeginParameter == k || c.EndParameter == k);

                if (parentConnection != null)
                    connectionNamedLeftParameters.Add(k, parentConnection);
            }

            var connectionNamedRightParameters = new Dictionary<Parameter, Connection>();

            foreach (var k in boundaryRightParameters.Keys)
            {
                var parentConnection = model.Connections.FirstOrDefault(c => c.BeginParameter == k || c.EndParameter == k);

                if (parentConnection != null)
                    connectionNamedRightParameters.Add(k, parentConnection);
            }

            // The bounding box starts from the first block; the loop then widens it over all
            // blocks, including the first again.
            int newLeft = submodel.Blocks.First().Location.X;
            int newTop = submodel.Blocks.First().Location.Y;
            int newRight = submodel.Blocks.First().Location.X + submodel.Blocks.First().Size.Width;
            int newBottom = submodel.Blocks.First().Location.Y + submodel.Blocks.First().Size.Height;

            foreach (var b in submodel.Blocks)
            {
                newLeft = Math.Min(newLeft, b.Location.X);
                newTop = Math.Min(newTop, b.Location.Y);
                newRight = Math.Max(newRight, b.Location.X + b.Size.Width);
                newBottom = Math.Max(newBottom, b.Location.Y + b.Size.Height);
            }

            // Location is set to the middle of the old bounding box. Example: blocks spanning x
            // 100 to 300 and y 40 to 200 give (200, 120).
            var substitutionBlock = new SubmodelBlock(submodel)
            {
                Location = new Point((newLeft + newRight) / 2, (newTop + newBottom) / 2),
                ParentModel = model,
            };

            // Shifts the contents so the box's top-left corner sits at (90, 90) inside the
            // submodel. Example: newLeft 100 gives diffX -10.
            int diffX = 90 - newLeft;
            int diffY = 90 - newTop;

            // Right and bottom shift by the same amount, since they place the output block.
            newRight += diffX;
            newBottom += diffY;

            submodel.Blocks.ForEach(b => b.Location = new Point(b.Location.X + diffX, b.Location.Y + diffY));
            // Wire points shift too, so inner wires keep their shape relative to the blocks.
            submodel.Connections.ForEach(c => c.Points.ForEach(p => p.Offset(diffX, diffY)));

            var inputBlock = new InputParametersBlock() { ParentModel = submodel };
            foreach (var b in boundaryLeftParameters)
            {
                // Each boundary input gets a copy on the input block, renamed to be unique among
                // that block's names, and an inner wire from the copy to the original port.
                var parameterCopy = b.Key.Copy();
                parameterCopy.Name = GetUniqueParameterName(b.Key.Name, inputBlock.Parameters.Select(t => t.Name).ToList());
                parameterCopy.Block = inputBlock;

                inputBlock.Parameters.Add(parameterCopy);

                var newConnection = new Connection();

                newConnection.SetBegin(parameterCopy, inputBlock);
                newConnection.SetEnd(b.Key, b.Value);

                submodel.Connections.Add(newConnection);

                // Only inputs that had an outer wire get a port on the SubmodelBlock; the outer
                // wire is moved to it on the same end, begin or end, that held the inner port.
                if (connectionNamedLeftParameters.Keys.Contains(b.Key))
                {
                    var parameterLeftCopy = parameterCopy.Copy();
                    parameterLeftCopy.Block = substitutionBlock;
                    substitutionBlock.LeftParameters.Add(parameterLeftCopy);

                    var parentConnection = connectionNamedLeftParameters[b.Key];

                    if (parentConnection.EndParameter == b.Key)
                    {
                        parentConnection.SetEnd(parameterLeftCopy, substitutionBlock);
                    }
                    else
                    {
                        parentConnection.SetBegin(parameterLeftCopy, substitutionBlock);
                    }
                }
            }

            // The output block sits right of the shifted box, SubmodelBlock.Padding past its right
            // edge, at its bottom.
            var outputBlock = new OutputParametersBlock
            {
                Location = new Point(newRight + SubmodelBlock.Padding, newBottom),
                ParentModel = submodel,
            };

            // Mirrors the input loop: each boundary output feeds a copy on the output block, and
            // outputs with an outer wire get a matching SubmodelBlock port.
            foreach (var b in boundaryRightParameters)
            {
                var parameterCopy = b.Key.Copy();
                parameterCopy.Name = GetUniqueParameterName(b.Key.Name, outputBlock.Parameters.Select(t => t.Name).ToList());
                parameterCopy.Block = outputBlock;

                outputBlock.Parameters.Add(parameterCopy);

                var newConnection = new Connection();

                newConnection.SetBegin(b.Key, b.Value);
                newConnection.SetEnd(parameterCopy, outputBlock);

                submodel.Connections.Add(newConnection);

                if (connectionNamedRightParameters.Keys.Contains(b.Key))
                {
                    var parameterRightCopy = parameterCopy.Copy();
                    parameterRightCopy.Block = substitutionBlock;
                    substitutionBlock.RightParameters.Add(parameterRightCopy);

                    var parentConnection = connectionNamedRightParameters[b.Key];

                    if (parentConnection.BeginParameter == b.Key)
                    {
                        parentConnection.SetBegin(parameterRightCopy, substitutionBlock);
                    }
                    else
                    {
                        parentConnection.SetEnd(parameterRightCopy, substitutionBlock);
                    }
                }
            }

            // A parameter block joins the submodel only if it received at least one parameter.
            if (inputBlock.Parameters.Count > 0)
                submodel.Blocks.Add(inputBlock);

            if (outputBlock.Parameters.Count > 0)
                submodel.Blocks.Add(outputBlock);

            model.Blocks.Add(substitutionBlock);

            // The selection was cleared above, so the new SubmodelBlock becomes the only selected
            // block.
            selectedBlocks.Add(substitutionBlock);

            // Sizes and port positions are updated first, then wires in both models recompute
            // their end points from them.
            Graphics graphics = CreateGraphics();
            substitutionBlock.UpdateSize(graphics);
            substitutionBlock.UpdatePortsPositions();
            submodel.Blocks.ForEach(b => b.UpdateSize(graphics));
            submodel.Blocks.ForEach(b => b.UpdatePortsPositions());
            graphics.Dispose();

            submodel.Connections.ForEach(c => c.UpdateEndPoints());
            submodel.Connections.ForEach(c => c.Refresh());
            model.Connections.ForEach(c => c.UpdateEndPoints());
            model.Connections.ForEach(c => c.Refresh());

            Refresh();

            // The fresh submodel starts unmodified while the parent records the change.
            submodel.Modified = false;
            model.Modified = true;
        }

        /// <summary>
        /// Acts on the wire picked by the last right-click; it is cleared after removal so a second
        /// call does nothing.
        /// </summary>
        private void DeleteConnection()
        {
            if (activeConnection != null)
            {
                model.Connections.Remove(activeConnection);
                model.Modified = true;
                activeConnection = null;
                Refresh();
            }
        }

        private void EditBlock()
        {
            if (selectedBlocks.Count == 1)
                selectedBlocks.First().Edit();
        }

        /// <summary>
        /// Takes a client point; the first block in model.Blocks whose bounds contain it is
        /// returned, or null for empty space.
        /// </summary>
        private Block GetBlock(Point point)
        {
            return model.Blocks.FirstOrDefault(block =>
            {
                var rect = new Rectangle(block.Location, block.Size);
                return rect.Contains(point.X - AutoScrollPosition.X, point.Y - AutoScrollPosition.Y);
            });
        }

        /// <summary>
        /// Finds the owner of a parameter by searching both port lists of every block; null when no
        /// block holds it, as for a null parameter.
        /// </summary>
        private Block GetBlock(Parameter parameter)
        {
            return model.Blocks.FirstOrDefault(
                b => b.LeftParameters.Contains(parameter) || b.RightParameters.Contains(parameter));
        }

        /// <summary>
        /// Takes model coordinates. Loose wire ends within the catch distance are tested before any
        /// segment, so a free end wins over a segment passing near it.
        /// </summary>
        private bool GetConnectionAndPoints(int x, int y, out Connection connection, out ConnectionPoint[] points)
        {
            connection = null;
            points = null;
            // points check
            foreach (var curConnection in model.Connections)
            {
                if (curConnection.BeginParameter == null)
                {
                    var point = curConnection.Points.First();
                    if (Math.Sqrt((point.X - x)*(point.X - x) + (point.Y - y)*(point.Y - y)) <= ConnectionCatchDistance)
                    {
                        connection = curConnection;
                        points = new[] {point};
                        return true;
                    }
                }
                if (curConnection.EndParameter == null)
                {
                    var point = curConnection.Points.Last();
                    if (Math.Sqrt((point.X - x)*(point.X - x) + (point.Y - y)*(point.Y - y)) <= ConnectionCatchDistance)
                    {
                        connection = curConnection;
                        points = new[] {point};
                        return true;
                    }
                }
            }
            // lines check
            foreach (var curConnection in model.Connections)
                for (int i = 0; i < curConnection.Points.Count - 1; i++)
                {
                    var left = curConnection.Points[i];
                    var right = curConnection.Points[i + 1];
                    // l1 and l2 are distances from the cursor to the segment's ends and l3 is its
                    // length; by the law of cosines the subtracted term is the distance from the
                    // right end to the foot of the perpendicular, and h is the perpendicular
                    // distance.
                    double l1 = Math.Sqrt((x - left.X) * (x - left.X) + (y - left.Y) * (y - left.Y));
                    double l2 = Math.Sqrt((x - right.X) * (x - right.X) + (y - right.Y) * (y - right.Y));
                    double l3 = Math.Sqrt((left.X - right.X) * (left.X - right.X) + (left.Y - right.Y) * (left.Y - right.Y));
                    double h = Math.Sqrt(l2 * l2 - (l2 * l2 + l3 * l3 - l1 * l1) / (2 * l3) * ((l2 * l2 + l3 * l3 - l1 * l1) / (2 * l3)));
                    // Example: segment (0, 0) to (10, 0) and cursor (4, 3): l1 = 5, l2 = sqrt 45,
                    // l3 = 10, the foot lies 6 from the right end, so h = sqrt(45 - 36) = 3,
                    // within 5.
                    if (h <= ConnectionCatchDistance)
                    {
                        // h measures distance to the whole line, so the cursor must also lie
                        // within the segment's span; this test covers only vertical or horizontal
                        // segments.
                        if ((left.X == right.X) &&
                            (y >= Math.Min(left.Y, right.Y)) && (y <= Math.Max(left.Y, right.Y)) ||
                            (left.Y == right.Y) &&
                            (x >= Math.Min(left.X, right.X)) && (x <= Math.Max(left.X, right.X)))
                        {
                            connection = curConnection;
                            points = new[] { left, right };
                            return true;
                        }
                    }
                }
            return false;
        }

        /// <summary>
        /// The counter is appended to the base name, not stacked. Example: "in" with "in" and
        /// "in_1" taken gives "in_2".
        /// </summary>
        private string GetUniqueParameterName(string name, IList<string> existingNames)
        {
            int counter = 1;
            string newName = name;
            while (existingNames.Any(p => newName.Equals(p)))
            {
                newName = string.Format("{0}_{1}", name, counter++);
            }
            return newName;
        }

        /// <summary>
        /// Moves by the distance from movingStartPosition to location, only on axes CanMoveBlocks
        /// allows, and clamps results at 0.
        /// </summary>
        private void MoveBlocks(Point location)
        {
            bool[] positions = CanMoveBlocks(location);
            // When both axes are blocked nothing moves and movingStartPosition stays, so the
            // distance keeps adding up until the cursor comes back.
            if (positions.Any(b => b))
            {
                model.Modified = true;
                foreach (var block in selectedBlocks)
                {
                    // Example: a block at (3, 50) with a step of (-5, 10) has x blocked and y
                    // allowed, giving (3, 60).
                    var x = !positions[0] ? block.Location.X : block.Location.X + (location.X - movingStartPosition.X);
                    var y = !positions[1] ? block.Location.Y : block.Location.Y + (location.Y - movingStartPosition.Y);
                    block.Location = new Point(Math.Max(0, x), Math.Max(0, y));
                }
                // Selected wires take the same step on the allowed axes, so wires between moved
                // blocks keep their shape.
                foreach (var connection in selectedConnections)
                {
                    foreach (var point in connection.Points)
                    {
                        var x = positions[0] ? point.X + (location.X - movingStartPosition.X) : point.X;
                        var y = positions[1] ? point.Y + (location.Y - movingStartPosition.Y) : point.Y;
                        point.X = Math.Max(0, x);
                        point.Y = Math.Max(0, y);
                    }
                }
                // The start moves to the cursor, so the next step is measured from here.
                movingStartPosition = location;
                Refresh();
            }
        }

        private void MoveConnection(Point location)
        {
            // A loose end moves by the cursor's step since the last move.
            if (movingPoints.Length == 1)
            {
                movingPoints[0].X += location.X - movingStartPosition.X;
                movingPoints[0].Y += location.Y - movingStartPosition.Y;
                movingStartPosition = location;
            }
            else
            {
                var first = movingPoints[0];
                var last = movingPoints[1];
                // A vertical segment, whose ends share X, moves sideways to the cursor's model X;
                // a horizontal one moves to the cursor's model Y. Both ends move together so the
                // segment stays straight.
                if (first.X == last.X)
                {
                    first.X = location.X - AutoScrollPosition.X;
                    last.X = location.X - AutoScrollPosition.X;
                }
                else
                {
                    first.Y = location.Y - AutoScrollPosition.Y;
                    last.Y = location.Y - AutoScrollPosition.Y;
                }
            }
            model.Modified = true;
            movingConnection.Refresh();
        }

        /// <summary>
        /// Opens the rename dialog modally for the single selected block and disposes it after it
        /// closes.
        /// </summary>
        private void RenameBlock()
        {
            if (selectedBlocks.Count == 1)
            {
                var renameBlockDialog = new RenameBlockDialog(selectedBlocks.First());
                renameBlockDialog.ShowDialog();
                renameBlockDialog.Dispose();
            }
        }

        /// <summary>
        /// Pressing a block of the previous selection brings back the whole group, wires included,
        /// so it moves together; another block is selected alone, with no wires.
        /// </summary>
        private void StartMovingBlocks(Block block, List<Block> prevSelectedBlocks,
                                       IEnumerable<Connection> prevSelectedConnections,
                                       Point location)
        {
            movingBlocks = true;
            if (prevSelectedBlocks.Contains(block))
            {
                selectedBlocks.AddRange(prevSelectedBlocks);
                selectedConnections.AddRange(prevSelectedConnections);
            }
            else
                selectedBlocks.Add(block);
            // Moves only use differences between client positions, so no scroll adjustment is
            // needed here.
            movingStartPosition = location;
            Refresh();
        }

        private void StartMovingConnection(Point location)
        {
            movingStartPosition = location;
            // A loose end is marked fixed on both axes, and movingConnectionEnd records whether it
            // is the wire's last point.
            if (movingPoints.Length == 1)
            {
                movingPoints[0].FixedX = true;
                movingPoints[0].FixedY = true;

                movingConnectionEnd = movingConnection.Points.Last() == movingPoints[0];
            }
            else
            {
                // A segment touching an attached end cannot be dragged; clearing the fields makes
                // the following moves and the mouse-up do nothing with it.
                if ((movingPoints[0] == movingConnection.Points.First() && movingConnection.BeginParameter != null) ||
                    (movingPoints[1] == movingConnection.Points.Last() && movingConnection.EndParameter != null))
                {
                    movingConnection = null;
                    movingPoints = null;
                    return;
                }
                // The coordinate the two ends share is marked fixed on both points: X for a
                // vertical segment, Y for a horizontal one.
                if (movingPoints[0].X == movingPoints[1].X)
                {
                    movingPoints[0].FixedX = true;
                    movingPoints[1].FixedX = true;
                }
                else
                {
                    movingPoints[0].FixedY = true;
                    movingPoints[1].FixedY = true;
                }
            }
        }

        private void StartMovingPort(Block block, int portIndex, bool left,
                                     bool controlIsPressed, Point location)
        {
            // The port index from the hit test picks the parameter from the full left or right
            // list.
            var parameter = left ? block.LeftParameters[portIndex] : block.RightParameters[portIndex];
            var connection = model.GetConnection(parameter);
            // Ctrl on a free port starts a new wire; a port that has a wire detaches that end and
            // drags it, Ctrl or not. A free port without Ctrl starts nothing.
            if (controlIsPressed && connection == null)
            {
                StartNewConnection(parameter, location);
            }
            else if (connection != null)
            {
                // The end being dragged is the one opposite the begin, unless the begin is this
                // port.
                movingConnectionEnd = connection.BeginParameter != parameter;
                if (connection.BeginParameter == parameter)
                {
                    connection.SetBegin(null, null);
                    movingPoints = new[] { connection.Points.First() };
                }
                else
                {
                    connection.SetEnd(null, null);
                    movingPoints = new[] { connection.Points.Last() };
                }
                movingConnection = connection;
                movingStartPosition = location;
            }
        }

        /// <summary>
        /// Starts a wire at the port's position, attached there by its begin, with a loose end
        /// under the cursor in model coordinates that follows the mouse.
        /// </summary>
        private void StartNewConnection(Parameter parameter, Point location)
        {
            var connection = new Connection();
            movingPoints = new[] { new ConnectionPoint(location) };
            movingConnection = connection;
            movingPoints[0].X -= AutoScrollPosition.X;
            movingPoints[0].Y -= AutoScrollPosition.Y;
            var block = GetBlock(parameter);
            var parameterPosition = block.GetPortPosition(parameter);
            connection.Points.Add(new ConnectionPoint(parameterPosition));
            connection.Points.Add(movingPoints[0]);
            connection.SetBegin(parameter, block);
            model.Connections.Add(connection);
            movingStartPosition = location;
            // The loose point is the last one, so a drop on a port attaches the wire's end.
            movingConnectionEnd = true;
            connection.Refresh();
        }

        /// <summary>
        /// Starts a zero-size rectangle at the press point in client coordinates;
        /// ChangeBlockSelection stretches it.
        /// </summary>
        private void StartSelectingBlocks(Point location)
        {
            selectingBlocks = true;
            selectingBlocksRect.Location = location;
            selectingBlocksRect.Width = 0;
            selectingBlocksRect.Height = 0;
        }

        /// <summary>
        /// After a move, each wire from a selected block to an unselected block, or to a loose end,
        /// gets its end on the moved block snapped to the port's new position.
        /// </summary>
        private void StopMovingBlocks()
        {
            foreach (var block in selectedBlocks)
            {
                foreach (var p in block.LeftParameters.Concat(block.RightParameters))
                {
                    var conn = model.GetConnection(p);
                    if (conn == null) continue;
                    var anotherBlock = conn.BeginParameter != p
                                           ? GetBlock(conn.BeginParameter)
                                           : GetBlock(conn.EndParameter);

                    // Wires between two selected blocks are skipped, including their Refresh and
                    // Merge; GetBlock returns null for a loose end, which is never selected, so
                    // such wires are snapped.
                    if (selectedBlocks.Contains(anotherBlock)) continue;
                    {
                        var pos = block.GetPortPosition(p);
                        if (conn.BeginParameter == p)
                        {
                            conn.Points.First().X = pos.X;
                            conn.Points.First().Y = pos.Y;
                        }
                        else
                        {
                            conn.Points.Last().X = pos.X;
                            conn.Points.Last().Y = pos.Y;
                        }
                    }
                    conn.Refresh();
                    conn.Merge();
                }
            }
        }

        private void StopMovingConnection(Point location)
        {
            // Only a dropped loose end can attach to a port; a dragged segment is just refreshed
            // and merged.
            if (movingPoints.Length == 1)
            {
                foreach (var block in model.Blocks)
                {
                    if (movingPoints.Contains(movingConnection.Points.First()) ||
                        movingPoints.Contains(movingConnection.Points.Last()))
                    {
                        Parameter parameter;
                        // The first block with a left port, else a right port, under the drop
                        // point is used; blocks with neither are skipped.
                        var port = block.GetLeftPort(location.X - AutoScrollPosition.X,
                                                     location.Y - AutoScrollPosition.Y);
                        if (port != -1)
                            parameter = block.LeftParametersToShow[port];
                        else
                        {
                            port = block.GetRightPort(location.X - AutoScrollPosition.X,
                                                      location.Y - AutoScrollPosition.Y);
                            if (port == -1) continue;
                            parameter = block.RightParametersToShow[port];
                        }
                        // A port that already has a wire refuses the drop, and the end stays loose
                        // where it was released.
                        if (model.GetConnection(parameter) != null)
                            break;
                        var portPosition = block.GetPortPosition(parameter);
                        // The loose point snaps to the port's exact position before the wire end
                        // is attached.
                        movingPoints[0].X = portPosition.X;
                        movingPoints[0].Y = portPosition.Y;
                        if (movingConnectionEnd)
                            movingConnection.SetEnd(parameter, block);
                        else
                            movingConnection.SetBegin(parameter, block);
                        movingConnection.Refresh();
                        break;
                    }
                }
            }
            movingConnection.Refresh();
            movingConnection.Merge();
        }

        private void StopSelectingBlocks()
        {
            // The selection is replaced, not extended; a rectangle with zero width or height, as
            // after a plain click, selects nothing.
            selectedBlocks.Clear();
            selectedConnections.Clear();
            if (Math.Abs(selectingBlocksRect.Width) > 0 && Math.Abs(selectingBlocksRect.Height) > 0)
            {
                foreach (var block in model.Blocks)
                {
                    // The drag rectangle is in client coordinates, so the block is moved there
                    // from model space.
                    var rect = new Rectangle(block.Location + new Size(AutoScrollPosition), block.Size);
                    int X = selectingBlocksRect.X +
                            ((selectingBlocksRect.Width > 0) ? 0 : selectingBlocksRect.Width);
                    int Y = selectingBlocksRect.Y +
                            ((selectingBlocksRect.Height > 0) ? 0 : selectingBlocksRect.Height);
                    var newRect = new Rectangle(X, Y,
                                                Math.Abs(selectingBlocksRect.Width),
                                                Math.Abs(selectingBlocksRect.Height));
                    // Touching any part of a block selects it; it need not lie fully inside the
                    // rectangle.
                    if (rect.IntersectsWith(newRect))
                        selectedBlocks.Add(block);
                }
                // A wire is selected only when both its ends are on selected blocks. Example: a
                // wire from A's right port to B's left port is added when A's right port is seen,
                // and the Contains test skips it at B's left port.
                foreach (var block in selectedBlocks)
                {
                    foreach (var p in block.LeftParameters)
                    {
                        var conn = model.GetConnection(p);
                        if (conn != null && conn.BeginParameter != null &&
                            selectedBlocks.Contains(GetBlock(conn.BeginParameter)) && !selectedConnections.Contains(conn))
                            selectedConnections.Add(conn);
                    }
                    foreach (var p in block.RightParameters)
                    {
                        var conn = model.GetConnection(p);
                        if (conn != null && conn.EndParameter != null &&
                            selectedBlocks.Contains(GetBlock(conn.EndParameter)) && !selectedConnections.Contains(conn))
                            selectedConnections.Add(conn);
                    }
                }
            }
        }

        /// <summary>
        /// The scrollable size is the farthest right and bottom block edge plus 10. Example: a
        /// block at (400, 300) sized 80 by 40 gives (490, 350); an empty model gives (10, 10). Wire
        /// points are not counted.
        /// </summary>
        private void UpdateSize()
        {
            int xMax = 0;
            int yMax = 0;
            foreach (var block in model.Blocks)
            {
                var x = block.Location.X + block.Size.Width;
                var y = block.Location.Y + block.Size.Height;
                xMax = Math.Max(xMax, x);
                yMax = Math.Max(yMax, y);
            }
            AutoScrollMinSize = new Size(xMax + InnerPadding, yMax + InnerPadding);
        }
    }
}
