/*
 * Abstract base for a diagram block with a name, a text, left and right parameter lists and a list
 * of expressions. It can lay itself out, paint itself, hit-test its ports and round-trip through
 * XML and serialization. Layout has two steps. UpdateSize measures strings with a Graphics to fix
 * the inner rectangle (relative to Location) and the overall Size. UpdatePortsPositions then turns
 * that rectangle into port points in model coordinates. Draw runs both steps, so GetLeftPort,
 * GetRightPort and GetPortPosition answer from the last draw or explicit update. Loading goes
 * CreateFromXml, then the subclass constructor, then FromXml, which resolves parameters by UID
 * against a supplied list.
 */
using DASY.Expressions;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Linq;

namespace DASY.Blocks
{
    /// <summary>Block.</summary>
    [Serializable]
    internal abstract class Block
    {
        #region Constants
        /// <summary>Block minimal height.</summary>
        public const int MinHeight = 40;

        /// <summary>Block minimal width.</summary>
        public const int MinWidth = 40;

        /// <summary>Port size.</summary>
        public const int PortSize = 10;

        /// <summary>Width of block border.</summary>
        private const int BorderWidth = 1;

        /// <summary>Parameter name margin.</summary>
        private const int ParameterNameMargin = 5;

        /// <summary>Distance between two ports.</summary>
        private const int PortsDistance = 20;

        /// <summary>Minimum margin for ports.</summary>
        private const int PortsMinMargin = 10;

        /// <summary>Text margin.</summary>
        private const int TextMargin = 5;
        #endregion

        #region Fields
        /// <summary>Block type.</summary>
        protected abstract string BlockType
        {
            // The string ToXml writes as the Type attribute; CreateFromXml hands it to
            // Global.GetBlockType to pick the class to instantiate.
            get;
        }

        /// <summary>Brush for block.</summary>
        private readonly SerializableBrush blockBrush = new SerializableBrush(Color.White);

        /// <summary>Pen for block.</summary>
        private readonly SerializablePen blockPen = new SerializablePen(Color.Black, BorderWidth);

        /// <summary>Brush for selected block.</summary>
        private readonly SerializableBrush blockSelectedBrush = new SerializableBrush(Color.FromArgb(50, 51, 153, 255));

        /// <summary>Pen for selected block.</summary>
        private readonly SerializablePen blockSelectedPen = new SerializablePen(Color.FromArgb(255, 51, 153, 255), BorderWidth * 2);

        /// <summary>Brush for block clear colour.</summary>
        private readonly SerializableBrush clearBrush = new SerializableBrush(Color.White);

        /// <summary>List of block expressions.</summary>
        private readonly List<Expression> expressions = new List<Expression>();

        /// <summary>Brush for left parameters.</summary>
        private readonly SerializableBrush leftParameterBrush = new SerializableBrush(Color.Black);

        /// <summary>Font for left parameters.</summary>
        private readonly Font leftParameterFont = new Font("Arial", 7);

        /// <summary>String format for left parameters.</summary>
        private readonly SerializableStringFormat leftParameterFormat = new SerializableStringFormat(StringAlignment.Near, StringAlignment.Center);

        /// <summary>Left parameters.</summary>
        private readonly List<Parameter> leftParameters = new List<Parameter>();

        /// <summary>Pen for left ports.</summary>
        private readonly SerializablePen leftPortPen = new SerializablePen(Color.Black, BorderWidth);

        /// <summary>Left ports.</summary>
        private readonly List<Point> leftPorts = new List<Point>();

        /// <summary>Block name.</summary>
        private string name;

        /// <summary>Brush for block name.</summary>
        private readonly SerializableBrush nameBrush = new SerializableBrush(Color.Black);

        /// <summary>Font for block name.</summary>
        private readonly Font nameFont = new Font("Arial", 8);

        /// <summary>String format for block name.</summary>
        private readonly SerializableStringFormat nameFormat = new SerializableStringFormat(StringAlignment.Center, StringAlignment.Near);

        /// <summary>Block parent model.</summary>
        [NonSerialized]
        private Model parentModel;

        /// <summary>Block rectangle.</summary>
        private Rectangle rectangle;

        /// <summary>Brush for right parameters.</summary>
        private readonly SerializableBrush rightParameterBrush = new SerializableBrush(Color.Black);

