/*
 * Builds the data for a column chart of the average minutes from patient arrival to exam
 * completion for each ordering organization, and for the list of worklist items shown when a
 * column is clicked. CreateFilters adds the global filters that can narrow the chart to the
 * inherited FilterData list. CreateWidgetSQL writes Oracle SQL text into the inherited
 * mWidgetCompoundSQL object: a select-and-from clause, one where fragment per filter, a group-by
 * clause, and a matching drill-down clause with its own where fragments. The overridden properties
 * give the widget's tree path, description, name and the filter that matches the chart's grouping
 * column.
 */
using Velneto.RISr2.r2Dashboard.BaseWidgets;
using Velneto.RISr2.r2Dashboard.Filters;
using Velneto.RISr2.Lib.Dashboard;
using System.Collections.Generic;

namespace Velneto.RISr2.r2Dashboard.Widgets
{
    /// <summary>
    /// Column chart widget whose bars are ordering organizations and whose values are average
    /// arrival-to-completion times in minutes, rounded to one decimal place.
    /// </summary>
    public class TATArrivedToCompletedByOrderingOrganization : ColumnDataChartBase
    {
        /// <summary>
        /// The constructor is empty, so all setup happens in the overrides below.
        /// </summary>
        public TATArrivedToCompletedByOrderingOrganization()
        {

        }

        /// <summary>
        /// Lists the filters this widget responds to, by identifier, and appends their widget data
        /// to FilterData. The list should match the keys of the where dictionaries in
        /// CreateWidgetSQL. The date filter is the one exception: it has no dictionary entry
        /// because its range is applied inside the SQL text itself.
        /// </summary>
        protected override void CreateFilters()
        {
            // The date filter is named by a literal string while every other entry uses its filter
            // class's Identifier constant, so renaming that filter's identifier would not update
            // this entry. The order of the list is the order passed to
            // DashboardHelper.CreateWidgetDataList.
            List<string> widgetFilters = new List<string> {"DateFilter", 
                                                        OrderingOrganizationFilter.Identifier, 
                                                        PatientClassFilter.Identifier,
                                                        OrderPriorityFilter.Identifier, 
                                                        ModalityTypeFilter.Identifier,
                                                        OrganizationStructureFilter.Identifier };
            // AddRange appends to FilterData and does not replace it, so entries already in
            // FilterData stay, and calling this method twice would add the same filters twice.
            FilterData.AddRange(DashboardHelper.CreateWidgetDataList(widgetFilters));
        }

