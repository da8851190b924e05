/*
 * Builds a clustered column chart widget that counts latest-version addendum reports for each
 * ordering organization on each day of the chosen date range. CreateFilters registers the six
 * filters the widget offers. CreateWidgetSQL fills the inherited mWidgetCompoundSQL with the chart
 * query, per-filter conditions keyed by the same filter identifiers, a group-by clause and a
 * separate drill-down query that returns site_worklist keys. The chart query pairs every matching
 * report with every generated day label and counts by comparing the labels. The remaining
 * properties give the widget's text, tree location and name, and the filter that matches its
 * grouping column.
 */
using System.Collections.Generic;
using Velneto.RISr2.Lib;
using Velneto.RISr2.Lib.Dashboard;
using Velneto.RISr2.r2Dashboard.BaseWidgets;
using Velneto.RISr2.r2Dashboard.Filters;

namespace Velneto.RISr2.r2Dashboard.Widgets.Quality.NumberOfReportsWithAddendum
{
    /// <summary>
    /// Overrides only the hooks shown here, working on FilterData and mWidgetCompoundSQL from
    /// ClusteredColumnChartBase. The Week and Month widgets in this folder differ from it mainly in
    /// the generated label series and in which creation label the count compares.
    /// </summary>
    public class NumberOfReportsWithAddendumByOrderingOrganizationByDay : ClusteredColumnChartBase
    {

        public NumberOfReportsWithAddendumByOrderingOrganizationByDay()
        {
        }

        protected override void CreateFilters()
        {
            // DateFilter is a literal, while the other entries come from each filter class's
            // Identifier. The date range reaches the query only through the :FromDateFilter and
            // :ToDateFilter binds written into the SQL text. Each of the other five identifiers
            // has a matching entry in both WhereConditions and DrillDownWhereConditions below.
            List<string> filterArr = new List<string> { "DateFilter", PatientClassFilter.Identifier, ModalityTypeFilter.Identifier, OrderPriorityFilter.Identifier, OrderingOrganizationFilter.Identifier, OrganizationStructureFilter.Identifier };
            FilterData.AddRange(DashboardHelper.CreateWidgetDataList(filterArr));
        }

        /// <summary>
        /// Fills mWidgetCompoundSQL in one pass: the chart select and from text, the chart
        /// conditions, the group-by, then the drill-down select and its conditions. The bracketed
        /// ## markers contain no braces, so string.Format leaves them in the text unchanged. Only
        /// {0} to {4} are replaced, each by a filter name that the preceding colon turns into a
        /// bind.
        /// </summary>
        protected override void CreateWidgetSQL()
        {
            // The format arguments make {2} and {3} FromDateFilter and {4} ToDateFilter. So (From
            // - To)/-1 is To - From in days, the level count is ceil(To - From) + 1, and each
            // label is From plus rownum - 1 days. From 1 Jan 00:00 to 3 Jan 00:00 gives 3 rows:
            // 01-JAN, 02-JAN and 03-JAN. A To of 3 Jan 12:00 gives ceil(2.5) + 1 = 4 rows, adding
            // 04-JAN. If To has no time part, reports created later on the To day fail the between
            // test, even though that day's label exists.
            mWidgetCompoundSQL.SelectAndFromCaluse = string.Format(@" 
                                                            select m.group_day, (select name from ordering_organization oo where oo.ordering_organization_key = m.ordering_organization_key) name, sum( case when day_report_created=group_day then 1 else 0 end) addendum_count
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
                                                                              ((select to_char( (:{2} + (rownum-1))  ,'DD-MON-YYYY') group_day
                                                                                  from (select * 
                                                                                          from dual
                                                                                        connect by level <= ceil(  (:{3}-:{4})      /-1) +1      )) h)
                                                                               ) m",
                                                             "FromDateFilter", "ToDateFilter", "FromDateFilter", "FromDateFilter", "ToDateFilter");

