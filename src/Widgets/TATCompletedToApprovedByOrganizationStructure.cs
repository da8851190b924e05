/*
 * Defines a column-chart widget that shows, per organization structure, the average number of
 * hours from exam completion to approved report. CreateFilters registers six filters, and
 * CreateWidgetSQL stores in mWidgetCompoundSQL an aggregate query, per-filter WHERE fragments, a
 * GROUP BY, and a drill-down query with matching fragments. The row set is built as in
 * TATCompletedToApprovedByOrderPriority. Completion time is the procedure step's end time, or the
 * configured exam-done status time when that end time is null. Only the label lookup, the grouped
 * column and the grouping filter differ between the two widgets.
 */
using Velneto.RISr2.r2Dashboard.BaseWidgets;
using Velneto.RISr2.r2Dashboard.Filters;
using System.Collections.Generic;
using System.Linq;

namespace Velneto.RISr2.r2Dashboard.Widgets
{
    /// <summary>
    /// Each column stands for one organization structure key, labelled with that structure's
    /// description.
    /// </summary>
    public class TATCompletedToApprovedByOrganizationStructure: ColumnDataChartBase
    {
        /// <summary>
        /// Holds no setup of its own.
        /// </summary>
        public TATCompletedToApprovedByOrganizationStructure()
        {
            
        }

        /// <summary>
        /// Same filter set as the order-priority widget, so both charts can be narrowed the same
        /// way. Only "DateFilter" is a literal name. The other five come from Identifier constants
        /// and reappear as keys of both condition dictionaries, so all three lists must stay in
        /// step.
        /// </summary>
        protected override void CreateFilters()
        {
            //Need such filters on the UI for this widget.
            List<string> lstFilterNames = new List<string>()
            {
                "DateFilter", OrderingOrganizationFilter.Identifier, PatientClassFilter.Identifier, 
                OrderPriorityFilter.Identifier ,ModalityTypeFilter.Identifier, OrganizationStructureFilter.Identifier

            };

            // Entries are appended to FilterData, not replaced, so a repeated call would add the
            // filters twice.
            FilterData.AddRange(DashboardHelper.CreateWidgetDataList(lstFilterNames));
        }

        /// <summary>
        /// Sets every part of mWidgetCompoundSQL that this widget uses. Only reports with an
        /// approval date are counted, and only the latest version that is not an addendum
        /// (is_max_version = 'Y', addendum = 'N'). The date range is bound twice through the same
        /// pair of names: string.Format turns {0} and {2} into :FromDateFilter and {1} and {3} into
        /// :ToDateFilter. The bracketed ## tokens are left as written.
        /// </summary>
        protected override void CreateWidgetSQL()
        {
            // Selects the structure's description as name plus the mean of time_hours rounded to
            // two places. time_hours is never null here, because both the completion time and the
            // approval date are required, so sum/count is a true mean. For example, 10 h and 14 h
            // under one structure give 24/2 = 12. A pps end time in range selects the first
            // branch; a null end time with an exam-done history entry in range selects the second.
            // The final filter drops rows where approval is not after completion.
            mWidgetCompoundSQL.SelectAndFromCaluse = string.Format(@"SELECT 
                                                                (select description from org_structure oo where oo.org_structure_key = m.org_structure_key) name , round(sum(time_hours)/count(0),2) time_hours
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
                                                                        where n.approved_date > n.end_date) m", "FromDateFilter",
                                                                    "ToDateFilter", "FromDateFilter",
                                                                    "ToDateFilter");
            
