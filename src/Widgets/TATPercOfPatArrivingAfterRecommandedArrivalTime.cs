/*
 * Computes a single radial gauge value: the percentage of worklist rows whose patient arrived less
 * than a set number of minutes before the scheduled start. It also builds a drill-down query that
 * lists the worklist rows behind that value. CreateFilters offers a date range plus patient class,
 * priority, modality type and organization structure filters. CreateWidgetSQL fills
 * mWidgetCompoundSQL with both queries and their WHERE fragments. The arrival time comes from the
 * step's own arrived date, or, when that is empty, from the earliest arrival entry in the worklist
 * status history.
 */
using Velneto.RISr2.r2Dashboard.BaseWidgets;
using Velneto.RISr2.r2Dashboard.Filters;
using System.Collections.Generic;
using System.Linq;

namespace Velneto.RISr2.r2Dashboard.Widgets
{
    /// <summary>
    /// Unlike the column-chart widgets, this RadialGaugeWithValue subclass sets neither a grouping
    /// column nor a grouping filter.
    /// </summary>
    public class TATPercOfPatArrivingAfterRecommandedArrivalTime : RadialGaugeWithValue
    {
        public TATPercOfPatArrivingAfterRecommandedArrivalTime()
            : base()
        {

        }

        protected override void CreateFilters()
        {
            // No ordering-organization identifier is listed, and neither fragment dictionary below
            // has an entry for one. The four non-date identifiers here are exactly their keys.
            List<string> lstSelectedFilters = new List<string>() 
            { 
                DateFilter.Identifier,
                PatientClassFilter.Identifier, 
                OrderPriorityFilter.Identifier,                
                ModalityTypeFilter.Identifier, 
                OrganizationStructureFilter.Identifier 
            };

            // AddRange appends, leaving entries already in FilterData in place.
            FilterData.AddRange(DashboardHelper.CreateWidgetDataList(lstSelectedFilters));
        }

