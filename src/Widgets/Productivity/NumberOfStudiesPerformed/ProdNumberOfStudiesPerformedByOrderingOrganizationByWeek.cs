/*
 * Builds a count of site worklist rows scheduled within a date range, split by week and by
 * ordering organization, leaving out rows with statuses listed under DiscontinuedStatusKey.
 * CreateFilters registers the filters the widget offers. CreateWidgetSQL stores the chart query,
 * one where fragment per filter identifier, the weekly group-by clause and a drill-down query on
 * mWidgetCompoundSQL. The fragments are keyed by the same identifiers that CreateFilters lists.
 * Compared with the per-day widget, only the generated period list, the matched column and the
 * grouping column change; the joins, filters and drill-down are the same.
 */
using Velneto.RISr2.r2Dashboard.BaseWidgets;
using Velneto.RISr2.r2Dashboard.Filters;
using Velneto.RISr2.Lib.Dashboard;
using log4net;
using System.Collections.Generic;

namespace Velneto.RISr2.r2Dashboard.Widgets.Productivity.NumberOfStudiesPerformed
{
    /// <summary>
    /// Each result row carries group_week, the organization name and performed_count.
    /// </summary>
    public class ProdNumberOfStudiesPerformedByOrderingOrganizationByWeek : LineDataChartBase
    {
        public ProdNumberOfStudiesPerformedByOrderingOrganizationByWeek() : base() { }

