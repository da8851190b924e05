/*
 * Builds a column-chart widget that shows the average number of hours between an exam being
 * completed and its report being approved, with one column per modality type. CreateFilters
 * registers the date, ordering organization, patient class, priority, modality type and
 * organization structure filters. CreateWidgetSQL then fills the inherited mWidgetCompoundSQL
 * object with four parts: a chart query, its optional filter conditions, a GROUP BY on the
 * modality type key, and a drill-down query that lists the matching site worklist keys. Both
 * queries bind the date range inside their text as :FromDateFilter and :ToDateFilter. Every other
 * filter is supplied as a separate condition fragment keyed by filter identifier. The read-only
 * properties give the widget's tree path, caption and name, and the filter that matches its
 * grouping column.
 */
using System.Collections.Generic;
using Velneto.RISr2.r2Dashboard.BaseWidgets;
using Velneto.RISr2.r2Dashboard.Filters;
using Velneto.RISr2.Lib.Dashboard;

namespace Velneto.RISr2.r2Dashboard.Widgets
{
    /// <summary>
    /// Chart behaviour comes from ColumnDataChartBase; this class only supplies the filter list,
    /// the SQL text and the identifying strings, and declares no fields of its own.
    /// </summary>
    public class TATCompletedToApprovedByModalityType : ColumnDataChartBase
    {
        public TATCompletedToApprovedByModalityType()
        {
        }