        /// <summary>
        /// Two row sources are joined with union all. The first takes rows whose
        /// sps.patient_arrived_date lies in the date range and uses it as the arrival time. The
        /// second takes rows whose patient_arrived_date is null and uses the earliest Arrived
        /// status in worklist_status_history, filtering on that status time. The completion time is
        /// pps.end_datetime, or, when that is null, the earliest status_time of the status
        /// configured under ExamDoneStatusKey. For example, with arrival at 08:00 and completion at
        /// 09:30, Oracle date subtraction gives 0.0625 days, and times 24 times 60 that is 90
        /// minutes.
        /// </summary>
        protected override void CreateWidgetSQL()
        {
            //------------[This is the Select and From Clause of the Main query]----------------
            mWidgetCompoundSQL.SelectAndFromCaluse = string.Format(@"SELECT 
                                                                (select name from ordering_organization oo where oo.ordering_organization_key = m.ordering_organization_key) name, round(sum(time_minutes)/count(0),1)  time_minutes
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
            //--------------[ End of Select and From Clause]--------------

            //-------------[where conditions for Main Chart query]--------
            // Widget where clause : key is the Identifier for the Global filter used in the where clause
            mWidgetCompoundSQL.WhereConditions = new System.Collections.Generic.Dictionary<string, string>();
            // The rows are kept only if end_date is later than arrive_date, which also drops rows
            // with no completion time because a null comparison is not true, and only if
            // time_minutes is at most 8*60, that is 480 minutes. The outer expression
            // sum(time_minutes)/count(0) is the plain mean per group: rows of 90, 45 and 30
            // minutes give 165/3 = 55.0. The organization name comes from a scalar subquery on
            // ordering_organization. string.Format fills {0} to {3}, so the text contains
            // :FromDateFilter and :ToDateFilter twice each, once for each union branch.
            mWidgetCompoundSQL.WhereConditions.Add(OrganizationStructureFilter.Identifier, string.Format("M.ORG_STRUCTURE_KEY IN(:{0})", OrganizationStructureFilter.Identifier));            
            // Each dictionary entry pairs a filter identifier with a SQL fragment on alias M, the
            // outermost derived table, and the bind parameter has the same name as the identifier.
            // The column a fragment names must therefore be selected by the inner query that is
            // aliased m, which is why org_structure_key and the other key columns are carried up
            // through every level. Dictionary.Add throws if two filters share an identifier.
            mWidgetCompoundSQL.WhereConditions.Add(OrderingOrganizationFilter.Identifier, string.Format("M.ORDERING_ORGANIZATION_KEY IN(:{0})", OrderingOrganizationFilter.Identifier));
            // The bind parameter sits inside IN(...), so the value bound to :PatientClassFilter
            // identifier is compared against M.PATIENT_CLASS_KEY as a list of keys.
            mWidgetCompoundSQL.WhereConditions.Add(PatientClassFilter.Identifier, string.Format("M.PATIENT_CLASS_KEY IN (:{0})", PatientClassFilter.Identifier));
            // The modality type key comes from the modality joined through pps.modality_key, not
            // from the order, so the filter matches the modality on which the exam was performed.
            mWidgetCompoundSQL.WhereConditions.Add(ModalityTypeFilter.Identifier, string.Format("M.MODALITY_TYPE_KEY IN(:{0})", ModalityTypeFilter.Identifier));
            // Orders with a null priority_key become 0 through nvl, so a priority filter that
            // includes 0 matches them. Without nvl they could never match any IN list.
            mWidgetCompoundSQL.WhereConditions.Add(OrderPriorityFilter.Identifier, string.Format("nvl(M.PRIORITY_KEY,0) IN(:{0})", OrderPriorityFilter.Identifier));
            
            //------------Group By ----------------------
            // Defines the Groupby condition for the main chart query
            mWidgetCompoundSQL.GroupByClause = "GROUP BY M.ORDERING_ORGANIZATION_KEY";

            //--------[Select and from clause for the Drill down query ]--------
            // Drill down query is a seperate query which gets the list of worklist items which satisfy the selection criteria when user clicks
            // on chart element. The first element of the result set must be "site_worklist_key"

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
            // The drill-down clause repeats the main query's structure but also carries
            // site_worklist_key at every level and selects only that column, with no averaging or
            // grouping. The same date binds, the same 480-minute limit and the same
            // end-after-arrival test apply, so the listed items are the rows that make up the
            // chart value. A change to either the main clause or this one needs the same change in
            // the other. The dictionary is recreated on each call, which replaces any earlier
            // entries.
            mWidgetCompoundSQL.DrillDownWhereConditions = new System.Collections.Generic.Dictionary<string, string>();
            // These fragments are the same text as the main WhereConditions entries, keyed by the
            // same identifiers, so the filters narrow the drill-down list exactly as they narrow
            // the chart.
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrganizationStructureFilter.Identifier, string.Format("M.ORG_STRUCTURE_KEY IN(:{0})", OrganizationStructureFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderingOrganizationFilter.Identifier, string.Format("M.ORDERING_ORGANIZATION_KEY IN(:{0})", OrderingOrganizationFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(PatientClassFilter.Identifier, string.Format("M.PATIENT_CLASS_KEY IN (:{0})", PatientClassFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(ModalityTypeFilter.Identifier, string.Format("M.MODALITY_TYPE_KEY IN(:{0})", ModalityTypeFilter.Identifier));
            // The nvl default of 0 is repeated here so that drill-down rows with a null priority
            // behave as they do in the chart.
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderPriorityFilter.Identifier, string.Format("nvl(M.PRIORITY_KEY,0) IN(:{0})", OrderPriorityFilter.Identifier));
            //--------------[ End of Drill Down query select and from clause]--------------
        }

        #region Overriden properties

        /// <summary>
        /// Tree path for the widget, with each level separated by a dot.
        /// </summary>
        public override string LocationInTree
        {
            get
            {
                // Levels are split on '.', so a level name that contains a dot would add an extra
                // level.
                return "Widgets.Turn Around Time.Arrived To Completed.By Ordering Organization";
            }
        }

        /// <summary>
        /// Human-readable text describing what the chart measures.
        /// </summary>
        public override string Description
        {
            get
            {
                return "Turn Around Time from Arrived To Completed by Organization";
            }
        }

        /// <summary>
        /// Widget name derived from the class name.
        /// </summary>
        public override string WidgetName
        {
            get
            {
                // nameof keeps this string equal to the class name, so renaming the class changes
                // the widget name too.
                return nameof(TATArrivedToCompletedByOrderingOrganization);
            }
        }

        /// <summary>
        /// Names the filter that corresponds to the chart's grouping column.
        /// </summary>
        public override string GroupByRelevantFilter
        {
            // Returns OrderingOrganizationFilter.Identifier because the main query is grouped by
            // M.ORDERING_ORGANIZATION_KEY, the column that this filter's where fragment also
            // restricts.
            get => OrderingOrganizationFilter.Identifier;
        }

        #endregion

    }
}