        /// <summary>
        /// Fills mWidgetCompoundSQL with a gauge select and a drill-down select built over the same
        /// union; keep the inner text of both identical so the drill-down lists the rows the
        /// percentage counts. Each string takes four format arguments, which are the from and to
        /// bind names twice. {0},{1} range the first branch on sps.patient_arrived_date, and
        /// {2},{3} range the second branch on the history status_time. In both, the n filter
        /// scheduled_date+8/24 &gt; arrived_date adds a third of a day, so for a 10:00 start an
        /// arrival at 17:59 stays and one at 18:00 is dropped.
        /// </summary>
        protected override void CreateWidgetSQL()
        {
            // The percentage counts the arrivals later than patient_arrive_minutes_before minutes
            // ahead of the scheduled start, among the rows that the drill-down lists.
            mWidgetCompoundSQL.SelectAndFromCaluse = string.Format(@"select nvl( round(((sum(case when time_minutes_early < patient_arrive_minutes_before then 1 else 0 end) / count(0))*100),1) ,0) percent_late
                                                                          from (select *
                                                                                  from (select [##ColumnPlaceHolderOnlyName##] site_worklist_key, org_structure_key, ordering_organization_key, patient_class_key, modality_type_key, priority_key, scheduled_date,
                                                                                               patient_arrived_date arrived_date,
                                                                                               ( ( scheduled_date - nvl(queue_time,patient_arrived_date) )*24*60) time_minutes_early,
                                                                                               patient_arrive_minutes_before
                                                                                          from (select [##ColumnPlaceHolder##] s.site_worklist_key,
                                                                                                       s.org_structure_key, s.ordering_organization_key, v.patient_class_key, mo.modality_type_key, o.priority_key,
                                                                                                       sps.patient_arrived_date, sps.start_datetime scheduled_date, null queue_time, 5 patient_arrive_minutes_before  -- TEMP
                                                                                                  from [##TablePlaceHolder##] modality mo,
                                                                                                       sps,
                                                                                                       sps_code sc,
                                                                                                       orders o,
                                                                                                       visit v,
                                                                                                       site_worklist s
                                                                                                 where [##RelationPlaceHolder##] sps.sps_id = s.sps_id
                                                                                                   and sps.sps_code_key = sc.sps_code_key
                                                                                                   and sps.modality_key = mo.modality_key
                                                                                                   and o.order_key = s.order_key
                                                                                                   and v.visit_key = s.visit_key
                                                                                                   and sps.patient_arrived_date between 
                                                                                                    :{0} AND
                                                                                                    :{1}
                                                                                                )
                                                                                        union all
                                                                                        select [##ColumnPlaceHolderOnlyName##] site_worklist_key, org_structure_key, ordering_organization_key, patient_class_key, modality_type_key, priority_key, scheduled_date,
                                                                                               arrived_status_time arrived_date,
                                                                                               ( ( scheduled_date - arrived_status_time )*24*60) time_minutes_early,
                                                                                               patient_arrive_minutes_before
                                                                                          from (select [##ColumnPlaceHolder##] s.site_worklist_key,
                                                                                                       s.org_structure_key, s.ordering_organization_key, v.patient_class_key, mo.modality_type_key, o.priority_key,
                                                                                                       h.status_time arrived_status_time, sps.start_datetime scheduled_date, null queue_time, 5 patient_arrive_minutes_before  -- TEMP
                                                                                                  from [##TablePlaceHolder##] modality mo,
                                                                                                       sps,
                                                                                                       sps_code sc,
                                                                                                       orders o,
                                                                                                       visit v,
                                                                                                       site_worklist s,
                                                                                                       worklist_status_history h,
                                                                                                       configuration c
                                                                                                 where [##RelationPlaceHolder##] sps.sps_id = s.sps_id
                                                                                                   and sps.sps_code_key = sc.sps_code_key
                                                                                                   and sps.modality_key = mo.modality_key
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
                                                                                 where n.scheduled_date+8/24 > n.arrived_date
                                                                                ) m", DashboardHelper.FromDateFilter, DashboardHelper.ToDateFilter, DashboardHelper.FromDateFilter, DashboardHelper.ToDateFilter
                                                    );

            // A new dictionary is built on each call, so repeated calls don't fail on duplicate
            // keys in Add. Each fragment filters the outer alias M, whose columns come from the
            // projections of both union branches. A branch that stops selecting org_structure_key,
            // patient_class_key, modality_type_key or priority_key would leave the matching
            // fragment naming a missing column. Each value list binds to a variable named after
            // its filter identifier.
            mWidgetCompoundSQL.WhereConditions = new Dictionary<string, string>();
            // DateFilter has no fragment because its range is already written into both branches
            // as bind variables.
            this.mWidgetCompoundSQL.WhereConditions.Add(OrganizationStructureFilter.Identifier, string.Format("M.ORG_STRUCTURE_KEY IN(:{0})", OrganizationStructureFilter.Identifier));
            this.mWidgetCompoundSQL.WhereConditions.Add(PatientClassFilter.Identifier, string.Format("M.PATIENT_CLASS_KEY IN (:{0})", PatientClassFilter.Identifier));
            this.mWidgetCompoundSQL.WhereConditions.Add(ModalityTypeFilter.Identifier, string.Format("M.MODALITY_TYPE_KEY IN(:{0})", ModalityTypeFilter.Identifier));
            // nvl turns a null priority into 0, so those rows match only when 0 is among the
            // selected priorities.
            this.mWidgetCompoundSQL.WhereConditions.Add(OrderPriorityFilter.Identifier, string.Format("nvl(M.PRIORITY_KEY,0) IN(:{0})", OrderPriorityFilter.Identifier));

            // With an empty GROUP BY, the outer sum and count run over all filtered rows together,
            // so the gauge select returns one percent_late row.
            this.WidgetCompoundSQL.GroupByClause = "";

            // Lists each site_worklist_key of m, late or not, since the late test exists only in
            // the gauge's CASE. The first branch selects queue_time as null, so nvl falls back to
            // patient_arrived_date. The second branch takes only rows with patient_arrived_date
            // null, so no worklist row appears in both branches. It uses the history entry whose
            // status_key equals the configuration value coded 'ArrivedStatusKey', and its not
            // exists keeps only the earliest such entry per worklist, with ties broken by lowest
            // rowid. The sps_code join adds no columns but drops steps without a matching code
            // row.
            mWidgetCompoundSQL.DrillDownSelectAndFromClause = string.Format(@"select site_worklist_key
                                                                          from (select *
                                                                                  from (select [##ColumnPlaceHolderOnlyName##] site_worklist_key, org_structure_key, ordering_organization_key, patient_class_key, modality_type_key, priority_key, scheduled_date,
                                                                                               patient_arrived_date arrived_date,
                                                                                               ( ( scheduled_date - nvl(queue_time,patient_arrived_date) )*24*60) time_minutes_early,
                                                                                               patient_arrive_minutes_before
                                                                                          from (select [##ColumnPlaceHolder##] s.site_worklist_key,
                                                                                                       s.org_structure_key, s.ordering_organization_key, v.patient_class_key, mo.modality_type_key, o.priority_key,
                                                                                                       sps.patient_arrived_date, sps.start_datetime scheduled_date, null queue_time, 5 patient_arrive_minutes_before  -- TEMP
                                                                                                  from [##TablePlaceHolder##] modality mo,
                                                                                                       sps,
                                                                                                       sps_code sc,
                                                                                                       orders o,
                                                                                                       visit v,
                                                                                                       site_worklist s
                                                                                                 where [##RelationPlaceHolder##] sps.sps_id = s.sps_id
                                                                                                   and sps.sps_code_key = sc.sps_code_key
                                                                                                   and sps.modality_key = mo.modality_key
                                                                                                   and o.order_key = s.order_key
                                                                                                   and v.visit_key = s.visit_key
                                                                                                   and sps.patient_arrived_date between 
                                                                                                    :{0} AND
                                                                                                    :{1}
                                                                                                )
                                                                                        union all
                                                                                        select [##ColumnPlaceHolderOnlyName##] site_worklist_key, org_structure_key, ordering_organization_key, patient_class_key, modality_type_key, priority_key, scheduled_date,
                                                                                               arrived_status_time arrived_date,
                                                                                               ( ( scheduled_date - arrived_status_time )*24*60) time_minutes_early,
                                                                                               patient_arrive_minutes_before
                                                                                          from (select [##ColumnPlaceHolder##] s.site_worklist_key,
                                                                                                       s.org_structure_key, s.ordering_organization_key, v.patient_class_key, mo.modality_type_key, o.priority_key,
                                                                                                       h.status_time arrived_status_time, sps.start_datetime scheduled_date, null queue_time, 5 patient_arrive_minutes_before  -- TEMP
                                                                                                  from [##TablePlaceHolder##] modality mo,
                                                                                                       sps,
                                                                                                       sps_code sc,
                                                                                                       orders o,
                                                                                                       visit v,
                                                                                                       site_worklist s,
                                                                                                       worklist_status_history h,
                                                                                                       configuration c
                                                                                                 where [##RelationPlaceHolder##] sps.sps_id = s.sps_id
                                                                                                   and sps.sps_code_key = sc.sps_code_key
                                                                                                   and sps.modality_key = mo.modality_key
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
                                                                                 where n.scheduled_date+8/24 > n.arrived_date
                                                                                ) m", DashboardHelper.FromDateFilter, DashboardHelper.ToDateFilter, DashboardHelper.FromDateFilter, DashboardHelper.ToDateFilter
                                                    );


            // Mirrors WhereConditions, so the listed worklist keys follow the same patient class,
            // modality type, priority and organization structure selection as the gauge value.
            mWidgetCompoundSQL.DrillDownWhereConditions = new Dictionary<string, string>();
            this.mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrganizationStructureFilter.Identifier, string.Format("M.ORG_STRUCTURE_KEY IN(:{0})", OrganizationStructureFilter.Identifier));
            this.mWidgetCompoundSQL.DrillDownWhereConditions.Add(PatientClassFilter.Identifier, string.Format("M.PATIENT_CLASS_KEY IN (:{0})", PatientClassFilter.Identifier));
            this.mWidgetCompoundSQL.DrillDownWhereConditions.Add(ModalityTypeFilter.Identifier, string.Format("M.MODALITY_TYPE_KEY IN(:{0})", ModalityTypeFilter.Identifier));
            this.mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderPriorityFilter.Identifier, string.Format("nvl(M.PRIORITY_KEY,0) IN(:{0})", OrderPriorityFilter.Identifier));
        }
        public override string Description
        {
            get
            {
                return @"Percentage of patients arriving after recommended arrival time.";
            }
        }

        public override string WidgetName
        {
            get
            {
                return "TATPercOfPatArrivingAfterRecommendedArrivalTime";
            }
        }

        public override string LocationInTree
        {
            get
            {
                return @"Widgets.Quality.Gauges.% of patients arriving after recommended arrival time";
            }
        }

        /// <summary>
        /// Returns an empty string because the query has no grouping column. The column-chart
        /// widgets instead return the filter that matches their GROUP BY key.
        /// </summary>
        public override string GroupByRelevantFilter
        {
            get { return string.Empty; }
        }
    }
}
