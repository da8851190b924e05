/*
 * Builds a line-chart widget that counts performed studies per order priority for each calendar
 * year in the chosen date range, and hands its filters and queries to the dashboard base class.
 * CreateFilters registers the filter identifiers. CreateWidgetSQL fills mWidgetCompoundSQL with
 * four parts: a chart SELECT/FROM text, per-filter WHERE fragments, a GROUP BY clause, and a
 * drill-down SELECT/FROM text with its own matching fragments. Both queries use the same date
 * binds, the same discontinued-status exclusion and the same filter fragments over the derived
 * table m, so the drill-down works over the same worklist rows the chart counts. The read-only
 * properties give the widget's text, tree placement, name and series filter.
 */
using System;
using System.Collections.Generic;
using Velneto.RISr2.r2Dashboard.BaseWidgets;
using Velneto.RISr2.Lib.Dashboard;

using Velneto.RISr2.r2Dashboard.Filters;


namespace Velneto.RISr2.r2Dashboard.Widgets.Productivity.NumberOfStudiesPerformed
{
    /// <summary>
    /// The base class LineDataChartBase supplies the charting behaviour, and this class only
    /// supplies the filter list, the query texts and the descriptive properties.
    /// </summary>
    public class ProdNumberOfStudiesPerformedByOrderPriorityByYear : LineDataChartBase
    {

        /// <summary>
        /// The constructor adds no state of its own; filters and SQL come from the two overrides
        /// below.
        /// </summary>
        public ProdNumberOfStudiesPerformedByOrderPriorityByYear()
        {

        }

        /// <summary>
        /// Each identifier listed here must have a counterpart in CreateWidgetSQL. The date filter
        /// feeds the FromDateFilter and ToDateFilter binds, and every other identifier keys one
        /// entry in WhereConditions and one in DrillDownWhereConditions.
        /// </summary>
        protected override void CreateFilters()
        {
            // The date filter is named by the literal "DateFilter", while the SQL binds it uses
            // are named FromDateFilter and ToDateFilter.
            List<String> WidgetFilterList = new List<string>
            {
                "DateFilter",
                OrderingOrganizationFilter.Identifier,
                PatientClassFilter.Identifier,
                OrderPriorityFilter.Identifier,
                ModalityTypeFilter.Identifier,
                ModalityFilter.Identifier,
                OrganizationStructureFilter.Identifier
            };

            // DashboardHelper.CreateWidgetDataList turns the identifier list into filter entries,
            // which are appended to FilterData with AddRange rather than replacing its contents.
            FilterData.AddRange(DashboardHelper.CreateWidgetDataList(WidgetFilterList));
        }

       /// <summary>
       /// The chart query cross joins every matching study row with one generated row per year in
       /// the range and sums a 0/1 flag. As a result, each year gets a row for every priority that
       /// has at least one study after filtering, with a count of zero where that priority had no
       /// study in that year.
       /// </summary>
       protected override void CreateWidgetSQL()
        {
           // String.Format sets {0}/{1} to FromDateFilter/ToDateFilter for the scheduled_date
           // range, {2} and {3} to FromDateFilter, and {4} to ToDateFilter. It leaves the
           // [##...##] tokens untouched. The generator makes (year(From) - 1 - year(To)) * -1
           // rows, which equals year(To) - year(From) + 1. For example, from year Y to Y+2 gives
           // (Y-1-(Y+2))*-1 = 3 rows, so group_year is Y, Y+1 and Y+2. The technologist subquery
           // keeps only the first matching reference, through rownum = 1.
           mWidgetCompoundSQL.SelectAndFromCaluse = String.Format(@" 
                                                            select m.group_year, (select description from order_priority oo where oo.PRIORITY_KEY = m.PRIORITY_KEY) name, sum( case when year_scheduled=group_year then 1 else 0 end) performed_count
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
                                                                    ((select to_number(to_char(:{2},'YYYY'))+(rownum-1) group_year
                                                                              from (select * 
                                                                                      from dual
                                                                                    connect by level <=  ((to_number(to_char( to_date(:{3},'DD/MM/YYYY' ),'YYYY'))-1 - to_number(to_char( to_date(:{4},'DD/MM/YYYY' ),'YYYY')))*-1)       )) h)
                                                                       ) m"
                                                            ,"FromDateFilter", "ToDateFilter","FromDateFilter","FromDateFilter","ToDateFilter");

