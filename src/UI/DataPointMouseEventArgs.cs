using System.Windows.Forms.DataVisualization.Charting;

namespace DASY.UI
{
    /// <summary>
    ///     Arguments for Mouse events occurring on a <see cref="DataPoint"/>.
    /// </summary>
    internal class DataPointMouseEventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DataPointMouseEventArgs" /> class.
        /// </summary>
        /// <param name="chart">The chart.</param>
        /// <param name="dataSetX">The X data set.</param>
        /// <param name="dataSetY">The Y data set.</param>
        /// <param name="index">The index.</param>
        /// <param name="dataPoint">The data point.</param>
        /// <param name="mouseEventArgs">The mouse event arguments.</param>
        public DataPointMouseEventArgs(
            Chart chart,
            XYPlotForm.DataSet dataSetX,
            XYPlotForm.DataSet dataSetY,
            int index,
            DataPoint dataPoint,
            System.Windows.Forms.MouseEventArgs mouseEventArgs)
        {
            // The chart and mouse arguments come in separately so a handler can read the button
            // and position without casting back through the chart.
            DataSetX = dataSetX;
            DataSetY = dataSetY;
            // Index is stored as given and never checked against the length of either data set.
            Index = index;
            DataPoint = dataPoint;
            MouseEventArgs = mouseEventArgs;
            // Every value is set once here; the private setters keep the event arguments fixed
            // after construction.
            Chart = chart;
        }

        /// <summary>
        /// Gets the chart.
        /// </summary>
        public Chart Chart { get; private set; }

        /// <summary>
        /// Gets the data point.
        /// </summary>
        public DataPoint DataPoint { get; private set; }

        /// <summary>
        /// Gets the X data set.
        /// </summary>
        public XYPlotForm.DataSet DataSetX { get; private set; }

        /// <summary>
        /// Gets the Y data set.
        /// </summary>
        public XYPlotForm.DataSet DataSetY { get; private set; }

        /// <summary>
        /// Gets the index.
        /// </summary>
        public int Index { get; private set; }

        /// <summary>
        /// Gets the mouse event arguments.
        /// </summary>
        public System.Windows.Forms.MouseEventArgs MouseEventArgs { get; private set; }
    }
}
