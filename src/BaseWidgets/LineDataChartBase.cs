/*
 * Builds a multi-series line chart from a DataTable whose column 0 is a date string and column 1 a
 * category. Assigning DataSource stores the table and rebuilds the axes, series and legend entries
 * on the UI thread. It then recolors both axis labels and the background and reapplies appearance
 * properties. Rows are sorted by category descending and date ascending, and each distinct
 * category gets its own series. Every series shares the category x axis and the numeric y axis,
 * and LegendItems pairs each series name with its resolved color.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using Infragistics.Win.DataVisualization;
using Velneto.RISr2.r2Common.Utils;
using Velneto.RISr2.r2Dashboard.Controls;
using Color = System.Drawing.Color;

namespace Velneto.RISr2.r2Dashboard.BaseWidgets
{
    public abstract class LineDataChartBase : DataChartBase
    {
        /// <summary>
        /// Replaced by a new list on every rebuild, so a reference taken before a rebuild keeps the
        /// old entries.
        /// </summary>
        public List<ChartLegendItem> LegendItems { get; set; }
        public LineDataChartBase()
        {
            _emblem = Properties.Resources.lineChart;
            LegendItems = new List<ChartLegendItem>();
            
        }
        public override string Type { get { return "LineChart"; } }
        public override int DrillDownDepth => 2;
        public override object DataSource
        {
            get
            {
                // Callers get a copy and cannot change the stored table. CreateLineChart adds
                // DATE_SORTER to the stored table itself, so the copy carries that column too.
                return mDataSource.Copy();
            }
            set
            {
                this.mDataSource = (DataTable)value;
                CreateLineChart(mDataSource);
                // Must come after CreateLineChart, which clears Axes and adds the category axis at
                // index 0 and the numeric axis at index 1. Set earlier, these colors would land on
                // axes that are then discarded.
                Axes[0].LabelTextColor = mLabelColor;
                Axes[1].LabelTextColor = mLabelColor;
                BackColor = mBackgroundColor;
                this.ApplyAppearanceProperties();
            }
        }

        /// <summary>
        /// Expects column 0 to hold a date string and column 1 the category, which also sorts the
        /// rows; a "Value" member is read by each series.
        /// </summary>
        void CreateLineChart(DataTable ourTableResult)
        {
            if (InvokeRequired)
            {
                // Invoke blocks until the UI-thread call returns, so the setter's next steps see
                // the rebuilt axes.
                Invoke(new Action(() => CreateLineChart(ourTableResult)));
                return;
            }

            List<ChartLegendItem> legendList = new List<ChartLegendItem>();
            Series.Clear();
            Axes.Clear();

            ReplaceNullValuesWithString(ourTableResult, ourTableResult.Columns[1].ColumnName);
            // The column is added to the passed-in table only once; a later call with the same
            // table reuses it and refills it below.
            if (!ourTableResult.Columns.Contains("DATE_SORTER"))
                ourTableResult.Columns.Add("DATE_SORTER", typeof(DateTime));
            foreach (DataRow row in ourTableResult.Rows)
            {
                row["DATE_SORTER"] = GenerateDateFromString(row[0].ToString());
            }
                
            //sort ourtable il ordine decrescente di nome e ascendente di data
            ourTableResult.DefaultView.Sort = ourTableResult.Columns[1].ColumnName + " DESC, DATE_SORTER ASC";
            // ToTable returns a new table in the view's order, and the rest of the method works on
            // that sorted copy while the caller's table keeps its row order. Example: rows (B,
            // d2), (A, d1), (B, d1) become (B, d1), (B, d2), (A, d1).
            ourTableResult = ourTableResult.DefaultView.ToTable();

            Series.Clear();
            Axes.Clear();
            
            // Each series is later looked up in chartData.Data by its category text, so the keys
            // must match the strings in column 1.
            CompoundChartData chartData = new CompoundChartData(ourTableResult);
            
            List<CompoundDataPoint> worstDataPoints = new List<CompoundDataPoint>();
            foreach (KeyValuePair<string, List<CompoundDataPoint>> keyValuePair in chartData.Data)
            {
                worstDataPoints.AddRange(keyValuePair.Value);
            }
            
            // The x axis takes its categories from the first key's points only, so every series is
            // assumed to share that date sequence; an empty result gives the axis an empty list.
            CategoryXAxis categoryAxis = new CategoryXAxis()
            {
                DataSource = chartData.Data.Count > 0 ? chartData.Data[chartData.Data.Keys.First()] : new List<CompoundDataPoint>(),
                Label = "Date",
                LabelFontSize = 12,
                LabelExtent = 30,
                UseClusteringMode = false,
                LabelLocation = AxisLabelsLocation.OutsideBottom
            };
            NumericYAxis numericAxis = new NumericYAxis()
            {
                LabelFontSize = 12
            };
            

            Axes.Add(categoryAxis);
            Axes.Add(numericAxis);

            List<string> seriesNames = new List<string>();
            // Names are collected in sorted-row order without duplicates, so series and legend
            // entries follow descending category order.
            foreach (DataRow row in ourTableResult.Rows)
            {
                if (!seriesNames.Contains(row[1])) seriesNames.Add(row[1].ToString());
            }
            foreach (string seriesName in seriesNames)
            {
                LineSeries NewSeries = new LineSeries()
                {
                    DataSource = chartData.Data[seriesName],
                    UnknownValuePlotting = UnknownValuePlotting.LinearInterpolate,
                    MarkerType = MarkerType.Automatic,
                    AreaFillOpacity = 0.5,
                    Thickness = 1,
                    ValueMemberPath = "Value",
                    IsHighlightingEnabled = true,
                    Title = seriesName,
                    XAxis = Axes.OfType<CategoryXAxis>().First(),
                    YAxis = Axes.OfType<NumericYAxis>().First(),
                    ShowDefaultTooltip = true
                };
                NewSeries.TooltipContentUpdating += NewSeries_TooltipContentUpdating;
                Series.Add(NewSeries);
                // The brush is read after Series.Add, and the legend entry copies its color. The
                // cast expects a solid brush.
                SolidColorBrush seriesBrush = (SolidColorBrush)NewSeries.ActualBrush;
               legendList.Add(new ChartLegendItem(seriesName, seriesBrush.Color));
            }

            this.LegendItems = legendList;
        }
    }
}
