/*
 * Produces a clustered column chart widget counting latest-version addendum reports per ordering
 * organization for every week touched by the selected date range. CreateFilters registers the date
 * filter and five list filters through DashboardHelper. CreateWidgetSQL stores the chart query,
 * one condition per list filter, the weekly group-by and a drill-down query returning
 * site_worklist keys in the inherited mWidgetCompoundSQL. The chart query pairs each qualifying
 * report with each generated week-start label, and a sum over matching labels yields the count.
 * The properties return the widget's descriptive text, tree position and name, and the filter
 * linked to its grouping column.
 */
using System.Collections.Generic;
using Velneto.RISr2.Lib;
using Velneto.RISr2.Lib.Dashboard;
using Velneto.RISr2.r2Dashboard.BaseWidgets;
using Velneto.RISr2.r2Dashboard.Filters;

namespace Velneto.RISr2.r2Dashboard.Widgets.Quality.NumberOfReportsWithAddendum
{
    /// <summary>
    /// Differs from the Day and Month widgets in this folder only in its week-start label series,
    /// the column compared in the count, the group-by and its descriptive strings.
    /// </summary>
    public class NumberOfReportsWithAddendumByOrderingOrganizationByWeek : ClusteredColumnChartBase
    {
        public NumberOfReportsWithAddendumByOrderingOrganizationByWeek()
        {
        }

        protected override void CreateFilters()
        {
            // Five of these six names are also keys of the condition dictionaries. The date range
            // instead enters through the :FromDateFilter and :ToDateFilter binds in the SQL text.
            // Because the between test uses the raw creation date, a To at midnight on a weekday
            // still generates that whole week's label, yet reports created later in that week are
            // not counted.
            List<string> filterArr = new List<string> { "DateFilter", PatientClassFilter.Identifier, ModalityTypeFilter.Identifier, OrderPriorityFilter.Identifier, OrderingOrganizationFilter.Identifier, OrganizationStructureFilter.Identifier };
            FilterData.AddRange(DashboardHelper.CreateWidgetDataList(filterArr));
        }

        /// <summary>
        /// Format arguments {2} and {3} are FromDateFilter and {4} is ToDateFilter. So (trunc From
        /// - trunc To)/-7 is the positive number of weeks between the two week starts. Both sides
        /// are truncated, so the division is exact and ceil does not change it. From and To in the
        /// same week give 0 + 1 = 1 row. Each label is trunc of From plus 7, 14 and so on days, so
        /// a Wednesday From yields that Wednesday's week start, then the next Wednesday's week
        /// start, and so on.
        /// </summary>
        protected override void CreateWidgetSQL()
        {
            // Each report's week is the start of its week from trunc(date,'D'), which depends on
            // the session territory; the generated labels use the same trunc, so both sides agree.
            // The generator makes one row per calendar week from From's week to To's week, so a
            // Saturday to the next Monday gives 2 weeks. When From is not the first day of a
            // week, the first generated label is still that week's start, so reports from its
            // earlier days are counted too.
            mWidgetCompoundSQL.SelectAndFromCaluse = string.Format(@" 
                                                            select m.group_week, (select name from ordering_organization oo where oo.ordering_organization_key = m.ordering_organization_key) name, sum( case when week_report_created=group_week then 1 else 0 end) addendum_count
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
                                                                                       connect by level <= ceil(  (trunc(:{3},'D')-trunc(:{4},'D'))      /-7) + 1       )) h)
                                                                              ) m",
                                                             "FromDateFilter", "ToDateFilter", "FromDateFilter", "FromDateFilter", "ToDateFilter");

            // These conditions refer to the outer alias m and filter report-and-week pairs before
            // the group-by, each binding a list under its own identifier. Organizations with no
            // qualifying report produce no rows. Every organization with one gets a row for each
            // generated week, with 0 in weeks without a matching label.
            mWidgetCompoundSQL.WhereConditions = new Dictionary<string, string>();
            mWidgetCompoundSQL.WhereConditions.Add(OrganizationStructureFilter.Identifier, string.Format("M.ORG_STRUCTURE_KEY IN(:{0})", OrganizationStructureFilter.Identifier));
            mWidgetCompoundSQL.WhereConditions.Add(OrderingOrganizationFilter.Identifier, string.Format("M.ORDERING_ORGANIZATION_KEY IN(:{0})", OrderingOrganizationFilter.Identifier));
            mWidgetCompoundSQL.WhereConditions.Add(PatientClassFilter.Identifier, string.Format("M.PATIENT_CLASS_KEY IN (:{0})", PatientClassFilter.Identifier));
            mWidgetCompoundSQL.WhereConditions.Add(ModalityTypeFilter.Identifier, string.Format("M.MODALITY_TYPE_KEY IN(:{0})", ModalityTypeFilter.Identifier));
            // Orders without a priority become 0 here, so they pass this filter only when 0 is
            // selected.
            mWidgetCompoundSQL.WhereConditions.Add(OrderPriorityFilter.Identifier, string.Format("nvl(M.PRIORITY_KEY,0) IN(:{0})", OrderPriorityFilter.Identifier));
            // One count per week start and organization key. The name lookup depends only on that
            // key, so same-named organizations are not merged.
            mWidgetCompoundSQL.GroupByClause = "group by m.group_week, m.ORDERING_ORGANIZATION_KEY";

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

            // The drill-down select above repeats the chart's inner query, adds
            // s.site_worklist_key and omits the week cross join, so rows are not multiplied. This
            // dictionary mirrors the chart's conditions entry for entry, and the two must change
            // together for drill-down results to match the counts.
            mWidgetCompoundSQL.DrillDownWhereConditions = new Dictionary<string, string>();
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrganizationStructureFilter.Identifier, string.Format("M.ORG_STRUCTURE_KEY IN(:{0})", OrganizationStructureFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderingOrganizationFilter.Identifier, string.Format("M.ORDERING_ORGANIZATION_KEY IN(:{0})", OrderingOrganizationFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(PatientClassFilter.Identifier, string.Format("M.PATIENT_CLASS_KEY IN (:{0})", PatientClassFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(ModalityTypeFilter.Identifier, string.Format("M.MODALITY_TYPE_KEY IN(:{0})", ModalityTypeFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderPriorityFilter.Identifier, string.Format("nvl(M.PRIORITY_KEY,0) IN(:{0})", OrderPriorityFilter.Identifier));
        }

        public override string Description
        {
            get { return "Number of reports with addendum by ordering organization by week."; }
        }

        public override string LocationInTree
        {
            // Sits under By Ordering Organization alongside the Day and Month versions.
            get { return "Widgets.Quality.Number of Reports With Addendum.By Ordering Organization.By Week"; }
        }

        public override string WidgetName
        {
            get
            {
                // Same text as the class name.
                return "NumberOfReportsWithAddendumByOrderingOrganizationByWeek";
            }
        }


        public override string GroupByRelevantFilter
        {
            // Points at the ordering organization filter, matching the key column used in the
            // group-by.
            get { return OrderingOrganizationFilter.Identifier; }
        }
    }
}
