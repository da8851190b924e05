/*
 * Builds a count of site worklist rows scheduled within a chosen date range, split by day and by
 * ordering organization, for a line chart. CreateFilters registers the filters the widget offers.
 * CreateWidgetSQL fills mWidgetCompoundSQL with several parts: the chart query, one where fragment
 * per filter identifier, the group-by clause, and a drill-down query that returns the matching
 * site_worklist_key values. The where fragments are keyed by the same identifiers that
 * CreateFilters lists, and each binds a parameter named after its identifier. The properties at
 * the end name the widget and place it in the widget tree.
 */
using Velneto.RISr2.r2Dashboard.BaseWidgets;
using Velneto.RISr2.r2Dashboard.Filters;
using Velneto.RISr2.Lib.Dashboard;
using log4net;
using System.Collections.Generic;

namespace Velneto.RISr2.r2Dashboard.Widgets.Productivity.NumberOfStudiesPerformed
{
    /// <summary>
    /// Each result row carries group_day, the organization name and performed_count, with one row
    /// per day and ordering organization.
    /// </summary>
    public class ProdNumberOfStudiesPerformedByOrderingOrganizationByDay : LineDataChartBase
    {
        public ProdNumberOfStudiesPerformedByOrderingOrganizationByDay() : base() { }

        /// <summary>
        /// Turns the label list into widget data entries through
        /// DashboardHelper.CreateWidgetDataList and appends them to FilterData instead of replacing
        /// what is already there. Every label except "DateFilter" is a filter Identifier that also
        /// keys one entry in WhereConditions and one in DrillDownWhereConditions below.
        /// </summary>
        protected override void CreateFilters()
        {
            // "DateFilter" is written as a literal, while the other labels come from Identifier
            // constants. The date range does not use a where fragment; it reaches the SQL through
            // the FromDateFilter and ToDateFilter binds.
            List<string> labels = new List<string>
            {
                "DateFilter",
                OrderingOrganizationFilter.Identifier,
                PatientClassFilter.Identifier,
                OrderPriorityFilter.Identifier,
                ModalityTypeFilter.Identifier,
                ModalityFilter.Identifier,
                OrganizationStructureFilter.Identifier
            };

            FilterData.AddRange(DashboardHelper.CreateWidgetDataList(labels));
        }

        /// <summary>
        /// Only stores strings and new dictionaries on mWidgetCompoundSQL, so calling it again
        /// rebuilds the same state. The string.Format arguments are only bind names: {0} to {4}
        /// become FromDateFilter, ToDateFilter, FromDateFilter, FromDateFilter, ToDateFilter, so
        /// :{3}-:{4} is from minus to. Any literal brace added to the SQL must be doubled. The
        /// [##...##] markers stay literal text. Anything that replaces the column marker sits
        /// before the first selected column, and anything that replaces the relation marker sits
        /// before the first join condition.
        /// </summary>
        protected override void CreateWidgetSQL()
        {
            // The inner query joins the worklist to pps, modality, sps, orders and visit. It keeps
            // rows scheduled between the two date binds and drops any status whose key is stored
            // in configuration under DiscontinuedStatusKey. Each row is cross joined with h, a
            // list of generated days, and counts 1 only where its day_scheduled text equals
            // group_day. Days without studies therefore still show 0 for any organization that has
            // rows in the range. The list has ceil(to - from) + 1 days: D at midnight to D+2 at
            // midnight gives 3, while D to D+2 at noon gives 4, the last (D+3) being always zero.
            mWidgetCompoundSQL.SelectAndFromCaluse = string.Format(@" 
                                                            select m.group_day, (select name from ordering_organization oo where oo.ordering_organization_key = m.ordering_organization_key) name,  sum( case when day_scheduled=group_day then 1 else 0 end) performed_count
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
                                                                    ) m",
                                                                "FromDateFilter", "ToDateFilter",
                                                                "FromDateFilter", "FromDateFilter", "ToDateFilter");

