/*
 * Builds a dashboard column-chart widget that shows, for each patient class, the average number of
 * minutes from a patient's arrival to the completion of the exam. CreateFilters adds the filters
 * the widget offers to the inherited FilterData list. CreateWidgetSQL fills the inherited
 * mWidgetCompoundSQL with a chart query, a predicate for each non-date filter, a GROUP BY on
 * patient class, and a drill-down query that returns the worklist keys behind the same numbers.
 * Arrival is the scheduled step's arrived date or, when that is null, the earliest Arrived status
 * entry. Completion is the performed step's end time or, when that is null, the earliest Completed
 * status entry. The overriding properties give the widget's name, description, tree location and
 * grouping filter.
 */
using System.Collections.Generic;
using Velneto.RISr2.r2Dashboard.BaseWidgets;
using Velneto.RISr2.Lib.Dashboard;
using Velneto.RISr2.r2Dashboard.Filters;
using Velneto.RISr2.Lib;

namespace Velneto.RISr2.r2Dashboard.Widgets
{
    /// <summary>
    /// Declares no fields of its own. Its overrides write only into members it inherits from
    /// ColumnDataChartBase, FilterData and mWidgetCompoundSQL, so all state lives in the base
    /// object.
    /// </summary>
    public class TATArrivedToCompletedByPatientClass : ColumnDataChartBase
    {
        /// <summary>
        /// The body is empty, so any setup the widget gets comes from the base constructor.
        /// </summary>
        public TATArrivedToCompletedByPatientClass() : base()
        {

        }

        /// <summary>
        /// Appends the filter definitions for this widget to the inherited FilterData list. The
        /// five non-date identifiers are the same constants used below as keys in WhereConditions
        /// and DrillDownWhereConditions, and as the names of their bind variables. The date range
        /// is bound through FromDateFilter and ToDateFilter, which are separate names inside the
        /// SQL text.
        /// </summary>
        protected override void CreateFilters()
        {
            // The date filter is named by a literal string rather than an Identifier constant. It
            // has no entry in either where-condition dictionary because its range is applied
            // inside the SQL itself.
            List<string> filterIDList = new List<string>() { 
                                                               "DateFilter", 
                                                               OrderingOrganizationFilter.Identifier,
                                                               PatientClassFilter.Identifier,
                                                               OrderPriorityFilter.Identifier,
                                                               ModalityTypeFilter.Identifier,
                                                               OrganizationStructureFilter.Identifier                                                              
                                                            };

            // AddRange appends, so any entries already in FilterData stay in place, followed by
            // these six in the order listed.
            this.FilterData.AddRange(DashboardHelper.CreateWidgetDataList(filterIDList));
        }