            // Replaces any earlier dictionary with one fragment per filter identifier. Each
            // fragment binds a parameter with the same name as its key. Adding a key twice makes
            // Add throw.
            mWidgetCompoundSQL.WhereConditions = new Dictionary<string, string>();
            // Filtering on this column also bounds the bars: with two structure keys selected,
            // rows with any other key or with none are dropped, so at most two columns remain.
            mWidgetCompoundSQL.WhereConditions.Add(OrganizationStructureFilter.Identifier, 
                                                   string.Format("M.ORG_STRUCTURE_KEY IN(:{0})",
                                                   OrganizationStructureFilter.Identifier));
            mWidgetCompoundSQL.WhereConditions.Add(OrderingOrganizationFilter.Identifier,
                                                   string.Format("M.ORDERING_ORGANIZATION_KEY IN(:{0})",
                                                   OrderingOrganizationFilter.Identifier));
            mWidgetCompoundSQL.WhereConditions.Add(PatientClassFilter.Identifier, 
                                                   string.Format("M.PATIENT_CLASS_KEY IN (:{0})",
                                                   PatientClassFilter.Identifier));
            mWidgetCompoundSQL.WhereConditions.Add(ModalityTypeFilter.Identifier,
                                                  string.Format("M.MODALITY_TYPE_KEY IN(:{0})",
                                                  ModalityTypeFilter.Identifier));
            // Priority is filtered with nvl here too, though grouping is by structure. Orders
            // without a priority then count only when 0 is among the selected priorities.
            mWidgetCompoundSQL.WhereConditions.Add(OrderPriorityFilter.Identifier, 
                                                   string.Format("nvl(M.PRIORITY_KEY,0) IN(:{0})", 
                                                   OrderPriorityFilter.Identifier));
            // The grouped key is what the scalar lookup in the SELECT reads, so the two must name
            // the same column. Rows with a null structure key form one group whose name is null,
            // unless the structure filter is set, which drops them. The lookup must return at most
            // one row per key, or Oracle raises an error.
            mWidgetCompoundSQL.GroupByClause = "GROUP BY M.ORG_STRUCTURE_KEY";

            // Same inner rows as the chart query, plus site_worklist_key, the approving resource
            // key and week and month labels. The query returns site_worklist_key alone, with no
            // grouping. The week label truncates end_date with 'D', which follows the session's
            // territory settings, and formats it as DD-MON-YYYY. The month label uses the
            // blank-padded MONTH-YYYY form.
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
                                                                             where n.approved_date > n.end_date) m", "FromDateFilter", "ToDateFilter",
                                                                        "FromDateFilter", "ToDateFilter");

            // Carries the same five fragments as WhereConditions, so one filter choice narrows the
            // chart and its drill-down list alike. Editing one dictionary without the other would
            // make the drill-down list differ from the chart's rows.
            mWidgetCompoundSQL.DrillDownWhereConditions = new Dictionary<string, string>();
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrganizationStructureFilter.Identifier, 
                                                   string.Format("M.ORG_STRUCTURE_KEY IN(:{0})",
                                                   OrganizationStructureFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderingOrganizationFilter.Identifier,
                                                   string.Format("M.ORDERING_ORGANIZATION_KEY IN(:{0})",
                                                   OrderingOrganizationFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(PatientClassFilter.Identifier, 
                                                   string.Format("M.PATIENT_CLASS_KEY IN (:{0})",
                                                   PatientClassFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(ModalityTypeFilter.Identifier,
                                                  string.Format("M.MODALITY_TYPE_KEY IN(:{0})",
                                                  ModalityTypeFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderPriorityFilter.Identifier, 
                                                   string.Format("nvl(M.PRIORITY_KEY,0) IN(:{0})", 
                                                   OrderPriorityFilter.Identifier));
        }
        #region Public Override Properties
        /// <summary>
        /// Four dot-separated segments. Only the last one differs from the order-priority widget in
        /// this document.
        /// </summary>
        public override string LocationInTree { get { return "Widgets.Turn Around Time.Completed To Approved.By Organization Structure"; } }

        public override string Description { get { return "Turn Around Time from Completed to Approved by Organization Structure"; } }

        /// <summary>
        /// Same text as the class name.
        /// </summary>
        public override string WidgetName { get { return "TATCompletedToApprovedByOrganizationStructure"; } }

        /// <summary>
        /// Names the filter on M.ORG_STRUCTURE_KEY, the column this chart groups by.
        /// </summary>
        public override string GroupByRelevantFilter { get => OrganizationStructureFilter.Identifier; }
        #endregion Public Override Properties
    }
}
