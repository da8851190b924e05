/*
 * Builds a clustered-column chart that counts report rows flagged addendum = 'Y' and
 * is_max_version = 'Y' for each week of a chosen date range and each modality type. CreateFilters
 * registers a date filter and five list filters. CreateWidgetSQL fills the inherited
 * mWidgetCompoundSQL with the chart query, a condition per list filter, the grouping, and a
 * drill-down query returning site_worklist_key for the same report rows. Weeks are generated from
 * the range and matched to each report's week start. The properties at the end name, place and
 * describe the widget and tie its series to the modality type filter.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Infragistics.Win.UltraWinGrid;
using Infragistics.Win;

using Velneto.RISr2.Lib;
using Velneto.RISr2.Lib.Dashboard;
using Velneto.RISr2.r2Dashboard.BaseWidgets;
using Velneto.RISr2.r2Dashboard.Filters;

#endregion Using Directives

namespace Velneto.RISr2.r2Dashboard.Widgets.Quality.NumberOfReportsWithAddendum
{
    /// <summary>
    /// Shares its filter list, condition dictionaries and drill-down query text with the month and
    /// year widgets beside it; only the period label, the generated period list and the GROUP BY
    /// differ.
    /// </summary>
    public class NumberOfReportsWithAddendumByModalityTypeByWeek : ClusteredColumnChartBase
    {
        #region Constructors

        public NumberOfReportsWithAddendumByModalityTypeByWeek() : base()
        {
        }

        #endregion Constructors

        /// <summary>
        /// Five of these six names reappear as keys in both condition dictionaries of
        /// CreateWidgetSQL. The date range has no dictionary entry; it is written into the query
        /// text as the :FromDateFilter and :ToDateFilter binds.
        /// </summary>
        protected override void CreateFilters()
        {
            List<string> ListOfFilters = new List<string> { "DateFilter", PatientClassFilter.Identifier,
                    ModalityTypeFilter.Identifier, OrderPriorityFilter.Identifier, OrderingOrganizationFilter.Identifier,
                    OrganizationStructureFilter.Identifier };
            FilterData.AddRange(DashboardHelper.CreateWidgetDataList(ListOfFilters));
        }

        /// <summary>
        /// The report rows and the week list are joined by a comma with no join condition, so every
        /// report row is paired with every week, then grouped per week and modality type. A
        /// modality type gets rows only if it has at least one report in range. If no report
        /// matches at all, the cross join is empty and the query returns no weeks rather than a set
        /// of zeros.
        /// </summary>
        protected override void CreateWidgetSQL()
        {
            // Weeks are keyed by trunc(date,'D') formatted as DD-MON-YYYY. Both the report rows
            // and the generated week list use this same expression, so they compare equal. The
            // first day of the week follows the session's NLS territory. The number of weeks is
            // (trunc(To,'D') - trunc(From,'D')) / 7 + 1: for example, From 1 Jan and To 22 Jan give
            // 21 / 7 + 1 = 4, so the list holds the starts of 4 weeks, 7 days apart. The sum counts each report only in
            // the week it was created, so weeks without reports count 0.
            mWidgetCompoundSQL.SelectAndFromCaluse = String.Format(
                                                   @" 
                                                            select m.group_week, (select description from modality_type mt where mt.modality_type_key = m.modality_type_key) name, sum( case when week_report_created=group_week then 1 else 0 end) addendum_count
                                                              from (select *
                                                                      from (select [##ColumnPlaceHolder##] s.org_structure_key, s.ordering_organization_key, v.patient_class_key, mo.modality_type_key, o.priority_key, r.approved_by_resource_id_key radiologist, r.report_key,
                                                                                   to_char(r.report_created_date, 'DD-MON-YYYY') day_report_created,
                                                                                   to_char(trunc(r.report_created_date,'D'), 'DD-MON-YYYY') week_report_created,
                                                                                   to_char(r.report_created_date, 'MON-YYYY') month_report_created,
                                                                                   to_char(r.report_created_date, 'YYYY') year_report_created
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
                                                                              ),
                                                                              ((select to_char( trunc( (:{2} + (rownum-1)*7),'D')  ,'DD-MON-YYYY') group_week
                                                                                  from (select * 
                                                                                        from dual
                                                                                       connect by level <= (trunc(:{4},'D')-trunc(:{3},'D'))/7 + 1 )) h)
                                                                              ) m",
                "FromDateFilter", "ToDateFilter", "FromDateFilter", "FromDateFilter", "ToDateFilter");

            // Each entry pairs a filter Identifier with an IN condition on a column of the outer
            // alias m, and the bind carries that same name. Since m is the cross-joined set, a
            // condition drops a report row from all its week pairs at once.
            mWidgetCompoundSQL.WhereConditions = new Dictionary<string, string>();
            mWidgetCompoundSQL.WhereConditions.Add(OrganizationStructureFilter.Identifier, string.Format(
                "M.ORG_STRUCTURE_KEY IN(:{0})", OrganizationStructureFilter.Identifier));
            mWidgetCompoundSQL.WhereConditions.Add(OrderingOrganizationFilter.Identifier, string.Format(
                "M.ORDERING_ORGANIZATION_KEY IN(:{0})", OrderingOrganizationFilter.Identifier));
            mWidgetCompoundSQL.WhereConditions.Add(PatientClassFilter.Identifier, string.Format(
                "M.PATIENT_CLASS_KEY IN (:{0})", PatientClassFilter.Identifier));
            mWidgetCompoundSQL.WhereConditions.Add(ModalityTypeFilter.Identifier, string.Format(
                "M.MODALITY_TYPE_KEY IN(:{0})", ModalityTypeFilter.Identifier));
            // nvl maps a null priority_key to 0, so reports whose order has no priority match only
            // when 0 is among the chosen values.
            mWidgetCompoundSQL.WhereConditions.Add(OrderPriorityFilter.Identifier, string.Format(
                "nvl(M.PRIORITY_KEY,0) IN(:{0})", OrderPriorityFilter.Identifier));
            // Grouping on modality_type_key lets the correlated description lookup in the select
            // list refer to m.modality_type_key. Types that share a description still stay apart.
            mWidgetCompoundSQL.GroupByClause = "group by m.group_week, m.MODALITY_TYPE_KEY";

            // The same inner report query as the chart, plus s.site_worklist_key, with only that
            // key returned. It has no week list, so its rows carry just their own day, week, month
            // and year columns and the same two date binds.
            mWidgetCompoundSQL.DrillDownSelectAndFromClause = String.Format(
                                                    @"select site_worklist_key
                                                                        from (select [##ColumnPlaceHolder##] s.site_worklist_key,
                                                                                     s.org_structure_key, s.ordering_organization_key, v.patient_class_key, mo.modality_type_key, o.priority_key, r.approved_by_resource_id_key radiologist, r.report_key,
                                                                                     to_char(r.report_created_date, 'DD-MON-YYYY') day_report_created,
                                                                                     to_char(trunc(r.report_created_date,'D'), 'DD-MON-YYYY') week_report_created,
                                                                                     to_char(r.report_created_date, 'MON-YYYY') month_report_created,
                                                                                     to_char(r.report_created_date, 'YYYY') year_report_created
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
                                                                              ) m",
                "FromDateFilter", "ToDateFilter");

            // Mirrors the chart's five conditions on the drill-down's alias m, so both queries
            // narrow the report rows alike.
            mWidgetCompoundSQL.DrillDownWhereConditions = new Dictionary<string, string>();
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrganizationStructureFilter.Identifier, string.Format(
                "M.ORG_STRUCTURE_KEY IN(:{0})", OrganizationStructureFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderingOrganizationFilter.Identifier, string.Format(
                "M.ORDERING_ORGANIZATION_KEY IN(:{0})", OrderingOrganizationFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(PatientClassFilter.Identifier, string.Format(
                "M.PATIENT_CLASS_KEY IN (:{0})", PatientClassFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(ModalityTypeFilter.Identifier, string.Format(
                "M.MODALITY_TYPE_KEY IN(:{0})", ModalityTypeFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderPriorityFilter.Identifier, string.Format(
                "nvl(M.PRIORITY_KEY,0) IN(:{0})", OrderPriorityFilter.Identifier));
        }

        public override string Description
        {
            get
            {
                return "Number of reports with addendum by modality type by week.";
            }
        }

        public override string LocationInTree
        {
            get
            {
                // Differs from the month and year widgets only in its last dotted segment.
                return "Widgets.Quality.Number of Reports With Addendum.By Modality Type.By Week";
            }
        }

        public override string WidgetName
        {
            get
            {
                // Matches the class name character for character.
                return "NumberOfReportsWithAddendumByModalityTypeByWeek";
            }
        }

        /// <summary>
        /// Names the modality type filter, whose key is the second GROUP BY column, giving one
        /// column per type within each week.
        /// </summary>
        public override string GroupByRelevantFilter
        {
            get => ModalityTypeFilter.Identifier;
        }
    }
}
