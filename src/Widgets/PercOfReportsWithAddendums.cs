/*
 * Builds a radial gauge showing one percentage: distinct latest-version reports with an addendum
 * against distinct performed procedure step keys, for reports created in a date range.
 * CreateFilters declares the date, patient class, priority, modality type, ordering organization
 * and organization structure filters. CreateWidgetSQL sets a single-row aggregate query with an
 * empty GROUP BY, plus a drill-down that lists only the worklist entries whose report has an
 * addendum. Unlike the chart widgets there is no status filter, and modality is reached through
 * the performed step rather than the scheduled one.
 */
using Velneto.RISr2.r2Dashboard.BaseWidgets;
using Velneto.RISr2.r2Dashboard.Filters;
using Velneto.RISr2.Lib.Dashboard;
using Velneto.RISr2.r2Dashboard.Widgets;
using System.Collections.Generic;

namespace Velneto.RISr2.r2Dashboard.Widgets
{
    /// <summary>
    /// Widget - Percentage of reports with addendum gauge
    /// </summary>
    public class PercOfReportsWithAddendums : RadialGaugeWithValue
    {
        public PercOfReportsWithAddendums()
        {
        }

        /// <summary>
        /// Registers the filter identifiers through DashboardHelper.CreateWidgetDataList and
        /// appends the result to FilterData.
        /// </summary>
        protected override void CreateFilters()
        {
            // Each identifier other than the DateFilter literal has a WHERE fragment under the
            // same key. The dates are bound directly in the inner query.
            List<string> filters = new List<string>
            {
                "DateFilter",
                PatientClassFilter.Identifier,
                OrderPriorityFilter.Identifier,
                ModalityTypeFilter.Identifier,
                OrderingOrganizationFilter.Identifier,
                OrganizationStructureFilter.Identifier,
            };

            FilterData.AddRange(DashboardHelper.CreateWidgetDataList(filters));
        }

