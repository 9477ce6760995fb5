/*
 * Models a link between two block parameters as a list of points forming a horizontal and vertical
 * polyline. Each end is kept both as an object reference and as a UID string. CreateFromXml and
 * ToXml move ends through XML by UID, while binary serialization keeps only the strings, which
 * RestoreAfterDeserialization turns back into references. SetBegin and SetEnd change an end and
 * notify the blocks through OnDisconnect and OnConnect. UpdateEndPoints moves the first and last
 * points onto the ports. Refresh rebuilds the path between the fixed points to go around the
 * blocks, and Merge drops points that lie between collinear neighbours.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Linq;
using DASY.Blocks;

namespace DASY
{
    /// <summary>
    /// Тип связи параметров. Представляет собой последовательность точек, соединнённых потенциальными линиями
    /// (только горизонтальными и вертикальными), причем первая и последняя точки обязательно горизонтальные.
    /// Линии не должны пересекаться.
    /// </summary>
    [Serializable]
    internal class Connection
    {
        #region Private constant fields

        /// <summary>
        /// Clearance, in point coordinates, that Refresh keeps between a detour and a port; for
        /// example, a line passing right of a point at X=100 turns at X=120.
        /// </summary>
        private const int PortMarginX = 20;
        private const int PortMarginY = 20;

        #endregion

        #region Constructors

        public Connection()
        {
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Each end setter stores the reference and copies its UID into a string field, or null
        /// when cleared, so only the strings need to survive binary serialization.
        /// </summary>
        public Block BeginBlock
        {
            get { return beginBlock; }
            private set
            {
                beginBlock = value;
                beginBlockUID = (value == null) ? null : value.UID;
            }
        }

        public Parameter BeginParameter
        {
            get { return beginParameter; }
            private set
            {
                beginParameter = value;
                beginParameterUID = (value == null) ? null : value.UID;
            }
        }

        public Block EndBlock
        {
            get { return endBlock; }
            private set
            {
                endBlock = value;
                endBlockUID = (value == null) ? null : value.UID;
            }
        }

        public Parameter EndParameter
        {
            get { return endParameter; }
            private set
            {
                endParameter = value;
                endParameterUID = (value == null) ? null : value.UID;
            }
        }

        /// <summary>
        /// The live list is returned, not a copy, so Merge, Refresh, UpdateEndPoints and callers
        /// all edit the path in place.
        /// </summary>
        public List<ConnectionPoint> Points
        {
            get { return points; }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Begin and End are each optional, and a missing element leaves that end unset; a present
        /// one must name both a block and a parameter by UID. Every error goes to Global.Error and
        /// yields null. UIDs match case-insensitively, and the Name attribute only feeds the error
        /// text. The parameter is sought in the whole parameters list rather than among the found
        /// block's parameters.
        /// </summary>
        public static Connection CreateFromXml(XElement connectionElement, IList<Block> blocks, IList<Parameter> parameters)
        {
            var connection = new Connection();

            var xmlBegin = connectionElement.Element("Begin");
            if (xmlBegin != null)
            {
                var xmlBeginBlock = xmlBegin.Element("Block");
                var xmlBeginParameter = xmlBegin.Element("Parameter");

                if (xmlBeginBlock == null || xmlBeginParameter == null)
                {
                    Global.Error("XML error", "Connection begin must have block and parameter.", true);
                    return null;
                }

                var name = Xml.GetString(xmlBeginBlock.Attribute("Name"), String.Empty);
                var uid = Xml.GetString(xmlBeginBlock.Attribute("UID"), null);

                if (uid == null)
                {

                    Global.Error("XML error", "Connection.BeginBlock: block must have UID.", true);
                    return null;
                }

                connection.BeginBlock = blocks.FirstOrDefault(b => b.UID.ToUpper().Equals(uid.ToUpper()));

                if (connection.BeginBlock == null)
                {
                    Global.Error("XML error",
                        String.Format("Connection.BeginBlock: can not find block with\nName: {0}\nUID: {1}", name, uid),
                        true);
                    return null;
                }

                name = Xml.GetString(xmlBeginParameter.Attribute("Name"), String.Empty);
                uid = Xml.GetString(xmlBeginParameter.Attribute("UID"), null);

                if (uid == null)
                {

                    Global.Error("XML error", "Connection.BeginParameter: parameter must have UID.", true);
                    return null;
                }

                connection.BeginParameter = parameters.FirstOrDefault(p => p.UID.ToUpper().Equals(uid.ToUpper()));

                if (connection.BeginParameter == null)
                {
                    var error = String.Format("Connection.BeginParameter: can not find parameter with\nName: {0}\nUID: {1}", name, uid);
                    Global.Error("XML error", error, true);
                    return null;
                }
            }
            
            var xmlEnd = connectionElement.Element("End");
            if (xmlEnd != null)
            {
                var xmlEndBlock = xmlEnd.Element("Block");
                var xmlEndParameter = xmlEnd.Element("Parameter");

                if (xmlEndBlock == null || xmlEndParameter == null)
                {
                    Global.Error("XML error", "Connection end must have block and parameter.", true);
                    return null;
                }

                var name = Xml.GetString(xmlEndBlock.Attribute("Name"), String.Empty);
                var uid = Xml.GetString(xmlEndBlock.Attribute("UID"), null);

                if (uid == null)
                {

                    Global.Error("XML error", "Connection.EndBlock: block must have UID.", true);
                    return null;
                }

                connection.EndBlock = blocks.FirstOrDefault(b => b.UID.ToUpper().Equals(uid.ToUpper()));

                if (connection.EndBlock == null)
                {
                    Global.Error("XML error",
                        String.Format("Connection.EndBlock: can not find block with\nName: {0}\nUID: {1}", name, uid),
                        true);
                    return null;
                }

                name = Xml.GetString(xmlEndParameter.Attribute("Name"), String.Empty);
                uid = Xml.GetString(xmlEndParameter.Attribute("UID"), null);

                if (uid == null)
                {

                    Global.Error("XML error", "Connection.EndParameter: parameter must have UID.", true);
                    return null;
                }

                connection.EndParameter = parameters.FirstOrDefault(p => p.UID.ToUpper().Equals(uid.ToUpper()));

                if (connection.EndParameter == null)
                {
                    var error = String.Format("Connection.EndParameter: can not find parameter with\nName: {0}\nUID: {1}", name, uid);
                    Global.Error("XML error", error, true);
                    return null;
                }
            }

            // Points are added in document order; without a Points element the connection has no
            // points.
            var xmlPoints = connectionElement.Element("Points");
            if (xmlPoints != null)

                foreach (var xmlPoint in xmlPoints.Elements("Point"))
                {
                    var point = ConnectionPoint.CreateFromXml(xmlPoint);

                    // One malformed point discards the whole connection.
                    if (point == null) return null;

                    connection.Points.Add(point);
                }

            // The blocks are told about the connection only once it is whole and returned.
            if (connection.BeginBlock != null) connection.BeginBlock.OnConnect(connection);
            if (connection.EndBlock != null) connection.EndBlock.OnConnect(connection);

            return connection;
        }

        /// <summary>
        /// Объединение лишних вертикальных и горизонтальных линий.
        /// </summary>
        public void Merge()
        {
            // Each inner point is tested against its original neighbours, not the ones kept so
            // far. For example, (0,0),(10,0),(20,0),(20,5) drops (10,0) and keeps (20,0) as the
            // corner. The first and last points are always added, so an empty list makes First
            // throw and a single point ends up added twice.
            var oldPoints = new List<ConnectionPoint>();
            oldPoints.AddRange(Points);
            Points.Clear();
            
            Points.Add(oldPoints.First());
            for (var i = 1; i < oldPoints.Count - 1; i++)
            {
                if (oldPoints[i].X == oldPoints[i - 1].X && oldPoints[i].X == oldPoints[i + 1].X) continue;
                if (oldPoints[i].Y == oldPoints[i - 1].Y && oldPoints[i].Y == oldPoints[i + 1].Y) continue;

                Points.Add(oldPoints[i]);
            }                
            Points.Add(oldPoints.Last());
        }

        /// <summary>
        /// Изменение взаимного расположения блоков
        /// </summary>
        public void Refresh()
        {
            // Закрытие блоков изменяет их положение. Изменение взаимного положения блоков
            // может вызвать перепутывание потенциальных связей.
            if (BeginBlock != null)
            {
                // An end whose parameter no longer appears among the block's shown left or right
                // parameters is cleared through SetBegin, which also notifies the blocks; a
                // parameter left without a block is cleared the same way.
                var inLeft = BeginBlock.LeftParametersToShow.Contains(BeginParameter);
                var inRight = BeginBlock.RightParametersToShow.Contains(BeginParameter);

                if (!inLeft && !inRight)
                    SetBegin(null, null);
            }
            else if (BeginParameter != null)
                SetBegin(null, null);
            
            // Same check for the end side, cleared through SetEnd.
            if (EndBlock != null)
            {
                var inLeft = EndBlock.LeftParametersToShow.Contains(EndParameter);
                var inRight = EndBlock.RightParametersToShow.Contains(EndParameter);

                if (!inLeft && !inRight)
                    SetEnd(null, null);
            }
            else if (EndParameter != null)
                SetEnd(null, null);
            

            // Точки начала и конца не изменяются, так как блоки всегда находятся слева от связи.
            if (Points.Count < 2)
                throw new Exception("Can not reconnect Connection: Points array contains less than 2 points.");

            // Fixed flags keep both ends through the filter below and stop the alignment steps
            // from moving their Y. Points with neither flag set are discarded, and the path
            // between the kept points is rebuilt.
            Points.First().FixedX = true;
            Points.First().FixedY = true;
            Points.Last().FixedX = true;
            Points.Last().FixedY = true;

            // Отбрасываем "лишние" точки. Зеленая точка не может оказаться между красных, так как она идёт
            // строго от красной в направлении увеличения Х (т.е. вправо). Однако может получиться так,
            // что сразу за зеленой точкой окажется далеко стоящая красная точка.
            var oldPoints = Points.Where(p => p.FixedX || p.FixedY).ToList();
            Points.Clear();

            // For each consecutive pair, p1 is emitted and then either one point of the pair is
            // moved level with the other, or none, two or four routing points are appended; the
            // last kept point is added after the loop.
            for (var i = 0; i < oldPoints.Count - 1; i++)
            {
                var p1 = oldPoints[i];
                var p2 = oldPoints[i + 1];

                // beginPair and endPair mark a pair that touches a connected end. On any other
                // pair, beginParamInRight, endParamInLeft, beginMayGoLeft and endMayGoRight are
                // all true, so only the port sides of real ends restrict the route. The sides come
                // from LeftParameters and RightParameters, not the shown lists.
                var beginPair = ((p1 == oldPoints.First()) && BeginParameter != null);
                var endPair = ((p2 == oldPoints.Last()) && EndParameter != null);

                var beginParamInLeft = beginPair && BeginBlock.LeftParameters.Contains(BeginParameter);
                var endParamInRight = endPair && EndBlock.RightParameters.Contains(EndParameter);

                var beginParamInRight = !beginPair || !beginParamInLeft;
                var endParamInLeft = !endPair || !endParamInRight;

                var beginMayGoLeft = !beginPair || beginParamInLeft;
                var endMayGoRight = !endPair || endParamInRight;

                // p1 goes in before the p1.Y step below may move it; the list holds the same
                // object, so that move still shows in the path.
                Points.Add(p1);
                
                // при постоянстве координат возможно появление бесполезных связей.
                if (p1.X == p2.X || p1.Y == p2.Y) continue;

                // выравниваем нефиксированную по вертикали точку.
                if (!p2.FixedY && (p1 != oldPoints.First() || p1.X < p2.X || beginParamInLeft))
                {
                    p2.Y = p1.Y;
                    continue;
                }

                // The mirror step moves p1 to p2's level, under the matching rule for the end
                // point.
                if (!p1.FixedY && (p2 != oldPoints.Last() || p1.X < p2.X || endParamInRight))
                {
                    p1.Y = p2.Y;
                    continue;
                }

                // выстраиваем линию по трем сегментам.
                if (p2.X >= p1.X && beginParamInRight && endParamInLeft || p2.X <= p1.X && beginMayGoLeft && endMayGoRight)
                {
                    var midX = (p1.X + p2.X) / 2;
                    Points.Add(new ConnectionPoint(midX, p1.Y));
                    Points.Add(new ConnectionPoint(midX, p2.Y));
                }

                // выстраиваем линию по пяти сегментам.
                else if (p2.X >= p1.X && beginParamInRight || p2.X <= p1.X && endMayGoRight)
                {
                    // определяем какой из блоков связи правее.
                    ConnectionPoint pL, pR;
                    var reversed = false;
                    var newPoints = new List<ConnectionPoint>();

                    if (p2.X >= p1.X && beginParamInRight)
                    {
                        pL = p1;
                        pR = p2;
                    }
                    else
                    {
                        pL = p2;
                        pR = p1;
                        reversed = true;
                    }

                    // When the ends are less than PortMarginY apart in Y, the line steps
                    // PortMarginY beyond pR's level on the side away from pL. For example,
                    // pL=(0,0) and pR=(100,10) give (20,0),(20,30),(120,30),(120,10).
                    if (Math.Abs(pL.Y - pR.Y) < PortMarginY)
                    {
                        // случай, когда связь начинается на том же уровне, что и заканчивается.

                        var newX = pL.X + PortMarginX;
                        var newY = pR.Y + ((pR.Y > pL.Y) ? PortMarginY : -PortMarginY);
                        var newX2 = pR.X + PortMarginX;

                        newPoints.Add(new ConnectionPoint(newX, pL.Y));
                        newPoints.Add(new ConnectionPoint(newX, newY));
                        newPoints.Add(new ConnectionPoint(newX2, newY));
                        newPoints.Add(new ConnectionPoint(newX2, pR.Y));
                    }
                    else
                    {
                        // обычный случай.

                        var newX = pR.X + PortMarginX;

                        newPoints.Add(new ConnectionPoint(newX, pL.Y));
                        newPoints.Add(new ConnectionPoint(newX, pR.Y));
                    }

                    if (reversed) newPoints.Reverse();
                    Points.AddRange(newPoints);
                }

                // выстраиваем линию по пяти сегментам.
                else if (p2.X >= p1.X && endParamInLeft || p2.X <= p1.X && beginMayGoLeft)
                {
                    // определяем какой из блоков связи правее.
                    ConnectionPoint pL, pR;
                    var reversed = false;
                    var newPoints = new List<ConnectionPoint>();

                    if (p2.X >= p1.X && endParamInLeft)
                    {
                        pL = p1;
                        pR = p2;
                    }
                    else
                    {
                        pL = p2;
                        pR = p1;
                        reversed = true;
                    }

                    var newX = pL.X - PortMarginX;

                    newPoints.Add(new ConnectionPoint(newX, pL.Y));

                    if (Math.Abs(pL.Y - pR.Y) < PortMarginY)
                    {
                        // случай, когда связь начинается на том же уровне, что и заканчивается.

                        var newY = pR.Y + ((pR.Y > pL.Y) ? PortMarginY : -PortMarginY);
                        var newX2 = pR.X - PortMarginX;

                        newPoints.Add(new ConnectionPoint(newX, newY));
                        newPoints.Add(new ConnectionPoint(newX2, newY));
                        newPoints.Add(new ConnectionPoint(newX2, pR.Y));
                    }
                    else
                    {
                        // обычный случай.

                        newPoints.Add(new ConnectionPoint(newX, pR.Y));
                    }

                    if (reversed) newPoints.Reverse();
                    Points.AddRange(newPoints);
                }

                // выстраиваем линию по пяти сегментам.
                else
                {
                    // определяем какой из блоков связи правее.
                    ConnectionPoint pL, pR;
                    var reversed = false;
                    var newPoints = new List<ConnectionPoint>();

                    if (beginMayGoLeft)
                    {
                        pL = p1;
                        pR = p2;
                    }
                    else
                    {
                        pL = p2;
                        pR = p1;
                        reversed = true;
                    }

                    var newX0 = pL.X - PortMarginX;
                    var newY = Math.Max(pL.Y, pR.Y) + PortMarginY;
                    var newX2 = pR.X + PortMarginX;

                    newPoints.Add(new ConnectionPoint(newX0, pL.Y));
                    newPoints.Add(new ConnectionPoint(newX0, newY));
                    newPoints.Add(new ConnectionPoint(newX2, newY));
                    newPoints.Add(new ConnectionPoint(newX2, pR.Y));

                    if (reversed) newPoints.Reverse();
                    Points.AddRange(newPoints);
                }
            }

            // Clamping runs after all routing, so a detour such as X=-20 is pulled onto 0 and may
            // then coincide with a port point.
            Points.Add(oldPoints.Last());
            // устранение отрицательных координат. Все точки в положительном квадранте.
            foreach (var p in Points)
            {
                if (p.X < 0) p.X = 0;
                if (p.Y < 0) p.Y = 0;
            }
        }
        
        /// <summary>
        /// Обработка связ после десериализации проекта.
        /// </summary>
        public bool RestoreAfterDeserialization(IEnumerable<Block> blocks)
        {
            // Rebuilds the references that binary serialization skipped from the UID strings the
            // property setters recorded.
            var dict = blocks.ToDictionary(b => b.UID, b => b);
            
            // The dictionary throws on duplicate block UIDs. An end stored without a UID was not
            // set and stays unset. Any lookup that fails returns false, leaving the connection
            // only partly restored.
            if (beginBlockUID != null && !dict.TryGetValue(beginBlockUID, out beginBlock)) return false;
            if (endBlockUID != null && !dict.TryGetValue(endBlockUID, out endBlock)) return false;

            // Parameters match by exact, case-sensitive UID among the found block's own
            // Parameters, unlike CreateFromXml, which matches case-insensitively in one flat list.
            beginParameter = beginBlock?.Parameters.FirstOrDefault(p => p.UID == beginParameterUID);
            if (beginParameter == null && beginBlock != null) return false;

            endParameter = endBlock?.Parameters.FirstOrDefault(p => p.UID == endParameterUID);
            if (endParameter == null && endBlock != null) return false;

            return true;
        }

        /// <summary>
        /// The UIDs are taken again from the ends as they are now, because copying a submodel
        /// block gives the parameters inside it new UIDs after the ends were set.
        /// </summary>
        [OnSerializing]
        private void BeforeSerialization(StreamingContext context)
        {
            // Assigning each field back through its property runs the setter, which rewrites the
            // matching UID string from the object's current UID.
            BeginBlock = beginBlock;
            BeginParameter = beginParameter;
            EndBlock = endBlock;
            EndParameter = endParameter;
        }

        /// <summary>
        /// Изменение левой части связи
        /// </summary>
        /// <param name="block"></param>
        /// <param name="parameter"></param>
        public void SetBegin(Parameter parameter, Block block)
        {
            // OnDisconnect is sent only when a begin block exists and the parameter actually
            // changes, and it goes to both ends' blocks. The begin properties are then replaced,
            // and a non-null new block makes both blocks get OnConnect. Setting the same parameter
            // again therefore sends OnConnect without a preceding OnDisconnect.
            if (BeginBlock != null && BeginParameter != parameter)
            {
                if (BeginBlock != null)
                    BeginBlock.OnDisconnect(this);

                if (EndBlock != null)
                    EndBlock.OnDisconnect(this);
            }

            BeginParameter = parameter;
            BeginBlock = block;

            if (BeginBlock != null)
            {
                if (BeginBlock != null)
                    BeginBlock.OnConnect(this);

                if (EndBlock != null)
                    EndBlock.OnConnect(this);
            }
        }
        
        /// <summary>
        /// Изменение правой части связи
        /// </summary>
        /// <param name="block"></param>
        /// <param name="parameter"></param>
        public void SetEnd(Parameter parameter, Block block)
        {
            // Mirror of SetBegin, keyed on the end block and end parameter.
            if (EndBlock != null && EndParameter != parameter)
            {
                if (BeginBlock != null)
                    BeginBlock.OnDisconnect(this);

                if (EndBlock != null)
                    EndBlock.OnDisconnect(this);
            }

            EndParameter = parameter;
            EndBlock = block;

            if (EndBlock != null)
            {
                if (BeginBlock != null)
                    BeginBlock.OnConnect(this);

                if (EndBlock != null)
                    EndBlock.OnConnect(this);
            }
        }

        /// <summary>
        /// An end is written only when both its block and its parameter are set, which
        /// CreateFromXml reads back as an unset end. The Points element is always written, even
        /// when empty.
        /// </summary>
        public XElement ToXml()
        {
            var connectionElement = new XElement("Connection");

            if (BeginBlock != null && BeginParameter != null)
                connectionElement.Add(
                    new XElement("Begin",
                        new XElement("Block", 
                            new XAttribute("Name", BeginBlock.Name),
                            new XAttribute("UID", BeginBlock.UID)
                        ),
                        new XElement("Parameter", 
                            new XAttribute("Name", BeginParameter.Name),
                            new XAttribute("UID", BeginParameter.UID)
                        )
                    )
                );
            
            if (EndBlock != null && EndParameter != null)
                connectionElement.Add(
                    new XElement("End",
                        new XElement("Block", 
                            new XAttribute("Name", EndBlock.Name),
                            new XAttribute("UID", EndBlock.UID)
                        ),
                        new XElement("Parameter", 
                            new XAttribute("Name", EndParameter.Name),
                            new XAttribute("UID", EndParameter.UID)
                        )
                    )
                );

            var xmlPoints = new XElement("Points");
            Points.ForEach(p => xmlPoints.Add(p.ToXml()));
            connectionElement.Add(xmlPoints);

            return connectionElement;
        }

        public void UpdateEndPoints()
        {
            // count is the number of points needed so far: the begin end needs one, and the end
            // end needs a second only when a begin end exists. With both ends set and an empty
            // list, two points are created, the first at the begin port and the last at the end
            // port. With only the end set, one point is created and placed at the end port. A set
            // parameter expects its block to be set too.
            var count = 1;
            if (BeginParameter != null)
            {
                if (Points.Count < count) Points.Add(new ConnectionPoint(0, 0));

                var point = BeginBlock.GetPortPosition(BeginParameter);
                Points.First().X = point.X;
                Points.First().Y = point.Y;
                
                count++;
            }

            if (EndParameter != null)
            {
                if (Points.Count < count) Points.Add(new ConnectionPoint(0, 0));

                var point = EndBlock.GetPortPosition(EndParameter);
                Points.Last().X = point.X;
                Points.Last().Y = point.Y;
            }
        }
        
        #endregion

        #region Private fields

        /// <summary>
        /// Serialized with the connection; the path and the four UID strings below are all a
        /// deserialized connection keeps until RestoreAfterDeserialization relinks the ends.
        /// </summary>
        private readonly List<ConnectionPoint> points = new List<ConnectionPoint>();

        /// <summary>
        /// The references are NonSerialized; each is paired with a UID string that the property
        /// setter writes and RestoreAfterDeserialization reads.
        /// </summary>
        [NonSerialized] private Block beginBlock;
        private string beginBlockUID;

        [NonSerialized] private Parameter beginParameter;
        private string beginParameterUID;

        [NonSerialized] private Block endBlock;
        private string endBlockUID;

        [NonSerialized] private Parameter endParameter;
        private string endParameterUID;

        #endregion

    }
}
