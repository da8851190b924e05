/*
 * Builds the SQL for a line chart that counts worklist rows per modality type for each day of the
 * selected date range. CreateFilters registers the filters the widget offers. CreateWidgetSQL
 * fills the inherited mWidgetCompoundSQL object with four things: a select-and-from text, where
 * conditions keyed by filter identifier, a group-by clause, and a drill-down query that returns
 * site_worklist_key values under the same conditions. The main query pairs every matching row with
 * every generated day label and counts only the pairs whose labels agree. As a result, each day of
 * the range gets a row, zero included, for every modality type that has rows anywhere in the
 * range.
 */
using System;
using System.Collections.Generic;

using Velneto.RISr2.r2Dashboard.BaseWidgets;
using Velneto.RISr2.r2Dashboard.Filters;
using Velneto.RISr2.Lib.Dashboard;

namespace Velneto.RISr2.r2Dashboard.Widgets.Productivity.NumberOfStudiesPerformed
{
    /// <summary>
    /// Line chart of the number of studies performed per modality type per day.
    /// </summary>
    public class ProdNumberOfStudiesPerformedByModalityTypeByDay : LineDataChartBase
    {
        #region public-methods

        /// <summary>
        /// Constructor
        /// </summary>
        public ProdNumberOfStudiesPerformedByModalityTypeByDay() : base() { }

        /// <summary>
        /// Lists the filters this widget offers by identifier. "DateFilter" is written as a
        /// literal, while the rest use each filter class's Identifier. It has no entry in the
        /// where-condition dictionaries because the date range is written straight into both
        /// queries as the :FromDateFilter and :ToDateFilter binds.
        /// </summary>
        protected override void CreateFilters()
        {
            List<string> lcWidgetFilterList = new List<string>()
            {
                "DateFilter",
                OrderingOrganizationFilter.Identifier,
                PatientClassFilter.Identifier,
                OrderPriorityFilter.Identifier,
                ModalityTypeFilter.Identifier,
                ModalityFilter.Identifier,
                OrganizationStructureFilter.Identifier
            };

            // CreateWidgetDataList turns the identifier list into filter data entries, and
            // AddRange appends them to the inherited FilterData rather than replacing what it
            // already holds.
            FilterData.AddRange(DashboardHelper.CreateWidgetDataList(lcWidgetFilterList));
        }

