/*
 * Builds a clustered column chart that counts report rows flagged both is_max_version = 'Y' and
 * addendum = 'Y', with one column per order priority for each calendar month the date range
 * touches. CreateFilters registers six filters. CreateWidgetSQL builds the chart query, which
 * pairs every matching report row with every generated month and counts the rows whose 'MON-YYYY'
 * creation month equals that month. It then adds a where condition per filter, the grouping and a
 * drill-down query that returns site_worklist_key values. The drill-down reuses the chart's joins
 * and date bounds without the month table, and both queries share the filter conditions over
 * derived table m.
 */
using System.Collections.Generic;
using System.Linq;
using Velneto.RISr2.Lib.Dashboard;
using Velneto.RISr2.r2Dashboard.Filters;
using Velneto.RISr2.r2Dashboard.BaseWidgets;

namespace Velneto.RISr2.r2Dashboard.Widgets.Quality.NumberOfReportsWithAddendum
{
    /// <summary>
    /// The class has no fields of its own. It writes only the inherited FilterData and
    /// mWidgetCompoundSQL, and otherwise returns fixed values from property overrides.
    /// </summary>
    public class NumberOfReportsWithAddendumByOrderPriorityByMonth : ClusteredColumnChartBase
    {
        /// <summary>
        /// The constructor is empty. Filters and SQL are set up in the CreateFilters and
        /// CreateWidgetSQL overrides.
        /// </summary>
        public NumberOfReportsWithAddendumByOrderPriorityByMonth()
        {

        }

        /// <summary>
        /// Creating the Filters of the widgets.
        /// </summary>
        protected override void CreateFilters()
        {
            #region FilterDefinitions

            // DateFilter comes first. Every other identifier in this list has a matching condition
            // in both WhereConditions and DrillDownWhereConditions below, so keep them in step
            // when editing.
            List<string> listFilters = new List<string>
                                       {
                                           DateFilter.Identifier,
                                           PatientClassFilter.Identifier,
                                           ModalityTypeFilter.Identifier,
                                           OrderPriorityFilter.Identifier,
                                           OrderingOrganizationFilter.Identifier,
                                           OrganizationStructureFilter.Identifier
                                       };

            // The entries built from the identifiers are appended to the inherited FilterData;
            // AddRange does not clear it first.
            FilterData.AddRange(DashboardHelper.CreateWidgetDataList(listFilters));
            #endregion
        }