        /// <summary>Font for right parameters.</summary>
        private readonly Font rightParameterFont = new Font("Arial", 7);

        /// <summary>String format for right parameters.</summary>
        private readonly SerializableStringFormat rightParameterFormat = new SerializableStringFormat(StringAlignment.Far, StringAlignment.Center);

        /// <summary>Right parameters.</summary>
        private readonly List<Parameter> rightParameters = new List<Parameter>();

        /// <summary>Pen for right ports.</summary>
        private readonly SerializablePen rightPortPen = new SerializablePen(Color.Black, BorderWidth);

        /// <summary>Right ports.</summary>
        private readonly List<Point> rightPorts = new List<Point>();

        /// <summary>Block text.</summary>
        private string text;

        /// <summary>Brush for block text.</summary>
        private readonly SerializableBrush textBrush = new SerializableBrush(Color.Black);

        /// <summary>Font for block text.</summary>
        private readonly Font textFont = new Font("Arial", 8);

        /// <summary>String format for block text.</summary>
        private readonly SerializableStringFormat textFormat = new SerializableStringFormat(StringAlignment.Center, StringAlignment.Center);

        /// <summary>Left parameters width.</summary>
        private int leftParametersWidth;

        /// <summary>Right parameters width.</summary>
        private int rightParametersWidth;
        #endregion

        #region .ctors
        /// <summary>Constructor.</summary>
        /// <param name="name">Name.</param>
        /// <param name="text">Text.</param>
        /// <exception cref="ArgumentException"><paramref name="name" /> is <c>null</c> or <see cref="string.Empty" />.</exception>
        protected Block(string name, string text)
        {
            // Only the constructor enforces a non-empty name; the Name setter accepts any value,
            // and FromXml repeats the check when loading.
            if (string.IsNullOrEmpty(name))
                throw new ArgumentException("Block name can not be null or empty string.");

            // Every new block gets a fresh GUID string; FromXml replaces it with the stored value
            // and Copy replaces it with another fresh one.
            UID = Guid.NewGuid().ToString();
            this.name = name;
            this.text = text;
        }
        #endregion

        #region Properties
        /// <summary>Block expressions.</summary>
        public virtual List<Expression> BlocksExpressions
        {
            get
            {
                // Returns the live list, so additions or removals by callers are what ToXml writes
                // and what AfterDeserialization restores.
                return expressions;
            }
        }

        /// <summary>Block connections expressions.</summary>
        public virtual IEnumerable<Expression> ConnectionsExpressions
        {
            get
            {
                // The base returns a new empty list on each call; subclasses override it to supply
                // their own expressions.
                return new List<Expression>();
            }
        }

        /// <summary>Block left parameters.</summary>
        public List<Parameter> LeftParameters
        {
            get
            {
                return leftParameters;
            }
        }

        /// <summary>Block left parameters to show in block.</summary>
        public List<Parameter> LeftParametersToShow
        {
            get
            {
                // Builds a new filtered list on each access. Only parameters with ShowInBlock set
                // get a port, and position i here matches leftPorts[i] after UpdatePortsPositions.
                return LeftParameters.Where(p => p.ShowInBlock).ToList();
            }
        }

        /// <summary>Block location.</summary>
        public Point Location
        {
            // Top-left corner of the block's whole area in model coordinates. The drawn rectangle
            // sits at Location plus rectangle.X/Y. The stored port points embed Location, so they
            // go stale when it changes until UpdatePortsPositions runs again.
            get;
            set;
        }

        /// <summary>Block name.</summary>
        public virtual string Name
        {
            get
            {
                return name;
            }

            set
            {
                name = value;
            }
        }

        /// <summary>Block parameters.</summary>
        public virtual List<Parameter> Parameters
        {
            get
            {
                // A new list with the left parameters first, then the right; adding to it does not
                // change the block. It is virtual, so Copy and AfterDeserialization see whatever
                // set a subclass returns.
                return LeftParameters.Concat(RightParameters).ToList();
            }
        }

        /// <summary>Block parent model.</summary>
        public Model ParentModel
        {
            // The backing field is marked NonSerialized, so a deserialized block has no parent
            // model until one is assigned; GetPath needs it set.
            get
            {
                return parentModel;
            }

            set
            {
                parentModel = value;
            }
        }

