/*
 * Builds a clustered column chart that counts report rows flagged both is_max_version = 'Y' and
 * addendum = 'Y', with one column per order priority for each day of the chosen date range.
 * CreateFilters registers the six filters the widget offers. CreateWidgetSQL fills the inherited
 * mWidgetCompoundSQL with the chart query, one where condition per filter, the grouping and a
 * separate drill-down query that returns site_worklist_key values. Both queries join the same
 * tables and filter the derived table m with the same conditions, so a change to one must be
 * copied to the other.
 */
using System.Collections.Generic;
using System.Linq;
using Velneto.RISr2.Lib.Dashboard;
using Velneto.RISr2.r2Dashboard.Filters;
using Velneto.RISr2.r2Dashboard.BaseWidgets;

namespace Velneto.RISr2.r2Dashboard.Widgets.Quality.NumberOfReportsWithAddendum
{
    /// <summary>
    /// The class declares no fields of its own. The only inherited members it writes are FilterData
    /// and mWidgetCompoundSQL; everything else is a read-only property override.
    /// </summary>
    public class NumberOfReportsWithAddendumByOrderPriorityByDay : ClusteredColumnChartBase
    {
        /// <summary>
        /// The constructor does no work. The filter list and SQL are built in the CreateFilters and
        /// CreateWidgetSQL overrides, not here.
        /// </summary>
        public NumberOfReportsWithAddendumByOrderPriorityByDay()
        {

        }

        /// <summary>
        /// Creating the Filters of the widgets.
        /// </summary>
        protected override void CreateFilters()
        {
            #region FilterDefinitions

            // Apart from DateFilter, each identifier in this list also keys an entry in both
            // where-condition dictionaries in CreateWidgetSQL. Keep the three lists aligned when
            // adding or removing a filter.
            List<string> listFilters = new List<string>
                                       {
                                           DateFilter.Identifier,
                                           PatientClassFilter.Identifier,
                                           ModalityTypeFilter.Identifier,
                                           OrderPriorityFilter.Identifier,
                                           OrderingOrganizationFilter.Identifier,
                                           OrganizationStructureFilter.Identifier
                                       };

            // CreateWidgetDataList turns the identifier list into widget data entries. AddRange
            // appends them to the inherited FilterData instead of replacing what it already holds.
            FilterData.AddRange(DashboardHelper.CreateWidgetDataList(listFilters));
            #endregion
        }

