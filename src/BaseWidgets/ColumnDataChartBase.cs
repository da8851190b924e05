/*
 * Shows one column series from a DataTable, with column 0 as the category labels and column 1 as
 * the values. The constructor adds a "Y Axis Starts at Zero" checkbox property, default on, and
 * switches the inherited ShowMarkers property off when it is present. Assigning DataSource stores
 * the table, rebuilds the chart on the control's thread, then applies label color, background and
 * appearance settings.
 */
using Infragistics.Win;
using Infragistics.Win.DataVisualization;
using Velneto.RISr2.r2Dashboard.Settings;
using System;
using System.Data;
using System.Windows.Forms;

namespace Velneto.RISr2.r2Dashboard.BaseWidgets
{
    public abstract class ColumnDataChartBase : DataChartBase
    {
        public ColumnDataChartBase()
        {
            _emblem = Properties.Resources.BarChart;

            AddTypeSpecificProperties();

            // The base list may not contain ShowMarkers, hence the null check; both the default
            // and the current value are cleared so that a reset also leaves markers off.
            WidgetProperty prop = mWidgetProperties.Find(x => x.Identifier == PropertyIdentifier.ShowMarkers);
            if (prop != null)
            {
                prop.DefaultValue = false;
                prop.Value = false;
            }
        }

        private void AddTypeSpecificProperties()
        {
            WidgetProperty prop = new WidgetProperty()
            {
                ControlType = PropertyControlType.CheckBox,
                Name = "Y Axis Starts at Zero",
                Identifier = PropertyIdentifier.YAxisStartsFromZero,
                Value = true,
                DefaultValue = true
            };
            mWidgetProperties.Add(prop);
        }

        public override string Type
        {
            get { return "ColumnChart"; }
        }

        /// <summary>
        /// Only one drill-down level, since there is a single series.
        /// </summary>
        public override int DrillDownDepth
        {
            get
            {
                return 1;
            }
        }

        public override object DataSource
        {
            // Returns a copy so the stored table cannot be changed from outside.
            get { return mDataSource.Copy(); }
            set
            {
                mDataSource = (DataTable)value;

                CreateColumnChart(mDataSource);
                
                // These indexes rely on CreateColumnChart adding the category axis before the
                // numeric axis.
                Axes[0].LabelTextColor = mLabelColor;
                Axes[1].LabelTextColor = mLabelColor;
                this.BackColor = mBackgroundColor;
        
                ApplyAppearanceProperties();
            }
        }

        private void CreateColumnChart(DataTable ourTableResult)
        {
            if (this.InvokeRequired)
            {
                // Marshals the rebuild to the UI thread and waits for it to finish before the axes
                // are touched.
                this.Invoke(new Action(() => { this.CreateColumnChart(ourTableResult); }));
            }
            else
            {
                Series.Clear();
                Axes.Clear();

                // Nulls are replaced in the category column, not the value column.
                ReplaceNullValuesWithString(ourTableResult, ourTableResult.Columns[0].ColumnName);

                // This renames the column in the stored table itself, and the series'
                // ValueMemberPath is read from the new name so the two stay matched.
                ourTableResult.Columns[1].ColumnName = ourTableResult.Columns[1].ColumnName.ToUpper();
                CategoryXAxis labelsXAxis = new CategoryXAxis()
                {
                    Label = ourTableResult.Columns[0].ColumnName,
                    DataSource = ourTableResult,
                    LabelLocation = AxisLabelsLocation.OutsideBottom
                };

                NumericYAxis numericYAxis = new NumericYAxis()
                {
                    LabelHorizontalAlignment = Infragistics.Portable.Components.UI.HorizontalAlignment.Right
                };

                // The axes and the series all bind to the same table, so each category label lines
                // up with the value from the same row.
                ColumnSeries newSeries = new ColumnSeries()
                {
                    AreaFillOpacity = .5,
                    ValueMemberPath = ourTableResult.Columns[1].ColumnName,
                    IsHighlightingEnabled = true,
                    XAxis = labelsXAxis,
                    YAxis = numericYAxis,
                    DataSource = ourTableResult,
                    ShowDefaultTooltip = true
                };

                Axes.Add(labelsXAxis);
                Axes.Add(numericYAxis);

                newSeries.TooltipContentUpdating += new ChartTooltipContentHandler(NewSeries_TooltipContentUpdating);
                Series.Add(newSeries);
            }
        }
    }
}
