/*
 * Builds a column chart of the mean patient wait, in minutes, between arrival and exam start, with
 * one column per patient class labelled by that class's description. CreateFilters registers the
 * accepted filters. CreateWidgetSQL fills mWidgetCompoundSQL with the chart query, one where
 * fragment per filter, the grouping, and a drill-down query returning the site_worklist_key of
 * each counted worklist. The inner row set is the same as in the by-arrival-hour widget; only the
 * outer select and the grouping differ, so a change to the wait rules belongs in all four select
 * texts.
 */
using System.Collections.Generic;

using Velneto.RISr2.Lib;
using Velneto.RISr2.r2Dashboard.Filters;

namespace Velneto.RISr2.r2Dashboard.Widgets
{
    /// <summary>
    /// Column chart widget configured only through the overrides below. It differs from
    /// TATArrivedToStartedByPatientArrivedHour in its outer select, its grouping and
    /// GroupByRelevantFilter.
    /// </summary>
    public class TATArrivedToStartedByPatientClass : BaseWidgets.ColumnDataChartBase
    {
        /// <summary>
        /// Only the last segment of this dot-separated path differs from the by-hour widget's path.
        /// </summary>
        public override string LocationInTree
        {
            get { return "Widgets.Turn Around Time.Arrived To Started.By Patient Class"; }
        }

        /// <summary>
        /// Description text whose parenthesised phrase names the same arrival-to-start span as the
        /// by-hour widget.
        /// </summary>
        public override string Description
        {
            get { return "Turn Around Time from Arrived to Started by Patient Class (Patient wait time)"; }
        }

        /// <summary>
        /// Returns the class name exactly as declared.
        /// </summary>
        public override string WidgetName
        {
            get { return "TATArrivedToStartedByPatientClass"; }
        }

        /// <summary>
        /// Returns the patient class filter's identifier, the filter whose where fragment tests
        /// M.PATIENT_CLASS_KEY, which is also the column the chart groups by.
        /// </summary>
        public override string GroupByRelevantFilter
        {
            get { return PatientClassFilter.Identifier; }
        }

        /// <summary>
        /// Holds no logic; the overrides in this class carry all settings.
        /// </summary>
        public TATArrivedToStartedByPatientClass()
        {
        }

        /// <summary>
        /// Converts the identifier list through DashboardHelper.CreateWidgetDataList and appends
        /// the resulting entries to FilterData.
        /// </summary>
        protected override void CreateFilters()
        {
            // Same six filters as the by-hour widget. "DateFilter" is a literal with no where
            // fragment, because its range enters the select text as :FromDateFilter and
            // :ToDateFilter. Each Identifier entry has a fragment under the same key in both
            // dictionaries that CreateWidgetSQL builds.
            List<string> filters = new List<string>
            {
                "DateFilter",
                OrderingOrganizationFilter.Identifier,
                PatientClassFilter.Identifier,
                OrderPriorityFilter.Identifier,
                ModalityTypeFilter.Identifier,
                OrganizationStructureFilter.Identifier
            };

            // AddRange appends, so earlier entries in FilterData are kept.
            FilterData.AddRange(DashboardHelper.CreateWidgetDataList(filters));

        }

