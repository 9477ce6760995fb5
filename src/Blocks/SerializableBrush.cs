/*
 * Stores a solid brush's color as an ARGB integer so the object can be serialized, and rebuilds
 * the brush from that color when it is created or deserialized.
 */
namespace DASY.Blocks
{
    using System;
    using System.Drawing;
    using System.Runtime.Serialization;

    [Serializable]
    public class SerializableBrush
    {
        readonly int argb;

        /// <summary>
        /// The brush is left out of serialization and recreated from argb afterwards.
        /// </summary>
        [NonSerialized]
        Brush brush;

        public SerializableBrush(Color color)
        {
            this.argb = color.ToArgb();
            this.brush = new SolidBrush(color);
        }

        public Brush Brush => this.brush;

        [OnDeserialized]
        void AfterDeserialization(StreamingContext context)
        {
            this.brush = new SolidBrush(Color.FromArgb(this.argb));
        }
    }
}
