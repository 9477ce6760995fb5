/*
 * Wraps a GDI+ Pen so it can be binary-serialized: only the ARGB colour and the width are stored,
 * and the Pen is rebuilt from them after deserialization.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Runtime.Serialization;

namespace DASY.Blocks
{
    [Serializable]
    [SuppressMessage("Microsoft.Usage", "CA2240:ImplementISerializableCorrectly", Justification = "Pen does not implement ISerializable.")]
    public class SerializablePen
    {
        private readonly int argb;
        private readonly float width;

        /// <summary>
        /// Excluded from serialization, so it would be null after loading without the
        /// OnDeserialized rebuild below.
        /// </summary>
        [NonSerialized]
        private Pen pen;

        public SerializablePen(Color color, float width)
        {
            this.argb = color.ToArgb();
            this.width = width;

            this.pen = new Pen(color, width);
        }

        public Pen Pen
        {
            get { return this.pen; }
        }

        [OnDeserialized]
        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "context", Justification = "Optional parameter.")]
        [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic", Justification = "Optional parameter.")]
        private void AfterDeserialization(StreamingContext context)
        {
            // Runs after the stored fields are restored, so argb and width already hold their
            // saved values here.
            this.pen = new Pen(Color.FromArgb(this.argb), this.width);
        }
    }
}