           // A fresh dictionary is created on each call, so running CreateWidgetSQL again replaces
           // the earlier fragments instead of making Add throw on a duplicate key.
           mWidgetCompoundSQL.WhereConditions = new System.Collections.Generic.Dictionary<string, string>();
           // Each fragment filters columns of the derived table m and binds a parameter named
           // after the same filter identifier that is used as its key. The key, the bind name and
           // the filter registered in CreateFilters therefore stay aligned.
           mWidgetCompoundSQL.WhereConditions.Add(OrganizationStructureFilter.Identifier, String.Format("M.ORG_STRUCTURE_KEY IN(:{0})", OrganizationStructureFilter.Identifier));
           mWidgetCompoundSQL.WhereConditions.Add(OrderingOrganizationFilter.Identifier, String.Format("M.ORDERING_ORGANIZATION_KEY IN(:{0})", OrderingOrganizationFilter.Identifier));
           // This fragment writes "IN (" with a space, unlike its neighbours. The bind name is
           // still the patient class filter identifier.
           mWidgetCompoundSQL.WhereConditions.Add(PatientClassFilter.Identifier, String.Format("M.PATIENT_CLASS_KEY IN (:{0})", PatientClassFilter.Identifier));
           mWidgetCompoundSQL.WhereConditions.Add(ModalityTypeFilter.Identifier, String.Format("M.MODALITY_TYPE_KEY IN(:{0})", ModalityTypeFilter.Identifier));
           mWidgetCompoundSQL.WhereConditions.Add(ModalityFilter.Identifier, String.Format("M.MODALITY_KEY IN(:{0})", ModalityFilter.Identifier));
           // nvl turns a null priority_key into 0. An order without a priority then matches when 0
           // is among the filter values, because a bare null never satisfies IN.
           mWidgetCompoundSQL.WhereConditions.Add(OrderPriorityFilter.Identifier, String.Format("nvl(M.PRIORITY_KEY,0) IN(:{0})", OrderPriorityFilter.Identifier));
           
           // The query groups by the key, not by the description, so two priorities that share a
           // description stay in separate series. The name column can be a scalar subquery on
           // m.PRIORITY_KEY because that column is in the GROUP BY.
           mWidgetCompoundSQL.GroupByClause = "group by m.group_year, m.PRIORITY_KEY";

           // The drill-down query returns only site_worklist_key. It uses the same joins, the same
           // date binds ({0}=FromDateFilter, {1}=ToDateFilter) and the same discontinued-status
           // exclusion as the chart's inner query. It omits the year generator, so each worklist
           // row appears once rather than once per year. It exposes the same m column names, so
           // the fragments below can reuse the chart's conditions.
           mWidgetCompoundSQL.DrillDownSelectAndFromClause = String.Format(@"select site_worklist_key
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

           // These fragments mirror WhereConditions entry for entry, including the nvl on
           // PRIORITY_KEY, so a filter narrows the drill-down rows exactly as it narrows the chart
           // counts. A change to one dictionary needs the same change in the other.
           mWidgetCompoundSQL.DrillDownWhereConditions = new System.Collections.Generic.Dictionary<string, string>();
           mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrganizationStructureFilter.Identifier, String.Format("M.ORG_STRUCTURE_KEY IN(:{0})", OrganizationStructureFilter.Identifier));
           mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderingOrganizationFilter.Identifier, String.Format("M.ORDERING_ORGANIZATION_KEY IN(:{0})", OrderingOrganizationFilter.Identifier));
           mWidgetCompoundSQL.DrillDownWhereConditions.Add(PatientClassFilter.Identifier, String.Format("M.PATIENT_CLASS_KEY IN (:{0})", PatientClassFilter.Identifier));
           mWidgetCompoundSQL.DrillDownWhereConditions.Add(ModalityTypeFilter.Identifier, String.Format("M.MODALITY_TYPE_KEY IN(:{0})", ModalityTypeFilter.Identifier));
           mWidgetCompoundSQL.DrillDownWhereConditions.Add(ModalityFilter.Identifier, String.Format("M.MODALITY_KEY IN(:{0})", ModalityFilter.Identifier));
           mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderPriorityFilter.Identifier, String.Format("nvl(M.PRIORITY_KEY,0) IN(:{0})", OrderPriorityFilter.Identifier));
        }

        /// <summary>
        /// Returns the human-readable summary text for the widget.
        /// </summary>
        public override string Description
        {
            get
            {
                return "Number of studies performed by order priority by year.";
            }
        }

        public override string LocationInTree
        {
            get
            {
                // Dots separate the tree levels. The last two levels match the priority series and
                // the yearly buckets produced by the SQL.
                return "Widgets.Productivity.Number of Studies Performed.By Order Priority.By Year";
            }
        }

        public override string WidgetName
        {
            get
            {
                // The returned name is the same as the class name.
                return "ProdNumberOfStudiesPerformedByOrderPriorityByYear";
            }
        }

        public override string GroupByRelevantFilter
        {
            get
            {
                // Names the priority filter, the dimension the chart splits its series by through
                // m.PRIORITY_KEY in the GROUP BY.
                return OrderPriorityFilter.Identifier;
            }
        }
    }
}
