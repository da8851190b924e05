/*
 * Builds a column-chart widget that counts site worklist entries per order priority within a date
 * range, under the same five filters as the modality-type variant. CreateFilters declares the
 * filters. CreateWidgetSQL fills mWidgetCompoundSQL with a counting query grouped on priority,
 * per-filter WHERE fragments keyed by filter identifier, and a drill-down query with its own
 * matching fragments. The inner union is the same as in the modality-type widget. Only the outer
 * label expression, the GROUP BY column and the relevant filter differ.
 */
using Velneto.RISr2.r2Dashboard.Filters;
using Velneto.RISr2.Lib.Dashboard;
using Velneto.RISr2.r2Dashboard.Widgets;
using System.Collections.Generic;
using Velneto.RISr2.r2Dashboard.BaseWidgets;

namespace Velneto.RISr2.r2Dashboard.Widgets
{
    /// <summary>
    /// Widget - Number of studies having status X by order priority
    /// </summary>
    public class NumberOfStudiesInXStatusByOrderPriority : ColumnDataChartBase
    {
        public NumberOfStudiesInXStatusByOrderPriority()
        {
        }
        /// <summary>
        /// Registers the filter identifiers through DashboardHelper.CreateWidgetDataList and
        /// appends the result to FilterData.
        /// </summary>
        protected override void CreateFilters()
        {
            // The date range is declared by the literal DateFilter. It is applied by the
            // FromDateFilter and ToDateFilter bind names in the SQL, so it has no entry in
            // WhereConditions. The other five identifiers each have one.
            List<string> filters = new List<string>
            {
                "DateFilter",
                StatusFilter.Identifier,
                PatientClassFilter.Identifier,
                OrderPriorityFilter.Identifier,
                ModalityTypeFilter.Identifier,
                OrganizationStructureFilter.Identifier,
            };

            FilterData.AddRange(DashboardHelper.CreateWidgetDataList(filters));
        }