        /// <summary>
        /// Fills mWidgetCompoundSQL with a chart query and a drill-down query built on the same
        /// derivation. For each exam, end_date is pps.end_datetime or, when that is null, the
        /// earliest Completed status time. time_minutes is (end_date - arrive_date)*24*60, which
        /// treats the difference as days, as Oracle DATE subtraction gives. Example: arrival at
        /// 09:00 and end at 09:45 give 0.03125 days; times 1440 that is 45 minutes. Rows whose end
        /// is not after arrival, or that run longer than 8*60 = 480 minutes, are dropped. Both
        /// regions repeat this text, so a change to one should be copied to the other or drill-down
        /// rows stop matching the chart.
        /// </summary>
        protected override void CreateWidgetSQL()
        {
            #region mWidgetCompoundSQL

            // string.Format replaces only {0} to {3}, which yields ':FromDateFilter AND
            // :ToDateFilter' in each union branch. The ##...## tokens contain no braces and pass
            // through unchanged, and any literal brace added here would have to be doubled. The
            // first branch takes exams whose patient_arrived_date falls in the range. The second
            // takes only exams where that date is null and uses the Arrived status history time
            // instead, so no scheduled step feeds both branches. The NOT EXISTS keeps the earliest
            // Arrived entry per worklist row and breaks equal times by the lowest rowid. Repeated
            // Arrived statuses therefore produce one row, not several.
            mWidgetCompoundSQL.SelectAndFromCaluse =
                string.Format(@"SELECT 
                                                                (select description from patient_class pc where pc.patient_class_key = m.patient_class_key) class, round(sum(time_minutes)/count(0),1)  time_minutes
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
                                                                   and n.time_minutes <= 8*60 ) m", new object[] { "FromDateFilter", "ToDateFilter", "FromDateFilter", "ToDateFilter" });


            // Each entry pairs a filter identifier with a predicate on the outer alias m. The
            // columns of m are those listed by the select wrapped around the union n. The
            // identifier is also used as the name of the bind variable that holds the chosen keys.
            // Renaming a column in the SQL means changing the matching predicate here and in
            // DrillDownWhereConditions.
            mWidgetCompoundSQL.WhereConditions = new Dictionary<string, string>();
            // Dictionary.Add throws ArgumentException on a duplicate key, so each filter
            // identifier can appear only once in this dictionary.
            mWidgetCompoundSQL.WhereConditions.Add(OrganizationStructureFilter.Identifier, string.Format("M.ORG_STRUCTURE_KEY IN(:{0})", OrganizationStructureFilter.Identifier));
            // The ordering organization is taken from site_worklist (s.ordering_organization_key
            // in the inner selects), not from the order row.
            mWidgetCompoundSQL.WhereConditions.Add(OrderingOrganizationFilter.Identifier, string.Format("M.ORDERING_ORGANIZATION_KEY IN(:{0})", OrderingOrganizationFilter.Identifier));
            // Patient class comes from the visit joined through s.visit_key. It is also the GROUP
            // BY key, so picking a subset of classes here limits which bars the chart has.
            mWidgetCompoundSQL.WhereConditions.Add(PatientClassFilter.Identifier, string.Format("M.PATIENT_CLASS_KEY IN (:{0})", PatientClassFilter.Identifier));
            // Modality type is reached through the performed step's modality (pps.modality_key to
            // modality), not through the scheduled step.
            mWidgetCompoundSQL.WhereConditions.Add(ModalityTypeFilter.Identifier, string.Format("M.MODALITY_TYPE_KEY IN(:{0})", ModalityTypeFilter.Identifier));
            // Priority is wrapped in nvl(...,0), so exams whose order has a null priority_key
            // count as priority 0 and match when 0 is among the selected keys. The other
            // predicates have no such fallback, so a row with a null key in those columns never
            // matches their IN list.
            mWidgetCompoundSQL.WhereConditions.Add(OrderPriorityFilter.Identifier, string.Format("nvl(M.PRIORITY_KEY,0) IN(:{0})", OrderPriorityFilter.Identifier));

            // Groups the rows left in m by patient class. The select list's
            // round(sum(time_minutes)/count(0),1) is then the mean for each class to one decimal
            // place: exams of 45, 30 and 20 minutes give 95/3 = 31.666…, shown as 31.7. The class
            // label is looked up from patient_class by the grouped key. An exam with no end time
            // at all has a null end_date, fails the end_date > arrive_date test, and is left out
            // of both the sum and the count.
            mWidgetCompoundSQL.GroupByClause = "GROUP BY M.PATIENT_CLASS_KEY";
            #endregion

            #region DrillDownSQL
            // Repeats the chart derivation but carries s.site_worklist_key through every level and
            // selects only that key, with no grouping. It yields one key for each exam that passed
            // the same date range, end-after-arrival and 480-minute tests, and the same
            // string.Format binds apply. The inline '-- Completed' and '-- Arrived' SQL comments
            // run to the end of their line. They work only because the verbatim string keeps the
            // line breaks, so putting this text on one line would comment out the rest of the
            // query. The technologist subquery uses rownum = 1 so it returns at most one row, as a
            // scalar subquery must.
            mWidgetCompoundSQL.DrillDownSelectAndFromClause =
                 string.Format(@"select site_worklist_key 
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
                                                                               and n.time_minutes <= 8*60 ) m", new object[] { "FromDateFilter", "ToDateFilter", "FromDateFilter", "ToDateFilter" });


            // Holds the same predicates as WhereConditions, kept separately for the drill-down
            // query. Keeping the two identical means a drill-down lists exactly the exams counted
            // under the filters in use.
            mWidgetCompoundSQL.DrillDownWhereConditions = new Dictionary<string, string>();
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrganizationStructureFilter.Identifier, string.Format("M.ORG_STRUCTURE_KEY IN(:{0})", OrganizationStructureFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderingOrganizationFilter.Identifier, string.Format("M.ORDERING_ORGANIZATION_KEY IN(:{0})", OrderingOrganizationFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(PatientClassFilter.Identifier, string.Format("M.PATIENT_CLASS_KEY IN (:{0})", PatientClassFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(ModalityTypeFilter.Identifier, string.Format("M.MODALITY_TYPE_KEY IN(:{0})", ModalityTypeFilter.Identifier));
            // Keeps the same nvl(...,0) fallback as the chart predicate. Removing it from only one
            // dictionary would make the chart and the drill-down disagree for orders without a
            // priority.
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderPriorityFilter.Identifier, string.Format("nvl(M.PRIORITY_KEY,0) IN(:{0})", OrderPriorityFilter.Identifier));
            #endregion
        }

        /// <summary>
        /// Returns one string; split on its dots, it has four segments, and the segments contain
        /// spaces.
        /// </summary>
        public override string LocationInTree
        {
            get { return @"Widgets.Turn Around Time.Arrived To Completed.By Patient Class"; }
        }

        /// <summary>
        /// Returns plain descriptive text, separate from WidgetName.
        /// </summary>
        public override string Description
        {
            get { return "Turn Around Time from Arrived To Completed by Patient Class"; }
        }

        /// <summary>
        /// Returns the class name as a literal string, so renaming the class does not change this
        /// value unless the literal is edited too.
        /// </summary>
        public override string WidgetName
        {
            get { return "TATArrivedToCompletedByPatientClass"; }
        }

        /// <summary>
        /// Names the patient class filter, the same dimension the GROUP BY on M.PATIENT_CLASS_KEY
        /// uses, so the two should be changed together.
        /// </summary>
        public override string GroupByRelevantFilter
        {
            get { return PatientClassFilter.Identifier; }
        }


    }
}
