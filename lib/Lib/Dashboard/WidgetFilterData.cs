using System.Collections.Generic;

namespace Velneto.RISr2.Lib.Dashboard
{
    /// <summary>
    /// One filter's current selection: its identifier, kind, values, whether its condition applies,
    /// and the display text of each value.
    /// </summary>
    public class WidgetFilterData
    {
        public WidgetFilterData(string identifier, WidgetFilterType filterType, List<object> values, bool includeFilter, Dictionary<object, string> displayTexts)
        {
            Identifier = identifier;
            FilterType = filterType;
            Values = values ?? new List<object>();
            IncludeFilter = includeFilter;
            DisplayTexts = displayTexts;
        }

        public string Identifier { get; set; }
        public WidgetFilterType FilterType { get; set; }
        public List<object> Values { get; set; }

        /// <summary>
        /// True when the filter's condition restricts the data and goes into the WHERE clause.
        /// </summary>
        public bool IncludeFilter { get; set; }
        public Dictionary<object, string> DisplayTexts { get; set; }

        public string CustomColumnName { get; set; }
        public string CustomColumnParentTable { get; set; }
        public string PrimaryKeyColumnName { get; set; }
    }

    public enum WidgetFilterType
    {
        DateTime,
        Date,
        ComboBox,
        List
    }
}
