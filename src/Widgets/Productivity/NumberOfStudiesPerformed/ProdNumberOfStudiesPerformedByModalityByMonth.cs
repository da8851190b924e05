/*
 * Defines a line-chart widget that counts, for each modality description and each calendar month
 * in the chosen date range, the worklist rows scheduled in that month. CreateFilters registers the
 * applicable dashboard filters. CreateWidgetSQL loads mWidgetCompoundSQL with four pieces: an
 * Oracle select-and-from text whose month series comes from a generated row set, per-filter where
 * fragments keyed by filter identifier, a group-by clause, and a drill-down query with matching
 * fragments that returns site_worklist_key values. The properties at the end give the description,
 * the tree path and the widget name, and name the modality filter as the grouping filter.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Infragistics.Win.UltraWinGrid;
using Velneto.RISr2.Lib.Dashboard;
using Velneto.RISr2.r2Dashboard.BaseWidgets;
using Velneto.RISr2.r2Dashboard.Filters;

namespace Velneto.RISr2.r2Dashboard.Widgets.Productivity.NumberOfStudiesPerformed
{
    /// <summary>
    /// Only filter setup, SQL text and descriptive strings are defined here; all other behaviour is
    /// inherited from LineDataChartBase.
    /// </summary>
    public class ProdNumberOfStudiesPerformedByModalityByMonth : LineDataChartBase
    {
        #region Constructors
        /// <summary>
        /// Empty; the filter list and SQL are produced by the overrides below, not at construction.
        /// </summary>
        public ProdNumberOfStudiesPerformedByModalityByMonth()
        {
        }
        #endregion

        #region Implemented members of WidgetBase 

        /// <summary>
        /// Adds one widget-data entry per identifier to FilterData through
        /// DashboardHelper.CreateWidgetDataList; AddRange appends, so repeated calls would
        /// duplicate the entries.
        /// </summary>
        protected override void CreateFilters()
        {
            // "DateFilter" is a literal while the other six come from filter Identifier constants;
            // those six are the keys of both where-condition dictionaries in CreateWidgetSQL.
            List<string> filterIdentifiers = new List<string>() { "DateFilter", OrderingOrganizationFilter.Identifier, PatientClassFilter.Identifier,
            OrderPriorityFilter.Identifier, ModalityTypeFilter.Identifier, ModalityFilter.Identifier, OrganizationStructureFilter.Identifier };

            FilterData.AddRange(DashboardHelper.CreateWidgetDataList(filterIdentifiers));
        }

        /// <summary>
        /// Cross joins the filtered worklist rows with one generated row per month and sums a 1
        /// only where month_scheduled equals group_month, giving each present modality description
        /// a point per month, zero when empty. Both ends are truncated to the month start before
        /// months_between, so the day within the month does not change the count: From mid month 1
        /// and To early month 3 give months_between = -2, ceil(2) + 1 = 3 rows. add_months(:From,
        /// 0, 1, 2) formatted MON-YYYY then names months 1, 2 and 3. Format arguments {0} to {4}
        /// are From, To, From, From, To.
        /// </summary>
        protected override void CreateWidgetSQL()
        {
            //generate the select and from clauses:
            //select [column names] from [??] where [relationship conditions] and [where conditions]
            mWidgetCompoundSQL.SelectAndFromCaluse = String.Format(@"
                                                            select m.group_month, m.descr name, sum( case when month_scheduled=group_month then 1 else 0 end) performed_count 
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
                                                                        :{0} AND
                                                                        :{1}
                                                                    and s.status_key not in
                                                                        (select value
                                                                            from configuration t
                                                                            where code in ('DiscontinuedStatusKey'))         
                                                                ),
                                                                ((select to_char(add_months(:{2}, (rownum-1)),'MON-YYYY') group_month
                                                                            from (select * 
                                                                                    from dual
                                                                                connect by level <= ceil(months_between(trunc(:{3},'MM'),trunc(:{4},'MM'))/-1) + 1       )) h)
                                                                    ) m"
                                                        , "FromDateFilter", "ToDateFilter", "FromDateFilter", "FromDateFilter", "ToDateFilter");

            #region Where conditions
            // Predicates test worklist columns of the combined view m, so they narrow which
            // modalities appear; a modality with no row in range has no series, while one with
            // rows keeps every generated month.
            mWidgetCompoundSQL.WhereConditions = new Dictionary<string, string>();

            // The filter identifier doubles as the bind name inside IN(...), so the parameter for
            // this filter must be supplied under that exact name.
            mWidgetCompoundSQL.WhereConditions.Add(OrganizationStructureFilter.Identifier, $"M.ORG_STRUCTURE_KEY IN(:{OrganizationStructureFilter.Identifier})");
            mWidgetCompoundSQL.WhereConditions.Add(OrderingOrganizationFilter.Identifier, $"M.ORDERING_ORGANIZATION_KEY IN(:{OrderingOrganizationFilter.Identifier})");
            mWidgetCompoundSQL.WhereConditions.Add(PatientClassFilter.Identifier, $"M.PATIENT_CLASS_KEY IN (:{PatientClassFilter.Identifier})");
            mWidgetCompoundSQL.WhereConditions.Add(ModalityTypeFilter.Identifier, $"M.MODALITY_TYPE_KEY IN(:{ModalityTypeFilter.Identifier})");
            mWidgetCompoundSQL.WhereConditions.Add(ModalityFilter.Identifier, $"M.MODALITY_KEY IN(:{ModalityFilter.Identifier})");
            // nvl turns a null priority into 0, so orders with no priority pass only when 0 is
            // among the selected priority keys.
            mWidgetCompoundSQL.WhereConditions.Add(OrderPriorityFilter.Identifier, $"nvl(M.PRIORITY_KEY,0) IN(:{OrderPriorityFilter.Identifier})");

            #endregion
            // Grouping by description, not modality_key, sums modalities with the same description
            // into one series; month_scheduled and group_month are both MON-YYYY strings from the
            // same to_char mask, so they compare equal by month and year.
            mWidgetCompoundSQL.GroupByClause = "group by m.group_month, m.descr";

            // Drill-down returns site_worklist_key from the same inner view without the month
            // cross join, so each matching worklist row appears once. The interpolated
            // {"FromDateFilter"} and {"ToDateFilter"} become :FromDateFilter and :ToDateFilter,
            // the chart query's binds. The technologist subquery picks one resource_id_key (rownum
            // = 1) for the pps_key among reference types whose role is configured under
            // TechnologistRoleKey; it and the day, week and year strings are unused by the outer
            // selects but can be referenced by m-level predicates. Bracketed placeholder tokens
            // are left as written.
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

            #region Drilldown where conditions

            // Same keys and predicate text as WhereConditions; keep the two in step, or drill-down
            // rows will not correspond to the counted points.
            mWidgetCompoundSQL.DrillDownWhereConditions = new Dictionary<string, string>();

            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrganizationStructureFilter.Identifier, $"M.ORG_STRUCTURE_KEY IN(:{OrganizationStructureFilter.Identifier})");
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderingOrganizationFilter.Identifier, $"M.ORDERING_ORGANIZATION_KEY IN(:{OrderingOrganizationFilter.Identifier})");
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(PatientClassFilter.Identifier, $"M.PATIENT_CLASS_KEY IN (:{PatientClassFilter.Identifier})");
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(ModalityTypeFilter.Identifier, $"M.MODALITY_TYPE_KEY IN(:{ModalityTypeFilter.Identifier})");
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(ModalityFilter.Identifier, $"M.MODALITY_KEY IN(:{ModalityFilter.Identifier})");
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderPriorityFilter.Identifier, $"nvl(M.PRIORITY_KEY,0) IN(:{OrderPriorityFilter.Identifier})");
            #endregion


        }


        #endregion

        public override string Description
        {
            get { return "Number of studies performed by modality by month."; }
        }
        /// <summary>
        /// Tree path levels are separated by dots; the segments themselves contain spaces.
        /// </summary>
        public override string LocationInTree
        {
            get { return "Widgets.Productivity.Number of Studies Performed.By Modality.By Month"; }
        }
        /// <summary>
        /// Identical to the class name.
        /// </summary>
        public override string WidgetName
        {
            get { return "ProdNumberOfStudiesPerformedByModalityByMonth"; }
        }

        /// <summary>
        /// Points grouping at the modality filter, consistent with the per-modality series the
        /// query produces.
        /// </summary>
        public override string GroupByRelevantFilter => ModalityFilter.Identifier;
    }
}
