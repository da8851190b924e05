/*
 * Checks date-style widget filters through their child controls. DateFilter is tested with a fixed
 * range taken from its two pickers and with relative conditions entered in CustomDateFilterForm,
 * which opens from its Configure button. HourRangeFilter is tested with its default and restored
 * hours. Each test reads GetFilterData, passes the result to a fresh filter's SetFilterData and
 * compares the values and IsValid it then reports.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Infragistics.Win.UltraWinGrid;
using Velneto.RISr2.Lib.Dashboard;
using Velneto.RISr2.r2Common.Controls;
using Velneto.RISr2.r2Common.Forms;
using Velneto.RISr2.r2Dashboard.Factory;
using Velneto.RISr2.r2Dashboard.Filters;
using Xunit;

namespace r2Dashboard.Tests
{
    public class DateFilterTests
    {
        /// <summary>
        /// Searches all descendants by name; Single throws if no control, or more than one, has
        /// that name.
        /// </summary>
        private static T Child<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true).Single();
        }

        [Fact]
        public void FixedRangeRoundTripsAndFromAfterToIsInvalid()
        {
            DateFilter filter = (DateFilter)WidgetFilterFactory.getWidgetFilter("DateFilter");
            // Both times carry hours and minutes, so the equality checks also prove the pickers
            // keep the time of day, not only the date.
            DateTime from = new DateTime(2024, 3, 1, 6, 30, 0), to = new DateTime(2024, 3, 31, 18, 0, 0);
            Child<SimpleDateTimePicker>(filter, "dtpFromDate").Value = from;
            Child<SimpleDateTimePicker>(filter, "dtpToDate").Value = to;
            WidgetFilterData data = filter.GetFilterData();
            Assert.Equal("DateFilter", data.Identifier);
            Assert.Equal(new List<object> { from, to }, data.Values);

            DateFilter restored = new DateFilter();
            // Relative-style data goes in first: a single empty condition list. The fixed data
            // then has to replace it completely for the values check below to pass.
            restored.SetFilterData(new WidgetFilterData("DateFilter", WidgetFilterType.DateTime, new List<object> { new List<FilterCondition>() }, true, null));
            restored.SetFilterData(data);
            Assert.Equal(new List<object> { from, to }, restored.GetFilterData().Values);
            Assert.True(restored.IsValid);

            // A from date one day after the to date makes the range invalid.
            Child<SimpleDateTimePicker>(restored, "dtpFromDate").Value = to.AddDays(1);
            Assert.False(restored.IsValid);
        }

        [Fact]
        public void RelativeConditionsSetInTheDialogRoundTrip()
        {
            DateFilter filter = (DateFilter)WidgetFilterFactory.getWidgetFilter("DateFilter");
            Child<RadioButton>(filter, "rbRelative").Checked = true;
            Dialogs.WhenShown<CustomDateFilterForm>(form =>
            {
                // The two spinners are taken in the dialog's control order; the test treats the
                // first as the lower bound and the second as the upper.
                NumericUpDown[] days = form.Controls.OfType<NumericUpDown>().ToArray();
                days[0].Value = -30;
                days[1].Value = -1;
                form.DialogResult = DialogResult.OK;
            });
            Child<Button>(filter, "btnConfigure").PerformClick();
            WidgetFilterData data = filter.GetFilterData();
            Assert.True(filter.IsValid);

            DateFilter restored = new DateFilter();
            restored.SetFilterData(data);
            List<FilterCondition> conditions = (List<FilterCondition>)restored.GetFilterData().Values.Single();
            // Each condition prints as its operator name and day offset. For example, the -30
            // bound becomes "GreaterThanOrEqualTo -30".
            Assert.Equal(new[] { "GreaterThanOrEqualTo -30", "LessThanOrEqualTo -1" }, conditions.Select(c => c.ToString()));
            Assert.True(restored.IsValid);
        }

        [Fact]
        public void HourRangeGivesItsTwoHoursAndIsRestored()
        {
            // A filter fresh from the factory defaults to hours 7 and 19.
            AssertHours(WidgetFilterFactory.getWidgetFilter("HourRangeFilter").GetFilterData(), 7, 19);
            HourRangeFilter restored = new HourRangeFilter();
            // The dates are fixed on 1 January 1900 because only the hour matters to this filter.
            restored.SetFilterData(new WidgetFilterData("HourRangeFilter", WidgetFilterType.Date, new List<object> { new DateTime(1900, 1, 1, 8, 0, 0), new DateTime(1900, 1, 1, 17, 0, 0) }, true, null));
            AssertHours(restored.GetFilterData(), 8, 17);
        }

        /// <summary>
        /// Compares only the Hour of each value, so minutes and dates are ignored; a value that is
        /// not a DateTime throws on the cast.
        /// </summary>
        private static void AssertHours(WidgetFilterData data, int fromHour, int toHour)
        {
            Assert.Equal("HourRangeFilter", data.Identifier);
            Assert.Equal(new[] { fromHour, toHour }, data.Values.Select(v => ((DateTime)v).Hour));
        }
    }
}
