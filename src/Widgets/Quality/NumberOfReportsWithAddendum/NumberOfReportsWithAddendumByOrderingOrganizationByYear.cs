/*
 * Builds a clustered column chart that counts report rows flagged both is_max_version = 'Y' and
 * addendum = 'Y', with one column per ordering organization for each calendar year the date range
 * covers. CreateFilters registers six filters, including order priority, which narrows the rows
 * here but is not a grouping dimension. CreateWidgetSQL builds a chart query that pairs each
 * matching report row with each generated year and sums the rows created in that year. It then
 * adds per-filter where conditions, the grouping and a drill-down query returning
 * site_worklist_key values over the same joins and date bounds. Chart and drill-down filter
 * derived table m with identical conditions.
 */
using System.Collections.Generic;
using System.Linq;
using Velneto.RISr2.Lib.Dashboard;
using Velneto.RISr2.r2Dashboard.Filters;
using Velneto.RISr2.r2Dashboard.BaseWidgets;

namespace Velneto.RISr2.r2Dashboard.Widgets.Quality.NumberOfReportsWithAddendum
{
    /// <summary>
    /// The class holds no fields. Its two overrides write only the inherited FilterData and
    /// mWidgetCompoundSQL; the remaining members return constants or filter identifiers.
    /// </summary>
    public class NumberOfReportsWithAddendumByOrderingOrganizationByYear : ClusteredColumnChartBase
    {
        /// <summary>
        /// The constructor does nothing. All setup happens in the overridden CreateFilters and
        /// CreateWidgetSQL.
        /// </summary>
        public NumberOfReportsWithAddendumByOrderingOrganizationByYear()
        {

        }

        /// <summary>
        /// Creating the Filters of the widgets.
        /// </summary>
        protected override void CreateFilters()
        {
            #region FilterDefinitions

            // The list is the same as in the priority widgets. Each identifier after DateFilter
            // keys a condition in both dictionaries in CreateWidgetSQL, so add or remove them
            // together.
            List<string> listFilters = new List<string>
                                       {
                                           DateFilter.Identifier,
                                           PatientClassFilter.Identifier,
                                           ModalityTypeFilter.Identifier,
                                           OrderPriorityFilter.Identifier,
                                           OrderingOrganizationFilter.Identifier,
                                           OrganizationStructureFilter.Identifier
                                       };

            // The generated entries are added after anything FilterData already contains.
            FilterData.AddRange(DashboardHelper.CreateWidgetDataList(listFilters));
            #endregion
        }

        /// <summary>
        /// Creating the SQL of the widget.
        /// </summary>
        protected override void CreateWidgetSQL()
        {
            // The name column looks up ordering_organization.name for m.ordering_organization_key.
            // Table h numbers years from the start year. Its bound (FromYear - 1 - ToYear) * -1
            // works out to ToYear - FromYear + 1, so a range ending two calendar years after it
            // starts gives 3 rows, and a range within one year gives 1. group_year is a number
            // while year_report_created is 'YYYY' text, so the CASE relies on Oracle converting
            // the text to a number; keep both as four-digit years.
            mWidgetCompoundSQL.SelectAndFromCaluse = string.Format(@" 
                                                            select m.group_year, (select name from ordering_organization oo where oo.ordering_organization_key = m.ordering_organization_key) name, sum( case when year_report_created=group_year then 1 else 0 end) addendum_count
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
                                                                              ((select to_number(to_char(:{2},'YYYY'))+(rownum-1) group_year
                                                                                  from (select *
                                                                                          from dual
                                                                                        connect by level <=  ((to_number(to_char( :{3},'YYYY'))-1 - to_number(to_char( :{4},'YYYY')))*-1) )) h )
                                                                                 ) m",
                                                            "FromDateFilter",
                                                            "ToDateFilter",
                                                            "FromDateFilter",
                                                            "FromDateFilter",
                                                            "ToDateFilter");