        /// <summary>
        /// The inner query joins only report rows with is_max_version = 'Y' that a worklist entry
        /// points to. Rows without a report, pps or modality match are excluded by the inner joins
        /// before any filter applies.
        /// </summary>
        protected override void CreateWidgetSQL()
        {
            // Count distinct ignores the nulls the case expression yields, so the numerator is
            // distinct report keys with addendum 'Y'. decode replaces a zero denominator with 1,
            // so no rows gives 0 rather than a division error. For example, 3 addendum reports
            // over 40 distinct pps keys gives 3 / 40 * 100 = 7.5, rounded to two places.
            // report_created_date is compared without trunc, so its time of day takes part in the
            // range test.
            mWidgetCompoundSQL.SelectAndFromCaluse = string.Format(@"select round(((count( distinct case when addendum='Y' then report_key else null end  ) / decode( count(distinct pps_key),0,1,count(distinct pps_key) ) )*100),2) percent_addendums
                                                              from (select [##ColumnPlaceHolder##] s.org_structure_key, s.ordering_organization_key, v.patient_class_key, mo.modality_type_key, o.priority_key, pps.pps_key, r.report_key, r.addendum,
                                                                           r.approved_by_resource_id_key radiologist
                                                                      from [##TablePlaceHolder##] modality mo,
                                                                           report r,
                                                                           sps,
                                                                           pps,
                                                                           orders o,
                                                                           visit v,
                                                                           site_worklist s
                                                                     where [##RelationPlaceHolder##] r.report_key = s.report_key
                                                                       and r.is_max_version = 'Y'
                                                                       and sps.sps_id = s.sps_id
                                                                       and pps.pps_key = s.pps_key
                                                                       and pps.modality_key = mo.modality_key
                                                                       and o.order_key = s.order_key
                                                                       and v.visit_key = s.visit_key
                                                                       and r.report_created_date between 
                                                                       :{0} AND
                                                                       :{1}
                                                                    ) m", "FromDateFilter", "ToDateFilter");

            mWidgetCompoundSQL.WhereConditions = new Dictionary<string, string>();
            mWidgetCompoundSQL.WhereConditions.Add(OrganizationStructureFilter.Identifier, string.Format("M.ORG_STRUCTURE_KEY IN(:{0})", OrganizationStructureFilter.Identifier));
            // The ordering organization key comes from site_worklist in this query, not from
            // orders, so this condition tests the worklist's value.
            mWidgetCompoundSQL.WhereConditions.Add(OrderingOrganizationFilter.Identifier, string.Format("M.ORDERING_ORGANIZATION_KEY IN(:{0})", OrderingOrganizationFilter.Identifier));
            mWidgetCompoundSQL.WhereConditions.Add(PatientClassFilter.Identifier, string.Format("M.PATIENT_CLASS_KEY IN (:{0})", PatientClassFilter.Identifier));
            mWidgetCompoundSQL.WhereConditions.Add(ModalityTypeFilter.Identifier, string.Format("M.MODALITY_TYPE_KEY IN(:{0})", ModalityTypeFilter.Identifier));
            // nvl maps a missing priority to 0, so a selection including 0 keeps rows with no
            // priority key.
            mWidgetCompoundSQL.WhereConditions.Add(OrderPriorityFilter.Identifier, string.Format("nvl(M.PRIORITY_KEY,0) IN(:{0})", OrderPriorityFilter.Identifier));

            // An empty GROUP BY leaves one aggregate row over everything that passes the filters,
            // which is the single value the gauge shows.
            WidgetCompoundSQL.GroupByClause = "";

            //add in the drill down sql
            //since this is a gauge the query result will show nothing, so use site_worklist_key for 
            //the drill down table column
            mWidgetCompoundSQL.DrillDownSelectAndFromClause = string.Format(@"select site_worklist_key
                                                              from (select [##ColumnPlaceHolder##] s.site_worklist_key,
                                                                           s.org_structure_key, s.ordering_organization_key, v.patient_class_key, mo.modality_type_key, o.priority_key, pps.pps_key, r.report_key, r.addendum,
                                                                           r.approved_by_resource_id_key radiologist
                                                                      from [##TablePlaceHolder##] modality mo,
                                                                           report r,
                                                                           sps,
                                                                           pps,
                                                                           orders o,
                                                                           visit v,
                                                                           site_worklist s
                                                                     where [##RelationPlaceHolder##] r.report_key = s.report_key
                                                                       and r.is_max_version = 'Y'
                                                                       and r.addendum = 'Y'
                                                                       and sps.sps_id = s.sps_id
                                                                       and pps.pps_key = s.pps_key
                                                                       and pps.modality_key = mo.modality_key
                                                                       and o.order_key = s.order_key
                                                                       and v.visit_key = s.visit_key
                                                                       and r.report_created_date between 
                                                                       :{0} AND
                                                                       :{1}
                                                                    ) m", "FromDateFilter", "ToDateFilter");

            // The drill-down query above adds r.addendum = 'Y', so it lists only entries behind
            // the numerator, not the whole denominator. These fragments repeat WhereConditions and
            // have to be kept in step with them.
            mWidgetCompoundSQL.DrillDownWhereConditions = new Dictionary<string, string>();
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrganizationStructureFilter.Identifier, string.Format("M.ORG_STRUCTURE_KEY IN(:{0})", OrganizationStructureFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderingOrganizationFilter.Identifier, string.Format("M.ORDERING_ORGANIZATION_KEY IN(:{0})", OrderingOrganizationFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(PatientClassFilter.Identifier, string.Format("M.PATIENT_CLASS_KEY IN (:{0})", PatientClassFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(ModalityTypeFilter.Identifier, string.Format("M.MODALITY_TYPE_KEY IN(:{0})", ModalityTypeFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderPriorityFilter.Identifier, string.Format("nvl(M.PRIORITY_KEY,0) IN(:{0})", OrderPriorityFilter.Identifier));

        }

        /// <summary>
        /// get description to display in tile
        /// </summary>
        public override string Description
        {
            // Plain text returned as a literal.
            get { return "Percentage of reports with addendum."; }
        }

        public override string WidgetName
        {
            // Returned as a literal. It drops the final s that the class name has.
            get { return "PercOfReportsWithAddendum"; }
        }

        public override string LocationInTree
        {
            // Places the gauge under a Gauges segment beneath the same Widgets.Quality prefix the
            // two chart widgets use.
            get { return "Widgets.Quality.Gauges.% of reports with addendum"; }
        }

        /// <summary>
        /// Empty, because the gauge has no grouping column for a filter to correspond to.
        /// </summary>
        public override string GroupByRelevantFilter => string.Empty;

    }// PercOfReportsWithAddendums class ends
}// namespace Velneto.RISr2.r2Dashboard.Widgets ends
