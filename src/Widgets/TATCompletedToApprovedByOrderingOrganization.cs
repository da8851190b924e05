/*
 * Builds a column-chart widget that averages the hours from exam completion to report approval,
 * with one column per ordering organization. CreateFilters registers six filters: date, ordering
 * organization, patient class, priority, modality type and organization structure. CreateWidgetSQL
 * fills the inherited mWidgetCompoundSQL object with four parts: a chart query that binds the date
 * range internally, condition fragments for the other filters, a GROUP BY on the ordering
 * organization key, and a drill-down query returning site worklist keys with matching conditions.
 * The properties supply the tree path, caption and widget name, and the filter that corresponds to
 * the grouping column.
 */
using System.Collections.Generic;
using Velneto.RISr2.r2Dashboard.BaseWidgets;
using Velneto.RISr2.r2Dashboard.Filters;
using Velneto.RISr2.Lib.Dashboard;

namespace Velneto.RISr2.r2Dashboard.Widgets
{
    /// <summary>
    /// Derives all chart behaviour from ColumnDataChartBase and contributes only the filter
    /// identifiers, SQL fragments and fixed strings. No fields are declared here.
    /// </summary>
    public class TATCompletedToApprovedByOrderingOrganization : ColumnDataChartBase
    {
        public TATCompletedToApprovedByOrderingOrganization()
        {
        }

        /// <summary>
        /// Turns idList into filter entries with DashboardHelper.CreateWidgetDataList and appends
        /// them to FilterData. AddRange adds to any entries already present rather than replacing
        /// them.
        /// </summary>
        protected override void CreateFilters()
        {
            // "DateFilter" is written as a literal, while the rest come from Identifier constants.
            // Each non-date identifier also keys a fragment in WhereConditions and
            // DrillDownWhereConditions below. The date range needs no fragment because it is bound
            // inside the query text.
            List<string> idList = new List<string>() 
            {
                                                        "DateFilter",
                                                        OrderingOrganizationFilter.Identifier,
                                                        PatientClassFilter.Identifier,
                                                        OrderPriorityFilter.Identifier,
                                                        ModalityTypeFilter.Identifier,
                                                        OrganizationStructureFilter.Identifier
            }  ;

            FilterData.AddRange(DashboardHelper.CreateWidgetDataList(idList));
        }

