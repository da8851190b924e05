/*
 * Builds a dashboard column-chart widget that reports, for each ordering organization, the mean
 * minutes from patient arrival to exam start. CreateFilters registers the filters the widget
 * offers. CreateWidgetSQL sets the inherited mWidgetCompoundSQL to an Oracle aggregate query,
 * where fragments keyed by filter identifier, a group-by on the ordering organization key, and a
 * drill-down query returning site_worklist_key values. Arrival comes from
 * sps.patient_arrived_date, or, when that is null, from the first Arrived status history entry.
 * Only starts later than arrival and no more than 480 minutes after it count.
 */
using System;
using System.Collections.Generic;
using Velneto.RISr2.r2Dashboard.Filters;

namespace Velneto.RISr2.r2Dashboard.Widgets
{
    /// <summary>
    /// One bar per ordering organization. Apart from the two protected overrides, the class only
    /// overrides four read-only properties. It declares no fields and writes only to the inherited
    /// FilterData and mWidgetCompoundSQL.
    /// </summary>
    public class TATArrivedToStartedByOrderingOrganization : Velneto.RISr2.r2Dashboard.BaseWidgets.ColumnDataChartBase
    {
        #region constructors and destructors
        /// <summary>
        /// Does no work; the widget is configured entirely by the protected overrides.
        /// </summary>
        public TATArrivedToStartedByOrderingOrganization()
        {

        }
        #endregion constructors and destructors

        #region protected functions
        /// <summary>
        /// Turns the filter keys into descriptors with DashboardHelper.CreateWidgetDataList and
        /// adds them to the inherited FilterData.
        /// </summary>
        protected override void CreateFilters()
        {
            // Only the date key lacks a where fragment; the date range is bound inside the inner
            // SQL through the from/to names. The five identifiers after it each have a fragment
            // with the same key below. A new filter here has no effect on the shown SQL without a
            // fragment under its identifier in both WhereConditions and DrillDownWhereConditions.
            List<string> filterList = new List<string> { DashboardHelper.FilterKeys.DateFilter,
                                                         Filters.OrderingOrganizationFilter.Identifier,
                                                         Filters.PatientClassFilter.Identifier,
                                                         Filters.OrderPriorityFilter.Identifier,
                                                         Filters.ModalityTypeFilter.Identifier,
                                                         Filters.OrganizationStructureFilter.Identifier };

            // All keys are handed to the helper together, and its output is added in a single
            // AddRange.
            this.FilterData.AddRange(DashboardHelper.CreateWidgetDataList(filterList));
        }

        /// <summary>
        /// Oracle subtracts dates in days, so time_minutes is the difference times 24*60. An
        /// arrival at 14:20 and a start at 15:05 differ by 0.03125 days, which is 45 minutes. The
        /// start is pps.start_datetime if set, otherwise the minimum history time whose status
        /// equals the InProgressStatusKey configuration value. That subquery returns no row, so
        /// null, when there is none. string.Format does not touch the [##...##] markers, because
        /// they contain no braces.
        /// </summary>
        protected override void CreateWidgetSQL()
        {
            #region SelectAndFromClause
            // {0}/{2} become the from-date key and {1}/{3} the to-date key, so both union branches
            // use the same pair of bind names. Any literal brace added to this text must be
            // doubled, since string.Format parses braces. The two branches cannot overlap: the
            // first needs sps.patient_arrived_date inside the range, the second needs it null. The
            // first selects null arrived_status_time so both sides keep the same columns. The
            // outer select returns the organization name and the rounded average, e.g. waits 20
            // and 35 give 55/2 = 27.5.
            this.mWidgetCompoundSQL.SelectAndFromCaluse = string.Format(@"SELECT 
                                                                (select name from ordering_organization oo where oo.ordering_organization_key = m.ordering_organization_key) name, round(sum(time_minutes)/count(0),1)  time_minutes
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
                                                                   and n.time_minutes <= 8*60 ) m", new object[]{DashboardHelper.FilterKeys.FromDateFilter,
                                                                                                DashboardHelper.FilterKeys.ToDateFilter,
                                                                                                DashboardHelper.FilterKeys.FromDateFilter,
                                                                                                DashboardHelper.FilterKeys.ToDateFilter});
            #endregion

            #region WhereClause
            // Each fragment filters the outer alias M, which Oracle resolves to the closing m
            // alias because unquoted names are case-insensitive. Every fragment uses its filter
            // identifier as the bind name. Dictionary.Add throws if an identifier is added twice.
            this.mWidgetCompoundSQL.WhereConditions = new Dictionary<string, string>();