        /// <summary>
        /// Turns the labels into widget data entries through DashboardHelper.CreateWidgetDataList
        /// and appends them to FilterData. Every label except "DateFilter" also keys one
        /// WhereConditions entry and one DrillDownWhereConditions entry below.
        /// </summary>
        protected override void CreateFilters()
        {
            // The date range is not a where fragment; it is applied inside the SQL through the
            // FromDateFilter and ToDateFilter binds.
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
        /// Nothing here runs a query; the method only assigns strings and new dictionaries. The
        /// format arguments {0} to {4} become FromDateFilter, ToDateFilter, FromDateFilter,
        /// FromDateFilter, ToDateFilter. So trunc(:{3}) - trunc(:{4}) is from minus to, and
        /// dividing by -7 makes it a positive week count. Literal braces added to the SQL would
        /// need doubling. The [##...##] markers stay in the text. Anything that replaces the column
        /// marker sits before the first selected column, and anything that replaces the relation
        /// marker sits before the first join condition.
        /// </summary>
        protected override void CreateWidgetSQL()
        {
            // Each worklist row is cross joined with generated week starts, and a row is counted
            // only when its week_scheduled text equals group_week. Weeks with no studies still
            // appear with zero. Week starts are from + (n - 1) * 7 truncated to the week start,
            // with (trunc(to) - trunc(from)) / 7 + 1 rows, both truncated to the week start, so
            // every calendar week touched by the range is included. A single-day range gives 1 row.
            // Both sides use trunc(...,'D') and the 'DD-MON-YYYY' mask, and they must stay
            // identical for the string match to hold.
            mWidgetCompoundSQL.SelectAndFromCaluse = string.Format(@" 
                                                            select m.group_week, (select name from ordering_organization oo where oo.ordering_organization_key = m.ordering_organization_key) name, sum( case when week_scheduled=group_week then 1 else 0 end) performed_count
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
                                                                ((select to_char( trunc( (:{2} + (rownum-1)*7),'D')  ,'DD-MON-YYYY') group_week
                                                                          from (select * 
                                                                                  from dual
                                                                                connect by level <= ((trunc(:{3},'D')-trunc(:{4},'D'))/-7) + 1 )) h)
                                                                   ) m",
                                                                "FromDateFilter", "ToDateFilter",
                                                                "FromDateFilter", "FromDateFilter", "ToDateFilter");

            // A new dictionary is assigned on each call, so no keys from an earlier call remain;
            // adding the same identifier twice here would throw ArgumentException. Each condition
            // refers to the outer alias M and binds a parameter named after its filter identifier.
            this.mWidgetCompoundSQL.WhereConditions = new Dictionary<string, string>();
            this.mWidgetCompoundSQL.WhereConditions.Add(OrganizationStructureFilter.Identifier, string.Format("M.ORG_STRUCTURE_KEY IN(:{0})", OrganizationStructureFilter.Identifier));
            this.mWidgetCompoundSQL.WhereConditions.Add(OrderingOrganizationFilter.Identifier, string.Format("M.ORDERING_ORGANIZATION_KEY IN(:{0})", OrderingOrganizationFilter.Identifier));
            // The IN list binds whatever values the patient class filter supplies under its
            // identifier.
            this.mWidgetCompoundSQL.WhereConditions.Add(PatientClassFilter.Identifier, string.Format("M.PATIENT_CLASS_KEY IN (:{0})", PatientClassFilter.Identifier));
            this.mWidgetCompoundSQL.WhereConditions.Add(ModalityTypeFilter.Identifier, string.Format("M.MODALITY_TYPE_KEY IN(:{0})", ModalityTypeFilter.Identifier));
            this.mWidgetCompoundSQL.WhereConditions.Add(ModalityFilter.Identifier, string.Format("M.MODALITY_KEY IN(:{0})", ModalityFilter.Identifier));
            // nvl maps a null priority to 0, so orders with no priority are kept whenever 0 is
            // among the selected priorities.
            this.mWidgetCompoundSQL.WhereConditions.Add(OrderPriorityFilter.Identifier, string.Format("nvl(M.PRIORITY_KEY,0) IN(:{0})", OrderPriorityFilter.Identifier));
            // One row per generated week start and organization. For example, take W as a week
            // start, with from = W+3 and to = W+16. The trunc values are W and W+14, and 14 / 7 +
            // 1 gives 3 rows: from, from+7 and from+14, which truncate to W, W+7 and W+14.
            // trunc(...,'D') takes the first day of the week from the session's NLS territory
            // setting, so week boundaries follow that setting.
            this.mWidgetCompoundSQL.GroupByClause = "group by m.group_week, m.ordering_organization_key";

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

            // The drill-down query keeps the same joins, date range and status exclusion but has
            // no week list or grouping, so it returns individual site_worklist_key values. Its
            // filter fragments mirror WhereConditions entry for entry, and the two sets should be
            // kept in step.
            this.mWidgetCompoundSQL.DrillDownWhereConditions = new Dictionary<string, string>();

            this.mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrganizationStructureFilter.Identifier, string.Format("M.ORG_STRUCTURE_KEY IN(:{0})", OrganizationStructureFilter.Identifier));
            this.mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderingOrganizationFilter.Identifier, string.Format("M.ORDERING_ORGANIZATION_KEY IN(:{0})", OrderingOrganizationFilter.Identifier));
            this.mWidgetCompoundSQL.DrillDownWhereConditions.Add(PatientClassFilter.Identifier, string.Format("M.PATIENT_CLASS_KEY IN (:{0})", PatientClassFilter.Identifier));
            this.mWidgetCompoundSQL.DrillDownWhereConditions.Add(ModalityTypeFilter.Identifier, string.Format("M.MODALITY_TYPE_KEY IN(:{0})", ModalityTypeFilter.Identifier));
            this.mWidgetCompoundSQL.DrillDownWhereConditions.Add(ModalityFilter.Identifier, string.Format("M.MODALITY_KEY IN(:{0})", ModalityFilter.Identifier));
            // The same nvl mapping as in WhereConditions keeps drill-down rows consistent with the
            // counted rows when priority is null.
            this.mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderPriorityFilter.Identifier, string.Format("nvl(M.PRIORITY_KEY,0) IN(:{0})", OrderPriorityFilter.Identifier));
        }

        public override string Description
        {
            get
            {
                return "Number of studies performed by ordering organization by Week.";
            }
        }

        /// <summary>
        /// Dot-separated tree path; it shares every segment except the last with the By Day widget.
        /// </summary>
        public override string LocationInTree
        {
            get
            {
                return "Widgets.Productivity.Number of Studies Performed.By Ordering Organization.By Week";
            }
        }

        /// <summary>
        /// A literal equal to the class name, so renaming the class does not change it.
        /// </summary>
        public override string WidgetName { get { return "ProdNumberOfStudiesPerformedByOrderingOrganizationByWeek"; } }
        /// <summary>
        /// Names the ordering organization filter, the same dimension that GroupByClause groups on.
        /// </summary>
        public override string GroupByRelevantFilter => OrderingOrganizationFilter.Identifier;
    }
}
