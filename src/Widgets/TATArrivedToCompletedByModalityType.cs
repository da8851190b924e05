/*
 * Defines a dashboard column-chart widget that reports, for each modality type, the average number
 * of minutes between a patient's arrival and the exam's completion. CreateFilters registers the
 * six filters the widget accepts. CreateWidgetSQL fills mWidgetCompoundSQL with an aggregate chart
 * query, its per-filter WHERE fragments and a GROUP BY on modality type. It also builds a parallel
 * drill-down query with its own fragments. The fragment keys and bind-variable names match the
 * filter identifiers registered in CreateFilters, except the date filter, whose bind variables are
 * written straight into the SQL text.
 */
using System.Collections.Generic;
using Velneto.RISr2.r2Dashboard.BaseWidgets;
using Velneto.RISr2.r2Dashboard.Filters;
using Velneto.RISr2.Lib.Dashboard;

namespace Velneto.RISr2.r2Dashboard.Widgets
{
    /// <summary>
    /// Each row's arrival time comes from one of two UNION ALL branches. Rows with
    /// sps.patient_arrived_date set use that date, and are kept when it falls in the date range.
    /// Rows where it is null fall back to the worklist_status_history entry whose status matches
    /// the configured ArrivedStatusKey, and that entry's time is range-checked instead. BETWEEN is
    /// never true for a null date, so the two branches cannot both pick the same row. NOT EXISTS
    /// keeps only the earliest Arrived entry per worklist: of entries at 09:00 and 09:30 the 09:00
    /// one is kept, and two entries at 09:00 are split by the smaller rowid.
    /// </summary>
    public class TATArrivedToCompletedByModalityType : ColumnDataChartBase
    {
        /// <summary>
        /// The constructor sets no state. The filters and SQL this widget needs are supplied by the
        /// overrides below.
        /// </summary>
        public TATArrivedToCompletedByModalityType()
        {

        }

        /// <summary>
        /// Declares which dashboard filters apply to this widget by appending their data entries to
        /// the inherited FilterData list.
        /// </summary>
        protected override void CreateFilters()
        {
           // Six filters are listed. Every one except DateFilter has a matching fragment in both
           // WhereConditions and DrillDownWhereConditions, keyed by the same identifier. The date
           // range reaches the query only through the :FromDateFilter and :ToDateFilter bind
           // variables inside the SQL text. When a filter is added or removed here, keep the two
           // dictionaries in CreateWidgetSQL in step.
           List<string> filterIdentifiers = new List<string>() { DateFilter.Identifier,
                                                                 OrderingOrganizationFilter.Identifier,
                                                                 PatientClassFilter.Identifier,
                                                                 OrderPriorityFilter.Identifier,
                                                                 ModalityTypeFilter.Identifier,
                                                                 OrganizationStructureFilter.Identifier};

                    // AddRange appends to whatever FilterData already holds, so running this a
                    // second time on the same instance would add the six entries again.
                    FilterData.AddRange(DashboardHelper.CreateWidgetDataList(filterIdentifiers));
        }

        /// <summary>
        /// Builds both queries this widget runs, plus the fragments around them. In each query a
        /// row's end time is pps.end_datetime when present. Otherwise it is the earliest
        /// worklist_status_history time whose status matches the configured ExamDoneStatusKey, and
        /// that subquery yields no row, hence null, when no such entry exists. A null end time
        /// makes n.end_date &gt; n.arrive_date not true, so exams with no completion are dropped,
        /// as are exams ending at or before arrival. The technologist column takes a single person
        /// reference in the configured TechnologistRoleKey role, cut to one by rownum = 1.
        /// </summary>
        protected override void CreateWidgetSQL()
        {
            // Oracle date subtraction yields days, so multiplying by 24*60 gives minutes: an
            // arrival at 10:00 and a completion at 10:45 differ by 0.03125 days, which is 45
            // minutes. Rows over 8*60 = 480 minutes are excluded before averaging. The outer
            // select divides the summed minutes by the row count and rounds to one decimal: 30, 45
            // and 50 minutes give 125 / 3 = 41.67, shown as 41.7. string.Format turns {0} to {3}
            // into :FromDateFilter, :ToDateFilter, :FromDateFilter and :ToDateFilter, so both
            // branches use the same range. Any literal brace added to this text must be doubled.
            this.mWidgetCompoundSQL.SelectAndFromCaluse = string.Format(
                                                              @"SELECT 
                                                                (select description from modality_type mt where mt.modality_type_key = m.modality_type_key) descr, round(sum(time_minutes)/count(0),1)  time_minutes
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
                                                                   and n.time_minutes <= 8*60 ) m"
                                                           , "FromDateFilter",
                                                             "ToDateFilter", "FromDateFilter",
                                                                    "ToDateFilter"
                                                           );

