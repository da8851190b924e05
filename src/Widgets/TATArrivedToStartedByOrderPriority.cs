/*
 * Builds the queries for a dashboard column chart of average patient wait, in minutes, from
 * arrival to exam start, with one result row per order priority key. CreateFilters appends the
 * widget's filter entries to FilterData. CreateWidgetSQL fills the shared mWidgetCompoundSQL with
 * an aggregate query, WHERE fragments keyed by the same filter identifiers, a GROUP BY clause, and
 * a drill-down query that returns the site_worklist_key values behind the figures. Arrival is
 * sps.patient_arrived_date or, when that is null, the first Arrived status history time. Start is
 * pps.start_datetime or the first In Progress history time. Only waits above zero and up to 480
 * minutes count.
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
    /// Takes all charting from ColumnDataChartBase and declares no fields; it only overrides the
    /// hooks that supply filters, SQL and metadata. TATArrivedToStartedByOrgStructure carries the
    /// same SQL except for the label lookup, its alias and the grouping column. A change to the
    /// wait-time rules therefore belongs in both classes.
    /// </summary>
    public class TATArrivedToStartedByOrderPriority : ColumnDataChartBase
    {
        /// <summary>
        /// Only chains to the base constructor. The filter list and the SQL are produced by the
        /// overridden CreateFilters and CreateWidgetSQL.
        /// </summary>
        public TATArrivedToStartedByOrderPriority() :base()
        {
        }
       

        /// <summary>
        /// Lists the filters this widget offers and appends the entries that
        /// DashboardHelper.CreateWidgetDataList builds from them to FilterData. The date entry is
        /// the literal "DateFilter", while the others use each filter class's Identifier. The SQL,
        /// however, binds :FromDateFilter and :ToDateFilter rather than :DateFilter. The five
        /// non-date identifiers match the keys of the WHERE fragment dictionaries set in
        /// CreateWidgetSQL one for one.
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
        /// Sets two SQL texts on mWidgetCompoundSQL, an aggregate and a drill-down. Each is a union
        /// all of two branches that must keep the same columns in the same order; the first branch
        /// selects null arrived_status_time so both lists line up. When sps.patient_arrived_date is
        /// null, arrival is the earliest ArrivedStatusKey history row. The not-exists test keeps
        /// one such row per item by taking the lowest rowid among equal times, so no item is
        /// counted twice. string.Format fills only {0}..{3}; the ## tokens pass through unchanged,
        /// and any literal brace added must be doubled or Format throws FormatException.
        /// </summary>
        protected override void CreateWidgetSQL()
        {
            // Averages the wait per priority as sum(time_minutes)/count(0), rounded to one decimal
            // and labelled with the order_priority description; null priority keys form one group
            // whose label is null. Start is pps.start_datetime, else the earliest history time
            // whose status equals the configuration value coded InProgressStatusKey. Date
            // subtraction gives days, so multiplying by 24*60 yields minutes: arrival 09:00 and
            // start 09:45 give 0.03125 days, which is 45 minutes. Rows with no start, a start not
            // after arrival, or a wait over 8*60 = 480 minutes are dropped. An 08:00 arrival
            // started at 17:30 (570 minutes) is excluded.
            mWidgetCompoundSQL.SelectAndFromCaluse = string.Format(@"SELECT 
                                                                (select description from order_priority op where op.priority_key = m.priority_key) description, round(sum(time_minutes)/count(0),1)  time_minutes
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
            // Maps a filter identifier to a condition on the outer alias m, with a bind variable
            // named after that same identifier. The column names are the union's output names, so
            // renaming one in the SQL text breaks its fragment. Dictionary.Add throws
            // ArgumentException on a repeated key, so each identifier can be added only once.
            mWidgetCompoundSQL.WhereConditions.Add(OrganizationStructureFilter.Identifier, string.Format("M.ORG_STRUCTURE_KEY IN(:{0})", OrganizationStructureFilter.Identifier));
            // Ordering organization is read from site_worklist in both union branches, so this
            // condition behaves the same whichever source supplied the arrival time.
            mWidgetCompoundSQL.WhereConditions.Add(OrderingOrganizationFilter.Identifier, string.Format("M.ORDERING_ORGANIZATION_KEY IN(:{0})", OrderingOrganizationFilter.Identifier));
            // Patient class comes from visit through s.visit_key. A null patient_class_key never
            // satisfies IN, so such items drop out whenever this condition is applied.
            mWidgetCompoundSQL.WhereConditions.Add(PatientClassFilter.Identifier, string.Format("M.PATIENT_CLASS_KEY IN (:{0})", PatientClassFilter.Identifier));
            // Modality type is reached through pps.modality_key and the modality table. The comma
            // joins are inner joins, so items with no matching modality row never reach any
            // filter.
            mWidgetCompoundSQL.WhereConditions.Add(ModalityTypeFilter.Identifier, string.Format("M.MODALITY_TYPE_KEY IN(:{0})", ModalityTypeFilter.Identifier));
            // Unlike the other fragments, this one wraps the key in nvl(...,0), so orders with a
            // null priority_key match when 0 is among the bound values. Without it those rows
            // could never pass this filter, even though the chart shows them as a group.
            mWidgetCompoundSQL.WhereConditions.Add(OrderPriorityFilter.Identifier, string.Format("nvl(M.PRIORITY_KEY,0) IN(:{0})", OrderPriorityFilter.Identifier));
            // Groups on the key that the label subquery reads from m. Oracle only accepts that
            // non-aggregate expression because m.priority_key is a grouping column, so changing
            // the grouping means changing the label subquery and GroupByRelevantFilter with it.
            mWidgetCompoundSQL.GroupByClause = "GROUP BY M.PRIORITY_KEY";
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
            // s.site_worklist_key added, then selects only that key, without grouping. It
            // therefore lists the individual worklist items that feed the averages, under the same
            // date, arrival, start and 480-minute rules. These fragments copy the aggregate's
            // dictionary entry for entry; if one side changes alone, the listed items stop
            // matching what the chart counted.
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrganizationStructureFilter.Identifier, string.Format("M.ORG_STRUCTURE_KEY IN(:{0})", OrganizationStructureFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderingOrganizationFilter.Identifier, string.Format("M.ORDERING_ORGANIZATION_KEY IN(:{0})", OrderingOrganizationFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(PatientClassFilter.Identifier, string.Format("M.PATIENT_CLASS_KEY IN (:{0})", PatientClassFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(ModalityTypeFilter.Identifier, string.Format("M.MODALITY_TYPE_KEY IN(:{0})", ModalityTypeFilter.Identifier));
            // Keeps the aggregate's nvl(...,0) mapping, so the null-priority items counted in the
            // chart also appear in the drill-down.
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderPriorityFilter.Identifier, string.Format("nvl(M.PRIORITY_KEY,0) IN(:{0})", OrderPriorityFilter.Identifier));

        }
        /// <summary>
        /// Browsable(false) from System.ComponentModel hides this property from property grids and
        /// designers. WidgetName below lacks the attribute and stays visible.
        /// </summary>
        [Browsable(false)]
        public override string LocationInTree
        {
            // A dot-separated path that matches the organization structure widget's path up to its
            // final segment, which names the grouping.
            get { return @"Widgets.Turn Around Time.Arrived To Started.By Order Priority"; }
        }

        [Browsable(false)]
        public override string Description
        {
            // Describes the interval the SQL measures: from arrival, or the first Arrived status,
            // to start, or the first In Progress status.
            get { return "Turn Around Time from Arrived to Started by Order Priority (Patient wait time)"; }
        }

        public override string WidgetName
        {
            // A literal rather than nameof(...), so renaming the class leaves this value
            // unchanged.
            get { return "TATArrivedToStartedByOrderPriority"; }
        }

        /// <summary>
        /// Returns the identifier of the filter whose column, priority_key, is the GROUP BY column.
        /// Keep the two in step if the grouping changes.
        /// </summary>
        [Browsable(false)]
        public override string GroupByRelevantFilter => OrderPriorityFilter.Identifier;
    }
}