            // A new dictionary is assigned on each call, so Add never meets keys left from an
            // earlier call; a key repeated within this block would throw ArgumentException. The
            // conditions apply to the outer alias M, after the cross join with the day list.
            this.mWidgetCompoundSQL.WhereConditions = new Dictionary<string, string>();
            this.mWidgetCompoundSQL.WhereConditions.Add(OrganizationStructureFilter.Identifier, string.Format("M.ORG_STRUCTURE_KEY IN(:{0})", OrganizationStructureFilter.Identifier));
            this.mWidgetCompoundSQL.WhereConditions.Add(OrderingOrganizationFilter.Identifier, string.Format("M.ORDERING_ORGANIZATION_KEY IN(:{0})", OrderingOrganizationFilter.Identifier));
            this.mWidgetCompoundSQL.WhereConditions.Add(PatientClassFilter.Identifier, string.Format("M.PATIENT_CLASS_KEY IN (:{0})", PatientClassFilter.Identifier));
            this.mWidgetCompoundSQL.WhereConditions.Add(ModalityTypeFilter.Identifier, string.Format("M.MODALITY_TYPE_KEY IN(:{0})", ModalityTypeFilter.Identifier));
            this.mWidgetCompoundSQL.WhereConditions.Add(ModalityFilter.Identifier, string.Format("M.MODALITY_KEY IN(:{0})", ModalityFilter.Identifier));
            // nvl turns a null priority into 0, so orders without a priority match whenever 0 is
            // among the chosen priority values.
            this.mWidgetCompoundSQL.WhereConditions.Add(OrderPriorityFilter.Identifier, string.Format("nvl(M.PRIORITY_KEY,0) IN(:{0})", OrderPriorityFilter.Identifier));
            // Grouping gives one row per generated day and organization. The name column is a
            // scalar subquery on ordering_organization_key, a grouped column, so name itself does
            // not need to be grouped.
            this.mWidgetCompoundSQL.GroupByClause = "group by m.group_day, m.ordering_organization_key";

            //Configuring compound widget for drill down
            this.mWidgetCompoundSQL.DrillDownSelectAndFromClause = string.Format(@"select site_worklist_key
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

            // The drill-down query repeats the inner joins, the date range and the status
            // exclusion, but it has no day list and no grouping, so it returns single
            // site_worklist_key values. Its filter fragments match the WhereConditions entries one
            // for one, and a change to either set should be made in the other as well.
            this.mWidgetCompoundSQL.DrillDownWhereConditions = new Dictionary<string, string>();

            this.mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrganizationStructureFilter.Identifier, string.Format("M.ORG_STRUCTURE_KEY IN(:{0})", OrganizationStructureFilter.Identifier));
            this.mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderingOrganizationFilter.Identifier, string.Format("M.ORDERING_ORGANIZATION_KEY IN(:{0})", OrderingOrganizationFilter.Identifier));
            this.mWidgetCompoundSQL.DrillDownWhereConditions.Add(PatientClassFilter.Identifier, string.Format("M.PATIENT_CLASS_KEY IN (:{0})", PatientClassFilter.Identifier));
            this.mWidgetCompoundSQL.DrillDownWhereConditions.Add(ModalityTypeFilter.Identifier, string.Format("M.MODALITY_TYPE_KEY IN(:{0})", ModalityTypeFilter.Identifier));
            this.mWidgetCompoundSQL.DrillDownWhereConditions.Add(ModalityFilter.Identifier, string.Format("M.MODALITY_KEY IN(:{0})", ModalityFilter.Identifier));
            this.mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderPriorityFilter.Identifier, string.Format("nvl(M.PRIORITY_KEY,0) IN(:{0})", OrderPriorityFilter.Identifier));
        }

        public override string Description
        {
            get
            {
                return "Number of studies performed by ordering organization by day.";
            }
        }

        /// <summary>
        /// A dot-separated path whose segments may contain spaces. Only the last segment differs
        /// from the By Week widget.
        /// </summary>
        public override string LocationInTree
        {
            get
            {
                return "Widgets.Productivity.Number of Studies Performed.By Ordering Organization.By Day";
            }
        }

        /// <summary>
        /// The class name as a literal, so renaming the class does not change it.
        /// </summary>
        public override string WidgetName { get { return "ProdNumberOfStudiesPerformedByOrderingOrganizationByDay"; } }
        /// <summary>
        /// Names the ordering organization filter, which is the same dimension GroupByClause groups
        /// on.
        /// </summary>
        public override string GroupByRelevantFilter => OrderingOrganizationFilter.Identifier;
    }
}