        /// <summary>Block right parameters.</summary>
        public List<Parameter> RightParameters
        {
            get
            {
                return rightParameters;
            }
        }

        /// <summary>Block right parameters to show in block.</summary>
        public List<Parameter> RightParametersToShow
        {
            get
            {
                return RightParameters.Where(p => p.ShowInBlock).ToList();
            }
        }

        /// <summary>Block size.</summary>
        public Size Size
        {
            // Overall footprint: the rectangle plus port margins plus the name label beneath it.
            // Only UpdateSize and FromXml set it, so after loading it holds the stored size until
            // the next UpdateSize.
            get;
            private set;
        }

        /// <summary>Block text.</summary>
        protected virtual string Text
        {
            get
            {
                return text;
            }

            set
            {
                text = value;
            }
        }

        /// <summary>Block unique identifier.</summary>
        public string UID
        {
            get;
            private set;
        }
        #endregion

        #region Methods
        /// <summary>Create block from XML element.</summary>
        /// <param name="blockElement">XML element.</param>
        /// <param name="parameters">Parameters.</param>
        /// <returns>New block object if succeeded, <c>null</c> if failed.</returns>
        public static Block CreateFromXml(XElement blockElement, IList<Parameter> parameters)
        {
            // A missing or empty Type attribute is reported through Global.Error and yields null.
            String blockType = Xml.GetString(blockElement.Attribute("Type"), null);
            if (string.IsNullOrEmpty(blockType))
            {
                Global.Error("XML error", "Block must have a type.", true);
                return null;
            }

            // A null result means the type string is not known, which is likewise reported and
            // yields null.
            Type type = Global.GetBlockType(blockType);
            if (type == null)
            {
                Global.Error("XML error", string.Format("Unknown block type: {0}", blockType), true);
                return null;
            }

            // The class needs a parameterless constructor; the UID made by the base constructor is
            // then overwritten by FromXml.
            Block block = (Block)Activator.CreateInstance(type);
            // FromXml reports its own errors, so a failure here just returns null with no further
            // message.
            if (!block.FromXml(blockElement, parameters))
                return null;

            // Back-links each resolved parameter to the new block, reading both lists directly
            // rather than the virtual Parameters.
            foreach (Parameter parameter in block.LeftParameters.Concat(block.RightParameters))
                parameter.Block = block;

            return block;
        }

        /// <summary>Copy block.</summary>
        /// <returns>Block copy.</returns>
        public Block Copy()
        {
            // The copy gets a new GUID, and so does each parameter reached through its Parameters,
            // and those parameters are pointed at the copy so it does not share these identifiers
            // with the original.
            Block block = Global.DeepCopy(this);

            block.UID = Guid.NewGuid().ToString();

            List<Parameter> parameters = block.Parameters;

            parameters.ForEach(p =>
            {
                p.Block = block;
                p.UID = Guid.NewGuid().ToString();
            });

            return block;
        }