        /// <summary>
        /// Fills the chart query, its conditions and grouping, then the drill-down query and its
        /// conditions. string.Format swaps {0}/{2} for FromDateFilter and {1}/{3} for ToDateFilter,
        /// giving :FromDateFilter and :ToDateFilter in both UNION ALL branches. The bracketed
        /// [##...##] tokens survive Format because they hold no braces. A brace added to the SQL
        /// itself would need doubling to avoid a FormatException.
        /// </summary>
        protected override void CreateWidgetSQL()
        {
            // Three nested layers. The innermost set n gathers approved, latest, non-addendum
            // reports in two UNION ALL branches. One branch uses pps.end_datetime as the
            // completion time when it lies in the range. The other branch covers only rows where
            // pps.end_datetime is null and uses status_time from each history entry whose status
            // equals the configured ExamDoneStatusKey value; if that configuration row is absent,
            // this branch returns nothing. Layer m drops rows whose approval is not later than
            // completion. The outer SELECT looks up oo.name per ordering organization key and
            // averages time_hours.
            mWidgetCompoundSQL.SelectAndFromCaluse = string.Format(@"SELECT 
                                                                (select name from ordering_organization oo where oo.ordering_organization_key = m.ordering_organization_key) name, round(sum(time_hours)/count(0),2)  time_hours
                                                                from (select [##ColumnPlaceHolderOnlyName##] org_structure_key, ordering_organization_key, patient_class_key, modality_type_key, priority_key, end_date, approved_date, time_hours, report_key
                                                                        from (select [##ColumnPlaceHolder##] s.org_structure_key, s.ordering_organization_key, v.patient_class_key, mo.modality_type_key, o.priority_key,
                                                                                    pps.end_datetime end_date,
                                                                                    r.approved_date,
                                                                                    ((r.approved_date-pps.end_datetime)*24) time_hours, s.report_key
                                                                                from [##TablePlaceHolder##] report r,
                                                                                    pps,
                                                                                    modality mo,
                                                                                    orders o,
                                                                                    visit v,
                                                                                    site_worklist s
                                                                                where [##RelationPlaceHolder##] r.report_key = s.report_key
                                                                                and pps.pps_key = s.pps_key
                                                                                and pps.modality_key = mo.modality_key
                                                                                and o.order_key = s.order_key
                                                                                and v.visit_key = s.visit_key
                                                                                and r.approved_date is not null
                                                                                and r.is_max_version = 'Y'
                                                                                and r.addendum = 'N'
                                                                                and pps.end_datetime between 
                                                                                    :{0} AND
                                                                                    :{1}
                                                                            union all
                                                                            select [##ColumnPlaceHolder##] s.org_structure_key, s.ordering_organization_key, v.patient_class_key, mo.modality_type_key, o.priority_key,
                                                                                    h.status_time end_date,
                                                                                    r.approved_date,
                                                                                    ((r.approved_date-h.status_time)*24) time_hours, s.report_key
                                                                                from [##TablePlaceHolder##] report r,
                                                                                    pps,
                                                                                    modality mo,
                                                                                    orders o,
                                                                                    visit v,
                                                                                    site_worklist s,
                                                                                    worklist_status_history h
                                                                                where [##RelationPlaceHolder##] r.report_key = s.report_key
                                                                                and pps.pps_key = s.pps_key
                                                                                and pps.modality_key = mo.modality_key
                                                                                and o.order_key = s.order_key
                                                                                and v.visit_key = s.visit_key
                                                                                and h.site_worklist_key = s.site_worklist_key
                                                                                and r.approved_date is not null
                                                                                and r.is_max_version = 'Y'
                                                                                and r.addendum = 'N'
                                                                                and pps.end_datetime is null
                                                                                and h.status_key = (select value 
                                                                                                        from configuration 
                                                                                                    where code = 'ExamDoneStatusKey') -- Exam Done
                                                                                and h.status_time between 
                                                                            :{2} AND
                                                                            :{3}
                                                                            ) n
                                                                        where n.approved_date > n.end_date) m", "FromDateFilter", "ToDateFilter", "FromDateFilter", "ToDateFilter");

            // Created fresh on each call, so Add cannot collide with keys from a previous run; a
            // duplicate key inside this block would raise ArgumentException. Values are conditions
            // on alias m, each using a bind named after its own dictionary key. There is no date
            // entry because the range is already bound within the query.
            mWidgetCompoundSQL.WhereConditions = new Dictionary<string, string>();
            mWidgetCompoundSQL.WhereConditions.Add(OrganizationStructureFilter.Identifier, string.Format("M.ORG_STRUCTURE_KEY IN(:{0})", OrganizationStructureFilter.Identifier));
            mWidgetCompoundSQL.WhereConditions.Add(OrderingOrganizationFilter.Identifier, string.Format("M.ORDERING_ORGANIZATION_KEY IN(:{0})", OrderingOrganizationFilter.Identifier));
            mWidgetCompoundSQL.WhereConditions.Add(PatientClassFilter.Identifier, string.Format("M.PATIENT_CLASS_KEY IN (:{0})", PatientClassFilter.Identifier));
            mWidgetCompoundSQL.WhereConditions.Add(ModalityTypeFilter.Identifier, string.Format("M.MODALITY_TYPE_KEY IN(:{0})", ModalityTypeFilter.Identifier));
            // With nvl, an order that has no priority counts as priority 0 and matches only if 0
            // is among the selected priorities. The other fragments have no such default, so a
            // null key in those columns fails every IN list.
            mWidgetCompoundSQL.WhereConditions.Add(OrderPriorityFilter.Identifier, string.Format("nvl(M.PRIORITY_KEY,0) IN(:{0})", OrderPriorityFilter.Identifier));
            // Grouping on the ordering organization key allows the name subquery to reference
            // m.ordering_organization_key, and it makes sum(time_hours)/count(0) a
            // per-organization mean rounded to two decimals. time_hours is the day difference
            // times 24, so an approval 0.25 days after completion gives 6. Four rows of 1, 2, 3
            // and 10 hours give 16/4 = 4. A key without an ordering_organization row yields a null
            // name. A different grouping column would break that reference in Oracle unless the
            // subquery is changed to match.
            mWidgetCompoundSQL.GroupByClause = "GROUP BY M.ORDERING_ORGANIZATION_KEY";

            // Uses the same row selection and date binds as the chart but selects only
            // site_worklist_key, one per matching row, without grouping. The middle layer adds
            // three columns that outer conditions on m can use: radiologist, which is the
            // approving resource key; week_end_date, which is end_date truncated by Oracle's 'D'
            // format to its week start under the session territory; and month_end_date, which is
            // the blank-padded month name, a hyphen and the year. A worklist row with more than
            // one Exam Done history entry in range appears once for each.
            mWidgetCompoundSQL.DrillDownSelectAndFromClause = string.Format(@"select site_worklist_key
                                                                      from (select [##ColumnPlaceHolderOnlyName##] site_worklist_key, org_structure_key, ordering_organization_key, patient_class_key, modality_type_key, priority_key, end_date, approved_date, time_hours, report_key, radiologist,
                                                                                   to_char(trunc(end_date, 'D'),'DD-MON-YYYY') week_end_date,
                                                                                   to_char(end_date,'MONTH-YYYY') month_end_date
                                                                              from (select [##ColumnPlaceHolder##] s.site_worklist_key,
                                                                                           s.org_structure_key, s.ordering_organization_key, v.patient_class_key, mo.modality_type_key, o.priority_key,
                                                                                           pps.end_datetime end_date,
                                                                                           r.approved_date,
                                                                                           ((r.approved_date-pps.end_datetime)*24) time_hours, s.report_key, r.approved_by_resource_id_key radiologist
                                                                                      from [##TablePlaceHolder##] report r,
                                                                                           pps,
                                                                                           modality mo,
                                                                                           orders o,
                                                                                           visit v,
                                                                                           site_worklist s
                                                                                     where [##RelationPlaceHolder##] r.report_key = s.report_key
                                                                                       and pps.pps_key = s.pps_key
                                                                                       and pps.modality_key = mo.modality_key
                                                                                       and o.order_key = s.order_key
                                                                                       and v.visit_key = s.visit_key
                                                                                       and r.approved_date is not null
                                                                                       and r.is_max_version = 'Y'
                                                                                       and r.addendum = 'N'
                                                                                       and pps.end_datetime between 
                                                                                        :{0} AND
                                                                                        :{1}
                                                                                    union all
                                                                                    select [##ColumnPlaceHolder##] s.site_worklist_key,
                                                                                           s.org_structure_key, s.ordering_organization_key, v.patient_class_key, mo.modality_type_key, o.priority_key,
                                                                                           h.status_time end_date,
                                                                                           r.approved_date,
                                                                                           ((r.approved_date-h.status_time)*24) time_hours, s.report_key, r.approved_by_resource_id_key radiologist
                                                                                      from [##TablePlaceHolder##] report r,
                                                                                           pps,
                                                                                           modality mo,
                                                                                           orders o,
                                                                                           visit v,
                                                                                           site_worklist s,
                                                                                           worklist_status_history h
                                                                                     where [##RelationPlaceHolder##] r.report_key = s.report_key
                                                                                       and pps.pps_key = s.pps_key
                                                                                       and pps.modality_key = mo.modality_key
                                                                                       and o.order_key = s.order_key
                                                                                       and v.visit_key = s.visit_key
                                                                                       and h.site_worklist_key = s.site_worklist_key
                                                                                       and r.approved_date is not null
                                                                                       and r.is_max_version = 'Y'
                                                                                       and r.addendum = 'N'
                                                                                       and pps.end_datetime is null
                                                                                       and h.status_key = (select value 
                                                                                                             from configuration 
                                                                                                            where code = 'ExamDoneStatusKey') -- Exam Done
                                                                                       and h.status_time between 
                                                                                        :{2} AND
                                                                                        :{3}
                                                                                    ) n
                                                                             where n.approved_date > n.end_date) m", "FromDateFilter", "ToDateFilter", "FromDateFilter", "ToDateFilter");

            // These mirror the chart's five conditions, so the same filter values pick out the
            // rows that fed each average. Edits to one dictionary belong in the other if that
            // correspondence is to hold.
            mWidgetCompoundSQL.DrillDownWhereConditions = new Dictionary<string, string>();
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrganizationStructureFilter.Identifier, string.Format("M.ORG_STRUCTURE_KEY IN(:{0})", OrganizationStructureFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderingOrganizationFilter.Identifier, string.Format("M.ORDERING_ORGANIZATION_KEY IN(:{0})", OrderingOrganizationFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(PatientClassFilter.Identifier, string.Format("M.PATIENT_CLASS_KEY IN (:{0})", PatientClassFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(ModalityTypeFilter.Identifier, string.Format("M.MODALITY_TYPE_KEY IN(:{0})", ModalityTypeFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderPriorityFilter.Identifier, string.Format("nvl(M.PRIORITY_KEY,0) IN(:{0})", OrderPriorityFilter.Identifier));
        }

        /// <summary>
        /// The path segments are separated by dots, and the first three are shared with the
        /// modality-type variant; only the final segment differs.
        /// </summary>
        public override string LocationInTree 
        {
            get
            {
                return "Widgets.Turn Around Time.Completed To Approved.By Ordering Organization";
            }
        }

        /// <summary>
        /// Caption text with spaces, unlike the WidgetName string.
        /// </summary>
        public override string Description
        {
            get
            {
                return "Turn Around Time from Completed to Approved by Ordering Organization";
            }
        }

        /// <summary>
        /// A string literal that equals the class name; a class rename does not update it.
        /// </summary>
        public override string WidgetName
        {
            get
            {
                return "TATCompletedToApprovedByOrderingOrganization";
            }
        }

		/// <summary>
		/// Returns OrderingOrganizationFilter, the filter on ordering_organization_key, which is
		/// the column used in GROUP BY. The two are kept on the same column.
		/// </summary>
		public override string GroupByRelevantFilter { get => OrderingOrganizationFilter.Identifier; }
	}
}
