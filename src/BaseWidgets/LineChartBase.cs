/*
 * Abstract line-chart widget that turns a table of period, name and value rows into one time
 * series per distinct name. The constructor applies fixed chart settings and then, outside design
 * time, runs the subclass hooks that build the filters and the widget query. Assigning DataSource
 * clears the chart, parses each period into a date, sorts the rows, and walks them in order to
 * build the series.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using Infragistics.UltraChart.Data;
using Infragistics.UltraChart.Data.Series;
using Infragistics.UltraChart.Resources.Appearance;
using Infragistics.UltraChart.Shared.Styles;
using Infragistics.Win.UltraWinChart;
using Velneto.RISr2.Lib.Dashboard;
using Velneto.RISr2.Lib.Utilities;
using Velneto.RISr2.Services.Dashboard;
using Velneto.RISr2.r2Common.Utils;

namespace Velneto.RISr2.r2Dashboard.BaseWidgets
{
    public abstract class LineChartBase : ChartBase
    {
        abstract protected void CreateWidgetSQL();
        abstract protected void CreateFilters();

        private Image _emblem;
        private List<WidgetFilterData> mFiltersData = new List<WidgetFilterData>();
        protected WidgetCompoundSQL mWidgetCompoundSQL = new WidgetCompoundSQL();

        /// <summary>
        /// Chart settings are applied before the subclass hooks run, and the hooks are skipped in
        /// the designer.
        /// </summary>
        public LineChartBase()
        {
            InitializeComponent();
            _emblem = Resources.Resource.ColumnChart;
            if (!DesignTime.Check)
            {
                CreateFilters();
                CreateWidgetSQL();
            }
        }

        public override object DataSource
        {
            get
            {
                return Data.DataSource;
            }
            set
            {
                // Clearing first keeps repeated assignments from piling series onto the chart.
                Series.Clear();
                DataTable data = (DataTable)value;

                // Adds a column to the caller's table once; setting the same table again reuses it.
                if (!data.Columns.Contains("DATE_SORTER"))
                    data.Columns.Add("DATE_SORTER", typeof(DateTime));
                foreach (DataRow row in data.Rows)
                {
                    row["DATE_SORTER"] = GenerateDateFromString(row[0].ToString());
                }

                // Name descending, then date ascending, keeps each name's rows together and in
                // time order, which the grouping loop below depends on; for example rows (2020,B),
                // (2019,A), (2019,B) become B 2019, B 2020, A 2019.
                data.DefaultView.Sort = data.Columns[1].ColumnName + " DESC, DATE_SORTER ASC";
                // The loop reads this copy, because the rows of the original table keep their
                // unsorted order.
                DataTable tmpData = data.DefaultView.ToTable();
                string currentName = null;
                NumericTimeSeries lineseries = new NumericTimeSeries();

                foreach (DataRow row in tmpData.Rows)
                {
                    // Column 0 is the period, column 1 the name and column 2 the value; rows with
                    // an empty name form one series of their own.
                    if (currentName == null)
                    {
                        lineseries = new NumericTimeSeries();
                        currentName = row[1].ToString();
                        lineseries.Label = currentName;
                    }
                    else if (row[1].ToString() != currentName)
                    {
                        // A series is added only when the name changes, so the last group is added
                        // after the loop.
                        Series.Add(lineseries);
                        lineseries = new NumericTimeSeries();
                        currentName = row[1].ToString();
                        lineseries.Label = currentName;
                    }

                    // The raw period text is kept as the point's label, alongside the parsed date.
                    NumericTimeDataPoint point = new NumericTimeDataPoint(GenerateDateFromString(row[0].ToString()),
                        Convert.ToDouble(row[2]), row[0].ToString(),false);
                    lineseries.Points.Add(point);
                }
                // With no rows, this still adds the empty, unlabelled series created before the
                // loop.
                Series.Add(lineseries);
            }
        }

        /// <summary>
        /// Tries a normal date parse first; otherwise the text is read as a year, so "2019" would
        /// give 1 January 2019.
        /// </summary>
        private DateTime GenerateDateFromString(string dateString)
        {
            
            DateTime dt = new DateTime();
            if (DateTime.TryParse(dateString, out dt))
                return dt;

            {
                string year = dateString;
                // Text that is neither a date nor an integer makes int.Parse throw a
                // FormatException.
                var wdYear = int.Parse(year);
                dt = new DateTime(wdYear, 1, 1);
                return dt;
            }
        }

        /// <summary>
        /// We need a image to represent that type in the design mode window
        /// (Drag and drop)
        /// </summary>
        public override Image Emblem
        {
            get
            {
                return _emblem;
            }
        }

        public override List<WidgetFilterData> FilterData
        {
            get
            {
                return mFiltersData;
            }

            set
            {
                this.mFiltersData = value;
            }
        }

        public override string Type
        {
            get
            {
                return "Line Chart";
            }
        }

        public override WidgetCompoundSQL WidgetCompoundSQL
        {
            get { return mWidgetCompoundSQL; }
        }

        public override string WidgetSQL { get; set; }

        /// <summary>
        /// Dates are drawn as their label text, null values are left unplotted, and tooltips show
        /// the item label, the series label and the value.
        /// </summary>
        private void InitializeComponent()
        {
            this.Name = "LineChartBase";
            this.Size = new System.Drawing.Size(241, 216);
            this.Dock = System.Windows.Forms.DockStyle.Fill;
            ChartType = Infragistics.UltraChart.Shared.Styles.ChartType.LineChart;
            Border.Color = System.Drawing.Color.Transparent;
            Data.SwapRowsAndColumns = false;
            LineChart.NullHandling = Infragistics.UltraChart.Shared.Styles.NullHandling.DontPlot;
            LineChart.TreatDateTimeAsString = true;
            Tooltips.Format = Infragistics.UltraChart.Shared.Styles.TooltipStyle.Custom;
            Tooltips.FormatString = "<ITEM_LABEL> - <SERIES_LABEL>: <DATA_VALUE:00.##>";
        }
    }
}