            // Each condition names columns of the outer alias m, so it filters the report-and-day
            // pairs before grouping. Its bind name equals the filter identifier it is keyed by.
            // Pairs exist only for reports that pass the inner where. As a result, an organization
            // with no addendum report in range gets no rows at all. An organization that has
            // reports gets a row for every day, with 0 where no report's day label matches.
            mWidgetCompoundSQL.WhereConditions = new Dictionary<string, string>();
            mWidgetCompoundSQL.WhereConditions.Add(OrganizationStructureFilter.Identifier, string.Format("M.ORG_STRUCTURE_KEY IN(:{0})", OrganizationStructureFilter.Identifier));
            mWidgetCompoundSQL.WhereConditions.Add(OrderingOrganizationFilter.Identifier, string.Format("M.ORDERING_ORGANIZATION_KEY IN(:{0})", OrderingOrganizationFilter.Identifier));
            mWidgetCompoundSQL.WhereConditions.Add(PatientClassFilter.Identifier, string.Format("M.PATIENT_CLASS_KEY IN (:{0})", PatientClassFilter.Identifier));
            mWidgetCompoundSQL.WhereConditions.Add(ModalityTypeFilter.Identifier, string.Format("M.MODALITY_TYPE_KEY IN(:{0})", ModalityTypeFilter.Identifier));
            // nvl turns a null priority into 0, so reports whose order has no priority match only
            // when 0 is among the selected priority values.
            mWidgetCompoundSQL.WhereConditions.Add(OrderPriorityFilter.Identifier, string.Format("nvl(M.PRIORITY_KEY,0) IN(:{0})", OrderPriorityFilter.Identifier));
            // Grouping by the key rather than the name keeps two organizations with the same name
            // apart. The scalar name lookup is allowed in the select because it depends only on
            // the grouped key.
            mWidgetCompoundSQL.GroupByClause = "group by m.group_day, m.ORDERING_ORGANIZATION_KEY";

            //Drill-down SQl
            mWidgetCompoundSQL.DrillDownSelectAndFromClause = string.Format(@"select site_worklist_key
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
                                                                              ) m", "FromDateFilter", "ToDateFilter");

            // The drill-down text above reuses the chart's inner select plus s.site_worklist_key,
            // but it joins no day labels, so its rows are not repeated once per day. These five
            // conditions copy the chart's. A change to one dictionary needs the same change in the
            // other, or the drill-down list and the bar counts will select different reports.
            mWidgetCompoundSQL.DrillDownWhereConditions = new Dictionary<string, string>();
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrganizationStructureFilter.Identifier, string.Format("M.ORG_STRUCTURE_KEY IN(:{0})", OrganizationStructureFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderingOrganizationFilter.Identifier, string.Format("M.ORDERING_ORGANIZATION_KEY IN(:{0})", OrderingOrganizationFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(PatientClassFilter.Identifier, string.Format("M.PATIENT_CLASS_KEY IN (:{0})", PatientClassFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(ModalityTypeFilter.Identifier, string.Format("M.MODALITY_TYPE_KEY IN(:{0})", ModalityTypeFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderPriorityFilter.Identifier, string.Format("nvl(M.PRIORITY_KEY,0) IN(:{0})", OrderPriorityFilter.Identifier));
        }

        public override string Description
        {
            get { return "Number of reports with addendum by ordering organization by day."; }
        }

        public override string LocationInTree
        {
            // A dot-separated path whose segments may contain spaces; its last two segments place
            // this widget beside the Week and Month variants.
            get { return "Widgets.Quality.Number of Reports With Addendum.By Ordering Organization.By Day"; }
        }

        public override string WidgetName
        {
            get
            {
                // Returns the class name as a plain string.
                return "NumberOfReportsWithAddendumByOrderingOrganizationByDay";
            }
        }


        /// <summary>
        /// Returns the identifier of the ordering organization filter, the same filter whose key
        /// column the chart groups by.
        /// </summary>
        public override string GroupByRelevantFilter
        {
            get { return OrderingOrganizationFilter.Identifier; }
        }
    }
}
