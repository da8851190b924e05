/*
 * Tests that build dashboard widgets through WidgetFactory by identifier and check the filter
 * identifiers each one lists in order. They then assign small DataTables to DataSource and assert
 * what comes out: chart series, axes, legend items, pie slices, and the gauge needle and label.
 * The three private helpers build the input tables, compare filter lists and read columns back out
 * of bound tables.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using Infragistics.Win.DataVisualization;
using Velneto.RISr2.Lib.Dashboard;
using Velneto.RISr2.r2Dashboard;
using Velneto.RISr2.r2Dashboard.BaseWidgets;
using Velneto.RISr2.r2Dashboard.Factory;
using Velneto.RISr2.r2Dashboard.Settings;
using Xunit;
using DataPoint = Velneto.RISr2.r2Dashboard.BaseWidgets.DataChartBase.CompoundDataPoint;

namespace r2Dashboard.Tests
{
    public class WidgetTests
    {
        /// <summary>
        /// Column i gets types[i], so types must be at least as long as columns or the loop throws.
        /// Each row array fills the columns in order, and DBNull.Value stands for a missing cell.
        /// </summary>
        private static DataTable Table(string[] columns, Type[] types, params object[][] rows)
        {
            DataTable table = new DataTable();
            for (int i = 0; i < columns.Length; i++)
            {
                table.Columns.Add(columns[i], types[i]);
            }
            foreach (object[] row in rows)
            {
                table.Rows.Add(row);
            }
            return table;
        }

        /// <summary>
        /// The comparison is ordered, so the filters must appear in exactly this sequence; an
        /// extra, missing or reordered filter fails.
        /// </summary>
        private static void AssertFilters(IWidget widget, params string[] identifiers)
        {
            Assert.Equal(identifiers, widget.FilterData.Select(f => f.Identifier));
        }

        /// <summary>
        /// The cast accepts only a DataTable, so a list or DataView source throws
        /// InvalidCastException. Values come back in row order, with DBNull kept as is.
        /// </summary>
        private static object[] Column(object dataSource, string column)
        {
            return ((DataTable)dataSource).Rows.Cast<DataRow>().Select(r => r[column]).ToArray();
        }

        [Fact]
        public void EveryListedWidgetIsMade()
        {
            List<string> ids = WidgetFactory.getWidgets();

            // This pins the length of the factory's list, so adding or removing a widget
            // identifier means changing this count.
            Assert.Equal(96, ids.Count);
            foreach (string id in ids)
            {
                // Every identifier must produce a widget whose runtime type name equals the
                // identifier. The widget is then disposed through IDisposable, and the cast throws
                // for a widget that is not disposable.
                IWidget widget = WidgetFactory.getWidget(id);
                Assert.Equal(id, widget.GetType().Name);
                ((IDisposable)widget).Dispose();
            }
        }

        [Fact]
        public void ColumnChartBindsOneSeriesAndNamesNullCategoriesBlanks()
        {
            ColumnDataChartBase widget = (ColumnDataChartBase)WidgetFactory.getWidget("TATArrivedToCompletedByModalityType");
            AssertFilters(widget, "DateFilter", "OrderingOrganizationFilter", "PatientClassFilter", "OrderPriorityFilter", "ModalityTypeFilter", "OrganizationStructureFilter");

            // The second row has no category; the test expects it to be labelled "(Blanks)".
            widget.DataSource = Table(new[] { "descr", "time_minutes" }, new[] { typeof(string), typeof(double) },
                new object[] { "CT", 42.5 }, new object[] { DBNull.Value, 12.0 });

            ColumnSeries series = Assert.IsType<ColumnSeries>(Assert.Single(widget.Series));
            // The expected path is the value column's name upper-cased, "time_minutes" to
            // "TIME_MINUTES". Column can still read it because DataTable finds column names
            // without regard to case.
            Assert.Equal("TIME_MINUTES", series.ValueMemberPath);
            Assert.Equal(new object[] { "CT", "(Blanks)" }, Column(series.DataSource, "descr"));
            Assert.Equal(new object[] { 42.5, 12.0 }, Column(series.DataSource, series.ValueMemberPath));
            // The category axis must use the very same data source instance as the series, not a
            // copy.
            Assert.Same(series.DataSource, ((CategoryXAxis)widget.Axes[0]).DataSource);
            Assert.Equal(0.0, ((NumericYAxis)widget.Axes[1]).MinimumValue);
        }

        [Fact]
        public void LineChartDrawsOneSeriesPerNameWithPointsSortedByDate()
        {
            LineDataChartBase widget = (LineDataChartBase)WidgetFactory.getWidget("ProdNumberOfStudiesPerformedByModalityTypeByDay");
            AssertFilters(widget, "DateFilter", "OrderingOrganizationFilter", "PatientClassFilter", "OrderPriorityFilter", "ModalityTypeFilter", "ModalityFilter", "OrganizationStructureFilter");

            // The MR rows are out of order on purpose. Compared as text, "02-FEB-2024" would sort
            // first, but the expected order 09-JAN, 10-JAN, 02-FEB shows the points are sorted as
            // dates.
            widget.DataSource = Table(new[] { "group_day", "name", "performed_count" }, new[] { typeof(string), typeof(string), typeof(double) },
                new object[] { "10-JAN-2024", "MR", 2.0 },
                new object[] { "02-FEB-2024", "MR", 3.0 },
                new object[] { "09-JAN-2024", "MR", 1.0 },
                new object[] { "09-JAN-2024", "CT", 4.0 },
                new object[] { "09-JAN-2024", DBNull.Value, 5.0 });

            Assert.Equal(new[] { "MR", "CT", "(Blanks)" }, widget.Series.Select(s => s.Title));
            Assert.All(widget.Series, s => Assert.IsType<LineSeries>(s));
            List<DataPoint> mr = (List<DataPoint>)widget.Series[0].DataSource;
            Assert.Equal(new[] { "09-JAN-2024", "10-JAN-2024", "02-FEB-2024" }, mr.Select(p => p.Date));
            Assert.Equal(new[] { 1.0, 2.0, 3.0 }, mr.Select(p => p.Value));
            // The category axis is expected to take the first series' point list.
            Assert.Same(mr, ((CategoryXAxis)widget.Axes[0]).DataSource);
            Assert.Equal(widget.Series.Select(s => s.Title), widget.LegendItems.Select(l => l.SeriesTitle));
            // Each legend item must carry the same colour as its series' brush, in series order.
            Assert.Equal(widget.Series.Select(s => ((SolidColorBrush)s.ActualBrush).Color), widget.LegendItems.Select(l => l.Color));

            // This table uses "descr" instead of "name" and lists CT before MR, yet the expected
            // series order stays MR, CT.
            widget.DataSource = Table(new[] { "group_day", "descr", "performed_count" }, new[] { typeof(string), typeof(string), typeof(double) },
                new object[] { "09-JAN-2024", "CT", 4.0 },
                new object[] { "09-JAN-2024", "MR", 1.0 });
            Assert.Equal(new[] { "MR", "CT" }, widget.Series.Select(s => s.Title));
        }

        [Fact]
        public void ClusteredChartDrawsOneColumnSeriesPerNameWithHoursInOrder()
        {
            ClusteredColumnChartBase widget = (ClusteredColumnChartBase)WidgetFactory.getWidget("ModalityUtilizationPerHourByModalityType");
            AssertFilters(widget, "DateFilter", "HourRangeFilter", "ModalityTypeFilter", "ModalityFilter", "OrganizationStructureFilter");

            // Hours are decimals in the order 10, 8, 9 for CT. Sorted as text, "10" would come
            // before "8", so the expected 8, 9, 10 shows the points are ordered numerically. Each
            // point's Date is the hour as text.
            widget.DataSource = Table(new[] { "hour_scheduled", "name", "modality_utilization" }, new[] { typeof(decimal), typeof(string), typeof(double) },
                new object[] { 10m, "CT", 80.0 },
                new object[] { 8m, "CT", 20.0 },
                new object[] { 9m, "CT", 50.0 },
                new object[] { 8m, "MR", 10.0 });

            // CT appears first in the rows, but the expected series order is MR then CT.
            Assert.Equal(new[] { "MR", "CT" }, widget.Series.Select(s => s.Title));
            ColumnSeries ct = Assert.IsType<ColumnSeries>(widget.Series[1]);
            Assert.Equal("Value", ct.ValueMemberPath);
            List<DataPoint> points = (List<DataPoint>)ct.DataSource;
            Assert.Equal(new[] { "8", "9", "10" }, points.Select(p => p.Date));
            Assert.Equal(new[] { 20.0, 50.0, 80.0 }, points.Select(p => p.Value));
            Assert.Equal(new[] { "MR", "CT" }, widget.LegendItems.Select(l => l.SeriesTitle));
            Assert.Equal(((SolidColorBrush)ct.ActualBrush).Color, widget.LegendItems[1].Color);

            widget.DataSource = Table(new[] { "hour_scheduled", "descr", "modality_utilization" }, new[] { typeof(decimal), typeof(string), typeof(double) },
                new object[] { 8m, "CT", 20.0 },
                new object[] { 8m, "MR", 10.0 });
            Assert.Equal(new[] { "MR", "CT" }, widget.Series.Select(s => s.Title));
        }

        [Fact]
        public void PieGetsSlicesLargestFirstAndKeepsTheOtherThreshold()
        {
            PieChartBase widget = (PieChartBase)WidgetFactory.getWidget("ProdPercentOfStudiesPerformedByModalityType");
            AssertFilters(widget, "DateFilter", "PatientClassFilter", "OrderPriorityFilter", "BodyPartFilter", "ModalityTypeFilter", "ModalityFilter", "OrganizationStructureFilter");
            // The threshold is set as the int 5, and OthersCategoryThreshold is expected to read
            // it back as the double 5.0.
            widget.WidgetProperties.Single(p => p.Identifier == PropertyIdentifier.PieOthersThreshold).Value = 5;

            // Slices are expected largest first: 55, 40, 3, 2. The null label becomes "(Blanks)",
            // and "Performed Percent" turns into the path "PERFORMED PERCENT".
            widget.DataSource = Table(new[] { "Description", "Performed Percent" }, new[] { typeof(string), typeof(double) },
                new object[] { "US", 2.0 },
                new object[] { "CT", 55.0 },
                new object[] { DBNull.Value, 3.0 },
                new object[] { "MR", 40.0 });

            Assert.Equal("PERFORMED PERCENT", widget.ValueMemberPath);
            Assert.Equal(new object[] { "CT", "MR", "(Blanks)", "US" }, Column(widget.DataSource, widget.LabelMemberPath));
            Assert.Equal(new object[] { 55.0, 40.0, 3.0, 2.0 }, Column(widget.DataSource, widget.ValueMemberPath));
            Assert.Equal(5.0, widget.OthersCategoryThreshold);
        }

        [Fact]
        public void GaugeColoursItsLabelByTheYellowAndRedThresholds()
        {
            RadialGaugeWithValue widget = (RadialGaugeWithValue)WidgetFactory.getWidget("PercOfReportsWithAddendums");
            AssertFilters(widget, "DateFilter", "PatientClassFilter", "OrderPriorityFilter", "ModalityTypeFilter", "OrderingOrganizationFilter", "OrganizationStructureFilter");
            // The gauge's only property takes the bounds 0, 20, 50, 100. The assertions below
            // expect 20 to show green, 50 yellow and 120 red.
            widget.WidgetProperties.Single().Value = new List<object> { 0, 20, 50, 100 };
            UltraRadialGauge gauge = widget.Controls.OfType<UltraRadialGauge>().Single();
            System.Windows.Forms.Control label = widget.Controls["lblValue"];
            // Each call rebinds the widget to a one-row table and then reads the label colour, so
            // the calls also change the label text and the gauge value.
            Func<double, Color> colourOf = value =>
            {
                widget.DataSource = Table(new[] { "percent_addendums" }, new[] { typeof(double) }, new object[] { value });
                return label.ForeColor;
            };

            Assert.Equal(Color.FromArgb(164, 197, 126), colourOf(20.0));
            Assert.Equal(Color.FromArgb(242, 191, 117), colourOf(50.0));
            Assert.Equal(Color.FromArgb(243, 117, 118), colourOf(120.0));
            // The label keeps the raw value with one decimal, while the next line expects the
            // needle to stop at the scale's top of 100.
            Assert.Equal("120.0", label.Text);
            Assert.Equal(100.0, gauge.Value);

            // A count or an Oracle NUMBER column comes back as an integer or a decimal.
            widget.DataSource = Table(new[] { "percent_addendums" }, new[] { typeof(decimal) }, new object[] { 20m });
            // A decimal value is formatted the same way as a double: 20m shows as "20.0".
            Assert.Equal("20.0", label.Text);

            // A collapsed tile leaves the gauge only a few pixels high.
            widget.Height = 5;
        }
    }
}