        /// <summary>Draw block.</summary>
        /// <param name="graphics">Graphics to draw.</param>
        /// <param name="autoScrollPosition">Auto scroll position.</param>
        /// <param name="selected">Is the block selected.</param>
        public void Draw(Graphics graphics, Point autoScrollPosition, bool selected)
        {
            // Layout is recomputed on every draw so the rectangle and column widths follow the
            // current text, names and font metrics.
            UpdateSize(graphics);

            graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;

            // Coordinates are scroll offset plus Location plus rectangle offset. Filling with the
            // opaque clear brush first gives the translucent selection brush (alpha 50) a white
            // base to blend over.
            graphics.FillRectangle(clearBrush.Brush, autoScrollPosition.X + Location.X + rectangle.X, autoScrollPosition.Y + Location.Y + rectangle.Y, rectangle.Width, rectangle.Height);
            // When selected, the box is inset by 1 pixel and shrunk by 2 so the 2-pixel pen stays
            // inside the cleared area. Unselected, width minus 1 puts the border's last pixel at X
            // + Width - 1, e.g. 0 to 39 for a 40-wide rectangle.
            graphics.FillRectangle(selected ? blockSelectedBrush.Brush : blockBrush.Brush, autoScrollPosition.X + Location.X + rectangle.X + (selected ? 1 : 0), autoScrollPosition.Y + Location.Y + rectangle.Y + (selected ? 1 : 0), rectangle.Width - (selected ? 2 : 1), rectangle.Height - (selected ? 2 : 1));
            graphics.DrawRectangle(selected ? blockSelectedPen.Pen : blockPen.Pen, autoScrollPosition.X + Location.X + rectangle.X + (selected ? 1 : 0), autoScrollPosition.Y + Location.Y + rectangle.Y + (selected ? 1 : 0), rectangle.Width - (selected ? 2 : 1), rectangle.Height - (selected ? 2 : 1));

            // Centres the text between the two parameter-name columns: with width 100, left column
            // 30 and right column 10, x lies 30 + 30 = 60 pixels from the rectangle's left edge.
            float x = autoScrollPosition.X + Location.X + rectangle.X + leftParametersWidth + ((rectangle.Width - leftParametersWidth - rightParametersWidth) / 2f);
            float y = autoScrollPosition.Y + Location.Y + rectangle.Y + (rectangle.Height / 2f);
            graphics.DrawString(Text, textFont, textBrush.Brush, x, y, textFormat.StringFormat);

            // Centred horizontally on the rectangle and top-aligned at its bottom edge, so the
            // name hangs below the box; UpdateSize adds its height to Size for this.
            graphics.DrawString(Name, nameFont, nameBrush.Brush, autoScrollPosition.X + Location.X + rectangle.X + (rectangle.Width / 2f), autoScrollPosition.Y + Location.Y + rectangle.Y + rectangle.Height, nameFormat.StringFormat);

            // Recomputed after UpdateSize so the stored ports match the rectangle just drawn. They
            // are kept in model coordinates, hence the scroll offset added when painting.
            UpdatePortsPositions();

            if (leftPorts.Count > 0)
            {
                foreach (Point point in leftPorts)
                {
                    // Left chevron: the apex at port X + 5 lands one pixel left of the rectangle,
                    // and the two arms run back to port X + 1, 4 pixels above and below.
                    graphics.DrawLine(leftPortPen.Pen, autoScrollPosition.X + point.X + PortSize / 2, autoScrollPosition.Y + point.Y, autoScrollPosition.X + point.X + BorderWidth, autoScrollPosition.Y + point.Y - PortSize / 2 + BorderWidth);
                    graphics.DrawLine(leftPortPen.Pen, autoScrollPosition.X + point.X + PortSize / 2, autoScrollPosition.Y + point.Y, autoScrollPosition.X + point.X + BorderWidth, autoScrollPosition.Y + point.Y + PortSize / 2 - BorderWidth);
                }
            }

            if (rightPorts.Count > 0)
            {
                foreach (Point point in rightPorts)
                {
                    // Right chevron: the port lies 5 pixels right of the rectangle, so the apex at
                    // port X - 5 touches the rectangle's right edge and the arms open outward to
                    // port X - 1.
                    graphics.DrawLine(rightPortPen.Pen, autoScrollPosition.X + point.X - BorderWidth, autoScrollPosition.Y + point.Y - PortSize / 2 + BorderWidth, autoScrollPosition.X + point.X - PortSize / 2, autoScrollPosition.Y + point.Y);
                    graphics.DrawLine(rightPortPen.Pen, autoScrollPosition.X + point.X - BorderWidth, autoScrollPosition.Y + point.Y + PortSize / 2 - BorderWidth, autoScrollPosition.X + point.X - PortSize / 2, autoScrollPosition.Y + point.Y);
                }
            }

            // Relies on index i of LeftParametersToShow matching leftPorts[i]. The label starts 10
            // pixels right of the port, 4 pixels inside the rectangle, left-aligned and vertically
            // centred on the port.
            for (int i = 0; i < LeftParametersToShow.Count; ++i)
            {
                int xPort = autoScrollPosition.X + leftPorts[i].X;
                int yPort = autoScrollPosition.Y + leftPorts[i].Y;
                graphics.DrawString(LeftParametersToShow[i].Name, leftParameterFont, leftParameterBrush.Brush, xPort + PortSize / 2 + ParameterNameMargin, yPort, leftParameterFormat.StringFormat);
            }

            // Mirror image of the left labels: right-aligned text ending 10 pixels left of the
            // right port, just inside the rectangle.
            for (int i = 0; i < RightParametersToShow.Count; ++i)
            {
                int xPort = autoScrollPosition.X + rightPorts[i].X;
                int yPort = autoScrollPosition.Y + rightPorts[i].Y;
                graphics.DrawString(RightParametersToShow[i].Name, rightParameterFont, rightParameterBrush.Brush, xPort - PortSize / 2 - ParameterNameMargin, yPort, rightParameterFormat.StringFormat);
            }
        }

