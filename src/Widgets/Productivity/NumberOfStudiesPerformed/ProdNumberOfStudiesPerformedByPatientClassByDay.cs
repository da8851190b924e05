/*
 * Builds a line-chart widget that counts performed studies per patient class for each calendar day
 * in the chosen date range. CreateFilters registers which filters the widget offers.
 * CreateWidgetSQL then puts into mWidgetCompoundSQL a chart query that pairs every matching study
 * with a generated list of days, WHERE fragments keyed by filter identifier, a GROUP BY on day and
 * patient class, and a drill-down query with mirrored fragments. The chart and drill-down queries
 * share the date binds, the discontinued-status exclusion and the column names of derived table m,
 * so the same filter settings narrow both. The properties give the widget's text, tree path, name
 * and series filter.
 */
using System;
using System.Collections.Generic;
using Velneto.RISr2.r2Dashboard.BaseWidgets;
using Velneto.RISr2.Lib.Dashboard;

using Velneto.RISr2.r2Dashboard.Filters;


namespace Velneto.RISr2.r2Dashboard.Widgets.Productivity.NumberOfStudiesPerformed
{
    /// <summary>
    /// All chart behaviour comes from LineDataChartBase; this class contributes only its filters,
    /// its SQL and its descriptive strings.
    /// </summary>
    public class ProdNumberOfStudiesPerformedByPatientClassByDay : LineDataChartBase
    {

        /// <summary>
        /// Nothing is set up here; the overrides below supply filters and queries.
        /// </summary>
        public ProdNumberOfStudiesPerformedByPatientClassByDay()
        {

        }

        /// <summary>
        /// The list must stay in step with CreateWidgetSQL. "DateFilter" drives the FromDateFilter
        /// and ToDateFilter binds, and each remaining identifier keys a WHERE fragment in both
        /// condition dictionaries.
        /// </summary>
        protected override void CreateFilters()
        {
            // The date filter appears only as the literal "DateFilter", while the other entries
            // take each filter class's Identifier.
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

            // The helper converts the identifiers into filter entries, and AddRange appends them
            // to FilterData.
            FilterData.AddRange(DashboardHelper.CreateWidgetDataList(WidgetFilterList));
        }

       /// <summary>
       /// The chart query joins each qualifying study with one generated row per day in the range
       /// and sums 1 only where the study's day matches. Each patient class with at least one study
       /// after filtering therefore gets a row for every day, and days without studies show a count
       /// of zero.
       /// </summary>
       protected override void CreateWidgetSQL()
        {
           // The bind order is {0}/{1} = FromDateFilter/ToDateFilter for the scheduled_date range,
           // {2} and {3} = FromDateFilter, and {4} = ToDateFilter. The day list has ceil((From -
           // To)/-1) + 1 rows. For example, with From at midnight of day D and To at midnight of
           // D+2, that is ceil(-2/-1)+1 = 3 rows. group_day is From + (rownum-1) formatted as
           // DD-MON-YYYY, giving D, D+1 and D+2. day_scheduled uses the same format, so the
           // comparison is a plain string match.
           mWidgetCompoundSQL.SelectAndFromCaluse = String.Format(@" 
                                                            select m.group_day, (select description from patient_class oo where oo.patient_class_key = m.patient_class_key) name, sum( case when day_scheduled=group_day then 1 else 0 end) performed_count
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
                                                                ((select to_char( (:{2} + (rownum-1))  ,'DD-MON-YYYY') group_day
                                                                            from (select * 
                                                                                    from dual
                                                                                connect by level <= ceil(  (:{3}-:{4})      /-1) +1      )) h)
                                                                    ) m"
                                                            , "FromDateFilter", "ToDateFilter","FromDateFilter","FromDateFilter","ToDateFilter" );

           // A new dictionary is created each time, so a repeated call rebuilds the fragments
           // rather than failing on Add with a key that already exists.
           mWidgetCompoundSQL.WhereConditions = new System.Collections.Generic.Dictionary<string, string>();
           // Every fragment filters a column of m and binds a parameter named by the same
           // identifier that is its key, so key, bind and registered filter line up.
           mWidgetCompoundSQL.WhereConditions.Add(OrganizationStructureFilter.Identifier, String.Format("M.ORG_STRUCTURE_KEY IN(:{0})", OrganizationStructureFilter.Identifier));
           mWidgetCompoundSQL.WhereConditions.Add(OrderingOrganizationFilter.Identifier, String.Format("M.ORDERING_ORGANIZATION_KEY IN(:{0})", OrderingOrganizationFilter.Identifier));
           // Unlike its neighbours, this fragment has a space before the parenthesis. Its bind
           // name still equals the patient class filter identifier.
           mWidgetCompoundSQL.WhereConditions.Add(PatientClassFilter.Identifier, String.Format("M.PATIENT_CLASS_KEY IN (:{0})", PatientClassFilter.Identifier));
           mWidgetCompoundSQL.WhereConditions.Add(ModalityTypeFilter.Identifier, String.Format("M.MODALITY_TYPE_KEY IN(:{0})", ModalityTypeFilter.Identifier));
           mWidgetCompoundSQL.WhereConditions.Add(ModalityFilter.Identifier, String.Format("M.MODALITY_KEY IN(:{0})", ModalityFilter.Identifier));
           // The priority filter still applies in this widget even though the series are patient
           // classes. nvl maps a missing priority to 0 so that such orders can be selected.
           mWidgetCompoundSQL.WhereConditions.Add(OrderPriorityFilter.Identifier, String.Format("nvl(M.PRIORITY_KEY,0) IN(:{0})", OrderPriorityFilter.Identifier));
           
           // The grouping uses patient_class_key rather than its description, so classes with
           // equal descriptions stay separate. This also allows the name scalar subquery on
           // m.patient_class_key in the select list.
           mWidgetCompoundSQL.GroupByClause = "group by m.group_day, m.patient_class_key";

           // The drill-down query lists site_worklist_key with the chart's joins, date binds
           // ({0}=FromDateFilter, {1}=ToDateFilter) and status exclusion. It has no day generator,
           // so each worklist row appears once instead of once per day. It keeps the same m column
           // names that the fragments below refer to.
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

           // This dictionary repeats WhereConditions key for key with identical fragments, so the
           // drill-down rows follow the same filter choices as the chart. Editing one dictionary
           // without the other would make them disagree.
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
                return "Number of studies performed by patient class by day.";
            }
        }

        public override string LocationInTree
        {
            get
            {
                // Dots separate tree levels. The final two levels correspond to the patient class
                // series and the daily buckets built in the SQL.
                return "Widgets.Productivity.Number of Studies Performed.By Patient Class.By Day";
            }
        }

        public override string WidgetName
        {
            get
            {
                // The returned name matches the class name.
                return "ProdNumberOfStudiesPerformedByPatientClassByDay";
            }
        }

        public override string GroupByRelevantFilter
        {
            get
            {
                // Points at the patient class filter, the same dimension the GROUP BY splits the
                // series by through m.patient_class_key.
                return PatientClassFilter.Identifier;
            }
        }
    }
}
