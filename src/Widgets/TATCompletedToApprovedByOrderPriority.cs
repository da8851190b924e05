/*
 * Defines a column-chart widget that shows, per order priority, the average number of hours from
 * exam completion to report approval. CreateFilters registers the filters the widget offers.
 * CreateWidgetSQL fills mWidgetCompoundSQL with an aggregate query, its WHERE fragments keyed by
 * filter identifier, a GROUP BY, and a drill-down query that lists the site_worklist_key of each
 * matching exam under the same fragments. Completion time comes from the procedure step's end time
 * or, when that is null, from the status-history entry at the configured exam-done status. Both
 * sources bind the same From/To date parameters. Four property overrides give the widget its name,
 * description, tree location and grouping filter.
 */
using Velneto.RISr2.r2Dashboard.BaseWidgets;
using Velneto.RISr2.r2Dashboard.Filters;
using System.Collections.Generic;
using System.Linq;

namespace Velneto.RISr2.r2Dashboard.Widgets
{
    /// <summary>
    /// Chart categories are order priorities and values are mean completed-to-approved hours. The
    /// class adds only a filter list, the SQL pieces in mWidgetCompoundSQL, and four name
    /// properties to ColumnDataChartBase.
    /// </summary>
    public class TATCompletedToApprovedByOrderPriority : ColumnDataChartBase
    {
        /// <summary>
        /// Holds no setup of its own.
        /// </summary>
        public TATCompletedToApprovedByOrderPriority()
        {
            
        }

        /// <summary>
        /// Lists the filters the widget offers and appends their data entries to FilterData. The
        /// date filter is passed as the literal name "DateFilter", while the other five use their
        /// classes' Identifier constants. Those five identifiers are exactly the keys of
        /// WhereConditions and DrillDownWhereConditions below, so this list and those dictionaries
        /// should change together.
        /// </summary>
        protected override void CreateFilters()
        {
            //Need such filters on the UI for this widget.
            List<string> lstFilterNames = new List<string>()
            {
                "DateFilter", OrderingOrganizationFilter.Identifier, PatientClassFilter.Identifier, 
                OrderPriorityFilter.Identifier ,ModalityTypeFilter.Identifier, OrganizationStructureFilter.Identifier

            };

            // AddRange appends rather than replaces, so each call of this method adds the whole
            // list again.
            FilterData.AddRange(DashboardHelper.CreateWidgetDataList(lstFilterNames));
        }

        /// <summary>
        /// Fills mWidgetCompoundSQL for the chart and its drill-down. Both queries build the same
        /// inner rows: an approved report that is the latest version (is_max_version = 'Y') and not
        /// an addendum (addendum = 'N'), joined to its worklist entry, procedure step, modality,
        /// order and visit. string.Format replaces only {0} to {3}, giving :FromDateFilter and
        /// :ToDateFilter in each union branch. The [##...##] tokens contain no braces and pass
        /// through unchanged.
        /// </summary>
        protected override void CreateWidgetSQL()
        {
            // The first union branch takes exams whose pps end time falls in the date range. The
            // second takes exams with no pps end time and uses the history time at the status
            // stored under ExamDoneStatusKey, giving one row per such entry. If that configuration
            // row is missing, the comparison is with NULL and the branch returns nothing. Hours
            // are the date difference times 24, and rows approved at or before completion are
            // dropped. The outer SELECT averages per group to two decimals: 2, 3 and 4.5 hours
            // give 9.5/3 = 3.1667, shown as 3.17.
            mWidgetCompoundSQL.SelectAndFromCaluse = string.Format(@"SELECT 
                                                                (select description from order_priority op where op.priority_key = m.priority_key) description, round(sum(time_hours)/count(0),2)  time_hours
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

            // A fresh dictionary replaces any earlier one. Keys are filter identifiers, and each
            // value is a fragment on alias M that binds a parameter named after its own key.
            // Unquoted Oracle names are case-insensitive, so M refers to the inline view m.
            // Dictionary.Add throws on a repeated key, so two filters sharing an identifier would
            // fail here.
            mWidgetCompoundSQL.WhereConditions = new Dictionary<string, string>();
            // Fragments test columns of m, which sits above the union, so each one narrows rows
            // from both completion sources alike.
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
            // nvl maps a missing priority to 0, so orders without a priority pass when 0 is among
            // the selected values. A plain IN could never match them, since NULL IN (...) is never
            // true.
            mWidgetCompoundSQL.WhereConditions.Add(OrderPriorityFilter.Identifier, 
                                                   string.Format("nvl(M.PRIORITY_KEY,0) IN(:{0})", 
                                                   OrderPriorityFilter.Identifier));
            // Grouping on the raw key puts orders without a priority into a group of their own.
            // That group's description lookup finds no row, because NULL equals no key, so its
            // label is null. The key has to be grouped because the scalar subquery in the SELECT
            // reads m.priority_key, and that lookup must return at most one row per key or Oracle
            // raises an error.
            mWidgetCompoundSQL.GroupByClause = "GROUP BY M.PRIORITY_KEY";

            // Rebuilds the chart's row set with site_worklist_key, the approving resource key and
            // week and month labels added, and returns only site_worklist_key, one row per exam
            // with no grouping. trunc(end_date, 'D') moves to the first day of the week under the
            // session's territory settings and is shown as DD-MON-YYYY. MONTH-YYYY gives the
            // blank-padded month name and the year. The four date tokens are filled in the same
            // order as in the chart query.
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

            // Mirrors WhereConditions entry for entry, including the nvl on priority, so a filter
            // narrows the drill-down list the same way it narrows the chart. A change to either
            // dictionary needs the same change in the other.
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
            // The 0-for-missing rule must match the chart's priority fragment, or exams without a
            // priority would count in a bar but be missing from its drill-down.
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderPriorityFilter.Identifier, 
                                                   string.Format("nvl(M.PRIORITY_KEY,0) IN(:{0})", 
                                                   OrderPriorityFilter.Identifier));
        }
        #region Public Override Properties
        /// <summary>
        /// Dot-separated path of four segments. The first three are shared with the
        /// organization-structure widget in this document; only the last differs.
        /// </summary>
        public override string LocationInTree { get { return "Widgets.Turn Around Time.Completed To Approved.By Order Priority"; } }

        public override string Description { get { return "Turn Around Time from Completed to Approved by Order Priority"; } }

        /// <summary>
        /// Same text as the class name.
        /// </summary>
        public override string WidgetName { get { return "TATCompletedToApprovedByOrderPriority"; } }

        /// <summary>
        /// Names the filter whose column, M.PRIORITY_KEY, is the GROUP BY key, linking the chart's
        /// categories to the order priority filter.
        /// </summary>
        public override string GroupByRelevantFilter { get => OrderPriorityFilter.Identifier; }
        #endregion Public Override Properties
    }
}