        /// <summary>Edit block.</summary>
        public virtual void Edit()
        {
            /* NOP */
        }

        /// <summary>Get left port.</summary>
        /// <param name="x">X coordinate.</param>
        /// <param name="y">Y coordinate.</param>
        /// <returns>Left port index if exists, -1 if not.</returns>
        public int GetLeftPort(int x, int y)
        {
            // Hit-tests against the ports of the last layout, so x and y must be model coordinates
            // without the scroll offset. The radius is PortSize / 2 = 5 in integer arithmetic. For
            // a port at (100, 50), the point (103, 54) is at distance 5 and hits, while (104, 54)
            // at about 5.66 misses. The first port from the top wins.
            for (int i = 0; i < LeftParametersToShow.Count; ++i)
            {
                Point point = leftPorts[i];
                double distance = Math.Sqrt((point.X - x) * (point.X - x) + (point.Y - y) * (point.Y - y));
                if (distance <= PortSize / 2)
                    return i;
            }

            return -1;
        }

        /// <summary>Get path.</summary>
        /// <returns>Block path.</returns>
        public string GetPath()
        {
            // Recurses through the owning blocks of the parent models and joins names with a
            // backslash: a block "Gain" inside a top-level block "Sub" gives "Sub\Gain".
            // ParentModel must be set at every level.
            if (ParentModel.ParentBlock == null)
                return Name;

            return string.Format("{0}\\{1}", ParentModel.ParentBlock.GetPath(), Name);
        }

        /// <summary>Get port position.</summary>
        /// <param name="parameter">Parameter.</param>
        /// <returns>Port position if succeeded.</returns>
        /// <exception cref="Exception">Can not find specified parameter in block.</exception>
        public Point GetPortPosition(Parameter parameter)
        {
            // Only visible parameters have ports, so a parameter with ShowInBlock cleared, or one
            // that is not in this block, ends in the exception below. The left side is searched
            // first.
            int index = LeftParametersToShow.IndexOf(parameter);
            if (index != -1)
                return leftPorts[index];

            index = RightParametersToShow.IndexOf(parameter);
            if (index != -1)
                return rightPorts[index];

            throw new Exception("Can not find specified parameter in block!");
        }

        /// <summary>Get right port.</summary>
        /// <param name="x">X coordinate.</param>
        /// <param name="y">Y coordinate.</param>
        /// <returns>Right port index if exists, -1 if not.</returns>
        public int GetRightPort(int x, int y)
        {
            // Same test as GetLeftPort, over the right ports.
            for (int i = 0; i < RightParametersToShow.Count; ++i)
            {
                Point point = rightPorts[i];
                double distance = Math.Sqrt((point.X - x) * (point.X - x) + (point.Y - y) * (point.Y - y));
                if (distance <= PortSize / 2)
                    return i;
            }

            return -1;
        }

        /// <summary>Called on connection draw.</summary>
        /// <param name="connection">Connection.</param>
        public virtual void OnConnect(Connection connection)
        {
            /* NOP */
        }

        /// <summary>Called on connection erase.</summary>
        /// <param name="connection">Connection.</param>
        public virtual void OnDisconnect(Connection connection)
        {
            /* NOP */
        }

        /// <summary>Convert object to XML element.</summary>
        /// <returns>XML element.</returns>
        public virtual XElement ToXml()
        {
            // Parameters are written only as Name and UID references; FromXml resolves them by UID
            // against a list supplied by its caller.
            XElement xmlLeft = new XElement("LeftParameters");

            LeftParameters.ForEach(p => xmlLeft.Add(new XElement("Parameter", new XAttribute("Name", p.Name), new XAttribute("UID", p.UID))));

            XElement xmlRight = new XElement("RightParameters");

            RightParameters.ForEach(p => xmlRight.Add(new XElement("Parameter", new XAttribute("Name", p.Name), new XAttribute("UID", p.UID))));

            XElement xmlExpressions = new XElement("Expressions");

            expressions.ForEach(e => xmlExpressions.Add(e.ToXml()));

            // Location and Size are written as "X, Y" pairs, which FromXml splits on the comma.
            // Size is whatever the last UpdateSize or load left.
            XElement xmlBlock = new XElement("Block",
                new XAttribute("Name", Name),
                new XAttribute("UID", UID),
                new XAttribute("Type", BlockType),
                new XElement("Text", Text),
                new XElement("Location", string.Format("{0}, {1}", Location.X, Location.Y)),
                new XElement("Size", string.Format("{0}, {1}", Size.Width, Size.Height)),
                xmlLeft,
                xmlRight,
                xmlExpressions);

            return xmlBlock;
        }

