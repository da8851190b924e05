/*
 * Builds a dashboard column-chart widget that reports, for each modality type, the mean number of
 * minutes between a patient's arrival and the start of the exam. CreateFilters registers the
 * filters the widget offers. CreateWidgetSQL fills the inherited mWidgetCompoundSQL with an Oracle
 * query split into a select/from text, per-filter where fragments and a group-by, plus a
 * drill-down variant that returns the matching site_worklist_key values. Both queries take the
 * arrival time from sps.patient_arrived_date, or, when that is null, from the earliest Arrived
 * status history row. They keep only waits above zero and at most 480 minutes.
 */
using System;
using System.Collections.Generic;
using Velneto.RISr2.r2Dashboard.Filters;

namespace Velneto.RISr2.r2Dashboard.Widgets
{
    /// <summary>
    /// One bar per modality type. Apart from the two protected overrides, the class only overrides
    /// four read-only properties that describe the widget. It declares no fields and writes only to
    /// the inherited FilterData and mWidgetCompoundSQL.
    /// </summary>
    public class TATArrivedToStartedByModalityType : Velneto.RISr2.r2Dashboard.BaseWidgets.ColumnDataChartBase
    {
        #region constructors and destructors
        /// <summary>
        /// Does no work; all configuration happens in the protected overrides below.
        /// </summary>
        public TATArrivedToStartedByModalityType()
        {

        }
        #endregion constructors and destructors

        #region protected functions
        /// <summary>
        /// Builds one descriptor per filter key through DashboardHelper.CreateWidgetDataList and
        /// adds them to the inherited FilterData.
        /// </summary>
        protected override void CreateFilters()
        {
            // The date filter key has no fragment in the where dictionaries below; the date range
            // reaches the query only through the from/to bind names written into the inner SQL.
            // Each of the other five identifiers matches one fragment key. A filter added to this
            // list narrows nothing in the shown SQL unless a fragment keyed by its identifier is
            // also added to both WhereConditions and DrillDownWhereConditions.
            List<string> filterList = new List<string> { DashboardHelper.FilterKeys.DateFilter,
                                                         Filters.OrderingOrganizationFilter.Identifier,
                                                         Filters.PatientClassFilter.Identifier,
                                                         Filters.OrderPriorityFilter.Identifier,
                                                         Filters.ModalityTypeFilter.Identifier,
                                                         Filters.OrganizationStructureFilter.Identifier };

            // The whole key list goes to the helper in one call, and its result is added in one
            // AddRange.
            this.FilterData.AddRange(DashboardHelper.CreateWidgetDataList(filterList));
        }

