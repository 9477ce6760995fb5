/*
 * Keeps text alignment settings in a serializable form: the two alignments are stored as integers,
 * and the StringFormat built from them is created in the constructor and rebuilt after
 * deserialization.
 */
using System;
using System.Drawing;
using System.Runtime.Serialization;

namespace DASY.Blocks
{
	[Serializable]
	public class SerializableStringFormat
	{
		/// <summary>
		/// Not serialized; rebuilt from the stored alignments.
		/// </summary>
		[NonSerialized]
		private StringFormat stringFormat;
		
		private readonly int alignment;
		private readonly int lineAlignment;
		
		public SerializableStringFormat(StringAlignment alignment, StringAlignment lineAlignment)
		{
			this.alignment = (int) alignment;
			this.lineAlignment = (int) lineAlignment;
			this.stringFormat = new StringFormat
			                    	{
			                    		Alignment = alignment,
			                    		LineAlignment = lineAlignment
			                    	};
		}

		/// <summary>
		/// The constructor does not run on deserialization, so without this the StringFormat
		/// property would return null.
		/// </summary>
		[OnDeserialized]
		private void AfterDeserialization(StreamingContext context)
		{
			this.stringFormat = new StringFormat
			                    	{
			                    		Alignment = (StringAlignment) this.alignment,
			                    		LineAlignment = (StringAlignment) this.lineAlignment
			                    	};
		}

		public StringFormat StringFormat
		{
			get { return stringFormat; }
		}
	}
}
