// Stand-in for the chart control of System.Windows.Forms.DataVisualization (Mono ships it
// unimplemented): the chart elements that DASY uses, with only the members it uses.
using System.Collections.ObjectModel;
using System.Drawing;

namespace System.Windows.Forms.DataVisualization.Charting
{
    public enum ChartDashStyle
    {
        NotSet,
        Solid
    }

    public enum ChartElementType
    {
        DataPoint
    }

    public enum SeriesChartType
    {
        Point,
        Line
    }

    /// <summary>A collection whose changes repaint the chart that holds it.</summary>
    public class ChartElementCollection<T> : Collection<T>
    {
        private readonly Chart chart;

        internal ChartElementCollection(Chart chart)
        {
            this.chart = chart;
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            this.chart.Invalidate();
        }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            if (item is ChartArea area)
            {
                area.Chart = this.chart;
            }
            if (item is CalloutAnnotation annotation)
            {
                annotation.Chart = this.chart;
            }
            this.chart.Invalidate();
        }

        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            this.chart.Invalidate();
        }

        protected override void SetItem(int index, T item)
        {
            base.SetItem(index, item);
            this.chart.Invalidate();
        }
    }

    public class ChartArea
    {
        public ChartArea()
        {
            this.AxisX = new Axis(this);
            this.AxisY = new Axis(this);
        }

        public Axis AxisX { get; }

        public Axis AxisY { get; }

        public string Name { get; set; }

        internal Chart Chart { get; set; }
    }

    /// <summary>An axis drawn over Minimum..Maximum; an unset bound follows the data.</summary>
    public class Axis
    {
        private readonly ChartArea area;
        private double maximum = double.NaN;
        private double minimum = double.NaN;
        private string title = string.Empty;

        internal Axis(ChartArea area)
        {
            this.area = area;
        }

        public double Maximum
        {
            get { return this.maximum; }
            set { this.maximum = value; this.area.Chart?.Invalidate(); }
        }

        public double Minimum
        {
            get { return this.minimum; }
            set { this.minimum = value; this.area.Chart?.Invalidate(); }
        }

        public string Title
        {
            get { return this.title; }
            set { this.title = value; this.area.Chart?.Invalidate(); }
        }
    }

    public class Legend
    {
    }

    public class Series
    {
        public Series(string name)
        {
            this.Name = name;
        }

        public int BorderWidth { get; set; } = 1;

        /// <summary>
        /// With no value set this is Point, the first enum value, whereas the library's Series
        /// defaults to Column.
        /// </summary>
        public SeriesChartType ChartType { get; set; }

        public string Name { get; }

        public Collection<DataPoint> Points { get; } = new Collection<DataPoint>();
    }

    public class DataPoint
    {
        public DataPoint(double x, double y)
        {
            this.X = x;
            this.Y = y;
        }

        public object Tag { get; set; }

        /// <summary>
        /// X and Y are internal and read-only in this stub; the library's DataPoint exposes
        /// settable XValue and YValues instead.
        /// </summary>
        internal double X { get; }

        internal double Y { get; }
    }

    public class HitTestResult
    {
        internal HitTestResult(object hit)
        {
            this.Object = hit;
        }

        public object Object { get; }
    }

    /// <summary>A text drawn beside the data point it is anchored to while it is visible.</summary>
    public class CalloutAnnotation
    {
        private DataPoint anchorDataPoint;
        private string text = string.Empty;
        private bool visible = true;

        /// <summary>
        /// Stored but never read when the stub draws a callout; in the library it aligns the
        /// annotation's text.
        /// </summary>
        public ContentAlignment Alignment { get; set; }

        public DataPoint AnchorDataPoint
        {
            get { return this.anchorDataPoint; }
            set { this.anchorDataPoint = value; this.Chart?.Invalidate(); }
        }

        public string Text
        {
            get { return this.text; }
            set { this.text = value; this.Chart?.Invalidate(); }
        }

        public bool Visible
        {
            get { return this.visible; }
            set { this.visible = value; this.Chart?.Invalidate(); }
        }

        internal Chart Chart { get; set; }
    }
}