        /// <summary>
        /// The counting query's inner branches differ only in how a row is dated and whether it can
        /// carry a modality type. Unscheduled rows keep their real priority_key, so they show up
        /// under their priority here unless the modality type condition is applied. Their
        /// modality_type_key is null, so that condition removes them.
        /// </summary>
        protected override void CreateWidgetSQL()
        {
            // Orders with no priority, or whose key has no order_priority row, are labelled 'Not
            // Prioritized'. The union covers scheduled entries, dated by trunc(scheduled_date),
            // and unscheduled ones, dated by trunc(request_datetime). site_worklist_key keeps distinct
            // entries from being merged by the union, and count(0) counts rows per priority.
            mWidgetCompoundSQL.SelectAndFromCaluse = string.Format(@"select nvl((select description from order_priority op where op.priority_key = m.priority_key),'Not Prioritized') description, count(0) status_count
                                                                  from (select [##ColumnPlaceHolder##] s.site_worklist_key, s.org_structure_key, o.ordering_organization_key, v.patient_class_key, mo.modality_type_key, o.priority_key, s.status_key, s.status, o.order_key
                                                                      from [##TablePlaceHolder##] modality mo,
                                                                           sps,
                                                                           orders o,
                                                                           visit v,
                                                                           site_worklist s
                                                                     where [##RelationPlaceHolder##] o.order_key = s.order_key
                                                                       and v.visit_key = s.visit_key
                                                                       and sps.sps_id = s.sps_id
                                                                       and sps.modality_key = mo.modality_key
                                                                       and trunc(s.scheduled_date) between 
                                                                            :{0} AND
                                                                            :{1}
                                                                    union
                                                                    select [##ColumnPlaceHolder##] s.site_worklist_key, s.org_structure_key, o.ordering_organization_key, v.patient_class_key, null modality_type_key, o.priority_key, s.status_key, s.status, o.order_key
                                                                      from [##TablePlaceHolder##] orders o,
                                                                           visit v,
                                                                           site_worklist s
                                                                     where [##RelationPlaceHolder##] o.order_key = s.order_key
                                                                       and v.visit_key = s.visit_key
                                                                       and s.scheduled_date is null
                                                                       and trunc(o.request_datetime) between 
                                                                            :{2} AND
                                                                            :{3}
                                                                       ) m", "FromDateFilter", "ToDateFilter", "FromDateFilter", "ToDateFilter");

            // Every fragment tests the outer alias M and binds a variable named after its filter
            // identifier. Replacing the dictionary, rather than adding to an existing one, leaves
            // exactly these five conditions.
            mWidgetCompoundSQL.WhereConditions = new Dictionary<string, string>();
            mWidgetCompoundSQL.WhereConditions.Add(StatusFilter.Identifier, string.Format("M.STATUS_KEY IN(:{0})", StatusFilter.Identifier));
            mWidgetCompoundSQL.WhereConditions.Add(OrganizationStructureFilter.Identifier, string.Format("M.ORG_STRUCTURE_KEY IN(:{0})", OrganizationStructureFilter.Identifier));
            mWidgetCompoundSQL.WhereConditions.Add(PatientClassFilter.Identifier, string.Format("M.PATIENT_CLASS_KEY IN (:{0})", PatientClassFilter.Identifier));
            mWidgetCompoundSQL.WhereConditions.Add(ModalityTypeFilter.Identifier, string.Format("M.MODALITY_TYPE_KEY IN(:{0})", ModalityTypeFilter.Identifier));
            // nvl turns a null priority into 0 for filtering only. The label in the select uses
            // the raw key, so a selection containing 0 keeps the rows that are later labelled 'Not
            // Prioritized'.
            mWidgetCompoundSQL.WhereConditions.Add(OrderPriorityFilter.Identifier, string.Format("nvl(M.PRIORITY_KEY,0) IN(:{0})", OrderPriorityFilter.Identifier));

            // Groups on the raw priority key. Null keys form one group, and a key of 0 forms
            // another. Both get the 'Not Prioritized' label if order_priority has no row for them,
            // so two columns can share that label. For example, 5 rows with key 1, 2 with no key
            // and 1 with key 0 give three columns.
            mWidgetCompoundSQL.GroupByClause = @"GROUP BY M.PRIORITY_KEY";

            // Same inner union and bind names as the counting query, returning site_worklist_key
            // per row so the listed entries are the ones behind the counts. The two inner queries
            // must be changed together.
            mWidgetCompoundSQL.DrillDownSelectAndFromClause = string.Format(@"select site_worklist_key
                                                                      from (select [##ColumnPlaceHolder##] s.site_worklist_key,
                                                                                   s.org_structure_key, o.ordering_organization_key, v.patient_class_key, mo.modality_type_key, o.priority_key, s.status_key, s.status, o.order_key
                                                                              from [##TablePlaceHolder##] modality mo,
                                                                                   sps,
                                                                                   orders o,
                                                                                   visit v,
                                                                                   site_worklist s
                                                                             where [##RelationPlaceHolder##] o.order_key = s.order_key
                                                                               and v.visit_key = s.visit_key
                                                                               and sps.sps_id = s.sps_id
                                                                               and sps.modality_key = mo.modality_key
                                                                               and trunc(s.scheduled_date) between 
                                                                                    :{0} AND
                                                                                    :{1}
                                                                            union
                                                                            select [##ColumnPlaceHolder##] s.site_worklist_key,
                                                                                   s.org_structure_key, o.ordering_organization_key, v.patient_class_key, null modality_type_key, o.priority_key, s.status_key, s.status, o.order_key
                                                                              from [##TablePlaceHolder##] orders o,
                                                                                   visit v,
                                                                                   site_worklist s
                                                                             where [##RelationPlaceHolder##] o.order_key = s.order_key
                                                                               and v.visit_key = s.visit_key
                                                                               and s.scheduled_date is null
                                                                               and trunc(o.request_datetime) between 
                                                                                    :{2} AND
                                                                                    :{3}
                                                                            ) m", "FromDateFilter", "ToDateFilter", "FromDateFilter", "ToDateFilter");

            // Mirrors WhereConditions string for string, so the drill-down is narrowed by the same
            // selections as the chart.
            mWidgetCompoundSQL.DrillDownWhereConditions = new Dictionary<string, string>();
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(StatusFilter.Identifier, string.Format("M.STATUS_KEY IN(:{0})", StatusFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrganizationStructureFilter.Identifier, string.Format("M.ORG_STRUCTURE_KEY IN(:{0})", OrganizationStructureFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(PatientClassFilter.Identifier, string.Format("M.PATIENT_CLASS_KEY IN (:{0})", PatientClassFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(ModalityTypeFilter.Identifier, string.Format("M.MODALITY_TYPE_KEY IN(:{0})", ModalityTypeFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderPriorityFilter.Identifier, string.Format("nvl(M.PRIORITY_KEY,0) IN(:{0})", OrderPriorityFilter.Identifier));
        }
        public override string LocationInTree
        {
            // The last path segment sets this widget apart from the modality-type widget, which
            // shares the first three segments.
            get { return "Widgets.Quality.Number of Studies Having Status X.By Order Priority"; }
        }

        public override string Description
        {
            get { return "Number of studies having status X by order priority."; }
        }

        public override string WidgetName
        {
            // Returned as a literal equal to the class name.
            get { return "NumberOfStudiesInXStatusByOrderPriority"; }
        }

        /// <summary>
        /// Names the priority filter, whose key column is the one the GROUP BY uses.
        /// </summary>
        public override string GroupByRelevantFilter => OrderPriorityFilter.Identifier;

    }// NumberOfStudiesInXStatusByOrderPriority class ends
}// namespace Velneto.RISr2.r2Dashboard.Widgets ends
