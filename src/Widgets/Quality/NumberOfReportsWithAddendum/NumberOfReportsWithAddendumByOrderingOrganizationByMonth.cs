/*
 * Defines a clustered column chart widget that shows, for each ordering organization, how many
 * latest-version addendum reports were created in each calendar month of the selected range.
 * CreateFilters hands six filter names to DashboardHelper and appends the result to FilterData.
 * CreateWidgetSQL then writes every SQL piece into the inherited mWidgetCompoundSQL: the chart
 * select with its month label generator, a dictionary of filter conditions, the group-by, and a
 * drill-down query with its own copy of the conditions. The overriding properties supply the
 * widget's description, tree path and name, and the filter tied to the grouped column.
 */
using System.Collections.Generic;
using Velneto.RISr2.Lib;
using Velneto.RISr2.Lib.Dashboard;
using Velneto.RISr2.r2Dashboard.BaseWidgets;
using Velneto.RISr2.r2Dashboard.Filters;

namespace Velneto.RISr2.r2Dashboard.Widgets.Quality.NumberOfReportsWithAddendum
{
    /// <summary>
    /// Shares its filter set, inner report query and conditions with the Day and Week widgets in
    /// this folder. Only the month label series, the compared column and the group-by differ.
    /// </summary>
    public class NumberOfReportsWithAddendumByOrderingOrganizationByMonth : ClusteredColumnChartBase
    {

        public NumberOfReportsWithAddendumByOrderingOrganizationByMonth()
        {
        }

        protected override void CreateFilters()
        {
            // Except for the DateFilter literal, every name here reappears as a key in both
            // condition dictionaries. The date range is bound only as :FromDateFilter and
            // :ToDateFilter inside the SQL text. The between test uses the raw creation date, so
            // with To at 1 Mar 00:00 the MAR row is generated, yet only reports created at that
            // exact instant count in it.
            List<string> filterArr = new List<string> { "DateFilter", PatientClassFilter.Identifier, ModalityTypeFilter.Identifier, OrderPriorityFilter.Identifier, OrderingOrganizationFilter.Identifier, OrganizationStructureFilter.Identifier };
            FilterData.AddRange(DashboardHelper.CreateWidgetDataList(filterArr));
        }

        /// <summary>
        /// The format arguments set {2} and {3} to FromDateFilter and {4} to ToDateFilter. So
        /// months_between(From month, To month) is zero or negative, and dividing by -1 turns it
        /// into the positive month gap. add_months keeps From's day of month where it can and
        /// otherwise moves to the month's last day. From 31 Jan gives 28 or 29 Feb, still labelled
        /// FEB. Only month_report_created is compared, so a report from 20 Feb adds 1 to the FEB
        /// row and 0 to every other month row.
        /// </summary>
        protected override void CreateWidgetSQL()
        {

            // Latest-version addendum reports in the range are cross joined with one row per month
            // label, and the sum counts a report only where its MON-YYYY creation month equals the
            // row's month, so empty months still show zero. The generator returns one row per
            // calendar month from the From month to the To month inclusive, comparing the bounds
            // truncated to the first of the month; for From 15 Jan and To 1 Mar that is 3 rows,
            // JAN, FEB and MAR. Month labels compare as
            // text, so both sides must keep the same MON-YYYY format and session language.
            mWidgetCompoundSQL.SelectAndFromCaluse = string.Format(@" 
                                                            select m.group_month, (select name from ordering_organization oo where oo.ordering_organization_key = m.ordering_organization_key) name, sum( case when month_report_created=group_month then 1 else 0 end) addendum_count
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

            // Every condition filters on the outer alias m, after reports have been paired with
            // month labels, and uses a bind named after its key. An organization with no addendum
            // report passing these filters gets no month rows at all. An organization with at
            // least one gets a row for every generated month.
            mWidgetCompoundSQL.WhereConditions = new Dictionary<string, string>();
            mWidgetCompoundSQL.WhereConditions.Add(OrganizationStructureFilter.Identifier, string.Format("M.ORG_STRUCTURE_KEY IN(:{0})", OrganizationStructureFilter.Identifier));
            mWidgetCompoundSQL.WhereConditions.Add(OrderingOrganizationFilter.Identifier, string.Format("M.ORDERING_ORGANIZATION_KEY IN(:{0})", OrderingOrganizationFilter.Identifier));
            mWidgetCompoundSQL.WhereConditions.Add(PatientClassFilter.Identifier, string.Format("M.PATIENT_CLASS_KEY IN (:{0})", PatientClassFilter.Identifier));
            mWidgetCompoundSQL.WhereConditions.Add(ModalityTypeFilter.Identifier, string.Format("M.MODALITY_TYPE_KEY IN(:{0})", ModalityTypeFilter.Identifier));
            // A report whose order has a null priority is treated as priority 0, so it is kept
            // only when 0 is one of the selected values.
            mWidgetCompoundSQL.WhereConditions.Add(OrderPriorityFilter.Identifier, string.Format("nvl(M.PRIORITY_KEY,0) IN(:{0})", OrderPriorityFilter.Identifier));
            // Grouping on the month label and the organization key yields one count per
            // organization per month. The name shown comes from a lookup that depends only on the
            // grouped key, so organizations sharing a name still form separate groups.
            mWidgetCompoundSQL.GroupByClause = "group by m.group_month, m.ORDERING_ORGANIZATION_KEY";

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

            // The drill-down select above is the chart's inner report query with
            // s.site_worklist_key added and no month cross join, so each matching worklist row
            // appears once. These entries duplicate the chart conditions; both dictionaries must
            // be edited together to keep the drill-down list consistent with the bars.
            mWidgetCompoundSQL.DrillDownWhereConditions = new Dictionary<string, string>();
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrganizationStructureFilter.Identifier, string.Format("M.ORG_STRUCTURE_KEY IN(:{0})", OrganizationStructureFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderingOrganizationFilter.Identifier, string.Format("M.ORDERING_ORGANIZATION_KEY IN(:{0})", OrderingOrganizationFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(PatientClassFilter.Identifier, string.Format("M.PATIENT_CLASS_KEY IN (:{0})", PatientClassFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(ModalityTypeFilter.Identifier, string.Format("M.MODALITY_TYPE_KEY IN(:{0})", ModalityTypeFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderPriorityFilter.Identifier, string.Format("nvl(M.PRIORITY_KEY,0) IN(:{0})", OrderPriorityFilter.Identifier));

        }

        public override string Description
        {
            get { return "Number of reports with addendum by ordering organization by month."; }
        }

        public override string LocationInTree
        {
            // Places this widget under the By Ordering Organization node next to its Day and Week
            // counterparts.
            get { return "Widgets.Quality.Number of Reports With Addendum.By Ordering Organization.By Month"; }
        }

        public override string WidgetName
        {
            get
            {
                // Identical to the class name.
                return "NumberOfReportsWithAddendumByOrderingOrganizationByMonth";
            }
        }


        public override string GroupByRelevantFilter
        {
            // Names the ordering organization filter, which matches the ordering_organization_key
            // the chart groups by.
            get { return OrderingOrganizationFilter.Identifier; }
        }
    }
}
