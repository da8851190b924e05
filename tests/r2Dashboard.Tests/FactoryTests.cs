/*
 * Checks WidgetFilterFactory. "HourParameter" yields an HourParameter whose default value is 1m
 * and whose filter data round-trips a decimal with IncludeFilter true. An unknown identifier
 * throws an ArgumentException or a subclass of it.
 */
using System;
using System.Collections.Generic;
using Velneto.RISr2.Lib.Dashboard;
using Velneto.RISr2.r2Dashboard.Factory;
using Velneto.RISr2.r2Dashboard.Filters;
using Velneto.RISr2.r2Dashboard.Interfaces;
using Xunit;

namespace r2Dashboard.Tests
{
    public class FactoryTests
    {
        [Fact]
        public void HourParameterFromFactoryRoundTripsItsFilterData()
        {
            IWidgetFilter filter = WidgetFilterFactory.getWidgetFilter("HourParameter");
            Assert.IsType<HourParameter>(filter);
            // The values are decimals, so the check uses 1m; a boxed int 1 would not compare
            // equal.
            Assert.Equal(1m, filter.GetFilterData().Values[0]);

            filter.SetFilterData(new WidgetFilterData("HourParameter", WidgetFilterType.List, new List<object> { 6m }, true, null));
            WidgetFilterData data = filter.GetFilterData();

            Assert.Equal("HourParameter", data.Identifier);
            Assert.Equal(new List<object> { 6m }, data.Values);
            Assert.True(data.IncludeFilter);
            Assert.True(filter.IsValid);
        }

        [Fact]
        public void UnknownIdentifierThrows()
        {
            // ThrowsAny also accepts derived types such as ArgumentOutOfRangeException.
            Assert.ThrowsAny<ArgumentException>(() => WidgetFilterFactory.getWidgetFilter("NoSuchFilter"));
        }
    }
}
