/*
 * Produces the SQL for a dashboard column chart of average patient wait, in minutes, from arrival
 * to exam start, with one result row per organization structure key. CreateFilters appends the
 * widget's filter entries to FilterData. CreateWidgetSQL stores in mWidgetCompoundSQL an aggregate
 * query, WHERE fragments keyed by filter identifier, a GROUP BY on the organization structure key,
 * and a drill-down query that yields site_worklist_key values under the same rules. Apart from the
 * label lookup, its alias and the grouping column, the SQL matches
 * TATArrivedToStartedByOrderPriority, so the two change together.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Velneto.RISr2.r2Dashboard.BaseWidgets;
using Velneto.RISr2.r2Dashboard.Filters;

namespace Velneto.RISr2.r2Dashboard.Widgets
{
    /// <summary>
    /// Declares no fields and overrides only the hooks for filters, SQL and metadata; chart
    /// behaviour comes from ColumnDataChartBase.
    /// </summary>
    public class TATArrivedToStartedByOrgStructure : ColumnDataChartBase
    {
        /// <summary>
        /// Empty body; all configuration is supplied through the overridden members below.
        /// </summary>
        public TATArrivedToStartedByOrgStructure() :base()
        {
        }
       

        /// <summary>
        /// Builds the same filter list as the priority widget: the literal "DateFilter" plus five
        /// filter Identifiers. DashboardHelper.CreateWidgetDataList turns them into widget data,
        /// which is appended to FilterData. OrganizationStructureFilter stays in the list although
        /// its column is also the grouping column, so the chart can be limited to selected
        /// structures through its IN fragment.
        /// </summary>
        protected override void CreateFilters()
        {
            //
            // Create the list of filters
            //
            List<string> filterList = new List<string>
            {
                "DateFilter",
                OrderingOrganizationFilter.Identifier, 
                PatientClassFilter.Identifier, 
                OrderPriorityFilter.Identifier, 
                ModalityTypeFilter.Identifier,
                OrganizationStructureFilter.Identifier
            };

            //
            // Get the filter & order by from the database order registry entries
            //
            FilterData.AddRange(DashboardHelper.CreateWidgetDataList(filterList));
        }

        /// <summary>
        /// Sets both SQL texts and their fragment dictionaries on mWidgetCompoundSQL. The four
        /// format arguments fill :{0}..:{3} with FromDateFilter and ToDateFilter twice, so both
        /// union branches bind the same names. Because between is inclusive, arrivals exactly at
        /// either bound are included. The branches cannot overlap: the first needs
        /// sps.patient_arrived_date in range, the second needs it null and tests the Arrived
        /// history time instead. Each branch must keep the same columns in the same order. The ##
        /// tokens sit in the select lists, the FROM lists and the start of each WHERE, and Format
        /// leaves them untouched.
        /// </summary>
        protected override void CreateWidgetSQL()
        {
            // Labels each group with the org_structure description, aliased name here rather than
            // description as in the priority widget. It averages with sum(time_minutes)/count(0).
            // count(0) counts every row because 0 is never null, and a group always has at least
            // one row, so the division cannot hit zero. A row with neither pps.start_datetime nor
            // an InProgressStatusKey history entry has a null start_date and fails start_date >
            // arrived_date. For example, waits of 30, 45 and 50 minutes average to 41.666...,
            // which shows as 41.7.
            mWidgetCompoundSQL.SelectAndFromCaluse = string.Format(@"SELECT 
                                                                (select description from org_structure oo where oo.org_structure_key = m.org_structure_key) name , round(sum(time_minutes)/count(0),1) time_minutes
                                                                from (select *
                                                                  from (select [##ColumnPlaceHolderOnlyName##] org_structure_key, ordering_organization_key, patient_class_key, modality_type_key, priority_key, duration, patient_arrived_date, null arrived_status_time, start_status_time, scheduled_date,
                                                                               patient_arrived_date arrived_date, to_char(patient_arrived_date,'HH24') patient_arrived_hour, 
                                                                               nvl(start_datetime, start_status_time) start_date,
                                                                               ( ( nvl(start_datetime, start_status_time) - patient_arrived_date )*24*60) time_minutes
                                                                          from (select [##ColumnPlaceHolder##] s.org_structure_key, s.ordering_organization_key, v.patient_class_key, mo.modality_type_key, o.priority_key, sps.duration,
                                                                                       sps.patient_arrived_date, pps.start_datetime, sps.start_datetime scheduled_date,
                                                                                       (select min(status_time) status_time
                                                                                          from worklist_status_history h,
                                                                                               configuration c
                                                                                         where h.site_worklist_key = s.site_worklist_key
                                                                                           and h.status_key = c.value
                                                                                           and code = 'InProgressStatusKey'          -- In Progress (Started)
                                                                                          group by h.site_worklist_key) start_status_time
                                                                                  from [##TablePlaceHolder##] modality mo,
                                                                                       sps,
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
                                                                        select [##ColumnPlaceHolderOnlyName##] org_structure_key, ordering_organization_key, patient_class_key, modality_type_key, priority_key, duration, patient_arrived_date, arrived_status_time, start_status_time, scheduled_date,
                                                                               arrived_status_time arrived_date, to_char(arrived_status_time, 'HH24') patient_arrived_hour,
                                                                               nvl(start_datetime, start_status_time) start_date,
                                                                               ( ( nvl(start_datetime, start_status_time) - arrived_status_time )*24*60) time_minutes
                                                                          from (select [##ColumnPlaceHolder##] s.org_structure_key, s.ordering_organization_key, v.patient_class_key, mo.modality_type_key, o.priority_key, sps.duration,
                                                                                       sps.patient_arrived_date, pps.start_datetime, sps.start_datetime scheduled_date,
                                                                                       (select min(status_time)
                                                                                          from worklist_status_history h,
                                                                                               configuration c
                                                                                         where h.site_worklist_key = s.site_worklist_key
                                                                                           and h.status_key = c.value
                                                                                           and code = 'InProgressStatusKey'          -- In Progress (Started)
                                                                                          group by h.site_worklist_key) start_status_time,
                                                                                       h.status_time arrived_status_time
                                                                                  from [##TablePlaceHolder##] modality mo,
                                                                                       sps,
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
                                                                 where n.start_date > n.arrived_date
                                                                   and n.time_minutes <= 8*60 ) m", "FromDateFilter", "ToDateFilter", "FromDateFilter", "ToDateFilter");

            //
            // Create the associated "where" conditions
            //
            mWidgetCompoundSQL.WhereConditions = new Dictionary<string, string>();
            // Tests s.org_structure_key, the same column the GROUP BY uses, so when this filter is
            // set only the chosen structures appear as groups. No nvl is applied. Items with a
            // null org_structure_key drop out whenever this filter is applied; without the filter
            // they form one group whose name is null.
            mWidgetCompoundSQL.WhereConditions.Add(OrganizationStructureFilter.Identifier, string.Format("M.ORG_STRUCTURE_KEY IN(:{0})", OrganizationStructureFilter.Identifier));
            // Like every fragment here, this refers to alias M, which Oracle resolves to the
            // lowercase m of the SELECT text because unquoted names are case-insensitive. Its bind
            // variable carries the filter's own identifier as its name.
            mWidgetCompoundSQL.WhereConditions.Add(OrderingOrganizationFilter.Identifier, string.Format("M.ORDERING_ORGANIZATION_KEY IN(:{0})", OrderingOrganizationFilter.Identifier));
            // Patient class is read from visit through s.visit_key, and a null patient_class_key
            // never satisfies IN.
            mWidgetCompoundSQL.WhereConditions.Add(PatientClassFilter.Identifier, string.Format("M.PATIENT_CLASS_KEY IN (:{0})", PatientClassFilter.Identifier));
            // Modality type comes from the modality row joined through pps.modality_key. The inner
            // join has already removed items without such a row before this condition applies.
            mWidgetCompoundSQL.WhereConditions.Add(ModalityTypeFilter.Identifier, string.Format("M.MODALITY_TYPE_KEY IN(:{0})", ModalityTypeFilter.Identifier));
            // nvl maps a missing priority to 0, so including 0 in the priority filter keeps orders
            // with no priority. None of the other fragments has such a mapping.
            mWidgetCompoundSQL.WhereConditions.Add(OrderPriorityFilter.Identifier, string.Format("nvl(M.PRIORITY_KEY,0) IN(:{0})", OrderPriorityFilter.Identifier));
            // Groups on the key the label subquery reads from m, which Oracle requires for that
            // non-aggregate select expression. GroupByRelevantFilter below names the matching
            // filter.
            mWidgetCompoundSQL.GroupByClause = "GROUP BY M.ORG_STRUCTURE_KEY";
            //
            // Create the drill-down select and from clause. Set any parameter required for executing the drill down
            //
            mWidgetCompoundSQL.DrillDownSelectAndFromClause = string.Format(@"select site_worklist_key
                                                                      from (select *
                                                                              from (select [##ColumnPlaceHolderOnlyName##] site_worklist_key, org_structure_key, ordering_organization_key, patient_class_key, modality_type_key, priority_key, duration, patient_arrived_date, null arrived_status_time, start_status_time, scheduled_date,
                                                                                           patient_arrived_date arrived_date, to_char(patient_arrived_date,'HH24') patient_arrived_hour, 
                                                                                           nvl(start_datetime, start_status_time) start_date,
                                                                                           ( ( nvl(start_datetime, start_status_time) - patient_arrived_date )*24*60) time_minutes
                                                                                      from (select [##ColumnPlaceHolder##] s.site_worklist_key,
                                                                                                   s.org_structure_key, s.ordering_organization_key, v.patient_class_key, mo.modality_type_key, o.priority_key, sps.duration,
                                                                                                   sps.patient_arrived_date, pps.start_datetime, sps.start_datetime scheduled_date,
                                                                                                   (select min(status_time) status_time
                                                                                                      from worklist_status_history h,
                                                                                                           configuration c
                                                                                                     where h.site_worklist_key = s.site_worklist_key
                                                                                                       and h.status_key = c.value
                                                                                                       and code = 'InProgressStatusKey'          -- In Progress (Started)
                                                                                                      group by h.site_worklist_key) start_status_time
                                                                                              from [##TablePlaceHolder##] modality mo,
                                                                                                   sps,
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
                                                                                    select [##ColumnPlaceHolderOnlyName##] site_worklist_key, org_structure_key, ordering_organization_key, patient_class_key, modality_type_key, priority_key, duration, patient_arrived_date, arrived_status_time, start_status_time, scheduled_date,
                                                                                           arrived_status_time arrived_date, to_char(arrived_status_time, 'HH24') patient_arrived_hour,
                                                                                           nvl(start_datetime, start_status_time) start_date,
                                                                                           ( ( nvl(start_datetime, start_status_time) - arrived_status_time )*24*60) time_minutes
                                                                                      from (select [##ColumnPlaceHolder##] s.site_worklist_key,
                                                                                                   s.org_structure_key, s.ordering_organization_key, v.patient_class_key, mo.modality_type_key, o.priority_key, sps.duration,
                                                                                                   sps.patient_arrived_date, pps.start_datetime, sps.start_datetime scheduled_date,
                                                                                                   (select min(status_time)
                                                                                                      from worklist_status_history h,
                                                                                                           configuration c
                                                                                                     where h.site_worklist_key = s.site_worklist_key
                                                                                                       and h.status_key = c.value
                                                                                                       and code = 'InProgressStatusKey'          -- In Progress (Started)
                                                                                                      group by h.site_worklist_key) start_status_time,
                                                                                                   h.status_time arrived_status_time
                                                                                              from [##TablePlaceHolder##] modality mo,
                                                                                                   sps,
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
                                                                             where n.start_date > n.arrived_date
                                                                               and n.time_minutes <= 8*60 ) m", "FromDateFilter", "ToDateFilter", "FromDateFilter", "ToDateFilter");
            //
            // Create the associated "where" conditions
            //
            mWidgetCompoundSQL.DrillDownWhereConditions = new Dictionary<string, string>();
            // The drill-down text above repeats the aggregate's inner query with
            // s.site_worklist_key added, selecting only that key and without grouping. Its second
            // branch keeps only the earliest Arrived history row per item, taking the lowest rowid
            // on equal times, so each item is listed once rather than once per Arrived entry.
            // These fragments copy the aggregate's dictionary entry for entry, so the listed items
            // match what the chart averaged only while both sides stay identical.
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrganizationStructureFilter.Identifier, string.Format("M.ORG_STRUCTURE_KEY IN(:{0})", OrganizationStructureFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderingOrganizationFilter.Identifier, string.Format("M.ORDERING_ORGANIZATION_KEY IN(:{0})", OrderingOrganizationFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(PatientClassFilter.Identifier, string.Format("M.PATIENT_CLASS_KEY IN (:{0})", PatientClassFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(ModalityTypeFilter.Identifier, string.Format("M.MODALITY_TYPE_KEY IN(:{0})", ModalityTypeFilter.Identifier));
            // Uses the same nvl mapping as the aggregate, so the drill-down lists the
            // null-priority items the chart counted.
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderPriorityFilter.Identifier, string.Format("nvl(M.PRIORITY_KEY,0) IN(:{0})", OrderPriorityFilter.Identifier));

        }
        /// <summary>
        /// Browsable(false) from System.ComponentModel keeps this property out of property grids
        /// and designers. WidgetName lacks it.
        /// </summary>
        [Browsable(false)]
        public override string LocationInTree
        {
            // Shares every segment but the last with the priority widget's path; the last segment
            // names this widget's grouping.
            get { return @"Widgets.Turn Around Time.Arrived To Started.By Organization Structure"; }
        }

        [Browsable(false)]
        public override string Description
        {
            // Describes the interval the SQL measures, from arrival, or the first Arrived status,
            // to start, or the first In Progress status.
            get { return "Turn Around Time from Arrived to Started by Organization Structure (Patient wait time)"; }
        }

        public override string WidgetName
        {
            // A hard-coded copy of the class name, so a class rename does not change it.
            get { return "TATArrivedToStartedByOrgStructure"; }
        }

        /// <summary>
        /// Returns the identifier of the filter whose column, org_structure_key, is the one in the
        /// GROUP BY clause. The two have to change together.
        /// </summary>
        [Browsable(false)]
        public override string GroupByRelevantFilter => OrganizationStructureFilter.Identifier;
    }
}
