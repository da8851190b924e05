/*
 * Builds a column chart of the mean patient wait, in minutes, from arrival to exam start, with one
 * column per hour of the day in which patients arrived. CreateFilters registers the filters the
 * widget accepts. CreateWidgetSQL fills mWidgetCompoundSQL with a select-and-from text, one where
 * fragment per filter, a group-by clause, and a drill-down query that returns the
 * site_worklist_key of each counted worklist. The chart text and the drill-down text repeat the
 * same inner row set, so any change to how waits are measured must be made in both strings to keep
 * them in agreement.
 */
using System.Collections.Generic;

using Velneto.RISr2.Lib;
using Velneto.RISr2.r2Dashboard.Filters;

namespace Velneto.RISr2.r2Dashboard.Widgets
{
    /// <summary>
    /// Column chart widget configured entirely through the property and method overrides below.
    /// </summary>
    public class TATArrivedToStartedByPatientArrivedHour : BaseWidgets.ColumnDataChartBase
    {
        /// <summary>
        /// Dot-separated tree path that differs from the by-patient-class widget's path only in its
        /// last segment, so both widgets share the Arrived To Started level.
        /// </summary>
        public override string LocationInTree
        {
            get { return "Widgets.Turn Around Time.Arrived To Started.By Patient Arrived Hour"; }
        }

        /// <summary>
        /// Free-text description whose parenthesised phrase names the arrival-to-start span that
        /// the SQL measures.
        /// </summary>
        public override string Description
        {
            get { return "Turn Around Time from Arrived to Started by Patient Arrived Hour (Patient wait time)"; }
        }

        /// <summary>
        /// Returns the class name exactly as declared.
        /// </summary>
        public override string WidgetName
        {
            get { return "TATArrivedToStartedByPatientArrivedHour"; }
        }

        /// <summary>
        /// Returns an empty string because this chart groups by arrival hour, which is not one of
        /// the filter identifiers registered in CreateFilters. The patient-class widget instead
        /// returns the identifier of the column it groups by.
        /// </summary>
        public override string GroupByRelevantFilter
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// Does no work itself; all the widget's settings come from the overrides in this class.
        /// </summary>
        public TATArrivedToStartedByPatientArrivedHour()
        {
        }

        /// <summary>
        /// Passes a list of filter identifiers to DashboardHelper.CreateWidgetDataList and appends
        /// the resulting widget data to FilterData.
        /// </summary>
        protected override void CreateFilters()
        {
            // The date filter appears as the literal "DateFilter" rather than an Identifier
            // constant and has no where fragment in CreateWidgetSQL, because its range is bound as
            // :FromDateFilter and :ToDateFilter inside the select text itself. Every other entry
            // here has WhereConditions and DrillDownWhereConditions fragments keyed by the same
            // identifier.
            List<string> filters = new List<string>
            {
                "DateFilter",
                OrderingOrganizationFilter.Identifier,
                PatientClassFilter.Identifier,
                OrderPriorityFilter.Identifier,
                ModalityTypeFilter.Identifier,
                OrganizationStructureFilter.Identifier
            };

            // AddRange appends, so any entries already in FilterData stay ahead of these six.
            FilterData.AddRange(DashboardHelper.CreateWidgetDataList(filters));
        }

