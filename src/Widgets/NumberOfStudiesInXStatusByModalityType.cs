/*
 * Builds a column-chart widget that counts site worklist entries per modality type within a date
 * range, narrowed by status, patient class, order priority, modality type and organization
 * structure. CreateFilters declares which filters the widget offers. CreateWidgetSQL fills
 * mWidgetCompoundSQL with five pieces: a counting query, a WHERE fragment per filter, a GROUP BY,
 * a drill-down query returning site_worklist_key values, and its own WHERE fragments. The
 * bracketed placeholders and the bind names stay unresolved in the SQL text here. The query,
 * filter and grouping pieces have to agree on the column names of the inner union.
 */
using Velneto.RISr2.r2Dashboard.Filters;
using Velneto.RISr2.Lib.Dashboard;
using Velneto.RISr2.r2Dashboard.Widgets;
using System.Collections.Generic;
using Velneto.RISr2.r2Dashboard.BaseWidgets;

namespace Velneto.RISr2.r2Dashboard.Widgets
{
    /// <summary>
    /// Widget - Number of studies having status X by modality type
    /// </summary>
    public class NumberOfStudiesInXStatusByModalityType : ColumnDataChartBase
    {
        public NumberOfStudiesInXStatusByModalityType()
        {
        }

        /// <summary>
        /// Declares the widget's filters by identifier. DashboardHelper.CreateWidgetDataList turns
        /// the list into widget data, which is appended to FilterData rather than replacing what is
        /// already there.
        /// </summary>
        protected override void CreateFilters()
        {
            // DateFilter is written as a literal, not an Identifier constant. Its range does not
            // reach the query through WhereConditions but through the FromDateFilter and
            // ToDateFilter bind names inside both inner selects. Each of the other five entries
            // has a key of the same name in WhereConditions and DrillDownWhereConditions.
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
        /// Every fragment built here refers to columns of the outer alias m. Renaming the alias, or
        /// dropping a column from either branch of the union, breaks the WHERE and GROUP BY pieces
        /// that name it.
        /// </summary>
        protected override void CreateWidgetSQL()
        {
            // The union covers two cases. Scheduled entries are dated by trunc(scheduled_date), so
            // the time of day is ignored. Unscheduled entries, with scheduled_date null, are dated
            // by trunc(request_datetime) and get a null modality type. Because the union
            // removes duplicate rows, site_worklist_key is kept in the select list so that
            // separate entries are never merged. count(0) counts the remaining rows per group.
            mWidgetCompoundSQL.SelectAndFromCaluse = string.Format(@"select (select description from modality_type mt where mt.modality_type_key = m.modality_type_key) descr, count(0) status_count 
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

            // Each entry maps a filter identifier to a condition on M that binds a variable of the
            // same name. The conditions test the union result, so they apply to scheduled and
            // unscheduled rows alike.
            mWidgetCompoundSQL.WhereConditions = new Dictionary<string, string>();
            mWidgetCompoundSQL.WhereConditions.Add(StatusFilter.Identifier, string.Format("M.STATUS_KEY IN(:{0})", StatusFilter.Identifier));
            mWidgetCompoundSQL.WhereConditions.Add(OrganizationStructureFilter.Identifier, string.Format("M.ORG_STRUCTURE_KEY IN(:{0})", OrganizationStructureFilter.Identifier));
            mWidgetCompoundSQL.WhereConditions.Add(PatientClassFilter.Identifier, string.Format("M.PATIENT_CLASS_KEY IN (:{0})", PatientClassFilter.Identifier));
            // A null modality_type_key never satisfies IN. So whenever this condition is part of
            // the query, the unscheduled rows, and with them the unlabelled group, drop out of the
            // counts.
            mWidgetCompoundSQL.WhereConditions.Add(ModalityTypeFilter.Identifier, string.Format("M.MODALITY_TYPE_KEY IN(:{0})", ModalityTypeFilter.Identifier));
            // nvl maps a missing priority to 0, so a priority selection that includes 0 keeps
            // orders with no priority key. Without nvl those rows could never match.
            mWidgetCompoundSQL.WhereConditions.Add(OrderPriorityFilter.Identifier, string.Format("nvl(M.PRIORITY_KEY,0) IN(:{0})", OrderPriorityFilter.Identifier));

            // Grouping on the same column the scalar subquery reads is what lets that subquery
            // stand in the select list. Each distinct modality type key, null included, becomes
            // one column of the chart.
            mWidgetCompoundSQL.GroupByClause = @"GROUP BY M.MODALITY_TYPE_KEY";

            // Repeats the inner union of the counting query, with the same bind names, but returns
            // site_worklist_key per row instead of counting. Since each counted row carries its
            // own key, the keys listed match the entries counted. A change to either inner query
            // must be made to both, or the chart and its drill-down disagree.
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

            // These fragments are the same strings as WhereConditions but live in a separate
            // dictionary. Both have to be edited together, or the drill-down is filtered
            // differently from the counts.
            mWidgetCompoundSQL.DrillDownWhereConditions = new Dictionary<string, string>();
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(StatusFilter.Identifier, string.Format("M.STATUS_KEY IN(:{0})", StatusFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrganizationStructureFilter.Identifier, string.Format("M.ORG_STRUCTURE_KEY IN(:{0})", OrganizationStructureFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(PatientClassFilter.Identifier, string.Format("M.PATIENT_CLASS_KEY IN (:{0})", PatientClassFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(ModalityTypeFilter.Identifier, string.Format("M.MODALITY_TYPE_KEY IN(:{0})", ModalityTypeFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderPriorityFilter.Identifier, string.Format("nvl(M.PRIORITY_KEY,0) IN(:{0})", OrderPriorityFilter.Identifier));

        }


        public override string LocationInTree
        {
            // A dotted path whose first three segments are the same as those of the order-priority
            // widget, with only the last segment differing.
            get { return "Widgets.Quality.Number of Studies Having Status X.By Modality Type"; }
        }

        public override string Description
        {
            get { return "Number of studies having status X by modality type."; }
        }

        public override string WidgetName
        {
            // Returned as a literal equal to the class name.
            get { return "NumberOfStudiesInXStatusByModalityType"; }
        }

        /// <summary>
        /// Names the modality type filter, whose key column is the one the GROUP BY uses.
        /// </summary>
        public override string GroupByRelevantFilter => ModalityTypeFilter.Identifier;
        
    }// NumberOfStudiesInXStatusByModalityType class ends
}// namespace Velneto.RISr2.r2Dashboard.Widgets ends
