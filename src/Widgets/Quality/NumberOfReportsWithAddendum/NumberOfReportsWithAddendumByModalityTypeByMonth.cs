/*
 * Builds a clustered-column chart that counts report rows flagged addendum = 'Y' and
 * is_max_version = 'Y' for each month of a chosen date range and each modality type. CreateFilters
 * registers a date filter and five list filters. CreateWidgetSQL fills the inherited
 * mWidgetCompoundSQL with the chart query, one condition per list filter, the grouping, and a
 * drill-down query that returns site_worklist_key for the same report rows. The chart query pairs
 * every matching report row with a generated list of month labels and counts only the pairs whose
 * months agree, so months without reports still appear with 0.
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
    /// Shares its filter list, condition dictionaries and drill-down query text with the week and
    /// year widgets beside it; only the period label, the generated period list and the GROUP BY
    /// differ.
    /// </summary>
    public class NumberOfReportsWithAddendumByModalityTypeByMonth : ClusteredColumnChartBase
    {
        #region Constructors

        public NumberOfReportsWithAddendumByModalityTypeByMonth() : base()
        {
        }

        #endregion Constructors

        /// <summary>
        /// Five of these six names reappear as keys in both condition dictionaries of
        /// CreateWidgetSQL. The date range has no dictionary entry; it is written straight into the
        /// query text as the :FromDateFilter and :ToDateFilter binds.
        /// </summary>
        protected override void CreateFilters()
        {
            List<string> ListOfFilters = new List<string> { "DateFilter", PatientClassFilter.Identifier,
                    ModalityTypeFilter.Identifier, OrderPriorityFilter.Identifier, OrderingOrganizationFilter.Identifier,
                    OrganizationStructureFilter.Identifier };
            FilterData.AddRange(DashboardHelper.CreateWidgetDataList(ListOfFilters));
        }

        /// <summary>
        /// The month labels come from connect by level on dual. months_between(trunc(From,'MM'),
        /// trunc(To,'MM')) is negative when To is later, so dividing by -1 and adding 1 gives the
        /// number of calendar months touched. With To two months after From it is -2, then 2, then
        /// 3 rows, and add_months(From, 0..2) labels From's month and the next two. add_months
        /// keeps a day-31 start inside shorter months. Both sides are formatted 'MON-YYYY' in the
        /// same session, so the labels compare equal whatever the date language.
        /// </summary>
        protected override void CreateWidgetSQL()
        {
            // String.Format fills only {0} to {4}, each with a bind name, so the text ends up
            // holding :FromDateFilter and :ToDateFilter; the [##...##] placeholders stay literal.
            // The comma between the two inline views is a cross join: every report row meets every
            // month label, and the case adds 1 only where month_report_created equals group_month.
            // A modality type with reports anywhere in range gets 0 for its empty months, a type
            // with none gets no row, and if no report matches at all the query returns nothing.
            mWidgetCompoundSQL.SelectAndFromCaluse = String.Format(
                                                   @" 
                                                            select m.group_month, (select description from modality_type mt where mt.modality_type_key = m.modality_type_key) name, sum( case when month_report_created=group_month then 1 else 0 end) addendum_count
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
                                                                      ((select to_char(add_months(:{2}, (rownum-1)),'MON-YYYY') group_month
                                                                          from (select * 
                                                                                  from dual
                                                                                connect by level <= months_between(trunc(:{3},'MM'),trunc(:{4},'MM'))/-1 + 1       )) h)
                                                                      ) m",
                "FromDateFilter", "ToDateFilter", "FromDateFilter", "FromDateFilter", "ToDateFilter");

            // Each entry pairs a filter Identifier with an IN condition on a column of the outer
            // alias m, and the bind carries that same name. Since m is the cross-joined set, a
            // condition drops a report row from all its month pairs at once.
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
            // Grouping on modality_type_key is what lets the correlated name lookup in the select
            // list refer to m.modality_type_key. Two types sharing one description still form
            // separate groups.
            mWidgetCompoundSQL.GroupByClause = "group by m.group_month, m.MODALITY_TYPE_KEY";

            // Repeats the chart's inner report query with the same joins, flags and date binds,
            // adds s.site_worklist_key, and returns only that key. There is no generated month
            // list here, so each row carries only its own day, week, month and year columns.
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

            // Same five conditions as the chart, on the drill-down's alias m, so both queries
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
                return "Number of reports with addendum by modality type by month.";
            }
        }

        /// <summary>
        /// Differs from the week and year widgets only in its last dotted segment.
        /// </summary>
        public override string LocationInTree
        {
            get
            {
                return "Widgets.Quality.Number of Reports With Addendum.By Modality Type.By Month";
            }
        }

        /// <summary>
        /// Matches the class name character for character.
        /// </summary>
        public override string WidgetName
        {
            get
            {
                return "NumberOfReportsWithAddendumByModalityTypeByMonth";
            }
        }
        /// <summary>
        /// Names the modality type filter, whose key is the second GROUP BY column and so splits
        /// each month into one column per type.
        /// </summary>
        public override string GroupByRelevantFilter
        {
            get => ModalityTypeFilter.Identifier;
        }
    }
}
