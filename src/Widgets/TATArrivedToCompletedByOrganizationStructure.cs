/*
 * Builds a column-chart widget that shows, for each organization structure, the average number of
 * minutes from a patient's arrival to exam completion. CreateFilters registers the filters the
 * widget offers. CreateWidgetSQL fills mWidgetCompoundSQL with four things: the aggregate query,
 * WHERE fragments keyed by filter identifier, a GROUP BY, and a drill-down query that lists the
 * site_worklist_key values behind each bar. Both queries bind the same FromDateFilter and
 * ToDateFilter names, and every filter fragment refers to the outer derived table by alias M. The
 * two queries repeat the same inner SQL as separate text, so a change to one has to be copied to
 * the other or the drill-down rows stop matching the chart.
 */
using Velneto.RISr2.Lib;
using Velneto.RISr2.Lib.Dashboard;
using Velneto.RISr2.r2Dashboard.Filters;
using Velneto.RISr2.r2Dashboard.BaseWidgets;
using System.Collections.Generic;

namespace Velneto.RISr2.r2Dashboard.Widgets
{
    /// <summary>
    /// Inherits its chart behaviour from ColumnDataChartBase and supplies only the filter list, the
    /// SQL pieces and the descriptive properties. It holds no fields of its own; everything it sets
    /// up goes into the inherited FilterData and mWidgetCompoundSQL.
    /// </summary>
    public class TATArrivedToCompletedByOrganizationStructure : ColumnDataChartBase
    {
        #region IDashboardWidget
        /// <summary>
        /// Does no work. Filters and SQL are set up in the overridden CreateFilters and
        /// CreateWidgetSQL, not in the constructor.
        /// </summary>
        public TATArrivedToCompletedByOrganizationStructure() { }

        /// <summary>
        /// Builds a list of filter identifiers and appends the widget data created for them to the
        /// inherited FilterData. It uses AddRange, so it appends rather than replaces, and anything
        /// already in FilterData stays.
        /// </summary>
        protected override void CreateFilters()
        {
            // "DateFilter" is written as a plain literal and has no entry in WhereConditions,
            // because the date range reaches the SQL only through the :FromDateFilter and
            // :ToDateFilter bind variables inside the inner selects. Each of the other five
            // identifiers has a WHERE fragment under the same key in both WhereConditions and
            // DrillDownWhereConditions. Adding a filter here without its fragment, or the reverse,
            // leaves the two out of step.
            List<string> lstRequestedFilterIdentifiers = new List<string>() {"DateFilter", OrderingOrganizationFilter.Identifier,
                                                                                                    PatientClassFilter.Identifier,
                                                                                                    OrderPriorityFilter.Identifier,
                                                                                                    ModalityTypeFilter.Identifier,
                                                                                                    OrganizationStructureFilter.Identifier};
            // DashboardHelper.CreateWidgetDataList receives the identifiers in the order listed
            // above, and its result is added to FilterData in one call.
            FilterData.AddRange(DashboardHelper.CreateWidgetDataList(lstRequestedFilterIdentifiers));
        }

        /// <summary>
        /// Fills the inherited mWidgetCompoundSQL with the chart query in parts: a SELECT/FROM
        /// text, WHERE fragments keyed by filter identifier, a GROUP BY clause, and the drill-down
        /// equivalents. In both queries the Arrived branch joins worklist_status_history. Its NOT
        /// EXISTS keeps only the entry that has no earlier status_time for the same worklist and
        /// status, with ties broken by the lower rowid. As a result, a worklist that reached
        /// Arrived several times contributes one row instead of one per history entry.
        /// </summary>
        protected override void CreateWidgetSQL()
        {
            // The innermost selects join the scheduled step (sps) to site_worklist, pps, modality,
            // orders and visit. A UNION ALL combines two branches. The first covers exams whose
            // sps.patient_arrived_date is set and falls within the date range. The second covers
            // exams with no patient_arrived_date whose first Arrived history entry falls within
            // the range. Each branch takes pps.end_datetime as the end, or else the earliest
            // ExamDone status time. Table n keeps rows that end after they arrive and last at most
            // 8*60 = 480 minutes. Alias m then feeds the per-org_structure_key average and the
            // description lookup that becomes name.
            mWidgetCompoundSQL.SelectAndFromCaluse =
                                                    string.Format(@"SELECT 
                                                                (select description from org_structure oo where oo.org_structure_key = m.org_structure_key) name , round(sum(time_minutes)/count(0),1) time_minutes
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
                                                                   and n.time_minutes <= 8*60 ) m", new object[] { "FromDateFilter", "ToDateFilter", 
                                                                                                                   "FromDateFilter", "ToDateFilter" });