        /// <summary>
        /// Creating the SQL of the widget.
        /// </summary>
        protected override void CreateWidgetSQL()
        {
            // The month buckets are add_months(FromDateFilter, rownum-1) rendered as 'MON-YYYY'.
            // That format must match month_report_created exactly, because the CASE compares
            // strings, not dates. The bucket count is the number of calendar months the range
            // touches, counted between the first days of the two months. Example: the 20th to
            // the 5th two months on gives 3 buckets, the start month and the next two.
            mWidgetCompoundSQL.SelectAndFromCaluse = string.Format(@" 
                                                            select m.group_month, (select description from order_priority op where op.priority_key = m.priority_key) name, sum( case when month_report_created=group_month then 1 else 0 end) addendum_count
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
                                                                                connect by level <= months_between(trunc(:{4},'MM'),trunc(:{3},'MM')) + 1       )) h)
                                                                      ) m",
                                                            "FromDateFilter",
                                                            "ToDateFilter",
                                                            "FromDateFilter",
                                                            "FromDateFilter",
                                                            "ToDateFilter");



            // Conditions apply to the outer derived table m, and each filter identifier serves as
            // both the dictionary key and the bind name. Renaming a column in the inner select
            // breaks these strings.
            mWidgetCompoundSQL.WhereConditions = new Dictionary<string, string>();
            // Only values that are defined in the configuration should be added.
            mWidgetCompoundSQL.WhereConditions.Add(OrganizationStructureFilter.Identifier, string.Format("M.ORG_STRUCTURE_KEY IN(:{0})", OrganizationStructureFilter.Identifier));
            // Organization structure and ordering organization keys both come from site_worklist.
            mWidgetCompoundSQL.WhereConditions.Add(OrderingOrganizationFilter.Identifier, string.Format("M.ORDERING_ORGANIZATION_KEY IN(:{0})", OrderingOrganizationFilter.Identifier));
            // Patient class is taken from visit, joined on site_worklist's visit_key.
            mWidgetCompoundSQL.WhereConditions.Add(PatientClassFilter.Identifier, string.Format("M.PATIENT_CLASS_KEY IN (:{0})", PatientClassFilter.Identifier));
            // Modality type comes through pps.modality_key to the modality table.
            mWidgetCompoundSQL.WhereConditions.Add(ModalityTypeFilter.Identifier, string.Format("M.MODALITY_TYPE_KEY IN(:{0})", ModalityTypeFilter.Identifier));
            // nvl maps a missing priority to 0, so those rows pass when 0 is among the filter
            // values. Their name column is null because the order_priority lookup matches nothing.
            mWidgetCompoundSQL.WhereConditions.Add(OrderPriorityFilter.Identifier, string.Format("nvl(M.PRIORITY_KEY,0) IN(:{0})", OrderPriorityFilter.Identifier));



            // Table h is cross joined with the report rows, so each report row meets every month.
            // The CASE sum grouped here gives each priority with at least one report in range a
            // row for every month, 0 where it had none, and no rows at all when nothing matches.
            // m.PRIORITY_KEY must stay in this clause, because the name subquery in the select
            // reads it.
            mWidgetCompoundSQL.GroupByClause = "group by m.group_month, m.PRIORITY_KEY"; 


            // DrillDown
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
                                                                              ) m",
                                                                    "FromDateFilter",
                                                                    "ToDateFilter");


            // The drill-down query has only slots {0} and {1}, both date bounds. It keeps the
            // chart's joins and flags but selects only s.site_worklist_key and has no month table,
            // so rows are not repeated per month. Literal braces added to any of these SQL strings
            // would need doubling, because string.Format treats braces as slots. These conditions
            // copy the chart ones so both queries narrow the same rows.
            mWidgetCompoundSQL.DrillDownWhereConditions = new Dictionary<string, string>();
            // Only values that are defined in the configuration should be added.
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrganizationStructureFilter.Identifier, string.Format("M.ORG_STRUCTURE_KEY IN(:{0})", OrganizationStructureFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderingOrganizationFilter.Identifier, string.Format("M.ORDERING_ORGANIZATION_KEY IN(:{0})", OrderingOrganizationFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(PatientClassFilter.Identifier, string.Format("M.PATIENT_CLASS_KEY IN (:{0})", PatientClassFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(ModalityTypeFilter.Identifier, string.Format("M.MODALITY_TYPE_KEY IN(:{0})", ModalityTypeFilter.Identifier));
            // The same nvl mapping as the chart condition, so rows without a priority behave alike
            // in the chart and the drill-down.
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderPriorityFilter.Identifier, string.Format("nvl(M.PRIORITY_KEY,0) IN(:{0})", OrderPriorityFilter.Identifier));

        }

        /// <summary>
        /// Provide a description of the widget.
        /// </summary>
        public override string Description
        {
            get
            {
                return "Number of reports with addendum by order priority by month.";
            }
        }

        /// <summary>
        /// Specify how the widget should be placed in the NavigationPane tree.
        /// </summary>
        public override string LocationInTree
        {
            get { return @"Widgets.Quality.Number of Reports With Addendum.By Order Priority.By Month"; }
        }


        /// <summary>
        /// This is the w WidgetName displayed in the UI.
        /// </summary>
        public override string WidgetName
        {
            get
            {
                // Matches the class name exactly.
                return "NumberOfReportsWithAddendumByOrderPriorityByMonth";
            }
        }

        /// <summary>
        /// If a GroupBy is used, this overridable property (current M type)
        /// must be supplied with the identifier of the filter that has the list of
        /// values to group by, for example the UserFilter.
        /// </summary>
        public override string GroupByRelevantFilter
        {
            // Returns the order priority filter, the dimension grouped on through PRIORITY_KEY and
            // shown through the name lookup.
            get { return OrderPriorityFilter.Identifier; }
        }
    }
}
