/*
 * Defines a widget, derived from ClusteredColumnChartBase, that counts per calendar day and per
 * modality type the reports with is_max_version = 'Y' and addendum = 'Y' whose report_created_date
 * falls within the selected date range. CreateFilters declares which dashboard filters the widget
 * offers. CreateWidgetSQL fills the shared mWidgetCompoundSQL object with SQL fragments: a
 * select-and-from text, per-filter conditions keyed by filter identifier, a group-by clause, and a
 * parallel drill-down query with its own conditions. The fragments still hold bind names and
 * bracketed placeholder markers, so this class supplies text and runs no query itself.
 */
using System.Collections.Generic;
using Velneto.RISr2.Lib.Dashboard;
using Velneto.RISr2.r2Dashboard.Filters;

namespace Velneto.RISr2.r2Dashboard.Widgets.Quality.NumberOfReportsWithAddendum
{
    public class NumberOfReportsWithAddendumByModalityTypeByDay : BaseWidgets.ClusteredColumnChartBase
    {
        public NumberOfReportsWithAddendumByModalityTypeByDay()
        {
        }

        /// <summary>
        /// Each identifier in this list other than "DateFilter" is also a key of both
        /// WhereConditions and DrillDownWhereConditions below, so a filter added here has no effect
        /// on the SQL unless it is added there as well.
        /// </summary>
        protected override void CreateFilters()
        {
            List<string> strFilterList = new List<string> { "DateFilter", PatientClassFilter.Identifier,  
                                                            ModalityTypeFilter.Identifier, OrderPriorityFilter.Identifier, OrderingOrganizationFilter.Identifier, 
                                                            OrganizationStructureFilter.Identifier};


            FilterData.AddRange(DashboardHelper.CreateWidgetDataList(strFilterList));
        }

        /// <summary>
        /// The date range reaches the database as the bind variables named by
        /// FromDateFilter.Identifier and ToDateFilter.Identifier. They limit report_created_date
        /// with BETWEEN, which includes both ends, and they also generate the day list h. That list
        /// has ceil((from - to) / -1) + 1 rows, that is ceil(to - from) + 1, and each row is the
        /// from date plus rownum - 1 formatted as DD-MON-YYYY. Example: from 01-JAN 00:00 to 03-JAN
        /// 00:00 gives ceil(2) + 1 = 3 days, while a to value of 03-JAN 12:00 gives ceil(2.5) + 1 =
        /// 4 days, 01-JAN through 04-JAN.
        /// </summary>
        protected override void CreateWidgetSQL()
        {

            // The report rows are joined to the day list with no join condition, so every report
            // row is paired with every generated day. The outer sum adds 1 only where the report's
            // own day string equals group_day. As a result, each modality type with at least one
            // matching report gets a row for every day in the range, with 0 on days that had none.
            // Example: two reports of one type created on 02-JAN, over a three-day range, yield
            // counts 0, 2, 0. The comparison is between two DD-MON-YYYY strings, so both format
            // masks have to stay identical.
            mWidgetCompoundSQL.SelectAndFromCaluse = string.Format(
                                                            $@" 
                                                            select m.group_day, (select description from modality_type mt where mt.modality_type_key = m.modality_type_key) name, sum( case when day_report_created=group_day then 1 else 0 end) addendum_count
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
                                                                                :{FromDateFilter.Identifier} AND
                                                                                :{ToDateFilter.Identifier}
                                                                              ),
                                                                              ((select to_char( (:{FromDateFilter.Identifier} + (rownum-1))  ,'DD-MON-YYYY') group_day
                                                                                  from (select * 
                                                                                          from dual
                                                                                        connect by level <= ceil(  (:{FromDateFilter.Identifier}-:{ToDateFilter.Identifier})      /-1) +1      )) h)
                                                                               ) m"
                                                                               ,FromDateFilter.Identifier, ToDateFilter.Identifier, FromDateFilter.Identifier, FromDateFilter.Identifier, ToDateFilter.Identifier);