        /// <summary>
        /// Oracle date subtraction yields days, so the inner time_minutes multiplies by 24*60. An
        /// arrival at 09:00 and a start at 09:45 differ by 0.03125 days, which is 45 minutes. The
        /// start time is pps.start_datetime when present, otherwise the earliest history time whose
        /// status equals the InProgressStatusKey configuration value. That scalar subquery yields
        /// null when no such row exists. The [##...##] markers mean nothing to string.Format, which
        /// acts only on brace pairs, so they stay in the stored text exactly as written.
        /// </summary>
        protected override void CreateWidgetSQL()
        {
            #region SelectAndFromClause
            // string.Format turns {0} and {2} into the from-date key and {1} and {3} into the
            // to-date key, so both branches share one from and one to bind name. Because
            // string.Format reads braces, any literal { or } added to this SQL must be doubled.
            // The outer select averages time_minutes per group as sum over count(0), rounded to
            // one decimal. Waits of 30, 45 and 50 give 125/3 = 41.67, returned as 41.7, next to
            // the description looked up for the group's modality_type_key.
            this.mWidgetCompoundSQL.SelectAndFromCaluse = string.Format(@"SELECT 
                                                                (select description from modality_type mt where mt.modality_type_key = m.modality_type_key) descr, round(sum(time_minutes)/count(0),1)  time_minutes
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
            // Each entry maps a filter identifier to a condition on the outer alias M. Unquoted
            // Oracle identifiers are case-insensitive, so M refers to the m alias that closes the
            // select/from text. The bind name in each fragment is the filter identifier itself.
            // Dictionary.Add throws on a repeated key, so each filter can hold only one fragment.
            this.mWidgetCompoundSQL.WhereConditions = new Dictionary<string, string>();

            // org_structure_key and ordering_organization_key come from site_worklist; patient
            // class, modality type and priority come from visit, modality and orders. The select *
            // layers pass all of them through to m.
            this.mWidgetCompoundSQL.WhereConditions.Add(OrganizationStructureFilter.Identifier, string.Format("M.ORG_STRUCTURE_KEY IN(:{0})", OrganizationStructureFilter.Identifier));
            // Matches on the key, not the organization's name, so the bind values must be
            // ordering_organization_key values.
            this.mWidgetCompoundSQL.WhereConditions.Add(OrderingOrganizationFilter.Identifier, string.Format("M.ORDERING_ORGANIZATION_KEY IN(:{0})", OrderingOrganizationFilter.Identifier));
            // The space before the parenthesis makes no difference to the SQL; it matches like the
            // other IN fragments.
            this.mWidgetCompoundSQL.WhereConditions.Add(PatientClassFilter.Identifier, string.Format("M.PATIENT_CLASS_KEY IN (:{0})", PatientClassFilter.Identifier));
            // Modality type is also the grouping key, so this filter decides which bars can appear
            // at all.
            this.mWidgetCompoundSQL.WhereConditions.Add(ModalityTypeFilter.Identifier, string.Format("M.MODALITY_TYPE_KEY IN(:{0})", ModalityTypeFilter.Identifier));
            // nvl maps a null priority_key to 0. Worklist items without a priority are kept when 0
            // is among the selected values and dropped otherwise.
            this.mWidgetCompoundSQL.WhereConditions.Add(OrderPriorityFilter.Identifier, string.Format("nvl(M.PRIORITY_KEY,0) IN(:{0})", OrderPriorityFilter.Identifier));
            #endregion

            #region GroupByClause
            // Groups by the key, not the description, so two modality types with the same
            // description show as two bars with the same label. Only rows that passed the inner
            // start_date > arrived_date test and the 480-minute cap reach a group. So count(0) is
            // never zero and every summed time_minutes is non-null. A 500-minute wait, a start
            // equal to the arrival, or an item with no start time at all is left out entirely.
            this.mWidgetCompoundSQL.GroupByClause = @"GROUP BY M.MODALITY_TYPE_KEY";
            #endregion

            #region DrillDownSelectAndFromClause
            // The drill-down text repeats the aggregate query, but carries s.site_worklist_key
            // through both branches and returns it in place of the average, with the same four
            // bind names. In the second branch, the not exists test keeps only the earliest
            // Arrived history row per worklist item. With Arrived rows at 08:10 and 08:25, the
            // 08:25 row finds an earlier h2 and is dropped; two rows both at 08:10 are split by
            // rowid, keeping the lower. A change to the aggregate SQL needs the same change here,
            // or the drill-down rows stop matching the averaged ones.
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
            // A separate dictionary holding the same fragments as WhereConditions. The drill-down
            // text also ends in the alias m, so the M-based fragments resolve the same way there.
            this.mWidgetCompoundSQL.DrillDownWhereConditions = new Dictionary<string, string>();

            // Each drill-down fragment must keep the same key and bind name as its aggregate
            // counterpart, so one filter value narrows both queries alike.
            this.mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrganizationStructureFilter.Identifier, string.Format("M.ORG_STRUCTURE_KEY IN(:{0})", OrganizationStructureFilter.Identifier));
            this.mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderingOrganizationFilter.Identifier, string.Format("M.ORDERING_ORGANIZATION_KEY IN(:{0})", OrderingOrganizationFilter.Identifier));
            this.mWidgetCompoundSQL.DrillDownWhereConditions.Add(PatientClassFilter.Identifier, string.Format("M.PATIENT_CLASS_KEY IN (:{0})", PatientClassFilter.Identifier));
            this.mWidgetCompoundSQL.DrillDownWhereConditions.Add(ModalityTypeFilter.Identifier, string.Format("M.MODALITY_TYPE_KEY IN(:{0})", ModalityTypeFilter.Identifier));
            // As in the aggregate fragments, a null priority matches the value 0.
            this.mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderPriorityFilter.Identifier, string.Format("nvl(M.PRIORITY_KEY,0) IN(:{0})", OrderPriorityFilter.Identifier));
            #endregion
        }
        #endregion protected functions

        #region public properties
        /// <summary>
        /// Dot-separated path of labels ending in this widget's grouping.
        /// </summary>
        public override string LocationInTree => @"Widgets.Turn Around Time.Arrived To Started.By Modality Type";

        /// <summary>
        /// Names the measured interval as patient wait time.
        /// </summary>
        public override string Description => "Turn Around Time from Arrived to Started by Modality Type (Patient wait time)";

        /// <summary>
        /// A literal string, so renaming the class does not change it unless it is edited too.
        /// </summary>
        public override string WidgetName => "TATArrivedToStartedByModalityType";

        /// <summary>
        /// Names ModalityTypeFilter, the filter whose column matches GROUP BY M.MODALITY_TYPE_KEY.
        /// </summary>
        public override string GroupByRelevantFilter => Filters.ModalityTypeFilter.Identifier;
        #endregion public properties
    }
}
