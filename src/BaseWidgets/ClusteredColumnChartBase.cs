/*
 * Draws one column series per distinct value in column 1 of a DataTable, with column 0 holding
 * date strings that become the shared category axis. Assigning DataSource stores the table,
 * rebuilds axes, series and legend on the control's thread, then applies label color, background
 * and appearance settings. The rows are given a DateTime sort column, sorted, and grouped by a
 * CompoundChartData built from the sorted copy. Each series then looks up its points in that
 * grouping by series name.
 */
using Infragistics.Win.DataVisualization;
using Velneto.RISr2.r2Dashboard.Controls;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;

namespace Velneto.RISr2.r2Dashboard.BaseWidgets
{
    public abstract class ClusteredColumnChartBase : DataChartBase
    {

        public List<ChartLegendItem> LegendItems { get; set; }
       
        public override string Type
        {
            get { return "ClusteredColumnChart"; }
        }

        public ClusteredColumnChartBase()
        {
            _emblem = Properties.Resources.ClusteredBarChart;
            LegendItems = new List<ChartLegendItem>();
        }

        /// <summary>
        /// Two levels, against one level in ColumnDataChartBase.
        /// </summary>
        public override int DrillDownDepth
        {
            get
            {
                return 2;
            }
        }

        public override object DataSource
        {
            // Hands out a copy, so callers cannot change the stored table behind the chart.
            get { return mDataSource.Copy(); }
            set
            {
                mDataSource = (DataTable)value;

                CreateClusteredColumnChart(mDataSource);
                
                // Index 0 is the x axis and index 1 the y axis only because
                // CreateClusteredColumnChart adds them in that order.
                Axes[0].LabelTextColor = mLabelColor;
                Axes[1].LabelTextColor = mLabelColor;
                this.BackColor = mBackgroundColor;

                ApplyAppearanceProperties();
            }
        }

        private void CreateClusteredColumnChart(DataTable ourTableResult)
        {
            if ((this.InvokeRequired))
            {
                // Re-enters the same method on the UI thread and blocks until the rebuild
                // finishes, so the axis lines after the call see the new axes.
                this.Invoke(new Action(() => { this.CreateClusteredColumnChart(ourTableResult); }));
            }
            else
            {
                List<ChartLegendItem> chartLegend = new List<ChartLegendItem>();
                Series.Clear();
                Axes.Clear();

                // Runs on the series-name column before those names become sort keys and grouping
                // keys.
                ReplaceNullValuesWithString(ourTableResult, ourTableResult.Columns[1].ColumnName);

                // The check keeps a second assignment of the same table from adding a duplicate
                // column, which DataTable rejects.
                if (!ourTableResult.Columns.Contains("DATE_SORTER"))
                    ourTableResult.Columns.Add("DATE_SORTER", typeof(DateTime));

                foreach (DataRow row in ourTableResult.Rows)
                {
                   // Fills the sort column from column 0, so dates order chronologically rather
                   // than as text.
                   row["DATE_SORTER"] = GenerateDateFromString(row[0].ToString());
                }

                // Sorting on column 1 puts series in descending name order and each series'
                // points in ascending date order.
                ourTableResult.DefaultView.Sort = ourTableResult.Columns[1].ColumnName + " DESC, DATE_SORTER ASC";

                // From here on the method works on the sorted copy, while mDataSource keeps its
                // original row order but carries the added DATE_SORTER column.
                ourTableResult = ourTableResult.DefaultView.ToTable();
                CompoundChartData compoundDataDict = new CompoundChartData(ourTableResult);

                CategoryXAxis xAxis = new CategoryXAxis()
                {
                    DataSource = compoundDataDict.Data.Values.FirstOrDefault(),
                    Label = "Date",
                    LabelLocation = AxisLabelsLocation.OutsideBottom
                };
                
                NumericYAxis yAxis = new NumericYAxis()
                {
                    LabelHorizontalAlignment = Infragistics.Portable.Components.UI.HorizontalAlignment.Right,
                    LabelExtent = double.NaN
                };
                
                Axes.Add(xAxis);
                Axes.Add(yAxis);

                List<string> labels = new List<string>();
                
                foreach (DataRow row in ourTableResult.Rows)
                {
                   // Labels are collected in the sorted row order, so series are created, and
                   // listed in the legend, in descending name order.
                   if(!labels.Contains(row[1]))
                    {
                        labels.Add(row[1].ToString());
                    }
                }

                foreach (var lbl in labels)
                {
                    var newSeries = new ColumnSeries()
                    {
                        DataSource = compoundDataDict.Data[lbl],
                        MarkerType = MarkerType.Automatic,
                        AreaFillOpacity = .5,
                        Thickness = 1.0,
                        ValueMemberPath = nameof(CompoundDataPoint.Value),
                        IsHighlightingEnabled = true,
                        Title = lbl,
                        XAxis = Axes.OfType<CategoryXAxis>().First(),
                        YAxis = Axes.OfType<NumericYAxis>().First(),
                        ShowDefaultTooltip = true
                    };
                    newSeries.TooltipContentUpdating += new ChartTooltipContentHandler(NewSeries_TooltipContentUpdating);
                    Series.Add(newSeries);

                    // ActualBrush is read after Series.Add, once the chart has assigned the series
                    // its color, so the legend swatch matches the drawn columns.
                    SolidColorBrush newCrush = (SolidColorBrush)newSeries.ActualBrush;
                    chartLegend.Add(new ChartLegendItem(lbl, newCrush.Color));
                }

                // The whole list is swapped in after the loop, replacing the items from any
                // earlier data.
                LegendItems = chartLegend;
            }
        }
    }
}
