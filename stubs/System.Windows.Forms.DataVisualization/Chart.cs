// Stand-in for the chart control of System.Windows.Forms.DataVisualization (Mono ships it
// unimplemented): a plain XY chart that draws the first chart area's axes, the series as lines
// or markers and the visible callouts, and finds the drawn data point under the mouse.
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;

namespace System.Windows.Forms.DataVisualization.Charting
{
    public class Chart : Control, ISupportInitialize
    {
        private const int HitDistance = 5;
        private const int Ticks = 5;
        private static readonly Color[] Palette = { Color.RoyalBlue, Color.OrangeRed, Color.ForestGreen, Color.DarkViolet, Color.Goldenrod, Color.Teal };
        private static readonly Padding Margins = new Padding(60, 25, 20, 45);

        public Chart()
        {
            this.ChartAreas = new ChartElementCollection<ChartArea>(this);
            this.Series = new ChartElementCollection<Series>(this);
            this.Legends = new ChartElementCollection<Legend>(this);
            this.Annotations = new ChartElementCollection<CalloutAnnotation>(this);
            this.BackColor = Color.White;
            this.SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
        }

        public ChartElementCollection<CalloutAnnotation> Annotations { get; }

        public Color BorderlineColor { get; set; }

        public ChartDashStyle BorderlineDashStyle { get; set; }

        public ChartElementCollection<ChartArea> ChartAreas { get; }

        public ChartElementCollection<Legend> Legends { get; }

        public ChartElementCollection<Series> Series { get; }