        /// <summary>
        /// Creating the SQL of the widget.
        /// </summary>
        protected override void CreateWidgetSQL()
        {
            // string.Format fills slots {0} to {4} with filter names, producing the bind variables
            // :FromDateFilter and :ToDateFilter. The [##...##] tokens use square brackets, so
            // Format leaves them untouched. Table h makes one 'DD-MON-YYYY' row per day from the
            // start date. (From - To)/-1 is the span in days, ceil rounds a part day up, and +1
            // adds the start day, so a span of exactly 2 days gives 3 rows. The CASE compares
            // these texts, so both date formats must stay identical.
            mWidgetCompoundSQL.SelectAndFromCaluse = string.Format(@" 
                                                            select m.group_day, (select description from order_priority op where op.priority_key = m.priority_key) name, sum( case when day_report_created=group_day then 1 else 0 end) addendum_count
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
                                                            "FromDateFilter",
                                                            "ToDateFilter",
                                                            "FromDateFilter",
                                                            "FromDateFilter",
                                                            "ToDateFilter");



            // Each entry maps a filter identifier to a condition on the outer derived table m, and
            // uses that identifier as the bind name. The inner select must therefore keep exposing
            // these columns under the same names.
            mWidgetCompoundSQL.WhereConditions = new Dictionary<string, string>();
            // Only values that are defined in the configuration should be added.
            mWidgetCompoundSQL.WhereConditions.Add(OrganizationStructureFilter.Identifier, string.Format("M.ORG_STRUCTURE_KEY IN(:{0})", OrganizationStructureFilter.Identifier));
            // Both the ordering organization key and the organization structure key are read from
            // site_worklist, not from orders.
            mWidgetCompoundSQL.WhereConditions.Add(OrderingOrganizationFilter.Identifier, string.Format("M.ORDERING_ORGANIZATION_KEY IN(:{0})", OrderingOrganizationFilter.Identifier));
            // Patient class comes from the visit row reached through site_worklist's visit_key.
            mWidgetCompoundSQL.WhereConditions.Add(PatientClassFilter.Identifier, string.Format("M.PATIENT_CLASS_KEY IN (:{0})", PatientClassFilter.Identifier));
            // Modality type comes from the modality row reached through the pps row's
            // modality_key.
            mWidgetCompoundSQL.WhereConditions.Add(ModalityTypeFilter.Identifier, string.Format("M.MODALITY_TYPE_KEY IN(:{0})", ModalityTypeFilter.Identifier));
            // nvl turns a null priority_key into 0, so rows without a priority are kept when the
            // filter values include 0. Such rows get a null name, because the order_priority
            // lookup finds no match for null.
            mWidgetCompoundSQL.WhereConditions.Add(OrderPriorityFilter.Identifier, string.Format("nvl(M.PRIORITY_KEY,0) IN(:{0})", OrderPriorityFilter.Identifier));

            // Table h sits beside the report rows with no join condition, so every report row
            // meets every day. Grouping here with the CASE sum therefore gives each priority that
            // has at least one report in range a row for every day, with 0 where it had none. An
            // empty report set gives no rows at all. The name subquery reads m.priority_key, which
            // is allowed only because that column is grouped here.
            mWidgetCompoundSQL.GroupByClause = "group by m.group_day, m.priority_key";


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


            // The drill-down query uses the same joins, flags and two date bounds as the chart,
            // but selects only s.site_worklist_key and has no day table, so rows are not
            // multiplied per day. These conditions repeat the chart ones text for text, so both
            // queries narrow the same rows.
            mWidgetCompoundSQL.DrillDownWhereConditions = new Dictionary<string, string>();
            // Only values that are defined in the configuration should be added.
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrganizationStructureFilter.Identifier, string.Format("M.ORG_STRUCTURE_KEY IN(:{0})", OrganizationStructureFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderingOrganizationFilter.Identifier, string.Format("M.ORDERING_ORGANIZATION_KEY IN(:{0})", OrderingOrganizationFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(PatientClassFilter.Identifier, string.Format("M.PATIENT_CLASS_KEY IN (:{0})", PatientClassFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(ModalityTypeFilter.Identifier, string.Format("M.MODALITY_TYPE_KEY IN(:{0})", ModalityTypeFilter.Identifier));
            // The same nvl mapping as in the chart condition, so the null-priority rows counted
            // there are also returned here.
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderPriorityFilter.Identifier, string.Format("nvl(M.PRIORITY_KEY,0) IN(:{0})", OrderPriorityFilter.Identifier));

        }

        /// <summary>
        /// Provide a description of the widget.
        /// </summary>
        public override string Description
        {
            get
            {
                return "Number of reports with addendum by order priority by day.";
            }
        }

        /// <summary>
        /// Specify how the widget should be placed in the NavigationPane tree.
        /// </summary>
        public override string LocationInTree
        {
            get { return @"Widgets.Quality.Number of Reports With Addendum.By Order Priority.By Day"; }
        }


        /// <summary>
        /// This is the w WidgetName displayed in the UI.
        /// </summary>
        public override string WidgetName
        {
            get
            {
                // Returns the class name spelled out exactly.
                return "NumberOfReportsWithAddendumByOrderPriorityByDay";
            }
        }

        /// <summary>
        /// If a GroupBy is used, this overridable property (current M type)
        /// must be supplied with the identifier of the filter that has the list of
        /// values to group by, for example the UserFilter.
        /// </summary>
        public override string GroupByRelevantFilter
        {
            // Returns the order priority filter, the same dimension as the priority_key this
            // widget groups on and looks up for the name column.
            get { return OrderPriorityFilter.Identifier; }
        }
    }
}