        /// <summary>
        /// Every part of the query is set here on mWidgetCompoundSQL. The main and drill-down texts
        /// repeat the same joins, date range, status exclusion and filter conditions. A change made
        /// to one and not copied to the other lets the drill-down rows drift from the counted
        /// totals.
        /// </summary>
        protected override void CreateWidgetSQL()
        {
            // The innermost select joins site_worklist to orders, visit, sps, modality and the
            // table put in for the pps placeholder. It keeps rows whose scheduled_date lies
            // between the two date binds and drops those whose status_key is among the
            // configuration values stored under DiscontinuedStatusKey. The placeholders sit where
            // a column, a table source and a leading where condition go, so their replacement text
            // must still leave valid SQL, for instance column text ending in a comma.
            // Interpolating the quoted literals only yields the bind names :FromDateFilter and
            // :ToDateFilter.
            mWidgetCompoundSQL.SelectAndFromCaluse = $@" 
                                                            select m.group_day, (select description from modality_type oo where oo.modality_type_key = m.modality_type_key) name,  sum( case when day_scheduled=group_day then 1 else 0 end) performed_count
                                                                from (
                                                                select *
                                                                   from 
                                                                    (select [##ColumnPlaceHolder##] s.org_structure_key, o.ordering_organization_key, v.patient_class_key, mo.modality_type_key, mo.modality_key, mo.description descr, o.priority_key, s.status_key, s.status, pps.pps_key, pps.status_key pps_status_key,
                                                                            s.scheduled_date,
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
                                                                        :{"FromDateFilter"} AND
                                                                        :{"ToDateFilter"}
                                                                    and s.status_key not in
                                                                        (select value
                                                                            from configuration t
                                                                            where code in ('DiscontinuedStatusKey'))         
                                                                ),
                                                                ((select to_char( (:{"FromDateFilter"} + (rownum-1))  ,'DD-MON-YYYY') group_day
                                                                            from (select * 
                                                                                    from dual
                                                                                connect by level <= ceil(  (:{"FromDateFilter"}-:{"ToDateFilter"})      /-1) +1      )) h)
                                                                    ) m";

            // Each key is a filter identifier, and each value is a condition on the derived table
            // m whose bind variable has that same name. m exposes the inner select's columns, so
            // every column named here must stay in that select list.
            mWidgetCompoundSQL.WhereConditions = new Dictionary<string, string>();
            // Organization structure, ordering organization, patient class, modality type and
            // modality each test one key column of m with IN against the bind named after the
            // filter.
            mWidgetCompoundSQL.WhereConditions.Add(OrganizationStructureFilter.Identifier, $"M.ORG_STRUCTURE_KEY IN(:{OrganizationStructureFilter.Identifier})");
            mWidgetCompoundSQL.WhereConditions.Add(OrderingOrganizationFilter.Identifier, $"M.ORDERING_ORGANIZATION_KEY IN(:{OrderingOrganizationFilter.Identifier})");
            mWidgetCompoundSQL.WhereConditions.Add(PatientClassFilter.Identifier, $"M.PATIENT_CLASS_KEY IN (:{PatientClassFilter.Identifier})");
            mWidgetCompoundSQL.WhereConditions.Add(ModalityTypeFilter.Identifier, $"M.MODALITY_TYPE_KEY IN(:{ModalityTypeFilter.Identifier})");
            mWidgetCompoundSQL.WhereConditions.Add(ModalityFilter.Identifier, $"M.MODALITY_KEY IN(:{ModalityFilter.Identifier})");
            // nvl turns a missing priority_key into 0, so orders without a priority pass this
            // condition only when 0 is among the selected priority values.
            mWidgetCompoundSQL.WhereConditions.Add(OrderPriorityFilter.Identifier, $"nvl(M.PRIORITY_KEY,0) IN(:{OrderPriorityFilter.Identifier})");

            // Grouping by modality_type_key rather than by the description shown as name keeps two
            // types with the same description in separate series. The correlated name lookup is
            // valid in the select list because it depends only on a grouped column.
            mWidgetCompoundSQL.GroupByClause = "group by m.group_day, m.MODALITY_TYPE_KEY";
            // Repeats the inner select of the main query and adds s.site_worklist_key, but leaves
            // out the day generator and the count. It therefore returns one key per matching
            // worklist row over the whole date range.
            mWidgetCompoundSQL.DrillDownSelectAndFromClause = $@"select site_worklist_key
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
                                                                                        :{"FromDateFilter"} AND
                                                                                        :{"ToDateFilter"}
                                                                                and s.status_key not in
                                                                                    (select value
                                                                                        from configuration t
                                                                                        where code in ('DiscontinuedStatusKey'))
                                                                                ) m";
            // Same conditions and keys as the main dictionary, so a filter selection narrows the
            // drill-down list the same way it narrows the counts; edit both dictionaries together.
            mWidgetCompoundSQL.DrillDownWhereConditions = new Dictionary<string, string>();
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrganizationStructureFilter.Identifier, $"M.ORG_STRUCTURE_KEY IN(:{OrganizationStructureFilter.Identifier})");
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderingOrganizationFilter.Identifier, $"M.ORDERING_ORGANIZATION_KEY IN(:{OrderingOrganizationFilter.Identifier})");
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(PatientClassFilter.Identifier, $"M.PATIENT_CLASS_KEY IN (:{PatientClassFilter.Identifier})");
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(ModalityTypeFilter.Identifier, $"M.MODALITY_TYPE_KEY IN(:{ModalityTypeFilter.Identifier})");
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(ModalityFilter.Identifier, $"M.MODALITY_KEY IN(:{ModalityFilter.Identifier})");
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderPriorityFilter.Identifier, $"nvl(M.PRIORITY_KEY,0) IN(:{OrderPriorityFilter.Identifier})");
        }

        public override string Description
        {
            get
            {
                return $"Number of studies performed by modality type by day.";
            }
        }

        /// <summary>
        /// Path string for this widget; it differs from the By Month sibling only in its last
        /// segment.
        /// </summary>
        public override string LocationInTree => $"Widgets.Productivity.Number of Studies Performed.By Modality Type.By Day";

        /// <summary>
        /// Equals the class name.
        /// </summary>
        public override string WidgetName => $"ProdNumberOfStudiesPerformedByModalityTypeByDay";

        /// <summary>
        /// Points at the modality type filter, whose column, modality_type_key, is the one the
        /// query groups on to form the chart's series.
        /// </summary>
        public override string GroupByRelevantFilter => ModalityTypeFilter.Identifier;

        #endregion
    }
}
