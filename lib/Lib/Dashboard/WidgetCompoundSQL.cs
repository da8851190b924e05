using System.Collections.Generic;

namespace Velneto.RISr2.Lib.Dashboard
{
    /// <summary>
    /// A widget's query kept in parts: select and from, the where condition of each filter keyed by
    /// the filter's identifier, the group by clause, and the same for the drill-down query.
    /// </summary>
    public class WidgetCompoundSQL
    {
        public string SelectAndFromCaluse { get; set; } = string.Empty;
        public Dictionary<string, string> WhereConditions { get; set; } = new Dictionary<string, string>();
        public string GroupByClause { get; set; } = string.Empty;
        public string DrillDownSelectAndFromClause { get; set; } = string.Empty;
        public Dictionary<string, string> DrillDownWhereConditions { get; set; } = new Dictionary<string, string>();
    }
}
