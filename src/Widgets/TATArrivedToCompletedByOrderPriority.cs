/*
 * Builds a dashboard column chart showing, for each order priority, the average number of minutes
 * from patient arrival to exam completion. CreateFilters registers the filters the widget accepts.
 * CreateWidgetSQL fills the shared mWidgetCompoundSQL object with a select-and-from template,
 * where fragments keyed by filter, a group-by on priority, and a matching drill-down query that
 * returns individual site_worklist_key values. The filter identifiers tie these pieces together:
 * the same identifier serves as the FilterData entry, the dictionary key, and the bind name inside
 * each fragment. The property overrides supply fixed catalog text, and GroupByRelevantFilter names
 * the priority filter as the chart's grouping dimension.
 */
using System.Collections.Generic;
using Velneto.RISr2.r2Dashboard.BaseWidgets;
using Velneto.RISr2.Lib.Dashboard;
using Velneto.RISr2.r2Dashboard.Filters;

namespace Velneto.RISr2.r2Dashboard.Widgets
{
    /// <summary>
    /// Column chart widget whose constructor only chains to ColumnDataChartBase and adds no state,
    /// so all behaviour comes from the overrides below. Each bar's value is
    /// round(sum(time_minutes)/count(0),1) over the cases for one priority. For example, cases of
    /// 90, 45 and 100 minutes give 235/3 = 78.333, which is shown as 78.3.
    /// </summary>
    public class TATArrivedToCompletedByOrderPriority : ColumnDataChartBase
    {
        //CONSTRUCTOR
        public TATArrivedToCompletedByOrderPriority()
            : base()
        {
        }

        /// <summary>
        /// Declares six filters for the widget. The five entries taken from Identifier constants
        /// are the same keys used for the where and drill-down fragments in CreateWidgetSQL, so
        /// each of them has a SQL clause to switch on. The "DateFilter" entry is a bare string with
        /// no fragment, because the date range is bound directly inside the select text as
        /// :FromDateFilter and :ToDateFilter. AddRange appends to FilterData rather than replacing
        /// what is already there.
        /// </summary>
        protected override void CreateFilters()
        {
            // If you add a filter here without adding a fragment under the same key to both
            // WhereConditions and DrillDownWhereConditions, that filter has no SQL in this
            // widget's queries. The whole list is passed to DashboardHelper.CreateWidgetDataList,
            // and its result is what gets appended to FilterData.
            List<string> listFilters = new List<string>
                                           {"DateFilter",
                                            OrderingOrganizationFilter.Identifier,
                                            PatientClassFilter.Identifier,
                                            OrderPriorityFilter.Identifier,
                                            ModalityTypeFilter.Identifier,
                                            OrganizationStructureFilter.Identifier};
            // create the filter data list based on the above set of data
            FilterData.AddRange(DashboardHelper.CreateWidgetDataList(listFilters));
        }