            // Keys are filter identifiers, which also serve as bind names. The conditions read
            // columns of the outer derived table m, so the inner select has to keep those column
            // names.
            mWidgetCompoundSQL.WhereConditions = new Dictionary<string, string>();
            // Only values that are defined in the configuration should be added.
            mWidgetCompoundSQL.WhereConditions.Add(OrganizationStructureFilter.Identifier, string.Format("M.ORG_STRUCTURE_KEY IN(:{0})", OrganizationStructureFilter.Identifier));
            // This key is the same site_worklist column that the chart groups on and looks up for
            // the name.
            mWidgetCompoundSQL.WhereConditions.Add(OrderingOrganizationFilter.Identifier, string.Format("M.ORDERING_ORGANIZATION_KEY IN(:{0})", OrderingOrganizationFilter.Identifier));
            // Patient class comes from visit, joined through site_worklist's visit_key.
            mWidgetCompoundSQL.WhereConditions.Add(PatientClassFilter.Identifier, string.Format("M.PATIENT_CLASS_KEY IN (:{0})", PatientClassFilter.Identifier));
            // Modality type is read from modality, reached through pps.modality_key.
            mWidgetCompoundSQL.WhereConditions.Add(ModalityTypeFilter.Identifier, string.Format("M.MODALITY_TYPE_KEY IN(:{0})", ModalityTypeFilter.Identifier));
            // nvl makes a null priority match a filter value of 0. The priority filter narrows
            // which reports are counted even though this widget does not group by priority.
            mWidgetCompoundSQL.WhereConditions.Add(OrderPriorityFilter.Identifier, string.Format("nvl(M.PRIORITY_KEY,0) IN(:{0})", OrderPriorityFilter.Identifier));

          
            // The year table is cross joined with the report rows, so grouping here gives each
            // ordering organization that has reports in range a row for every year, 0 where it had
            // none, and no rows when nothing matches. m.ORDERING_ORGANIZATION_KEY must stay
            // grouped because the name subquery reads it.
            mWidgetCompoundSQL.GroupByClause = "group by m.group_year, m.ORDERING_ORGANIZATION_KEY";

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


            // The drill-down query binds only the two date bounds and has no year table, returning
            // one site_worklist_key per joined report row. These conditions repeat the chart ones
            // so both narrow the same rows.
            mWidgetCompoundSQL.DrillDownWhereConditions = new Dictionary<string, string>();
            // Only values that are defined in the configuration should be added.
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrganizationStructureFilter.Identifier, string.Format("M.ORG_STRUCTURE_KEY IN(:{0})", OrganizationStructureFilter.Identifier));
            // Same condition as the chart's ordering organization filter, keeping drill-down rows
            // within the organizations the chart shows.
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderingOrganizationFilter.Identifier, string.Format("M.ORDERING_ORGANIZATION_KEY IN(:{0})", OrderingOrganizationFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(PatientClassFilter.Identifier, string.Format("M.PATIENT_CLASS_KEY IN (:{0})", PatientClassFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(ModalityTypeFilter.Identifier, string.Format("M.MODALITY_TYPE_KEY IN(:{0})", ModalityTypeFilter.Identifier));
            // Same nvl mapping as the chart, so rows without a priority are treated alike in both
            // queries.
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderPriorityFilter.Identifier, string.Format("nvl(M.PRIORITY_KEY,0) IN(:{0})", OrderPriorityFilter.Identifier));

        }

        /// <summary>
        /// Provide a description of the widget.
        /// </summary>
        public override string Description
        {
            get
            {
                return "Number of reports with addendum by ordering organization by year.";
            }
        }

        /// <summary>
        /// Specify how the widget should be placed in the NavigationPane tree.
        /// </summary>
        public override string LocationInTree
        {
            get { return @"Widgets.Quality.Number of Reports With Addendum.By Ordering Organization.By Year"; }
        }


        /// <summary>
        /// This is the w WidgetName displayed in the UI.
        /// </summary>
        public override string WidgetName
        {
            get
            {
                // Identical to the class name.
                return "NumberOfReportsWithAddendumByOrderingOrganizationByYear";
            }
        }

        /// <summary>
        /// If a GroupBy is used, this overridable property (current M type)
        /// must be supplied with the identifier of the filter that has the list of
        /// values to group by, for example the UserFilter.
        /// </summary>
        public override string GroupByRelevantFilter
        {
            // Returns the ordering organization filter, matching the ORDERING_ORGANIZATION_KEY
            // grouped on above, unlike the two priority widgets, which return OrderPriorityFilter.
            get { return OrderingOrganizationFilter.Identifier; }
        }
    }
}