            // string.Format replaces {0} through {3} with the filter names, giving
            // ":FromDateFilter AND :ToDateFilter" in both branches, so both branches share the
            // same two bind variables. The bracketed ## tokens contain no braces and pass through
            // unchanged. Any literal brace added to the SQL text must be doubled, or string.Format
            // throws a FormatException. Date subtraction yields days, hence the *24*60: an arrival
            // at 08:00 and completion at 09:30 differ by 0.0625 days, which is 90 minutes. Rows of
            // 90, 45 and 30 minutes average to 165/3 = 55.0 after rounding to one place.
            mWidgetCompoundSQL.WhereConditions = new Dictionary<string, string>();
            // Each fragment is keyed by the identifier registered in CreateFilters and filters the
            // outer derived table m, which carries these key columns up from the innermost select.
            // The IN(:identifier) form gives the bind variable the filter identifier as its name.
            // The condition applies to rows before the GROUP BY, so it decides which exams enter
            // each average.
            mWidgetCompoundSQL.WhereConditions.Add(OrganizationStructureFilter.Identifier, "M.ORG_STRUCTURE_KEY IN(:" + OrganizationStructureFilter.Identifier + ")");
            // ordering_organization_key is taken from site_worklist (s.ordering_organization_key),
            // not from the orders row, so this filter acts on the worklist's ordering
            // organization.
            mWidgetCompoundSQL.WhereConditions.Add(OrderingOrganizationFilter.Identifier, "M.ORDERING_ORGANIZATION_KEY IN(:" + OrderingOrganizationFilter.Identifier + ")");
            // patient_class_key comes from the visit row joined on s.visit_key, so this filter
            // selects by the class recorded on the exam's visit.
            mWidgetCompoundSQL.WhereConditions.Add(PatientClassFilter.Identifier, "M.PATIENT_CLASS_KEY IN (:" + PatientClassFilter.Identifier + ")");            
            // modality_type_key comes from the modality joined through pps.modality_key, so this
            // filter selects by the modality of the performed step.
            mWidgetCompoundSQL.WhereConditions.Add(ModalityTypeFilter.Identifier, "M.MODALITY_TYPE_KEY IN(:" + ModalityTypeFilter.Identifier + ")");
            // nvl maps a missing priority to 0, so choosing the value 0 in the priority filter
            // selects orders that have no priority_key. Without nvl those rows could never match,
            // because NULL IN (...) is never true.
            mWidgetCompoundSQL.WhereConditions.Add(OrderPriorityFilter.Identifier, "nvl(M.PRIORITY_KEY,0) IN(:" + OrderPriorityFilter.Identifier + ")");

            //set group by
            mWidgetCompoundSQL.GroupByClause = "GROUP BY M.ORG_STRUCTURE_KEY";

            // Repeats the chart query's inner SQL, but carries s.site_worklist_key up through
            // every layer and returns only that key, without aggregation. Rows with neither
            // pps.end_datetime nor an ExamDone status get a null end_date, because the grouped
            // end_status_time subquery yields no row. The test end_date > arrive_date is then not
            // true, so those rows drop out of both queries. Any change to the arrival branches,
            // the end-time rule, the 480-minute cap or the date binds in SelectAndFromCaluse must
            // be made here too.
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
                                                                               and n.time_minutes <= 8*60 ) m", new object[] { "FromDateFilter", "ToDateFilter",
                                                                                                                "FromDateFilter", "ToDateFilter" });

            // Same five fragments as WhereConditions, applied to the drill-down's outer table m.
            // Both queries also compute a technologist column from pps_person_reference, limited
            // by rownum = 1 to a single resource_id_key, because a scalar subquery returning more
            // than one row raises an error. None of these fragments refer to that column.
            mWidgetCompoundSQL.DrillDownWhereConditions = new Dictionary<string, string>();
            // Same text as the chart's organization structure condition. Keeping the two identical
            // keeps drill-down rows within the same organization structures the chart averaged.
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrganizationStructureFilter.Identifier, "M.ORG_STRUCTURE_KEY IN(:" + OrganizationStructureFilter.Identifier + ")");
            // Same fragment as the chart's ordering organization condition, on the column carried
            // up from site_worklist.
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderingOrganizationFilter.Identifier, "M.ORDERING_ORGANIZATION_KEY IN(:" + OrderingOrganizationFilter.Identifier + ")");
            // Same fragment as the chart's patient class condition, on the key carried up from
            // visit.
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(PatientClassFilter.Identifier, "M.PATIENT_CLASS_KEY IN (:" + PatientClassFilter.Identifier + ")");
            // Same fragment as the chart's modality type condition, on the key carried up from the
            // performed step's modality.
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(ModalityTypeFilter.Identifier, "M.MODALITY_TYPE_KEY IN(:" + ModalityTypeFilter.Identifier + ")");
            // Keeps the chart's nvl(...,0) mapping, so a priority filter of 0 selects the same
            // orders without a priority in both queries.
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderPriorityFilter.Identifier, "nvl(M.PRIORITY_KEY,0) IN(:" + OrderPriorityFilter.Identifier + ")");
        }
        //End Set Widget Compound SQL
        public override string LocationInTree { get { return "Widgets.Turn Around Time.Arrived To Completed.By Organization Structure"; } }
        /// <summary>
        /// Display text only; like LocationInTree above it, a fixed string that has no effect on
        /// the SQL.
        /// </summary>
        public override string Description { get { return "Turn Around Time from Arrived To Completed by Organization Structure"; } }
        /// <summary>
        /// A literal that repeats the class name, so renaming the class does not change it.
        /// </summary>
        public override string WidgetName { get { return "TATArrivedToCompletedByOrganizationStructure"; } }
        /// <summary>
        /// Returns the organization structure filter's identifier, the same filter whose column,
        /// M.ORG_STRUCTURE_KEY, the GROUP BY clause groups on. Changing the grouping column without
        /// changing this would leave it pointing at a different filter.
        /// </summary>
        public override string GroupByRelevantFilter { get { return OrganizationStructureFilter.Identifier; } }

        #endregion
    }
}