            // org_structure_key is taken from site_worklist and passed up unchanged through the
            // select * layers.
            this.mWidgetCompoundSQL.WhereConditions.Add(OrganizationStructureFilter.Identifier, string.Format("M.ORG_STRUCTURE_KEY IN(:{0})", OrganizationStructureFilter.Identifier));
            // Ordering organization is also the grouping key, so selecting organizations here
            // limits which bars can appear.
            this.mWidgetCompoundSQL.WhereConditions.Add(OrderingOrganizationFilter.Identifier, string.Format("M.ORDERING_ORGANIZATION_KEY IN(:{0})", OrderingOrganizationFilter.Identifier));
            // patient_class_key comes from the visit joined on s.visit_key.
            this.mWidgetCompoundSQL.WhereConditions.Add(PatientClassFilter.Identifier, string.Format("M.PATIENT_CLASS_KEY IN (:{0})", PatientClassFilter.Identifier));
            // modality_type_key comes from the modality row reached through pps.modality_key.
            this.mWidgetCompoundSQL.WhereConditions.Add(ModalityTypeFilter.Identifier, string.Format("M.MODALITY_TYPE_KEY IN(:{0})", ModalityTypeFilter.Identifier));
            // A null priority_key is turned into 0 by nvl, so items without a priority pass only
            // when 0 is one of the chosen values.
            this.mWidgetCompoundSQL.WhereConditions.Add(OrderPriorityFilter.Identifier, string.Format("nvl(M.PRIORITY_KEY,0) IN(:{0})", OrderPriorityFilter.Identifier));
            #endregion

            #region GroupByClause
            // Grouping is on the key, so two organizations with the same name give two bars with
            // the same label. Only rows passing start_date > arrived_date and time_minutes <= 480
            // reach a group, so count(0) is at least 1 and time_minutes is never null in the sum.
            // Items with no start at all, a start at or before arrival, or a wait such as 481
            // minutes are dropped.
            this.mWidgetCompoundSQL.GroupByClause = @"GROUP BY M.ORDERING_ORGANIZATION_KEY";
            #endregion

            #region DrillDownSelectAndFromClause
            // This is the aggregate query again, returning s.site_worklist_key, carried through
            // both branches, instead of the average, with the same bind names. The not exists test
            // in the second branch leaves one Arrived history row per worklist item: the earliest
            // by status_time, and on equal times the one with the lower rowid. Arrived rows at
            // 07:50 and 08:05 keep only 07:50. Keeping this text in step with the aggregate SQL
            // makes the drill-down list the same rows that were averaged.
            this.mWidgetCompoundSQL.DrillDownSelectAndFromClause = string.Format(@"select site_worklist_key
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
                                                                               and n.time_minutes <= 8*60 ) m", new object[]{DashboardHelper.FilterKeys.FromDateFilter,
                                                                                                DashboardHelper.FilterKeys.ToDateFilter,
                                                                                                DashboardHelper.FilterKeys.FromDateFilter,
                                                                                                DashboardHelper.FilterKeys.ToDateFilter});            
            #endregion

            #region DrillDownWhereClause
            // A separate dictionary with the same fragments as WhereConditions. The drill-down
            // text also ends in the alias m, so M resolves to it here as well.
            this.mWidgetCompoundSQL.DrillDownWhereConditions = new Dictionary<string, string>();

            // Keys and bind names match the aggregate fragments, so one selected value narrows
            // both queries in the same way.
            this.mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrganizationStructureFilter.Identifier, string.Format("M.ORG_STRUCTURE_KEY IN(:{0})", OrganizationStructureFilter.Identifier));
            this.mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderingOrganizationFilter.Identifier, string.Format("M.ORDERING_ORGANIZATION_KEY IN(:{0})", OrderingOrganizationFilter.Identifier));
            this.mWidgetCompoundSQL.DrillDownWhereConditions.Add(PatientClassFilter.Identifier, string.Format("M.PATIENT_CLASS_KEY IN (:{0})", PatientClassFilter.Identifier));
            this.mWidgetCompoundSQL.DrillDownWhereConditions.Add(ModalityTypeFilter.Identifier, string.Format("M.MODALITY_TYPE_KEY IN(:{0})", ModalityTypeFilter.Identifier));
            // The same nvl rule applies: a missing priority counts as 0.
            this.mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderPriorityFilter.Identifier, string.Format("nvl(M.PRIORITY_KEY,0) IN(:{0})", OrderPriorityFilter.Identifier));
            #endregion
        }
        #endregion protected functions

        #region public properties
        /// <summary>
        /// Dot-separated path of labels, ending in this widget's grouping.
        /// </summary>
        public override string LocationInTree => @"Widgets.Turn Around Time.Arrived To Started.By Ordering Organization";

        /// <summary>
        /// Names the measured interval as patient wait time.
        /// </summary>
        public override string Description => "Turn Around Time from Arrived to Started by Ordering Organization (Patient wait time)";

        /// <summary>
        /// A literal string, left unchanged by a class rename unless edited as well.
        /// </summary>
        public override string WidgetName => "TATArrivedToStartedByOrderingOrganization";

        /// <summary>
        /// Names OrderingOrganizationFilter, whose column matches GROUP BY
        /// M.ORDERING_ORGANIZATION_KEY.
        /// </summary>
        public override string GroupByRelevantFilter => Filters.OrderingOrganizationFilter.Identifier;
        #endregion public properties
    }
}