        /// <summary>
        /// Assigns the chart select, its where fragments and its grouping, then the drill-down
        /// select and its fragments. The select texts are string.Format templates in which {0} and
        /// {2} become FromDateFilter and {1} and {3} become ToDateFilter, so the arrival-date
        /// branch and the status-history branch bind the same range. A literal brace in the SQL
        /// would need doubling, or formatting throws FormatException.
        /// </summary>
        protected override void CreateWidgetSQL()
        {
            // The class label comes from a scalar subquery on patient_class keyed by
            // m.patient_class_key; it is valid beside the aggregate only because that key is the
            // grouping column. The first union branch covers worklists whose
            // sps.patient_arrived_date is in range, and the second covers those whose date is
            // null, measured from the Arrived status_time. Start is pps.start_datetime, else the
            // earliest InProgress status_time. The difference in days times 24*60 gives minutes,
            // so 0.5 days becomes 720 minutes, which the 480-minute cap then excludes.
            mWidgetCompoundSQL.SelectAndFromCaluse = string.Format(@"SELECT 
                                                                (select description from patient_class pc where pc.patient_class_key = m.patient_class_key) class, round(sum(time_minutes)/count(0),1)  time_minutes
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
            // A new dictionary is created so that repeating the call does not make Add throw
            // ArgumentException. Fragments refer to m, the outermost derived table, whose rows
            // already satisfy start_date > arrived_date and time_minutes <= 480. The first test is
            // false for any null, so rows with no start time at all drop out.
            mWidgetCompoundSQL.WhereConditions = new Dictionary<string, string>();
            // Organization structure, and the ordering organization on the next line, are both
            // columns of site_worklist rather than of the order or visit.
            mWidgetCompoundSQL.WhereConditions.Add(OrganizationStructureFilter.Identifier, string.Format(@"M.ORG_STRUCTURE_KEY IN(:{0})", OrganizationStructureFilter.Identifier));
            mWidgetCompoundSQL.WhereConditions.Add(OrderingOrganizationFilter.Identifier, string.Format(@"M.ORDERING_ORGANIZATION_KEY IN(:{0})", OrderingOrganizationFilter.Identifier));
            // Patient class is the visit's. Because this is also the grouping column, selecting a
            // single class yields a single column.
            mWidgetCompoundSQL.WhereConditions.Add(PatientClassFilter.Identifier, string.Format(@"M.PATIENT_CLASS_KEY IN (:{0})", PatientClassFilter.Identifier));
            // Modality type is that of the performed step's modality, joined through
            // pps.modality_key.
            mWidgetCompoundSQL.WhereConditions.Add(ModalityTypeFilter.Identifier, string.Format(@"M.MODALITY_TYPE_KEY IN(:{0})", ModalityTypeFilter.Identifier));
            // A null order priority counts as 0, so such orders pass only when 0 is among the
            // selected priorities.
            mWidgetCompoundSQL.WhereConditions.Add(OrderPriorityFilter.Identifier, string.Format(@"nvl(M.PRIORITY_KEY,0) IN(:{0})", OrderPriorityFilter.Identifier));
            // Grouping by key rather than description keeps two classes with the same description
            // as separate columns, and worklists whose visit has no class form one group with a
            // null label. Each group's value is round(sum/count(0),1), which is the mean because
            // time_minutes is non-null in every row reaching m: waits of 30, 45 and 50 give 125/3
            // = 41.67, shown as 41.7. No ORDER BY is set, so the query does not fix the column
            // order.
            mWidgetCompoundSQL.GroupByClause = "GROUP BY M.PATIENT_CLASS_KEY";
            // Same inner query with s.site_worklist_key carried through every level, selected
            // alone and ungrouped, giving one key per counted row. In the second branch the not
            // exists clause picks, per worklist, the Arrived history row with the lowest
            // status_time, with rowid breaking ties, so repeated Arrived entries add no duplicate
            // rows. The correlated InProgress subquery groups a single worklist, so it returns one
            // row or none, and none means a null start_status_time.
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
            // Built fresh like WhereConditions and filled with the same five fragments, so the
            // drill-down and the chart filter the same rows. The drill-down text has no patient
            // class condition apart from the optional filter fragment.
            mWidgetCompoundSQL.DrillDownWhereConditions = new Dictionary<string, string>();
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrganizationStructureFilter.Identifier, string.Format(@"M.ORG_STRUCTURE_KEY IN(:{0})", OrganizationStructureFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderingOrganizationFilter.Identifier, string.Format(@"M.ORDERING_ORGANIZATION_KEY IN(:{0})", OrderingOrganizationFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(PatientClassFilter.Identifier, string.Format(@"M.PATIENT_CLASS_KEY IN (:{0})", PatientClassFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(ModalityTypeFilter.Identifier, string.Format(@"M.MODALITY_TYPE_KEY IN(:{0})", ModalityTypeFilter.Identifier));
            // The priority test mirrors the chart's nvl mapping of a missing priority to 0.
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderPriorityFilter.Identifier, string.Format(@"nvl(M.PRIORITY_KEY,0) IN(:{0})", OrderPriorityFilter.Identifier));
        }
    }
}
