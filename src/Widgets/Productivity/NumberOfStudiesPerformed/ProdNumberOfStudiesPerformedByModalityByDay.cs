/*
 * Defines a line-chart widget that counts, for each modality description and each calendar day in
 * the chosen date range, the worklist rows scheduled on that day. CreateFilters registers which
 * dashboard filters apply. CreateWidgetSQL fills mWidgetCompoundSQL with four pieces: an Oracle
 * select-and-from text, per-filter where fragments keyed by filter identifier, a group-by clause,
 * and a drill-down query with its own fragment set that returns site_worklist_key values. The
 * remaining properties supply the description, the tree path and the name the widget is listed
 * under, and name the modality filter as the one tied to grouping.
 */
using Infragistics.Win.UltraWinGrid;
using Velneto.RISr2.Lib.Dashboard;
using Velneto.RISr2.r2Dashboard.BaseWidgets;
using Velneto.RISr2.r2Dashboard.Filters;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Velneto.RISr2.r2Dashboard.Widgets.Productivity.NumberOfStudiesPerformed
{
    /// <summary>
    /// Supplies only filter setup, SQL text and descriptive strings; everything else this widget
    /// does is inherited from LineDataChartBase.
    /// </summary>
    public class ProdNumberOfStudiesPerformedByModalityByDay : LineDataChartBase
    {
        #region Constructors
        /// <summary>
        /// Does no setup of its own; filters and SQL are built by the two overrides below rather
        /// than here.
        /// </summary>
        public ProdNumberOfStudiesPerformedByModalityByDay()
        {
        }
        #endregion

        #region Implemented members of WidgetBase 

        /// <summary>
        /// Appends, rather than replaces, one widget-data entry per identifier to FilterData
        /// through DashboardHelper.CreateWidgetDataList, so a second call on the same instance
        /// would add the seven entries again.
        /// </summary>
        protected override void CreateFilters()
        {
            // The date filter is named by the literal "DateFilter" while the others use each
            // filter class's Identifier constant; the six non-date identifiers are exactly the
            // keys used in both where-condition dictionaries below.
            List<string> filterIdentifiers = new List<string>() { "DateFilter", OrderingOrganizationFilter.Identifier, PatientClassFilter.Identifier,
            OrderPriorityFilter.Identifier, ModalityTypeFilter.Identifier, ModalityFilter.Identifier, OrganizationStructureFilter.Identifier };

            FilterData.AddRange(DashboardHelper.CreateWidgetDataList(filterIdentifiers));
        }

        /// <summary>
        /// Builds the chart query as a cross join of the filtered worklist rows with a generated
        /// row per day, counting a row only where its day_scheduled string equals group_day, so
        /// each modality description present gets every day, zero where nothing was scheduled. Day
        /// count is ceil((:From - :To) / -1) + 1 and day n is :From + (n - 1); From at day 1 and To
        /// at day 5, both midnight, gives ceil(4) + 1 = 5 days. Format arguments {0} to {4} are
        /// From, To, From, From, To, each becoming a named bind after its colon.
        /// </summary>
        protected override void CreateWidgetSQL()
        {
            //generate the select and from clauses:
            //select [column names] from [??] where [relationship conditions] and [where conditions]
            mWidgetCompoundSQL.SelectAndFromCaluse = String.Format(" \r\n                                                            select m.group_day, m.descr name,  sum( case when day_scheduled=group_day then 1 else 0 end) performed_count\r\n                                                            from (\r\n                                                                select *\r\n                                                                    from \r\n                                                                    (select [##ColumnPlaceHolder##] s.org_structure_key, o.ordering_organization_key, v.patient_class_key, mo.modality_type_key, mo.modality_key, mo.description descr, o.priority_key, s.status_key, s.status, pps.pps_key, pps.status_key pps_status_key,\r\n                                                                            s.scheduled_date,\r\n                                                                        (select resource_id_key\r\n                                                                            from pps_person_reference ppr\r\n                                                                            where ppr.pps_key = pps.pps_key\r\n                                                                            and ppr.person_reference_type_key in\r\n                                                                                (select person_reference_type_key\r\n                                                                                    from person_reference_type\r\n                                                                                    where resource_role_key in\r\n                                                                                        (select value\r\n                                                                                            from configuration\r\n                                                                                            where code = 'TechnologistRoleKey'))\r\n                                                                            and rownum = 1) technologist,\r\n                                                                        to_char(s.scheduled_date, 'DD-MON-YYYY') day_scheduled,\r\n                                                                        to_char(trunc(s.scheduled_date,'D'), 'DD-MON-YYYY') week_scheduled,\r\n                                                                        to_char(s.scheduled_date, 'MON-YYYY') month_scheduled,\r\n                                                                        to_char(s.scheduled_date, 'YYYY') year_scheduled\r\n                                                                    from [##TablePlaceHolder##] pps,\r\n                                                                        modality mo,\r\n                                                                        sps,\r\n                                                                        orders o,\r\n                                                                        visit v,\r\n                                                                        site_worklist s\r\n                                                                    where [##RelationPlaceHolder##] o.order_key = s.order_key\r\n                                                                    and v.visit_key = s.visit_key\r\n                                                                    and sps.sps_id = s.sps_id\r\n                                                                    and pps.pps_key = s.pps_key\r\n                                                                    and pps.modality_key = mo.modality_key\r\n                                                                    and s.scheduled_date between \r\n                                                                        :{0} AND\r\n                                                                        :{1}\r\n                                                                    and s.status_key not in\r\n                                                                        (select value\r\n                                                                            from configuration t\r\n                                                                            where code in ('DiscontinuedStatusKey'))         \r\n                                                                ),\r\n                                                                ((select to_char( (:{2} + (rownum-1))  ,'DD-MON-YYYY') group_day\r\n                                                                            from (select * \r\n                                                                                    from dual\r\n                                                                                connect by level <= ceil(  (:{3}-:{4})      /-1) +1      )) h)\r\n                                                                    ) m", "FromDateFilter", "ToDateFilter", "FromDateFilter", "FromDateFilter", "ToDateFilter");

            #region Where conditions
            // Each entry maps a filter identifier to a predicate on the combined view m. Because
            // the predicates test worklist columns, a modality with no matching worklist row in
            // the range yields no series at all, while a matching one still gets every generated
            // day.
            mWidgetCompoundSQL.WhereConditions = new Dictionary<string, string>();

            // The bind name is the filter identifier itself, so the parameter supplied for this
            // filter must carry that exact name for the IN list to resolve.
            mWidgetCompoundSQL.WhereConditions.Add(OrganizationStructureFilter.Identifier, $"M.ORG_STRUCTURE_KEY IN(:{OrganizationStructureFilter.Identifier})");
            mWidgetCompoundSQL.WhereConditions.Add(OrderingOrganizationFilter.Identifier, $"M.ORDERING_ORGANIZATION_KEY IN(:{OrderingOrganizationFilter.Identifier})");
            mWidgetCompoundSQL.WhereConditions.Add(PatientClassFilter.Identifier, $"M.PATIENT_CLASS_KEY IN (:{PatientClassFilter.Identifier})");
            mWidgetCompoundSQL.WhereConditions.Add(ModalityTypeFilter.Identifier, $"M.MODALITY_TYPE_KEY IN(:{ModalityTypeFilter.Identifier})");
            mWidgetCompoundSQL.WhereConditions.Add(ModalityFilter.Identifier, $"M.MODALITY_KEY IN(:{ModalityFilter.Identifier})");
            // nvl maps a null priority to 0, so orders with no priority are kept only when 0 is
            // among the selected priority keys.
            mWidgetCompoundSQL.WhereConditions.Add(OrderPriorityFilter.Identifier, $"nvl(M.PRIORITY_KEY,0) IN(:{OrderPriorityFilter.Identifier})");

            #endregion
            // Grouping by description rather than modality_key means modalities sharing a
            // description are summed into one series; no order by is set here, so day order is not
            // fixed by this text.
            mWidgetCompoundSQL.GroupByClause = "group by m.group_day, m.descr";

            // Returns site_worklist_key from the same inner worklist view but without the day
            // cross join, so each matching row appears once. {"FromDateFilter"} and
            // {"ToDateFilter"} interpolate to :FromDateFilter and :ToDateFilter, the binds the
            // chart query uses. The technologist column takes one resource_id_key (rownum = 1)
            // from pps_person_reference for that pps_key whose reference type has the role stored
            // under configuration code TechnologistRoleKey; like the week, month and year strings
            // it is not read by either outer select but is available to m-level predicates. The
            // bracketed placeholder tokens stay in the text as written.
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

            // Mirrors WhereConditions key for key and text for text; a predicate changed in one
            // dictionary needs the same change in the other, or drill-down rows will not match the
            // counted points.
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
            get { return "Number of studies performed by modality by day."; }
        }
        /// <summary>
        /// Dot-separated path whose segments contain spaces, so only the dots mark tree levels.
        /// </summary>
        public override string LocationInTree
        {
            get { return "Widgets.Productivity.Number of Studies Performed.By Modality.By Day"; }
        }
        /// <summary>
        /// Matches the class name exactly.
        /// </summary>
        public override string WidgetName
        {
            get { return "ProdNumberOfStudiesPerformedByModalityByDay"; }
        }

        /// <summary>
        /// Names the modality filter as the one tied to grouping, matching the query's per-modality
        /// series.
        /// </summary>
        public override string GroupByRelevantFilter => ModalityFilter.Identifier;
    }
}