            // Each condition is keyed by the identifier of the filter it serves and tests a column
            // of the alias M produced by the select text, so a column renamed in the inner select
            // has to be renamed here too. Every value side is an IN list over a bind named after
            // the filter identifier.
            mWidgetCompoundSQL.WhereConditions = new Dictionary<string, string>();

            mWidgetCompoundSQL.WhereConditions.Add(OrganizationStructureFilter.Identifier, $"M.ORG_STRUCTURE_KEY IN(:{OrganizationStructureFilter.Identifier})");
            mWidgetCompoundSQL.WhereConditions.Add(OrderingOrganizationFilter.Identifier, $"M.ORDERING_ORGANIZATION_KEY IN(:{OrderingOrganizationFilter.Identifier})");
            mWidgetCompoundSQL.WhereConditions.Add(PatientClassFilter.Identifier, $"M.PATIENT_CLASS_KEY IN (:{PatientClassFilter.Identifier})");
            mWidgetCompoundSQL.WhereConditions.Add(ModalityTypeFilter.Identifier, $"M.MODALITY_TYPE_KEY IN(:{ModalityTypeFilter.Identifier})");
            // nvl turns a null priority_key into 0 before the IN test, so orders without a
            // priority match only when 0 is among the selected values; a bare IN on null would
            // never match.
            mWidgetCompoundSQL.WhereConditions.Add(OrderPriorityFilter.Identifier, $"nvl(M.PRIORITY_KEY,0) IN(:{OrderPriorityFilter.Identifier})");

            // One group per day and modality type. The name column is a scalar subquery correlated
            // on modality_type_key, and it is allowed in the grouped select only because that key
            // is a group column.
            mWidgetCompoundSQL.GroupByClause = "group by m.group_day, m.MODALITY_TYPE_KEY";

            // Drill-down returns the site_worklist_key of each row, using the same tables, joins,
            // version and addendum flags, and date range as the main query. It has no generated
            // day list and no group_day column; its rows carry day_report_created plus the week,
            // month and year strings instead. The date binds are filled through string.Format
            // positions {0} and {1} rather than interpolation.
            mWidgetCompoundSQL.DrillDownSelectAndFromClause = string.Format(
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
                                                                              ) m", FromDateFilter.Identifier, ToDateFilter.Identifier);

            // Holds the same five condition texts as WhereConditions, under the same keys, so
            // drill-down rows are narrowed by the same filter values as the counted rows.
            mWidgetCompoundSQL.DrillDownWhereConditions = new Dictionary<string, string>();
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrganizationStructureFilter.Identifier, $"M.ORG_STRUCTURE_KEY IN(:{OrganizationStructureFilter.Identifier})");
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderingOrganizationFilter.Identifier, $"M.ORDERING_ORGANIZATION_KEY IN(:{OrderingOrganizationFilter.Identifier})");
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(PatientClassFilter.Identifier, $"M.PATIENT_CLASS_KEY IN (:{PatientClassFilter.Identifier})");
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(ModalityTypeFilter.Identifier, $"M.MODALITY_TYPE_KEY IN(:{ModalityTypeFilter.Identifier})");
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderPriorityFilter.Identifier, $"nvl(M.PRIORITY_KEY,0) IN(:{OrderPriorityFilter.Identifier})");
        }

        public override string Description
        {
            get
            {
                return "Number of reports with addendum by modality type by day.";
            }
        }
        public override string LocationInTree
        {
            get
            {
                return @"Widgets.Quality.Number of Reports With Addendum.By Modality Type.By Day";
            }
        }
        /// <summary>
        /// A literal equal to the class name, so renaming the class does not change this value.
        /// </summary>
        public override string WidgetName
        {
            get
            {
                return "NumberOfReportsWithAddendumByModalityTypeByDay";
            }
        }
        /// <summary>
        /// Names the modality type filter, which is the dimension the query groups by and takes its
        /// bar names from, alongside group_day.
        /// </summary>
        public override string GroupByRelevantFilter
        {
            get
            {
                return ModalityTypeFilter.Identifier;
            }
        }
    }
}
