/*
 * Builds an Oracle query that counts, for each modality description and each calendar year from
 * the start year to the end year of the chosen range, the worklist entries scheduled in that year,
 * leaving out entries whose status key is configured under 'DiscontinuedStatusKey', so a line
 * chart can show them. CreateFilters registers the offered filters. CreateWidgetSQL stores the
 * query parts on the inherited mWidgetCompoundSQL: a select-and-from text, where fragments keyed
 * by filter identifier, a group-by, and a drill-down query returning site_worklist_key. Numeric
 * years are generated and cross joined to the entries, so years without studies show zero for
 * modalities that have studies elsewhere in the range.
 */
using System.Linq;
using Velneto.RISr2.Lib.Dashboard;
using Velneto.RISr2.r2Dashboard.Filters;
using Velneto.RISr2.r2Dashboard.BaseWidgets;
using System.Collections.Generic;

namespace Velneto.RISr2.r2Dashboard.Widgets.Productivity.NumberOfStudiesPerformed
{
    /// <summary>
    /// Line-chart widget whose series are modality descriptions and whose points are numeric years.
    /// </summary>
    public class ProdNumberOfStudiesPerformedByModalityByYear : LineDataChartBase
    {
        /// <summary>
        /// Empty constructor: the setup happens in the overrides below.
        /// </summary>
        public ProdNumberOfStudiesPerformedByModalityByYear()
        {
        }

        /// <summary>
        /// Each identifier here except "DateFilter" has a where fragment under the same key further
        /// down. The date range goes straight into the query text as the :FromDateFilter and
        /// :ToDateFilter binds.
        /// </summary>
        protected override void CreateFilters()
        {
            List<string> neededFilters = new List<string>() {
                            "DateFilter",
                            OrderingOrganizationFilter.Identifier,
                            PatientClassFilter.Identifier,
                            OrderPriorityFilter.Identifier,
                            ModalityTypeFilter.Identifier,
                            ModalityFilter.Identifier,
                            OrganizationStructureFilter.Identifier };
            // Converts the identifiers through DashboardHelper.CreateWidgetDataList and adds the
            // results to the inherited FilterData.
            FilterData.AddRange(DashboardHelper.CreateWidgetDataList(neededFilters));
        }