        /// <summary>Update ports positions.</summary>
        public void UpdatePortsPositions()
        {
            // Left ports

            leftPorts.Clear();

            // Left ports sit PortSize / 2 + BorderWidth = 6 pixels left of the rectangle. Several
            // ports are spaced PortsDistance apart as a group centred on the rectangle: height 60
            // with 3 ports starts at (60 - 40) / 2 = 10, giving 10, 30 and 50. With no visible
            // parameters the list stays empty.
            int x = Location.X + rectangle.X - PortSize / 2 - BorderWidth;
            if (LeftParametersToShow.Count == 1)
            {
                leftPorts.Add(new Point(x, Location.Y + rectangle.Y + rectangle.Height / 2));
            }
            else if (LeftParametersToShow.Count > 1)
            {
                int y = Location.Y + rectangle.Y + (rectangle.Height - (LeftParametersToShow.Count - 1) * PortsDistance) / 2;
                for (int i = 0; i < LeftParametersToShow.Count; ++i)
                    leftPorts.Add(new Point(x, y + i * PortsDistance));
            }

            // Right ports

            rightPorts.Clear();

            // Right ports sit PortSize / 2 = 5 pixels right of the rectangle's right edge, with
            // the same vertical rule.
            x = Location.X + rectangle.X + rectangle.Width + PortSize / 2;
            if (RightParametersToShow.Count == 1)
            {
                rightPorts.Add(new Point(x, Location.Y + rectangle.Y + rectangle.Height / 2));
            }
            else if (RightParametersToShow.Count > 1)
            {
                int y = Location.Y + rectangle.Y + (rectangle.Height - (RightParametersToShow.Count - 1) * PortsDistance) / 2;
                for (int i = 0; i < RightParametersToShow.Count; ++i)
                    rightPorts.Add(new Point(x, y + i * PortsDistance));
            }
        }

