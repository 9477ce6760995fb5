/*
 * An XY plot window: the caller fills DataSets, and on load each set becomes both an X choice in
 * the combo box and a checkable Y row in the list view. Each change of X selection, checked rows,
 * reorder option or a row's plot type calls UpdatePlots, which clears the chart and rebuilds one
 * series per checked Y set against the chosen X. Every chart point carries its data set and source
 * index in its Tag. The mouse handlers read that Tag from hit-tested points to raise
 * DataPointMouseClick, Enter and Leave. Enter and Leave depend on currentDataPoint being kept
 * between mouse moves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using DASY.UI.Controls;

namespace DASY.UI
{
    internal partial class XYPlotForm : Form
    {
        public XYPlotForm()
        {
            this.InitializeComponent();
        }

        #region Constants

        /// <summary>
        /// Positions match PlotType values (Line is 0, Points is 1), so Load indexes this array
        /// with (int)PlotType and AfterFieldEdit casts a chosen index back to PlotType.
        /// </summary>
        private readonly string[] plotTypes = new string[] { "Line", "Points" };

        #endregion // Constants

        #region Fields

        /// <summary>
        /// Filled by the caller through DataSets before the form loads; Load closes the form if it
        /// is empty or the sets differ in length.
        /// </summary>
        private readonly List<DataSet> dataSets = new List<DataSet>();
        private readonly List<DataSet> dataSetsY = new List<DataSet>();
        /// <summary>
        /// The point under the mouse at the last move, or null; it lets a move within one point
        /// raise nothing and a move off it raise Leave exactly once.
        /// </summary>
        private DataPoint currentDataPoint;
        /// <summary>
        /// Set by UpdatePlots and passed as the X set in every raised event.
        /// </summary>
        private DataSet dataSetX;

        #endregion // Fields

        #region Events

        public event DataPointMouseEventHandler DataPointMouseClick;
        public event DataPointMouseEventHandler DataPointMouseEnter;
        public event DataPointMouseEventHandler DataPointMouseLeave;

        #endregion // Events

        #region Properties

        public Chart Chart
        {
            get { return this.chart; }
        }

        public List<DataSet> DataSets
        {
            get { return this.dataSets; }
        }

        #endregion // Properties

        #region Other Properties

        private int LineThickness { get; set; }

        private bool ReorderIfNecessary { get; set; }

        #endregion // Other Properties

        #region UpdatePlots

        /// <summary>
        /// Rebuilds the chart from scratch, so it can run after any control change without leftover
        /// series or legends.
        /// </summary>
        private void UpdatePlots()
        {
            chart.Series.Clear();
            chart.Legends.Clear();

            if ( xComboBox.SelectedItem == null )
            {
                Global.Information( "XY plot", "Select X data." );
                return;
            }

            dataSetX = (DataSet)xComboBox.SelectedItem;

            dataSetsY.Clear();
            List<ListViewItem> items = yListView.Items.Cast<ListViewItem>().Where( lvi => lvi.Checked ).ToList();
            if ( items.Count == 0 )
                return;

            // With reordering, indexes lists X positions in ascending X order, e.g. X = {3, 1, 2}
            // gives {1, 2, 0}, so points are added at X 1, 2, 3 and a line does not zigzag;
            // without it the order is 0..n-1.
            List<int> indexes = ReorderIfNecessary ?
                dataSetX.Points.Select( ( p, i ) => new { Value = p, Index = i } ).OrderBy( pi => pi.Value ).Select( pi => pi.Index ).ToList() :
                Enumerable.Range( 0, dataSetX.Points.Count ).ToList();

            dataSetsY.AddRange( items.Select( lvi => (DataSet)lvi.Tag ) );

            double minX = dataSetX.Points.Min();
            double maxX = dataSetX.Points.Max();
            // NaN marks 'no value yet' so the first Y set always sets both bounds.
            double minY = Double.NaN;
            double maxY = Double.NaN;
            foreach ( DataSet ds2 in dataSetsY )
            {
                double maxY2 = ds2.Points.Max();
                if ( double.IsNaN( maxY ) || maxY2 > maxY )
                    maxY = maxY2;
                double minY2 = ds2.Points.Min();
                if ( double.IsNaN( minY ) || minY2 < minY )
                    minY = minY2;

                Series series = new Series( ds2.Name ) { ChartType = ( ds2.PlotType == PlotType.Line ) ? SeriesChartType.Line : SeriesChartType.Point };
                // Loops over the Y count but indexes through X positions, which relies on Load
                // having rejected sets of unequal length.
                for ( int i = 0; i < ds2.Points.Count; i++ )
                {
                    int index = indexes[i];
                    // Keeps the source index, not the loop position, so events report the original
                    // element even after reordering.
                    DataPointInfo pi = new DataPointInfo() { DataSet = ds2, Index = index };
                    series.Points.Add( new DataPoint( dataSetX.Points[index], ds2.Points[index] ) { Tag = pi } );
                }
                series.BorderWidth = LineThickness;
                chart.Series.Add( series );
            }

            chart.ChartAreas[0].AxisX.Title = dataSetX.Name;
            // Axis bounds always include zero and round outward by one past the truncated value,
            // e.g. minX -2.7 gives -3, maxX 4.2 gives 5, and minX 3 gives 0.
            if ( minX >= 0 )
                chart.ChartAreas[0].AxisX.Minimum = 0;
            else
                chart.ChartAreas[0].AxisX.Minimum = (int)minX - 1;
            if ( maxX <= 0 )
                chart.ChartAreas[0].AxisX.Maximum = 0;
            else
                chart.ChartAreas[0].AxisX.Maximum = (int)maxX + 1;

            if ( minY >= 0 )
                chart.ChartAreas[0].AxisY.Minimum = 0;
            else
                chart.ChartAreas[0].AxisY.Minimum = (int)minY - 1;
            if ( maxY <= 0 )
                chart.ChartAreas[0].AxisY.Maximum = 0;
            else
                chart.ChartAreas[0].AxisY.Maximum = (int)maxY + 1;
        }

        #endregion // UpdatePlots

        #region Load

        private void XYPlotForm_Load( object sender, EventArgs e )
        {
            // ReorderIfNecessary starts false, so this only syncs the box to the property.
            this.reorderCheckBox.Checked = ReorderIfNecessary;
            // Set before the combo selection below, since that selection already triggers the
            // first plot.
            LineThickness = 2;

            xComboBox.Items.Clear();
            yListView.Items.Clear();

            if ( this.dataSets.Count == 0 )
            {
                Global.Information( "XY plot", "No data to plot." );
                // Closing inside Load ends the form before any control is filled.
                Close();
                return;
            }

            int pointsCount = this.dataSets.First().Points.Count;
            if ( this.dataSets.Any( ds => ds.Points.Count != pointsCount ) )
            {
                Global.Error( "XY plot", "All data sets must have the same length.", false );
                Close();
                return;
            }

            List<DataSet> dataList = this.dataSets.ToList();
            dataList.ForEach( kv => xComboBox.Items.Add( kv ) );
            // Raises SelectedIndexChanged, so UpdatePlots runs here while the Y list is still
            // empty and leaves the chart blank.
            xComboBox.SelectedIndex = 0;

            foreach ( DataSet ds in dataList )
            {
                ListViewItem item = new ListViewItem( new string[] { ds.Name, plotTypes[(int)ds.PlotType] } );
                item.Tag = ds;
                yListView.Items.Add( item );
            }
            // Checking the second row raises ItemChecked and draws the first real plot, set 1
            // against set 0; with a single set nothing is checked.
            if ( yListView.Items.Count > 1 )
                yListView.Items[1].Checked = true;
        }

        #endregion // Load

        #region chart_MouseClick

        /// <summary>
        /// Hit testing is skipped when nobody subscribes; a hit point's Tag is unboxed back into
        /// the DataPointInfo added by UpdatePlots.
        /// </summary>
        private void chart_MouseClick( object sender, MouseEventArgs e )
        {
            if ( DataPointMouseClick == null )
                return;

            HitTestResult htr = chart.HitTest( e.Location.X, e.Location.Y, ChartElementType.DataPoint );
            DataPoint ptX = htr.Object as DataPoint;
            if ( ptX != null )
            {
                DataPointInfo pi = (DataPointInfo)ptX.Tag;
                DataPointMouseClick( sender, new DataPointMouseEventArgs( chart, dataSetX, pi.DataSet, pi.Index, ptX, e ) );
            }
        }

        #endregion // chart_MouseClick

        #region chart_MouseMove

        /// <summary>
        /// On a change of point, Leave fires for the old one before Enter fires for the new one;
        /// moving onto empty chart space raises only Leave and clears the remembered point. With no
        /// subscribers the remembered point is not updated.
        /// </summary>
        private void chart_MouseMove( object sender, MouseEventArgs e )
        {
            if ( DataPointMouseEnter == null && DataPointMouseLeave == null )
                return;

            HitTestResult htr = chart.HitTest( e.Location.X, e.Location.Y, ChartElementType.DataPoint );
            DataPoint ptX = htr.Object as DataPoint;

            if ( currentDataPoint != null )
            {
                if ( currentDataPoint.Equals( ptX ) )
                    return;

                if ( DataPointMouseLeave != null )
                {
                    DataPointInfo pi = (DataPointInfo)currentDataPoint.Tag;
                    DataPointMouseLeave( sender, new DataPointMouseEventArgs( chart, dataSetX, pi.DataSet, pi.Index, currentDataPoint, e ) );
                }
            }

            if ( ptX != null && DataPointMouseEnter != null )
            {
                DataPointInfo pi = (DataPointInfo)ptX.Tag;
                DataPointMouseEnter( sender, new DataPointMouseEventArgs( chart, dataSetX, pi.DataSet, pi.Index, ptX, e ) );
            }

            currentDataPoint = ptX;
        }

        #endregion // chart_MouseMove

        #region reorderCheckBox_CheckedChanged

        private void reorderCheckBox_CheckedChanged( object sender, EventArgs e )
        {
            ReorderIfNecessary = this.reorderCheckBox.Checked;
            this.UpdatePlots();
        }

        #endregion // reorderCheckBox_CheckedChanged

        #region xComboBox_SelectedIndexChanged

        private void xComboBox_SelectedIndexChanged( object sender, EventArgs e )
        {
            this.UpdatePlots();
        }

        #endregion // xComboBox_SelectedIndexChanged

        #region yListView_AfterFieldEdit

        /// <summary>
        /// NewValueIndex is a position in plotTypes as offered by BeforeFieldEdit; the change is
        /// written into the shared DataSet object, so the caller's list sees it too.
        /// </summary>
        private void yListView_AfterFieldEdit( object sender, AfterFieldEditEventArgs e )
        {
            DataSet ds = (DataSet)( e.Item.Tag );
            ds.PlotType = (PlotType)( e.NewValueIndex );
            this.UpdatePlots();
        }

        #endregion // yListView_AfterFieldEdit

        #region yListView_BeforeFieldEdit

        /// <summary>
        /// Only the Type column is editable, and only through a drop-down of plotTypes; Name and
        /// any other column get no editor.
        /// </summary>
        private void yListView_BeforeFieldEdit( object sender, BeforeFieldEditEventArgs e )
        {
            if ( e.Column != 1 )
                e.FieldType = MyListView.FieldType.None;
            else
            {
                e.FieldType = MyListView.FieldType.ComboBox;
                e.FieldItems = plotTypes;
            }
        }

        #endregion // yListView_BeforeFieldEdit

        #region yListView_ItemChecked

        private void yListView_ItemChecked( object sender, ItemCheckedEventArgs e )
        {
            this.UpdatePlots();
        }

        #endregion // yListView_ItemChecked

        #region Delegates

        public delegate void DataPointMouseEventHandler( object sender, DataPointMouseEventArgs e );

        #endregion // Delegates

        #region Nested Types

        public class DataSet
        {
            public string Name { get; set; }

            public PlotType PlotType { get; set; }

            public IList<double> Points { get; set; }
        }

        /// <summary>
        /// Stored boxed in each chart DataPoint's Tag to map a plotted point back to its set and
        /// source index.
        /// </summary>
        private struct DataPointInfo
        {
            public DataSet DataSet;
            public int Index;
        }

        public enum PlotType { Line, Points };

        #endregion // Nested Types
    }
}