            // A new dictionary replaces any earlier one. Each key is a filter identifier, and each
            // value is a condition on alias M, which is the outer derived table m, since unquoted
            // Oracle identifiers ignore case. The IN list in each value binds a variable named
            // after that same identifier, so the key and the bind name stay identical.
            // Dictionary.Add throws on a repeated key, so each filter can appear only once.
            this.mWidgetCompoundSQL.WhereConditions = new Dictionary<string, string>();
            // No nvl is applied here, so a row with a null org_structure_key cannot satisfy the IN
            // list and drops out when this condition is used.
            mWidgetCompoundSQL.WhereConditions.Add(OrganizationStructureFilter.Identifier, string.Format(@"M.ORG_STRUCTURE_KEY IN(:{0})", OrganizationStructureFilter.Identifier));
            // The ordering organization comes from site_worklist in both branches; a null value
            // never matches the IN list.
            mWidgetCompoundSQL.WhereConditions.Add(OrderingOrganizationFilter.Identifier, string.Format(@"M.ORDERING_ORGANIZATION_KEY IN(:{0})", OrderingOrganizationFilter.Identifier));
            // The patient class comes from the visit joined on s.visit_key, not from the worklist
            // row itself; a null class never matches.
            mWidgetCompoundSQL.WhereConditions.Add(PatientClassFilter.Identifier, string.Format(@"M.PATIENT_CLASS_KEY IN (:{0})", PatientClassFilter.Identifier));
            // Restricting the modality type here narrows which columns the chart shows, because
            // the result is grouped by this same column.
            this.mWidgetCompoundSQL.WhereConditions.Add(ModalityTypeFilter.Identifier, string.Format(@"M.MODALITY_TYPE_KEY IN(:{0})", ModalityTypeFilter.Identifier));
            // nvl maps a missing order priority to 0. Rows without a priority are therefore kept
            // only when 0 is among the bound values; selecting priorities 1 and 2 alone drops
            // them.
            mWidgetCompoundSQL.WhereConditions.Add(OrderPriorityFilter.Identifier, string.Format(@"nvl(M.PRIORITY_KEY,0) IN(:{0})", OrderPriorityFilter.Identifier));

            // Produces one output row per modality type, so each chart column stands for one type.
            // The descr subquery in the select list reads only M.MODALITY_TYPE_KEY, which is why
            // it is valid beside this grouping. A key with no row in modality_type gets a null
            // description.
            this.mWidgetCompoundSQL.GroupByClause = @"GROUP BY M.MODALITY_TYPE_KEY";

            // The drill-down query repeats the chart pipeline, but it threads s.site_worklist_key
            // through every level and returns only that key, with no aggregation. It therefore
            // lists the individual worklist entries behind an average. Its joins, arrival
            // branches, end-time rule and 480-minute cap must match the chart SQL, or the listed
            // entries will not add up to the charted figures. The bracketed placeholders are left
            // in the text as they are. [##RelationPlaceHolder##] sits directly before the first
            // join condition with no AND between them, so whatever replaces it has to be empty or
            // end with its own connector.
            this.mWidgetCompoundSQL.DrillDownSelectAndFromClause = string.Format(
                                                                        @"select site_worklist_key 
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
                                                                               and n.time_minutes <= 8*60 ) m", "FromDateFilter",
                                                                                         "ToDateFilter", "FromDateFilter",
                                                                                                "ToDateFilter"
                                                                                      );

            // Holds the same five fragments as WhereConditions, applied to the drill-down query's
            // outer alias M. Both queries expose the same filter columns under m, so the text is
            // identical, and a change to one dictionary should be mirrored in the other.
            this.mWidgetCompoundSQL.DrillDownWhereConditions = new Dictionary<string, string>();
            // This is the drill-down counterpart of the organization-structure condition; the bind
            // name again equals the dictionary key.
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrganizationStructureFilter.Identifier, string.Format(@"M.ORG_STRUCTURE_KEY IN(:{0})", OrganizationStructureFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderingOrganizationFilter.Identifier, string.Format(@"M.ORDERING_ORGANIZATION_KEY IN(:{0})", OrderingOrganizationFilter.Identifier));
            // The space before the parenthesis in IN (...) differs from the other fragments;
            // Oracle accepts both forms.
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(PatientClassFilter.Identifier, string.Format(@"M.PATIENT_CLASS_KEY IN (:{0})", PatientClassFilter.Identifier));
            this.mWidgetCompoundSQL.DrillDownWhereConditions.Add(ModalityTypeFilter.Identifier, string.Format(@"M.MODALITY_TYPE_KEY IN(:{0})", ModalityTypeFilter.Identifier));
            // Like the chart condition, this treats a null priority as 0, so such rows appear in
            // the drill-down only when 0 is selected.
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderPriorityFilter.Identifier, string.Format(@"nvl(M.PRIORITY_KEY,0) IN(:{0})", OrderPriorityFilter.Identifier));
        }

        /// <summary>
        /// Returns a fixed dot-separated location string whose last segment names the grouping this
        /// widget uses.
        /// </summary>
        public override string LocationInTree
        {
            get
            {
                // This is a verbatim string; the spaces inside each segment are part of the path
                // text.
                return @"Widgets.Turn Around Time.Arrived To Completed.By Modality Type";
            }
        }

        /// <summary>
        /// Returns fixed human-readable text describing the measure the SQL computes: the time from
        /// arrival to completion, averaged per modality type.
        /// </summary>
        public override string Description
        {
            get
            {
                return "Turn Around Time from Arrived To Completed by Modality Type";
            }
        }

        /// <summary>
        /// Returns the class name as a literal string, so renaming the class does not change the
        /// reported name.
        /// </summary>
        public override string WidgetName
        {
            get
            {
                return "TATArrivedToCompletedByModalityType";
            }
        }

        /// <summary>
        /// Names the filter that corresponds to the GROUP BY column: ModalityTypeFilter matches
        /// M.MODALITY_TYPE_KEY. If the grouping in CreateWidgetSQL changes, this should change with
        /// it.
        /// </summary>
        public override string GroupByRelevantFilter
        {
            get
            {
                // The identifier is read from the filter class, so it stays in step with the key
                // used in both condition dictionaries and in the list built by CreateFilters.
                return ModalityTypeFilter.Identifier;
            }
        }
    }
}