        /// <summary>Update size.</summary>
        /// <param name="graphics">Graphics.</param>
        public void UpdateSize(Graphics graphics)
        {
            // Measured sizes are inflated by 10 % for the block text and name and by 20 % for
            // parameter names, as slack around the measurement.
            const float BlockStringFactor = 1.1f;
            const float PortStringFactor = 1.2f;

            // Empty text contributes no size and no margins, so such a block is sized by its name,
            // its ports and the 40 × 40 minimum.
            Size textSize = new Size(0, 0);

            if (!string.IsNullOrEmpty(Text))
            {
                textSize = MeasureString(Text, textFont, BlockStringFactor, graphics);
                textSize.Width += TextMargin * 2;
                textSize.Height += TextMargin * 2;
            }

            // The name is always measured; the constructor and FromXml require it to be non-empty.
            Size nameSize = MeasureString(Name, nameFont, BlockStringFactor, graphics);

            // PortsMinMargin is reserved beside the rectangle on each side that has ports, for the
            // chevrons.
            int leftPortsMargin = LeftParametersToShow.Any() ? PortsMinMargin : 0;
            int rightPortsMargin = RightParametersToShow.Any() ? PortsMinMargin : 0;

            // Appending 0 keeps Max from throwing on an empty sequence and makes a side with no
            // visible parameters 0 wide.
            leftParametersWidth = LeftParametersToShow.Select(p => MeasureString(p.Name, leftParameterFont, PortStringFactor, graphics)).Select(s => s.Width).Concat(new[] { 0 }).Max();
            rightParametersWidth = RightParametersToShow.Select(p => MeasureString(p.Name, rightParameterFont, PortStringFactor, graphics)).Select(s => s.Width).Concat(new[] { 0 }).Max();

            // The margin is added only when a column exists, so a side without names takes no
            // room.
            if (leftParametersWidth > 0)
                leftParametersWidth += ParameterNameMargin;
            if (rightParametersWidth > 0)
                rightParametersWidth += ParameterNameMargin;

            int leftMinHeight = 0;
            // n ports need n × PortsDistance + BorderWidth, so 3 ports need 61 pixels.
            if (LeftParametersToShow.Count > 0)
                leftMinHeight = (LeftParametersToShow.Count - 1) * PortsDistance + PortsDistance + BorderWidth;

            int rightMinHeight = 0;
            if (RightParametersToShow.Count > 0)
                rightMinHeight = (RightParametersToShow.Count - 1) * PortsDistance + PortsDistance + BorderWidth;

            int portsMinHeight = Math.Max(leftMinHeight, rightMinHeight);

            rectangle = new Rectangle();
            rectangle.X = leftPortsMargin;
            // Room for the text, both name columns and the border, but never smaller than MinWidth
            // × MinHeight.
            rectangle.Width = Math.Max(MinWidth, textSize.Width + leftParametersWidth + rightParametersWidth + BorderWidth * 2);
            rectangle.Height = Math.Max(MinHeight, Math.Max(textSize.Height, portsMinHeight));

            // A name wider than the rectangle plus its left margin shifts the rectangle right so
            // both share one centre. With a rectangle 40 wide, margins of 10 and a name 100 wide,
            // 50 > 30, so X = 10 + 20 = 30.
            if (nameSize.Width / 2 > rectangle.Width / 2 + leftPortsMargin)
                rectangle.X += nameSize.Width / 2 - (rectangle.Width / 2 + leftPortsMargin);

            Size blockSize = new Size();
            // Each half of the width is the larger of half the name and half the rectangle plus
            // that side's port margin. In the example above that gives 50 + 50 = 100, with the
            // rectangle spanning 30 to 70 around the centre at 50.
            blockSize.Width = Math.Max(nameSize.Width / 2, rectangle.Width / 2 + leftPortsMargin) + Math.Max(nameSize.Width / 2, rectangle.Width / 2 + rightPortsMargin);
            blockSize.Height = rectangle.Height + nameSize.Height;

            Size = blockSize;
        }

