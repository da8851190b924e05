/*
 * Builds the SQL for a line chart that counts worklist rows per modality type for each calendar
 * month touched by the selected date range. CreateFilters registers the filters the widget offers,
 * and CreateWidgetSQL fills the inherited mWidgetCompoundSQL object with a select-and-from text,
 * per-filter where conditions, a group-by clause and a drill-down query for site_worklist_key
 * values. The main query pairs every matching row with every generated month label and counts only
 * the pairs whose labels agree. Each month of the range therefore gets a row, zero included, for
 * every modality type that has rows in the range.
 */
using System;
using System.Collections.Generic;
using Velneto.RISr2.r2Dashboard.BaseWidgets;
using Velneto.RISr2.r2Dashboard.Filters;
using Velneto.RISr2.Lib.Dashboard;

namespace Velneto.RISr2.r2Dashboard.Widgets.Productivity.NumberOfStudiesPerformed
{
    /// <summary>
    /// Line chart of the number of studies performed per modality type per month.
    /// </summary>
    public class ProdNumberOfStudiesPerformedByModalityTypeByMonth : LineDataChartBase
    {
        #region public-methods

        /// <summary>
        /// Constructor
        /// </summary>
        public ProdNumberOfStudiesPerformedByModalityTypeByMonth() : base() { }

        /// <summary>
        /// Lists the filters this widget offers by identifier. The literal "DateFilter" has no
        /// matching where condition because the date range goes straight into both queries as the
        /// :FromDateFilter and :ToDateFilter binds.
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

            // CreateWidgetDataList turns the identifiers into filter data entries, and AddRange
            // appends them to the inherited FilterData.
            FilterData.AddRange(DashboardHelper.CreateWidgetDataList(lcWidgetFilterList));
        }

        /// <summary>
        /// Sets every part of the query on mWidgetCompoundSQL. The main and drill-down texts share
        /// the same joins, date range, discontinued-status exclusion and filter conditions, so
        /// edits to one belong in the other or the drill-down rows will stop matching the counts.
        /// </summary>
        protected override void CreateWidgetSQL()
        {
            // The inner select joins site_worklist with orders, visit, sps, modality and the table
            // supplied for the pps placeholder. It keeps rows scheduled between the two date binds
            // and excludes status keys listed in configuration under DiscontinuedStatusKey. The
            // column, table and relation placeholders sit at the head of the column list, in the
            // pps table slot and at the head of the where clause, so their replacement must leave
            // valid SQL there. The technologist column takes at most one resource_id_key, through
            // rownum = 1, for a reference type whose role is configured under TechnologistRoleKey,
            // and is null otherwise.
            mWidgetCompoundSQL.SelectAndFromCaluse = $@" 
                                                            select m.group_month, (select description from modality_type oo where oo.modality_type_key = m.modality_type_key) name, sum( case when month_scheduled=group_month then 1 else 0 end) performed_count 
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
                                                                ((select to_char(add_months(:{"FromDateFilter"}, (rownum-1)),'MON-YYYY') group_month
                                                                            from (select * 
                                                                                    from dual
                                                                                connect by level <= months_between(trunc(:{"ToDateFilter"},'MM'),trunc(:{"FromDateFilter"},'MM')) + 1       )) h)
                                                                    ) m";

            // Keys are filter identifiers, and each condition binds a variable of the same name
            // against a column of the derived table m. The columns used here must stay in the
            // inner select list.
            mWidgetCompoundSQL.WhereConditions = new Dictionary<string, string>();
            // Organization structure, ordering organization, patient class, modality type and
            // modality each compare one key column of m with IN against the filter's bind.
            mWidgetCompoundSQL.WhereConditions.Add(OrganizationStructureFilter.Identifier, $"M.ORG_STRUCTURE_KEY IN(:{OrganizationStructureFilter.Identifier})");
            mWidgetCompoundSQL.WhereConditions.Add(OrderingOrganizationFilter.Identifier, $"M.ORDERING_ORGANIZATION_KEY IN(:{OrderingOrganizationFilter.Identifier})");
            mWidgetCompoundSQL.WhereConditions.Add(PatientClassFilter.Identifier, $"M.PATIENT_CLASS_KEY IN (:{PatientClassFilter.Identifier})");
            mWidgetCompoundSQL.WhereConditions.Add(ModalityTypeFilter.Identifier, $"M.MODALITY_TYPE_KEY IN(:{ModalityTypeFilter.Identifier})");
            mWidgetCompoundSQL.WhereConditions.Add(ModalityFilter.Identifier, $"M.MODALITY_KEY IN(:{ModalityFilter.Identifier})");
            // nvl maps a null priority_key to 0, so orders with no priority are kept only when 0
            // is one of the selected priority values.
            mWidgetCompoundSQL.WhereConditions.Add(OrderPriorityFilter.Identifier, $"nvl(M.PRIORITY_KEY,0) IN(:{OrderPriorityFilter.Identifier})");

            // The group key is modality_type_key, not the description, so types that share a
            // description stay separate. The name lookup may sit in the select list because it
            // correlates only on that grouped key.
            mWidgetCompoundSQL.GroupByClause = "group by m.group_month, m.MODALITY_TYPE_KEY";
            // Reuses the inner select with s.site_worklist_key added and without the month
            // generator or the count, giving one key per matching worklist row across the date
            // range.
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
            // Mirrors the main where conditions key for key, so the drill-down list is narrowed by
            // the same filter values as the counts; keep the two dictionaries in step.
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
                return $"Number of studies performed by modality type by month.";
            }
        }

        /// <summary>
        /// Path string for this widget; only the last segment differs from the By Day sibling.
        /// </summary>
        public override string LocationInTree => $"Widgets.Productivity.Number of Studies Performed.By Modality Type.By Month";

        /// <summary>
        /// Equals the class name.
        /// </summary>
        public override string WidgetName => $"ProdNumberOfStudiesPerformedByModalityTypeByMonth";

        /// <summary>
        /// Names the modality type filter, matching modality_type_key as the column the query
        /// groups on for its series.
        /// </summary>
        public override string GroupByRelevantFilter => ModalityTypeFilter.Identifier;

        #endregion
    }
}