        private Rectangle PlotArea
        {
            get
            {
                return new Rectangle(Margins.Left, Margins.Top,
                                     Math.Max(1, this.ClientSize.Width - Margins.Horizontal),
                                     Math.Max(1, this.ClientSize.Height - Margins.Vertical));
            }
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        /// <summary>The drawn data point within a few pixels of (x, y), in Object; else null.</summary>
        public HitTestResult HitTest(int x, int y, ChartElementType requestedElement)
        {
            // The requestedElement argument is ignored: this stub only looks for a data point
            // within 5 pixels and otherwise reports null, while the library's HitTest honours the
            // requested element type and can also report other chart parts.
            DataPoint hit = null;
            double best = HitDistance;
            Func<DataPoint, PointF> toPixel = this.ToPixel();
            foreach (DataPoint point in this.Series.SelectMany(s => s.Points))
            {
                PointF position = toPixel(point);
                double distance = Math.Sqrt((position.X - x) * (position.X - x) + (position.Y - y) * (position.Y - y));
                if (distance <= best)
                {
                    best = distance;
                    hit = point;
                }
            }

            return new HitTestResult(hit);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics graphics = e.Graphics;
            graphics.SmoothingMode = SmoothingMode.AntiAlias;
            // Only a solid border is drawn here; the library also draws dashed and dotted borders,
            // styles that this stub's ChartDashStyle does not have.
            if (this.BorderlineDashStyle == ChartDashStyle.Solid)
            {
                using (var pen = new Pen(this.BorderlineColor))
                {
                    graphics.DrawRectangle(pen, 0, 0, this.ClientSize.Width - 1, this.ClientSize.Height - 1);
                }
            }

            if (this.ChartAreas.Count == 0)
            {
                return;
            }

            // Only ChartAreas[0] is used: every series is scaled to its axes and legends are never
            // drawn, whereas the library draws each chart area with the series assigned to it,
            // plus the legends in Legends.
            this.DrawAxes(graphics);
            for (int i = 0; i < this.Series.Count; i++)
            {
                this.DrawSeries(graphics, this.Series[i], Palette[i % Palette.Length]);
            }

            // A callout is placed to the right of its point, or to the left when it would pass the
            // control's right edge, whatever its Alignment says.
            foreach (CalloutAnnotation annotation in this.Annotations.Where(a => a.Visible && a.AnchorDataPoint != null))
            {
                this.DrawCallout(graphics, annotation);
            }
        }

        private static string Format(double value)
        {
            return value.ToString("G4");
        }

        private void DrawAxes(Graphics graphics)
        {
            Rectangle plot = this.PlotArea;
            (double xMin, double xMax) = this.Range(this.ChartAreas[0].AxisX, p => p.X);
            (double yMin, double yMax) = this.Range(this.ChartAreas[0].AxisY, p => p.Y);
            using (var format = new StringFormat { Alignment = StringAlignment.Center })
            {
                graphics.DrawRectangle(Pens.Black, plot);
                for (int i = 0; i <= Ticks; i++)
                {
                    float x = plot.Left + plot.Width * i / (float)Ticks;
                    float y = plot.Bottom - plot.Height * i / (float)Ticks;
                    graphics.DrawLine(Pens.LightGray, x, plot.Top, x, plot.Bottom);
                    graphics.DrawLine(Pens.LightGray, plot.Left, y, plot.Right, y);
                    graphics.DrawString(Format(xMin + (xMax - xMin) * i / Ticks), this.Font, Brushes.Black, x, plot.Bottom + 3, format);
                    SizeF size = graphics.MeasureString(Format(yMin + (yMax - yMin) * i / Ticks), this.Font);
                    graphics.DrawString(Format(yMin + (yMax - yMin) * i / Ticks), this.Font, Brushes.Black, plot.Left - size.Width - 3, y - size.Height / 2);
                }

                graphics.DrawString(this.ChartAreas[0].AxisX.Title, this.Font, Brushes.Black, plot.Left + plot.Width / 2f, plot.Bottom + 22, format);
                graphics.DrawString(this.ChartAreas[0].AxisY.Title, this.Font, Brushes.Black, plot.Left, 5, format);
            }
        }

        private void DrawCallout(Graphics graphics, CalloutAnnotation annotation)
        {
            PointF anchor = this.ToPixel()(annotation.AnchorDataPoint);
            SizeF size = graphics.MeasureString(annotation.Text, this.Font);
            var box = new RectangleF(anchor.X + 10, anchor.Y - size.Height / 2, size.Width + 6, size.Height + 4);
            if (box.Right > this.ClientSize.Width)
            {
                box.X = anchor.X - 10 - box.Width;
            }

            graphics.DrawLine(Pens.Gray, anchor, new PointF(box.X < anchor.X ? box.Right : box.Left, anchor.Y));
            graphics.FillRectangle(Brushes.LightYellow, box);
            graphics.DrawRectangle(Pens.Gray, box.X, box.Y, box.Width, box.Height);
            graphics.DrawString(annotation.Text, this.Font, Brushes.Black, box.X + 3, box.Y + 2);
        }

        private void DrawSeries(Graphics graphics, Series series, Color color)
        {
            PointF[] points = series.Points.Select(this.ToPixel()).ToArray();
            if (series.ChartType == SeriesChartType.Line && points.Length > 1)
            {
                using (var pen = new Pen(color, Math.Max(1, series.BorderWidth)))
                {
                    graphics.DrawLines(pen, points);
                }
                return;
            }

            using (var brush = new SolidBrush(color))
            {
                foreach (PointF point in points)
                {
                    graphics.FillEllipse(brush, point.X - 3, point.Y - 3, 7, 7);
                }
            }
        }

        /// <summary>The axis bounds, or the data's where they are not set.</summary>
        private (double, double) Range(Axis axis, Func<DataPoint, double> value)
        {
            double[] values = this.Series.SelectMany(s => s.Points).Select(value).ToArray();
            double min = double.IsNaN(axis.Minimum) ? (values.Length > 0 ? values.Min() : 0) : axis.Minimum;
            double max = double.IsNaN(axis.Maximum) ? (values.Length > 0 ? values.Max() : 1) : axis.Maximum;
            return max > min ? (min, max) : (min - 1, min + 1);
        }

        /// <summary>Where data points are drawn, with the plot area and axis bounds read once.</summary>
        private Func<DataPoint, PointF> ToPixel()
        {
            Rectangle plot = this.PlotArea;
            (double xMin, double xMax) = this.Range(this.ChartAreas[0].AxisX, p => p.X);
            (double yMin, double yMax) = this.Range(this.ChartAreas[0].AxisY, p => p.Y);
            return point => new PointF((float)(plot.Left + (point.X - xMin) / (xMax - xMin) * plot.Width),
                                       (float)(plot.Bottom - (point.Y - yMin) / (yMax - yMin) * plot.Height));
        }
    }
}