        /// <summary>
        /// Fills mWidgetCompoundSQL with the chart query and its drill-down query. Each select text
        /// is a string.Format template in which {0} to {3} become FromDateFilter, ToDateFilter,
        /// FromDateFilter and ToDateFilter, so both branches of the union bind the same date range
        /// through the same two names. Any literal brace added to these texts must be doubled, or
        /// string.Format throws a FormatException.
        /// </summary>
        protected override void CreateWidgetSQL()
        {
            // The two union all branches never overlap: the first needs sps.patient_arrived_date
            // inside the range, the second needs it null. The second branch measures from the
            // Arrived entry in worklist_status_history and applies the range to that entry's
            // status_time. The start time is pps.start_datetime, or the earliest InProgress
            // status_time when that is null. Oracle date subtraction yields days, so *24*60 gives
            // minutes: arrival at 09:10 and start at 09:45 differ by 0.0243 days, which is 35
            // minutes.
            mWidgetCompoundSQL.SelectAndFromCaluse =
                                                        string.Format(@" 
                                                                select patient_arrived_hour, round(sum(time_minutes)/count(0),1) time_minutes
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
            // Each fragment names a column of m, the alias that closes the select text, so it
            // narrows rows that have already passed two tests. The first, start_date >
            // arrived_date, also drops rows with no start at all: with no pps.start_datetime and
            // no InProgress history, the scalar subquery returns no row and start_date is null.
            // The second, time_minutes <= 8*60 = 480, removes a 500-minute wait before any filter
            // applies.
            mWidgetCompoundSQL.WhereConditions = new Dictionary<string, string>();
            // Organization structure is read from site_worklist, not from the order or the visit.
            mWidgetCompoundSQL.WhereConditions.Add(OrganizationStructureFilter.Identifier, string.Format(@"M.ORG_STRUCTURE_KEY IN(:{0})", OrganizationStructureFilter.Identifier));
            // Ordering organization is also taken from site_worklist.
            mWidgetCompoundSQL.WhereConditions.Add(OrderingOrganizationFilter.Identifier, string.Format(@"M.ORDERING_ORGANIZATION_KEY IN(:{0})", OrderingOrganizationFilter.Identifier));
            // Patient class comes from the visit joined on s.visit_key.
            mWidgetCompoundSQL.WhereConditions.Add(PatientClassFilter.Identifier, string.Format(@"M.PATIENT_CLASS_KEY IN (:{0})", PatientClassFilter.Identifier));
            // Modality type comes from the modality of the performed step, joined through
            // pps.modality_key.
            mWidgetCompoundSQL.WhereConditions.Add(ModalityTypeFilter.Identifier, string.Format(@"M.MODALITY_TYPE_KEY IN(:{0})", ModalityTypeFilter.Identifier));
            // nvl turns a missing order priority into 0, so an order with no priority is kept only
            // when 0 is among the selected priority values.
            mWidgetCompoundSQL.WhereConditions.Add(OrderPriorityFilter.Identifier, string.Format(@"nvl(M.PRIORITY_KEY,0) IN(:{0})", OrderPriorityFilter.Identifier));
            // The outer select averages each hour as sum divided by count(0). A row reaches it
            // only if start_date > arrived_date held, which is false for nulls, so time_minutes is
            // never null there and the ratio equals the mean: waits of 10, 20 and 25 minutes give
            // 55/3 = 18.33, shown as 18.3. HH24 produces two-digit text from '00' to '23', so
            // ascending order on the first column is chronological, and hours with no qualifying
            // rows get no column.
            mWidgetCompoundSQL.GroupByClause = "GROUP BY M.PATIENT_ARRIVED_HOUR ORDER BY 1 ASC";
            // Repeats the chart's inner query with s.site_worklist_key carried up through every
            // level and selected alone, without grouping, so it returns one key per counted row.
            // In both copies the not exists clause keeps, for each worklist, only the Arrived
            // history row with the smallest status_time, with the lower rowid breaking ties. A
            // worklist marked Arrived twice therefore still yields one row and one wait.
            mWidgetCompoundSQL.DrillDownSelectAndFromClause =
                                                        string.Format(@"select site_worklist_key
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
            // Built as a new dictionary, like WhereConditions, so a repeated call replaces the old
            // entries instead of making Add throw ArgumentException on a duplicate identifier. The
            // five fragments match the chart's, so the drill-down filters the same rows in the
            // same way. The drill-down text has no hour condition of its own.
            mWidgetCompoundSQL.DrillDownWhereConditions = new Dictionary<string, string>();
            // The alias m also closes the drill-down text, so these fragments resolve against the
            // same columns as in the chart.
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrganizationStructureFilter.Identifier, string.Format(@"M.ORG_STRUCTURE_KEY IN(:{0})", OrganizationStructureFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderingOrganizationFilter.Identifier, string.Format(@"M.ORDERING_ORGANIZATION_KEY IN(:{0})", OrderingOrganizationFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(PatientClassFilter.Identifier, string.Format(@"M.PATIENT_CLASS_KEY IN (:{0})", PatientClassFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(ModalityTypeFilter.Identifier, string.Format(@"M.MODALITY_TYPE_KEY IN(:{0})", ModalityTypeFilter.Identifier));
            // Same nvl mapping as the chart, so a filter that includes priority 0 also returns
            // worklists whose order has no priority.
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderPriorityFilter.Identifier, string.Format(@"nvl(M.PRIORITY_KEY,0) IN(:{0})", OrderPriorityFilter.Identifier));
        }
    }
}
