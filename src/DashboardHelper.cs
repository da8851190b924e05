using System;
using System.Collections.Generic;
using Velneto.RISr2.Lib.Dashboard;
using Velneto.RISr2.r2Dashboard.Factory;
using Velneto.RISr2.r2Dashboard.Interfaces;

namespace Velneto.RISr2.r2Dashboard
{
    /// <summary>
    /// Builds the widgets' filter data and names the date filter keys that their SQL binds.
    /// </summary>
    public static class DashboardHelper
    {
        public const string FromDateFilter = Filters.FromDateFilter.Identifier;
        public const string ToDateFilter = Filters.ToDateFilter.Identifier;

        public static class FilterKeys
        {
            public const string DateFilter = Filters.DateFilter.Identifier;
            public const string FromDateFilter = Filters.FromDateFilter.Identifier;
            public const string ToDateFilter = Filters.ToDateFilter.Identifier;
        }

        /// <summary>
        /// One filter-data entry per identifier, in the order of the list, each holding the
        /// filter's own default selection.
        /// </summary>
        public static List<WidgetFilterData> CreateWidgetDataList(List<string> filterIdentifiers)
        {
            List<WidgetFilterData> filterData = new List<WidgetFilterData>();
            foreach (string identifier in filterIdentifiers)
            {
                IWidgetFilter filter = WidgetFilterFactory.getWidgetFilter(identifier);
                filterData.Add(filter.GetFilterData());
                (filter as IDisposable)?.Dispose();
            }
            return filterData;
        }
    }
}
