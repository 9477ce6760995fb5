using System;
using System.Drawing;
using System.Xml.Linq;

namespace DASY
{
	/// <summary>Point of a connection line.</summary>
	[Serializable]
	internal class ConnectionPoint
	{
		/// <summary>Constructor for connection point.</summary>
		/// <param name="x">X coordinate</param>
		/// <param name="y">Y coordinate</param>
		public ConnectionPoint(int x, int y)
		{
			this.X = x;
			this.Y = y;
		}

		/// <summary>Constructor for connection point.</summary>
		/// <param name="point">Point</param>
		public ConnectionPoint(Point point)
		{
			this.X = point.X;
			this.Y = point.Y;
		}

		#region Properties

		/// <summary>Determine if the X coordinate is fixed.</summary>
		public bool FixedX { get; set; }

		/// <summary>Determine if the Y coordinate is fixed.</summary>
		public bool FixedY { get; set; }

		/// <summary>X coordinate.</summary>
		public int X { get; set; }

		/// <summary>Y coordinate.</summary>
		public int Y { get; set; }

		#endregion


		#region Methods

		/// <summary>Create a connection point from XML.</summary>
		/// <param name="pointElement">Xml Element containing the point data</param>
		/// <returns>Connection point</returns>
		public static ConnectionPoint CreateFromXml(XElement pointElement)
		{
			int x, y;
			// Both coordinates are required; a missing or invalid one stops the load of this
			// point.
			if (!Xml.TryGetInt(pointElement.Attribute("X"), out x) || !Xml.TryGetInt(pointElement.Attribute("Y"), out y))
			{
				Global.Error("XML error", "Connection point does not have coordinates.", true);
				return null;
			}

			var point = new ConnectionPoint(x, y)
			            	{
			            		FixedX = Xml.GetBool(pointElement.Attribute("FixedX"), false),
			            		FixedY = Xml.GetBool(pointElement.Attribute("FixedY"), false)
			            	};
			return point;
		}

		/// <summary>Move the point by a specified offset.</summary>
		/// <param name="dx">Offset in X direction</param>
		/// <param name="dy">Offset in Y direction</param>
		public void Offset(int dx, int dy)
		{
			// Offset moves the point even when FixedX or FixedY is set; callers that care must
			// check those flags themselves.
			this.X += dx;
			this.Y += dy;
		}

		/// <summary>Serialize connection point into an Xml Element.</summary>
		/// <returns>Xml Element containing the point data</returns>
		public XElement ToXml()
		{
			return new XElement("Point",
			                    new XAttribute("X", this.X),
			                    new XAttribute("Y", this.Y),
			                    new XAttribute("FixedX", this.FixedX),
			                    new XAttribute("FixedY", this.FixedY));
		}

		#endregion
	}
}