        /// <summary>
        /// Appends one entry per identifier in idList to FilterData through
        /// DashboardHelper.CreateWidgetDataList. AddRange appends rather than replaces, so the
        /// entries are added to whatever FilterData already holds.
        /// </summary>
        protected override void CreateFilters()
        {
            // The date filter is listed by the literal "DateFilter", while the others use their
            // Identifier constants. Every identifier after the date filter also appears as a key
            // in WhereConditions and DrillDownWhereConditions below. The date range is bound
            // inside the query text instead.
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
        /// Sets the chart parts of mWidgetCompoundSQL first and the drill-down parts second. In
        /// both query texts, string.Format replaces {0} to {3} with FromDateFilter and
        /// ToDateFilter, so each UNION ALL branch gets the binds :FromDateFilter and :ToDateFilter
        /// for the same range. The [##...##] tokens contain no braces and pass through unchanged.
        /// Any literal brace added to the SQL would have to be doubled, or Format throws a
        /// FormatException.
        /// </summary>
        protected override void CreateWidgetSQL()
        {
            // The query has three layers. The inner set n joins each approved report to its
            // worklist row, exam, modality, order and visit in two UNION ALL branches. The first
            // takes pps.end_datetime as the completion time when it falls in the range. The second
            // applies only when pps.end_datetime is null and takes the status_time of each history
            // entry whose status equals the configured ExamDoneStatusKey value; with no such
            // configuration row, that branch yields nothing. Both branches keep only the latest,
            // non-addendum version of a report. Layer m keeps rows approved strictly after
            // completion, so zero or negative waits are dropped.
            mWidgetCompoundSQL.SelectAndFromCaluse = string.Format(@"SELECT 
                                                                (select description from modality_type mt where mt.modality_type_key = m.modality_type_key) descr, round(sum(time_hours)/count(0),2)  time_hours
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

            // A new dictionary keyed by filter identifier, so Add never meets a key left from an
            // earlier run; a repeated key within this block would throw ArgumentException. Each
            // value is a condition on the outer alias m whose bind name is the identifier itself.
            // The date filter has no entry here because its range is already bound inside the
            // query.
            mWidgetCompoundSQL.WhereConditions = new Dictionary<string, string>();
            mWidgetCompoundSQL.WhereConditions.Add(OrganizationStructureFilter.Identifier, string.Format("M.ORG_STRUCTURE_KEY IN(:{0})", OrganizationStructureFilter.Identifier));
            mWidgetCompoundSQL.WhereConditions.Add(OrderingOrganizationFilter.Identifier, string.Format("M.ORDERING_ORGANIZATION_KEY IN(:{0})", OrderingOrganizationFilter.Identifier));
            mWidgetCompoundSQL.WhereConditions.Add(PatientClassFilter.Identifier, string.Format("M.PATIENT_CLASS_KEY IN (:{0})", PatientClassFilter.Identifier));
            mWidgetCompoundSQL.WhereConditions.Add(ModalityTypeFilter.Identifier, string.Format("M.MODALITY_TYPE_KEY IN(:{0})", ModalityTypeFilter.Identifier));
            // nvl turns a null priority into 0, so orders without a priority match only when the
            // selected priorities include 0. The other conditions have no such mapping, so a row
            // with a null key in those columns never satisfies an IN list.
            mWidgetCompoundSQL.WhereConditions.Add(OrderPriorityFilter.Identifier, string.Format("nvl(M.PRIORITY_KEY,0) IN(:{0})", OrderPriorityFilter.Identifier));
            // Grouping by the modality type key is what lets the descr subquery refer to
            // m.modality_type_key, and it turns sum(time_hours)/count(0) into a per-type mean
            // rounded to two decimals. Each row's time_hours is the date difference in days times
            // 24: an approval 1.5 days after completion gives 36. Three rows of 2, 5 and 10 hours
            // give 17/3, shown as 5.67. A key with no modality_type row gets a null descr.
            // Grouping by another column would make that reference invalid in Oracle unless the
            // subquery changes with it.
            mWidgetCompoundSQL.GroupByClause = "GROUP BY M.MODALITY_TYPE_KEY";

            // Repeats the chart's row selection and date binds but returns only site_worklist_key,
            // one per matching row, with no grouping or averaging. Its middle layer also carries
            // extra columns so that conditions on the outer alias m can refer to them:
            // radiologist, which is the approving resource key; week_end_date, which is end_date
            // truncated with Oracle's 'D' format to the first day of its week under the session's
            // territory setting; and month_end_date, which is the blank-padded month name, a
            // hyphen and the four-digit year. A worklist row with several Exam Done history
            // entries in the range appears once per entry.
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

            // The same five conditions as the chart's, so for the same filter values the
            // drill-down selects the rows that fed the chart's averages. Keeping the two
            // dictionaries in step preserves that match.
            mWidgetCompoundSQL.DrillDownWhereConditions = new Dictionary<string, string>();
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrganizationStructureFilter.Identifier, string.Format("M.ORG_STRUCTURE_KEY IN(:{0})", OrganizationStructureFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderingOrganizationFilter.Identifier, string.Format("M.ORDERING_ORGANIZATION_KEY IN(:{0})", OrderingOrganizationFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(PatientClassFilter.Identifier, string.Format("M.PATIENT_CLASS_KEY IN (:{0})", PatientClassFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(ModalityTypeFilter.Identifier, string.Format("M.MODALITY_TYPE_KEY IN(:{0})", ModalityTypeFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderPriorityFilter.Identifier, string.Format("nvl(M.PRIORITY_KEY,0) IN(:{0})", OrderPriorityFilter.Identifier));
        }

        /// <summary>
        /// A dot-separated path whose first three segments are shared with the
        /// ordering-organization variant of this widget; only the last segment differs.
        /// </summary>
        public override string LocationInTree 
        {
            get
            {
                return "Widgets.Turn Around Time.Completed To Approved.By Modality Type";
            }
        }

        /// <summary>
        /// A human-readable caption. Unlike WidgetName it contains spaces.
        /// </summary>
        public override string Description
        {
            get
            {
                return "Turn Around Time from Completed to Approved by Modality Type";
            }
        }

        /// <summary>
        /// Equals the class name, but as a plain string literal, so renaming the class leaves it
        /// unchanged.
        /// </summary>
        public override string WidgetName
        {
            get
            {
                return "TATCompletedToApprovedByModalityType";
            }
        }

		/// <summary>
		/// Names ModalityTypeFilter, the filter on modality_type_key, which is the column in the
		/// GROUP BY clause. The two stay on the same column.
		/// </summary>
		public override string GroupByRelevantFilter { get => ModalityTypeFilter.Identifier; }
	}
}