        /// <summary>
        /// Fills mWidgetCompoundSQL with the select-and-from text, the where fragments, a group-by,
        /// and the drill-down pair. Both dictionaries are created fresh, so a repeat call replaces
        /// the earlier keys instead of duplicating them. In both union branches, completion is
        /// pps.end_datetime, or, when that is null, the earliest status_time stored under the
        /// configuration value for ExamDoneStatusKey. Oracle date subtraction yields days: arrival
        /// at 10:00 and completion at 11:30 differ by 0.0625 days, and 0.0625*24*60 = 90 minutes.
        /// Change this arithmetic in both strings together, or the drill-down rows will stop
        /// matching the bars.
        /// </summary>
        protected override void CreateWidgetSQL()
        {
						// Format items {0} to {3} become the bind names, giving ":FromDateFilter
						// AND :ToDateFilter" in both branches. The [##...##] tokens are not format
						// items, so they stay in the text untouched; any literal brace added to
						// this SQL would need to be doubled. The union all joins two row sources:
						// rows whose sps.patient_arrived_date lies in the range, and rows with a
						// null patient_arrived_date whose earliest Arrived status-history entry
						// lies in it. The not exists picks that earliest entry and breaks equal
						// status_time ties by rowid, so each such worklist row contributes one
						// arrival time.
						mWidgetCompoundSQL.SelectAndFromCaluse = string.Format(@" SELECT
                                                                (select description from order_priority op where op.priority_key = m.priority_key) description, round(sum(time_minutes)/count(0),1)  time_minutes
                                                                from (select [##ColumnPlaceHolderOnlyName##] org_structure_key, ordering_organization_key, patient_class_key, modality_type_key, priority_key, duration, arrive_date, end_date, technologist, time_minutes
                                                                  from (select [##ColumnPlaceHolderOnlyName##] org_structure_key, ordering_organization_key, patient_class_key, modality_type_key, priority_key, duration,
                                                                               patient_arrived_date arrive_date,
                                                                               nvl(end_datetime, end_status_time) end_date, technologist,
                                                                               ((nvl(end_datetime, end_status_time)-patient_arrived_date)*24*60) time_minutes
                                                                          from (select [##ColumnPlaceHolder##] s.org_structure_key, s.ordering_organization_key, v.patient_class_key, mo.modality_type_key, o.priority_key, sps.duration,
                                                                                       sps.patient_arrived_date,
                                                                                       pps.end_datetime,
                                                                                       (select min(status_time) status_time
                                                                                          from worklist_status_history h,
                                                                                               configuration c
                                                                                         where h.site_worklist_key = s.site_worklist_key
                                                                                           and h.status_key = c.value
                                                                                           and code = 'ExamDoneStatusKey'          -- Completed
                                                                                          group by h.site_worklist_key) end_status_time,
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
                                                                                           and rownum = 1) technologist
                                                                                  from 
                                                                                       [##TablePlaceHolder##]
                                                                                       sps,
                                                                                       modality mo,
                                                                                       pps,
                                                                                       orders o,
                                                                                       visit v,
                                                                                       site_worklist s
                                                                                 where 
                                                                                   [##RelationPlaceHolder##]
                                                                                   sps.sps_id = s.sps_id
                                                                                   and pps.pps_key = s.pps_key
                                                                                   and pps.modality_key = mo.modality_key
                                                                                   and o.order_key = s.order_key
                                                                                   and v.visit_key = s.visit_key
                                                                                   and sps.patient_arrived_date between 
                                                                                    :{0} AND
                                                                                    :{1}
                                                                                )
                                                                        union all
                                                                        select [##ColumnPlaceHolderOnlyName##] org_structure_key, ordering_organization_key, patient_class_key, modality_type_key, priority_key, duration,
                                                                               arrived_status_time  arrive_date,
                                                                               nvl(end_datetime, end_status_time) end_date, technologist, 
                                                                               ((nvl(end_datetime, end_status_time)-arrived_status_time)*24*60) time_minutes
                                                                          from (select [##ColumnPlaceHolder##] s.org_structure_key, s.ordering_organization_key, v.patient_class_key, mo.modality_type_key, o.priority_key, sps.duration,
                                                                                       sps.patient_arrived_date, h.status_time arrived_status_time,
                                                                                       pps.end_datetime,
                                                                                       (select min(status_time) status_time
                                                                                          from worklist_status_history h,
                                                                                               configuration c
                                                                                         where h.site_worklist_key = s.site_worklist_key
                                                                                           and h.status_key = c.value
                                                                                           and code = 'ExamDoneStatusKey'          -- Completed
                                                                                          group by h.site_worklist_key) end_status_time,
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
                                                                                           and rownum = 1) technologist
                                                                                  from [##TablePlaceHolder##] sps,
                                                                                       modality mo,
                                                                                       pps,
                                                                                       orders o,
                                                                                       visit v,
                                                                                       site_worklist s,
                                                                                       worklist_status_history h,
                                                                                       configuration c
                                                                                 where [##RelationPlaceHolder##] sps.sps_id = s.sps_id
                                                                                   and pps.pps_key = s.pps_key
                                                                                   and pps.modality_key = mo.modality_key
                                                                                   and o.order_key = s.order_key
                                                                                   and v.visit_key = s.visit_key
                                                                                   and sps.patient_arrived_date is null
                                                                                   and h.site_worklist_key = s.site_worklist_key
                                                                                   and h.status_key = c.value
                                                                                   and c.code = 'ArrivedStatusKey'             -- Arrived
                                                                                   and not exists (select 1 from worklist_status_history h2 where h2.site_worklist_key = h.site_worklist_key and h2.status_key = h.status_key and (h2.status_time < h.status_time or (h2.status_time = h.status_time and h2.rowid < h.rowid)))
                                                                                   and h.status_time between 
                                                                                    :{2} AND
                                                                                    :{3}
                                                                                )
                                                                        ) n
                                                                 where n.end_date > n.arrive_date
                                                                   and n.time_minutes <= 8*60 ) m", "FromDateFilter", "ToDateFilter", "FromDateFilter", "ToDateFilter");

            // where conditions are added to a collection so that the query engine can make it dynamic
            mWidgetCompoundSQL.WhereConditions = new  Dictionary<string, string>();
            // The fragments refer to alias m, the derived table that closes the select text, so
            // they can only use columns that m exposes. Rows reach m only when end_date is later
            // than arrive_date. That also drops cases with no end_datetime and no
            // ExamDoneStatusKey history, because the min subquery then returns no row, end_date
            // becomes null, and the comparison fails. time_minutes must also be at most 8*60 =
            // 480, so a 500-minute case is left out of the average. Dictionary.Add throws
            // ArgumentException on a repeated key, so each key here must be distinct.
            mWidgetCompoundSQL.WhereConditions.Add(OrganizationStructureFilter.Identifier, string.Format("M.ORG_STRUCTURE_KEY IN(:{0})", OrganizationStructureFilter.Identifier));
            // Every level of m also carries a technologist value: the resource_id_key of a
            // pps_person_reference row for the case whose reference type has a role listed under
            // configuration code TechnologistRoleKey. When several rows qualify, rownum = 1 takes
            // a single one with no ordering. ordering_organization_key, like org_structure_key,
            // comes from site_worklist s rather than from the orders table.
            mWidgetCompoundSQL.WhereConditions.Add(OrderingOrganizationFilter.Identifier, string.Format("M.ORDERING_ORGANIZATION_KEY IN(:{0})", OrderingOrganizationFilter.Identifier));
            // patient_class_key comes from visit v, joined through s.visit_key. A worklist row
            // whose visit_key matches no visit is dropped by the inner join in both branches,
            // whatever values this filter holds.
            mWidgetCompoundSQL.WhereConditions.Add(PatientClassFilter.Identifier, string.Format("M.PATIENT_CLASS_KEY IN (:{0})", PatientClassFilter.Identifier));
            // modality_type_key comes from modality mo through pps.modality_key, so it reflects
            // the performed step reached via s.pps_key. Worklist rows without a matching pps row
            // never reach m.
            mWidgetCompoundSQL.WhereConditions.Add(ModalityTypeFilter.Identifier, string.Format("M.MODALITY_TYPE_KEY IN(:{0})", ModalityTypeFilter.Identifier));
            // nvl maps a null priority to 0, so orders without a priority are kept when 0 is among
            // the bound values. Those rows all fall into a single GROUP BY M.PRIORITY_KEY group.
            // Their description lookup returns null, because op.priority_key = null never matches.
            mWidgetCompoundSQL.WhereConditions.Add(OrderPriorityFilter.Identifier, string.Format("nvl(M.PRIORITY_KEY,0) IN(:{0})", OrderPriorityFilter.Identifier));

            // group by clause is static and does not change
            mWidgetCompoundSQL.GroupByClause = @"GROUP BY M.PRIORITY_KEY";

            // this is the 'sub query' that allws the user to drill down into the site_worklist_key level
            mWidgetCompoundSQL.DrillDownSelectAndFromClause = string.Format(@"select site_worklist_key 
                                                                      from (select [##ColumnPlaceHolderOnlyName##] site_worklist_key, org_structure_key, ordering_organization_key, patient_class_key, modality_type_key, priority_key, duration, arrive_date, end_date, technologist, time_minutes 
                                                                              from (select [##ColumnPlaceHolderOnlyName##] site_worklist_key, 
                                                                                           org_structure_key, ordering_organization_key, patient_class_key, modality_type_key, priority_key, duration, 
                                                                                           patient_arrived_date arrive_date, 
                                                                                           nvl(end_datetime, end_status_time) end_date, technologist, 
                                                                                           ((nvl(end_datetime, end_status_time)-patient_arrived_date)*24*60) time_minutes 
                                                                                      from (select [##ColumnPlaceHolder##] s.site_worklist_key, 
                                                                                                   s.org_structure_key, s.ordering_organization_key, v.patient_class_key, mo.modality_type_key, o.priority_key, sps.duration, 
                                                                                                   sps.patient_arrived_date, 
                                                                                                   pps.end_datetime, 
                                                                                                   (select min(status_time) status_time 
                                                                                                      from worklist_status_history h, 
                                                                                                           configuration c 
                                                                                                     where h.site_worklist_key = s.site_worklist_key 
                                                                                                       and h.status_key = c.value 
                                                                                                       and code = 'ExamDoneStatusKey'          -- Completed 
                                                                                                      group by h.site_worklist_key) end_status_time, 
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
                                                                                                       and rownum = 1) technologist 
                                                                                              from [##TablePlaceHolder##] sps, 
                                                                                                   modality mo, 
                                                                                                   pps, 
                                                                                                   orders o, 
                                                                                                   visit v, 
                                                                                                   site_worklist s 
                                                                                             where [##RelationPlaceHolder##] sps.sps_id = s.sps_id 
                                                                                               and pps.pps_key = s.pps_key 
                                                                                               and pps.modality_key = mo.modality_key 
                                                                                               and o.order_key = s.order_key 
                                                                                               and v.visit_key = s.visit_key 
                                                                                               and sps.patient_arrived_date between
                                                                                    :{0} AND
                                                                                    :{1}
                                                                                            ) 
                                                                                    union all 
                                                                                    select [##ColumnPlaceHolderOnlyName##] site_worklist_key, 
                                                                                           org_structure_key, ordering_organization_key, patient_class_key, modality_type_key, priority_key, duration, 
                                                                                           arrived_status_time  arrive_date, 
                                                                                           nvl(end_datetime, end_status_time) end_date, technologist, 
                                                                                           ((nvl(end_datetime, end_status_time)-arrived_status_time)*24*60) time_minutes 
                                                                                      from (select [##ColumnPlaceHolder##] s.site_worklist_key, 
                                                                                                   s.org_structure_key, s.ordering_organization_key, v.patient_class_key, mo.modality_type_key, o.priority_key, sps.duration, 
                                                                                                   sps.patient_arrived_date, h.status_time arrived_status_time, 
                                                                                                   pps.end_datetime, 
                                                                                                   (select min(status_time) status_time 
                                                                                                      from worklist_status_history h, 
                                                                                                           configuration c 
                                                                                                     where h.site_worklist_key = s.site_worklist_key 
                                                                                                       and h.status_key = c.value 
                                                                                                       and code = 'ExamDoneStatusKey'          -- Completed 
                                                                                                      group by h.site_worklist_key) end_status_time, 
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
                                                                                                       and rownum = 1) technologist 
                                                                                              from [##TablePlaceHolder##] sps, 
                                                                                                   modality mo, 
                                                                                                   pps, 
                                                                                                   orders o, 
                                                                                                   visit v, 
                                                                                                   site_worklist s, 
                                                                                                   worklist_status_history h, 
                                                                                                   configuration c 
                                                                                             where [##RelationPlaceHolder##] sps.sps_id = s.sps_id 
                                                                                               and pps.pps_key = s.pps_key 
                                                                                               and pps.modality_key = mo.modality_key 
                                                                                               and o.order_key = s.order_key 
                                                                                               and v.visit_key = s.visit_key 
                                                                                               and sps.patient_arrived_date is null 
                                                                                               and h.site_worklist_key = s.site_worklist_key 
                                                                                               and h.status_key = c.value 
                                                                                               and c.code = 'ArrivedStatusKey'             -- Arrived 
                                                                                               and not exists (select 1 from worklist_status_history h2 where h2.site_worklist_key = h.site_worklist_key and h2.status_key = h.status_key and (h2.status_time < h.status_time or (h2.status_time = h.status_time and h2.rowid < h.rowid))) 
                                                                                               and h.status_time between 
                                                                                                :{2} AND
                                                                                                :{3}
                                                                                            ) 
                                                                                    ) n 
                                                                             where n.end_date > n.arrive_date 
                                                                               and n.time_minutes <= 8*60 ) m", "FromDateFilter", "ToDateFilter", "FromDateFilter", "ToDateFilter");

            // DrillDownWhereConditions is added to a collection so that the query engine can make it dynamic (drilldown has the same conditions as above)
				    mWidgetCompoundSQL.DrillDownWhereConditions = new Dictionary<string, string>();
            // The drill-down query above repeats both union branches, but it carries
            // s.site_worklist_key through every level and selects only that column, with no
            // grouping. It therefore lists the individual worklist rows behind the averages, using
            // the same date binds, the same end_date > arrive_date test and the same 480-minute
            // limit. Its alias is also m, so these fragments match WhereConditions exactly and
            // must stay identical; otherwise a drilled-down list would not contain the rows
            // counted in the chart.
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrganizationStructureFilter.Identifier, string.Format("M.ORG_STRUCTURE_KEY IN(:{0})", OrganizationStructureFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderingOrganizationFilter.Identifier, string.Format("M.ORDERING_ORGANIZATION_KEY IN(:{0})", OrderingOrganizationFilter.Identifier));
            // Like the chart fragment, this relies on the inner join to visit, so a filtered
            // drill-down and the chart bar drop the same rows that lack a visit.
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(PatientClassFilter.Identifier, string.Format("M.PATIENT_CLASS_KEY IN (:{0})", PatientClassFilter.Identifier));
            // The modality type comes through pps in the drill-down query too, so both queries
            // filter on the same column source.
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(ModalityTypeFilter.Identifier, string.Format("M.MODALITY_TYPE_KEY IN(:{0})", ModalityTypeFilter.Identifier));
            // Keeps the same nvl mapping as the chart fragment. When 0 is selected in the priority
            // filter, the rows with a null priority that were averaged in the chart are also
            // returned when drilling down.
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderPriorityFilter.Identifier, string.Format("nvl(M.PRIORITY_KEY,0) IN(:{0})", OrderPriorityFilter.Identifier));

        }

        /// <summary>
        /// allows the widget to set the title the way they want
        /// </summary>
        public override string LocationInTree
        {
            get
            {
                // Returns a constant, so every instance reports the same location. The path
                // segments are separated by dots and contain spaces of their own.
                return "Widgets.Turn Around Time.Arrived To Completed.By Order Priority";
            }
        }

        /// <summary>
        /// description displayed when mouse over in dashboard setup
        /// </summary>
        public override string Description
        {
            get
            {
                // Constant text, identical for every instance. It does not change with the filters
                // chosen or with the data returned.
                return "Turn Around Time from Arrived To Completed by Order Priority";
            }
        }

        /// <summary>
        /// Allows the user to change the name without breaking existing dashboards
        /// </summary>
        public override string WidgetName
        {
            get
            {
                // The literal matches the class name but is written out rather than taken from
                // nameof. Renaming the class therefore leaves this value, and anything stored
                // under it, unchanged; only editing the literal itself alters the name the widget
                // reports.
                return "TATArrivedToCompletedByOrderPriority";
            }
        }

        /// <summary>
        /// Letting the base widget know which filter we are grouping by
        /// </summary>
        public override string GroupByRelevantFilter => OrderPriorityFilter.Identifier;
    }
}