        /// <summary>
        /// The year list h starts at the year of :FromDateFilter and has ((fromYear - 1 - toYear) *
        /// -1) = toYear - fromYear + 1 rows. For example, from-year Y and to-year Y+2 give (Y - 1 -
        /// (Y+2)) * -1 = 3 rows: Y, Y+1 and Y+2. The row count parses both binds with to_date and
        /// 'DD/MM/YYYY', while the start year reads the from bind with to_char directly.
        /// </summary>
        protected override void CreateWidgetSQL()
        {
            // The format arguments fill the bind names in order. {0} and {1} bound the scheduled
            // date, {2} sets the first year, and {3} and {4} give the count. Reordering them moves
            // filter values into the wrong slots. year_scheduled is a 'YYYY' string and group_year
            // is a number, so Oracle converts implicitly when it compares them. Every entry row is
            // paired with every generated year, and the case expression counts only the matching
            // pairs.
            mWidgetCompoundSQL.SelectAndFromCaluse = string.Format(" \r\n                                                        select m.group_year, m.descr name,  sum( case when year_scheduled=group_year then 1 else 0 end) performed_count\r\n                                                                from (\r\n                                                                    select *\r\n                                                                       from \r\n                                                                     (select [##ColumnPlaceHolder##] s.org_structure_key, o.ordering_organization_key, v.patient_class_key, mo.modality_type_key, mo.modality_key, mo.description descr, o.priority_key, s.status_key, s.status, pps.pps_key, pps.status_key pps_status_key,\r\n                                                                             s.scheduled_date,\r\n                                                                           (select resource_id_key\r\n                                                                              from pps_person_reference ppr\r\n                                                                             where ppr.pps_key = pps.pps_key\r\n                                                                               and ppr.person_reference_type_key in\r\n                                                                                   (select person_reference_type_key\r\n                                                                                      from person_reference_type\r\n                                                                                     where resource_role_key in\r\n                                                                                           (select value\r\n                                                                                              from configuration\r\n                                                                                             where code = 'TechnologistRoleKey'))\r\n                                                                               and rownum = 1) technologist,\r\n                                                                           to_char(s.scheduled_date, 'DD-MON-YYYY') day_scheduled,\r\n                                                                           to_char(trunc(s.scheduled_date,'D'), 'DD-MON-YYYY') week_scheduled,\r\n                                                                           to_char(s.scheduled_date, 'MON-YYYY') month_scheduled,\r\n                                                                           to_char(s.scheduled_date, 'YYYY') year_scheduled\r\n                                                                      from [##TablePlaceHolder##] pps,\r\n                                                                           modality mo,\r\n                                                                           sps,\r\n                                                                           orders o,\r\n                                                                           visit v,\r\n                                                                           site_worklist s\r\n                                                                     where [##RelationPlaceHolder##] o.order_key = s.order_key\r\n                                                                       and v.visit_key = s.visit_key\r\n                                                                       and sps.sps_id = s.sps_id\r\n                                                                       and pps.pps_key = s.pps_key\r\n                                                                       and pps.modality_key = mo.modality_key\r\n                                                                       and s.scheduled_date between \r\n                                                                                    :{0} AND\r\n                                                                                    :{1}\r\n                                                                       and s.status_key not in\r\n                                                                           (select value\r\n                                                                              from configuration t\r\n                                                                             where code in ('DiscontinuedStatusKey'))         \r\n                                                                    ),\r\n                                                                    ((select to_number(to_char(:{2},'YYYY'))+(rownum-1) group_year\r\n                                                                              from (select * \r\n                                                                                      from dual\r\n                                                                                    connect by level <=  ((to_number(to_char( to_date(:{3},'DD/MM/YYYY' ),'YYYY'))-1 - to_number(to_char( to_date(:{4},'DD/MM/YYYY' ),'YYYY')))*-1)       )) h)\r\n                                                                       ) m", "FromDateFilter", "ToDateFilter", "FromDateFilter", "FromDateFilter", "ToDateFilter");

            // A new dictionary replaces any earlier one. The keys match the CreateFilters
            // identifiers, and each fragment binds a parameter of the same name.
            mWidgetCompoundSQL.WhereConditions = new Dictionary<string, string>();
            // The fragments refer to the outer alias m, which exposes the inner query's columns
            // through select *, so each condition acts on the entry-and-year pairs.
            mWidgetCompoundSQL.WhereConditions.Add(OrganizationStructureFilter.Identifier, string.Format("M.ORG_STRUCTURE_KEY IN(:{0})", OrganizationStructureFilter.Identifier));
            mWidgetCompoundSQL.WhereConditions.Add(OrderingOrganizationFilter.Identifier, string.Format("M.ORDERING_ORGANIZATION_KEY IN(:{0})", OrderingOrganizationFilter.Identifier));
            // IN (:id) takes the filter's list of selected values. The space before the
            // parenthesis makes no difference to SQL.
            mWidgetCompoundSQL.WhereConditions.Add(PatientClassFilter.Identifier, string.Format("M.PATIENT_CLASS_KEY IN (:{0})", PatientClassFilter.Identifier));
            mWidgetCompoundSQL.WhereConditions.Add(ModalityTypeFilter.Identifier, string.Format("M.MODALITY_TYPE_KEY IN(:{0})", ModalityTypeFilter.Identifier));
            mWidgetCompoundSQL.WhereConditions.Add(ModalityFilter.Identifier, string.Format("M.MODALITY_KEY IN(:{0})", ModalityFilter.Identifier));
            // A null priority is mapped to 0, so orders without a priority pass only when 0 is
            // among the selected priorities.
            mWidgetCompoundSQL.WhereConditions.Add(OrderPriorityFilter.Identifier, string.Format("nvl(M.PRIORITY_KEY,0) IN(:{0})", OrderPriorityFilter.Identifier));


            // Groups by year and modality description. Modalities that share a description
            // therefore fall into one series.
            mWidgetCompoundSQL.GroupByClause = "group by m.group_year, m.descr";
            // The drill-down query has the same inner rows without the year list and returns
            // site_worklist_key. Only the two date binds are filled. The column token comes just
            // before s.site_worklist_key, so its replacement must end with a comma or be empty.
            // The relation token comes before the first join test, so its replacement must end
            // with "and" or be empty. The table token is aliased pps and must offer pps_key,
            // status_key and modality_key. The technologist subquery is held to one row by rownum
            // = 1.
            mWidgetCompoundSQL.DrillDownSelectAndFromClause = string.Format(
                        @"select site_worklist_key
                                                                        from (select [##ColumnPlaceHolder##] s.site_worklist_key,
                                                                                    s.org_structure_key, o.ordering_organization_key, v.patient_class_key, mo.modality_type_key, mo.modality_key, mo.description descr, o.priority_key, s.status_key, s.status, pps.pps_key, pps.status_key pps_status_key,
                                                                                    (select resource_id_key
                                                                                        from pps_person_reference ppr
                                                                                        where ppr.pps_key = pps.pps_key
                                                                                        and ppr.person_reference_type_key in
                                                                                            (select person_reference_type_key
                                                                                                from person_reference_type
                                                                                                where resource_role_key in
                                                                                                    (select value
                                                                                                        from configuration
                                                                                                        where code = 'TechnologistRoleKey'))
                                                                                        and rownum = 1) technologist,
                                                                                    to_char(s.scheduled_date, 'DD-MON-YYYY') day_scheduled,
                                                                                    to_char(trunc(s.scheduled_date,'D'), 'DD-MON-YYYY') week_scheduled,
                                                                                    to_char(s.scheduled_date, 'MON-YYYY') month_scheduled,
                                                                                    to_char(s.scheduled_date, 'YYYY') year_scheduled
                                                                                from [##TablePlaceHolder##] pps,
                                                                                    modality mo,
                                                                                    sps,
                                                                                    orders o,
                                                                                    visit v,
                                                                                    site_worklist s
                                                                                where [##RelationPlaceHolder##] o.order_key = s.order_key
                                                                                and v.visit_key = s.visit_key
                                                                                and sps.sps_id = s.sps_id
                                                                                and pps.pps_key = s.pps_key
                                                                                and pps.modality_key = mo.modality_key
                                                                                and s.scheduled_date between 
                                                                                        :{0} AND
                                                                                        :{1}
                                                                                and s.status_key not in
                                                                                    (select value
                                                                                        from configuration t
                                                                                        where code in ('DiscontinuedStatusKey'))
                                                                                ) m", "FromDateFilter", "ToDateFilter");

            // Repeats the chart fragments under the same keys, so the drill-down rows are limited
            // by the same filter choices as the counts.
            mWidgetCompoundSQL.DrillDownWhereConditions = new Dictionary<string, string>();
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrganizationStructureFilter.Identifier, string.Format("M.ORG_STRUCTURE_KEY IN(:{0})", OrganizationStructureFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderingOrganizationFilter.Identifier, string.Format("M.ORDERING_ORGANIZATION_KEY IN(:{0})", OrderingOrganizationFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(PatientClassFilter.Identifier, string.Format("M.PATIENT_CLASS_KEY IN (:{0})", PatientClassFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(ModalityTypeFilter.Identifier, string.Format("M.MODALITY_TYPE_KEY IN(:{0})", ModalityTypeFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(ModalityFilter.Identifier, string.Format("M.MODALITY_KEY IN(:{0})", ModalityFilter.Identifier));
            // Uses the same null-priority-to-0 mapping as in the chart conditions.
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderPriorityFilter.Identifier, string.Format("nvl(M.PRIORITY_KEY,0) IN(:{0})", OrderPriorityFilter.Identifier));
        }

        public override string Description
        {
            // Human-readable description of the widget.
            get { return "Number of studies performed by modality by year."; }
        }

        public override string LocationInTree
        {
            // Dot-separated path. The spaces within segments belong to the names.
            get { return "Widgets.Productivity.Number of Studies Performed.By Modality.By Year"; }
        }

        public override string WidgetName
        {
            // Same as the class name.
            get { return "ProdNumberOfStudiesPerformedByModalityByYear"; }
        }

        /// <summary>
        /// Points at the modality filter, which fits the series being split by modality.
        /// </summary>
        public override string GroupByRelevantFilter => ModalityFilter.Identifier;
    }
}