        /// <summary>Create block object from XML element.</summary>
        /// <param name="blockElement">XML element.</param>
        /// <param name="parameters">Parameters.</param>
        /// <returns><c>true</c> if succeeded, <c>false</c> if failed.</returns>
        protected virtual bool FromXml(XElement blockElement, IList<Parameter> parameters)
        {
            // Fields are read in the order ToXml writes them. The first problem is reported and
            // returns false, and any fields read before it stay changed.
            Name = Xml.GetString(blockElement.Attribute("Name"), string.Empty);
            if (string.IsNullOrEmpty(Name))
            {
                Global.Error("XML error", "Block does not have a name.", true);
                return false;
            }

            // The stored UID replaces the constructor's fresh one, so a loaded block keeps the
            // identifier it was saved with.
            UID = Xml.GetString(blockElement.Attribute("UID"), string.Empty);
            if (string.IsNullOrEmpty(UID))
            {
                Global.Error("XML error", "Block does not have a unique identifier.", true);
                return false;
            }

            // A missing Text element is read as an empty string.
            Text = Xml.GetString(blockElement.Element("Text"), string.Empty);

            // Exactly one comma is required: "10, 20" splits into "10" and " 20", and int.TryParse
            // accepts the leading space.
            string[] s = Xml.GetString(blockElement.Element("Location"), string.Empty).Split(',');
            if (s.Length != 2)
            {
                Global.Error("XML error", "Block location has wrong format.", true);
                return false;
            }

            {
                // The extra braces scope x and y so the same names can be declared again for Size
                // below.
                int x, y;
                if (!int.TryParse(s[0], out x) || !int.TryParse(s[1], out y))
                {
                    Global.Error("XML error", "Block location coordinates have wrong format.", true);
                    return false;
                }

                Location = new Point(x, y);
            }

            s = Xml.GetString(blockElement.Element("Size"), string.Empty).Split(',');
            if (s.Length != 2)
            {
                Global.Error("XML error", "Block size has wrong format.", true);
                return false;
            }

            {
                int x, y;
                if (!int.TryParse(s[0], out x) || !int.TryParse(s[1], out y))
                {
                    Global.Error("XML error", "Block size has wrong format.", true);
                    return false;
                }

                // The loaded size holds only until the next UpdateSize, which Draw calls.
                Size = new Size(x, y);
            }

            // Clearing first makes loading replace, rather than append to, any parameters already
            // present.
            leftParameters.Clear();
            XElement xmlLeft = blockElement.Element("LeftParameters");
            if (xmlLeft != null)
            {
                foreach (XElement p in xmlLeft.Elements("Parameter"))
                {
                    string name = Xml.GetString(p.Attribute("Name"), string.Empty);
                    string uid = Xml.GetString(p.Attribute("UID"), string.Empty);

                    if (string.IsNullOrEmpty(uid))
                    {
                        Global.Error("XML error", string.Format("Parameter \"{0}\" in Block does not have UID.", name), true);
                        return false;
                    }

                    // Matching is by UID alone, ignoring case, and the first match in the supplied
                    // list wins; the name is used only in messages.
                    Parameter parameter = parameters.FirstOrDefault(pr => {
                        return pr.UID.ToUpper().Equals(uid.ToUpper());
                    });

                    if (parameter == null)
                    {
                        Global.Error("XML error", string.Format("Can not find following parameter:\nName: {0}\nUID: {1}.", name, uid), true);
                        return false;
                    }

                    leftParameters.Add(parameter);
                }
            }

            // The right side follows the same rules as the left.
            rightParameters.Clear();
            XElement xmlRight = blockElement.Element("RightParameters");
            if (xmlRight != null)
            {
                foreach (XElement p in xmlRight.Elements("Parameter"))
                {
                    string name = Xml.GetString(p.Attribute("Name"), string.Empty);
                    string uid = Xml.GetString(p.Attribute("UID"), string.Empty);

                    if (string.IsNullOrEmpty(uid))
                    {
                        Global.Error("XML error", string.Format("Parameter \"{0}\" in Block does not have UID.", name), true);
                        return false;
                    }

                    Parameter parameter = parameters.FirstOrDefault(pr => {
                        return pr.UID.ToUpper().Equals(uid.ToUpper());
                    });

                    if (parameter == null)
                    {
                        Global.Error("XML error", string.Format("Can not find following parameter:\nName: {0}\nUID: {1}.", name, uid), true);
                        return false;
                    }

                    rightParameters.Add(parameter);
                }
            }

            expressions.Clear();
            XElement xmlExpressions = blockElement.Element("Expressions");
            if (xmlExpressions != null)
            {
                foreach (XElement e in xmlExpressions.Elements("Expression"))
                {
                    // Each expression receives the whole supplied parameter list, not only this
                    // block's. A null result aborts loading without another message here.
                    Expression expression = Expression.CreateFromXml(e, parameters);
                    if (expression == null)
                        return false;

                    expressions.Add(expression);
                }
            }

            return true;
        }

        /// <summary>Measure string.</summary>
        /// <param name="str">String.</param>
        /// <param name="font">Font.</param>
        /// <param name="factor">Factor.</param>
        /// <param name="graphics">Graphics.</param>
        /// <returns>String size.</returns>
        private Size MeasureString(string str, Font font, float factor, Graphics graphics)
        {
            // Spaces become underscores so they count toward the width like a visible character,
            // and a width of 0 sets no wrap limit. The factor scales both dimensions and ToSize
            // truncates, so 33.9 × 1.1 = 37.29 becomes 37.
            SizeF s = graphics.MeasureString(str.Replace(' ', '_'), font, 0, StringFormat.GenericTypographic);
            s.Width *= factor;
            s.Height *= factor;

            return s.ToSize();
        }

        [OnDeserialized]
        private void AfterDeserialization(StreamingContext context)
        {
            // Runs after the formatter rebuilds the object graph. It relinks each parameter to
            // this block, then lets every expression resolve its parameter references through a
            // map keyed by exact UID. ToDictionary throws if two parameters share a UID.
            foreach (Parameter parameter in Parameters)
                parameter.Block = this;

            var parametersMap = Parameters.ToDictionary(p => p.UID, p => p);

            expressions.ForEach(expression => expression.RestoreAfterDeserialization(parametersMap));
        }
        #endregion
    }
}
