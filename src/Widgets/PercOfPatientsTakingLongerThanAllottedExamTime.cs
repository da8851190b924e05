/*
 * Computes one figure for a radial gauge: the percentage, to one decimal, of exams whose measured
 * length in minutes exceeds the allotted duration stored on the scheduled step's code.
 * CreateFilters registers the filter identifiers the widget accepts. CreateWidgetSQL fills the
 * inherited mWidgetCompoundSQL with an Oracle summary query, where fragments keyed by those
 * identifiers, an empty group-by, and a drill-down query that returns worklist keys. The exam
 * start is the performed step's start time or, when that is null, an in-progress status-history
 * time. The end is the performed end time or the earliest exam-done status time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velneto.RISr2.Lib.Dashboard;
using Infragistics.Documents.Excel;
using Velneto.RISr2.r2Dashboard.Filters;
using Velneto.RISr2.r2Dashboard.BaseWidgets;

namespace Velneto.RISr2.r2Dashboard.Widgets
{
    /// <summary>
    /// Holds no fields of its own. It only supplies filter identifiers, SQL text and fixed labels
    /// to the RadialGaugeWithValue base, and the SQL is written to return a single row with a
    /// single value.
    /// </summary>
    public class PercOfPatientsTakingLongerThanAllottedExamTime : RadialGaugeWithValue
    {
      /// <summary>
      /// Only chains to the base constructor. Filters and SQL are set up in the overrides below,
      /// not here.
      /// </summary>
      public PercOfPatientsTakingLongerThanAllottedExamTime()
            : base()
        {
      }

      /// <summary>
      /// Each identifier other than "DateFilter" also keys a where fragment in CreateWidgetSQL. The
      /// date range is not applied through a fragment; it is bound directly inside the SQL text
      /// through the FromDateFilter and ToDateFilter names.
      /// </summary>
      protected override void CreateFilters()
      {
        List<string> wdlIdentifierList = new List<string>()
        {
           "DateFilter", 
           PatientClassFilter.Identifier,          
           OrderPriorityFilter.Identifier,        
           ModalityTypeFilter.Identifier,         
           OrganizationStructureFilter.Identifier
        };

        // Builds the filter data objects from the identifier list and appends them to the
        // inherited FilterData. Nothing already in FilterData is removed first.
        FilterData.AddRange(DashboardHelper.CreateWidgetDataList(wdlIdentifierList));
      }

      /// <summary>
      /// Sets the summary select, four filter fragments and an empty group-by, then the drill-down
      /// select and its fragments. String.Format fills :{0} to :{3} in each select with
      /// FromDateFilter and ToDateFilter twice, so both union branches bind one date range. The
      /// [##...##] tokens hold no braces and pass through unchanged. Any literal brace added to the
      /// SQL would have to be doubled. Every fragment tests a column of the outermost alias m, so a
      /// column used there must stay in m's select list.
      /// </summary>
      protected override void CreateWidgetSQL()
      {

        // time_minutes is an Oracle date difference in days times 24*60; start 10:00 and end 10:45
        // give 0.03125*1440 = 45. Subquery n keeps rows whose start precedes the end, so a null
        // end drops out, and whose time is at most 8*60 = 480 minutes. The outer select then gives
        // the share above duration; 3 of 8 rows gives 3/8*100 = 37.5. A null duration fails the >
        // test and counts only in the denominator. With no rows the quotient is null and nvl
        // returns 0.
        mWidgetCompoundSQL.SelectAndFromCaluse = String.Format(
                                                              @"select nvl( round(((sum(case when time_minutes > duration then 1 else 0 end) / count(0))*100),1) ,0) percent_longer
                                                          from (select *
                                                                  from (select [##ColumnPlaceHolderOnlyName##] org_structure_key, ordering_organization_key, patient_class_key, modality_type_key, priority_key, start_time,
                                                                               nvl(end_time, end_status_time) end_time, duration, technologist,
                                                                               ( ( nvl(end_time, end_status_time) - start_time )*24*60) time_minutes
                                                                          from (select [##ColumnPlaceHolder##] s.org_structure_key, s.ordering_organization_key, v.patient_class_key, mo.modality_type_key, o.priority_key,
                                                                                       pps.start_datetime start_time, pps.end_datetime end_time, sc.duration,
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
                                                                                  from [##TablePlaceHolder##] modality mo,
                                                                                       sps,
                                                                                       pps,
                                                                                       sps_code sc,
                                                                                       orders o,
                                                                                       visit v,
                                                                                       site_worklist s
                                                                                 where [##RelationPlaceHolder##] sps.sps_id = s.sps_id
                                                                                   and pps.pps_key = s.pps_key
                                                                                   and sps.sps_code_key = sc.sps_code_key
                                                                                   and sps.modality_key = mo.modality_key
                                                                                   and o.order_key = s.order_key
                                                                                   and v.visit_key = s.visit_key
                                                                                   and pps.start_datetime between 
                                                                                    :{0} AND
                                                                                    :{1}
                                                                                )
                                                                        union all
                                                                        select [##ColumnPlaceHolderOnlyName##] org_structure_key, ordering_organization_key, patient_class_key, modality_type_key, priority_key, start_time,
                                                                               nvl(end_time, end_status_time) end_time, duration, technologist,
                                                                               ( ( nvl(end_time, end_status_time) - start_time )*24*60) time_minutes
                                                                          from (select [##ColumnPlaceHolder##] s.org_structure_key, s.ordering_organization_key, v.patient_class_key, mo.modality_type_key, o.priority_key,
                                                                                       h.status_time start_time, pps.end_datetime end_time, sc.duration,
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
                                                                                  from [##TablePlaceHolder##] modality mo,
                                                                                       sps,
                                                                                       pps,
                                                                                       sps_code sc,
                                                                                       orders o,
                                                                                       visit v,
                                                                                       site_worklist s,
                                                                                       worklist_status_history h,
                                                                                       configuration c
                                                                                 where [##RelationPlaceHolder##] sps.sps_id = s.sps_id
                                                                                   and pps.pps_key = s.pps_key
                                                                                   and sps.sps_code_key = sc.sps_code_key
                                                                                   and sps.modality_key = mo.modality_key
                                                                                   and o.order_key = s.order_key
                                                                                   and v.visit_key = s.visit_key
                                                                                   and pps.start_datetime is null
                                                                                   and h.site_worklist_key = s.site_worklist_key
                                                                                   and h.status_key = c.value
                                                                                   and c.code = 'InProgressStatusKey'          -- In Progress (Started)
                                                                                   and h.status_time between 
                                                                                    :{2} AND
                                                                                    :{3}
                                                                                )
                                                                              ) n
                                                                 where n.start_time < n.end_time
                                                                   and n.time_minutes <= 8*60) m",
                                                                                                          "FromDateFilter", "ToDateFilter",
                                                                                                          "FromDateFilter", "ToDateFilter");

        // Each entry maps a filter identifier to an SQL fragment whose bind has the same name as
        // that identifier. The upper-case M matches the lower-case alias m because Oracle treats
        // unquoted identifiers case-insensitively.
        mWidgetCompoundSQL.WhereConditions = new Dictionary<string, string>();


        // org_structure_key is taken from site_worklist in both union branches, so this tests the
        // worklist's structure key.
        mWidgetCompoundSQL.WhereConditions.Add(OrganizationStructureFilter.Identifier, String.Format("M.ORG_STRUCTURE_KEY IN(:{0})", OrganizationStructureFilter.Identifier));

        // patient_class_key comes from the visit joined through site_worklist, so rows are classed
        // by their visit.
        mWidgetCompoundSQL.WhereConditions.Add(PatientClassFilter.Identifier, String.Format("M.PATIENT_CLASS_KEY IN (:{0})", PatientClassFilter.Identifier));

        // modality_type_key here comes from the modality of the scheduled step (sps.modality_key),
        // not from the performed step.
        mWidgetCompoundSQL.WhereConditions.Add(ModalityTypeFilter.Identifier, String.Format("M.MODALITY_TYPE_KEY IN(:{0})", ModalityTypeFilter.Identifier));

        // nvl maps a null priority to 0, so a selection that contains key 0 also takes in orders
        // with no priority. Without nvl, a null priority_key could never satisfy IN and such rows
        // would vanish whenever this filter is set.
        mWidgetCompoundSQL.WhereConditions.Add(OrderPriorityFilter.Identifier, String.Format("nvl(M.PRIORITY_KEY,0) IN(:{0})", OrderPriorityFilter.Identifier));

        // Left empty because the query aggregates every row of m into one value. The empty
        // GroupByRelevantFilter below matches this.
        this.WidgetCompoundSQL.GroupByClause = "";


        // Returns the site_worklist_key of each row whose time_minutes exceeds duration. It uses
        // the same two branches with site_worklist_key added to every level and without the
        // technologist lookup. Rows where either time_minutes or duration is null fail the
        // comparison and are not listed. For example, a 45-minute exam with a 30-minute allotment
        // is listed, and a 25-minute one is not.
        mWidgetCompoundSQL.DrillDownSelectAndFromClause = String.Format(
                                                              @"select site_worklist_key from (
                                                                    select *
                                                                      from (select [##ColumnPlaceHolderOnlyName##] site_worklist_key, org_structure_key, ordering_organization_key, patient_class_key, modality_type_key, priority_key, start_time,
                                                                                   nvl(end_time, end_status_time) end_time, duration,
                                                                                   ( ( nvl(end_time, end_status_time) - start_time )*24*60) time_minutes
                                                                              from (select [##ColumnPlaceHolder##] s.site_worklist_key,
                                                                                           s.org_structure_key, s.ordering_organization_key, v.patient_class_key, mo.modality_type_key, o.priority_key,
                                                                                           pps.start_datetime start_time, pps.end_datetime end_time, sc.duration,
                                                                                           (select min(status_time) status_time
                                                                                              from worklist_status_history h,
                                                                                                   configuration c
                                                                                             where h.site_worklist_key = s.site_worklist_key
                                                                                               and h.status_key = c.value
                                                                                               and code = 'ExamDoneStatusKey'          -- Completed
                                                                                              group by h.site_worklist_key) end_status_time                       
                                                                                      from [##TablePlaceHolder##] modality mo,
                                                                                           sps,
                                                                                           pps,
                                                                                           sps_code sc,
                                                                                           orders o,
                                                                                           visit v,
                                                                                           site_worklist s
                                                                                     where [##RelationPlaceHolder##] sps.sps_id = s.sps_id
                                                                                       and pps.pps_key = s.pps_key
                                                                                       and sps.sps_code_key = sc.sps_code_key
                                                                                       and sps.modality_key = mo.modality_key
                                                                                       and o.order_key = s.order_key
                                                                                       and v.visit_key = s.visit_key
                                                                                       and pps.start_datetime between 
                                                                                            :{0} AND
                                                                                            :{1}
                                                                                    )
                                                                            union all
                                                                            select [##ColumnPlaceHolderOnlyName##] site_worklist_key, org_structure_key, ordering_organization_key, patient_class_key, modality_type_key, priority_key, start_time,
                                                                                   nvl(end_time, end_status_time) end_time, duration,
                                                                                   ( ( nvl(end_time, end_status_time) - start_time )*24*60) time_minutes
                                                                              from (select [##ColumnPlaceHolder##] s.site_worklist_key,
                                                                                           s.org_structure_key, s.ordering_organization_key, v.patient_class_key, mo.modality_type_key, o.priority_key,
                                                                                           h.status_time start_time, pps.end_datetime end_time, sc.duration,
                                                                                           (select min(status_time) status_time
                                                                                              from worklist_status_history h,
                                                                                                   configuration c
                                                                                             where h.site_worklist_key = s.site_worklist_key
                                                                                               and h.status_key = c.value
                                                                                               and code = 'ExamDoneStatusKey'          -- Completed
                                                                                              group by h.site_worklist_key) end_status_time
                                                                                      from [##TablePlaceHolder##] modality mo,
                                                                                           sps,
                                                                                           pps,
                                                                                           sps_code sc,
                                                                                           orders o,
                                                                                           visit v,
                                                                                           site_worklist s,
                                                                                           worklist_status_history h,
                                                                                           configuration c
                                                                                     where [##RelationPlaceHolder##] sps.sps_id = s.sps_id
                                                                                       and pps.pps_key = s.pps_key
                                                                                       and sps.sps_code_key = sc.sps_code_key
                                                                                       and sps.modality_key = mo.modality_key
                                                                                       and o.order_key = s.order_key
                                                                                       and v.visit_key = s.visit_key
                                                                                       and pps.start_datetime is null
                                                                                       and h.site_worklist_key = s.site_worklist_key
                                                                                       and h.status_key = c.value
                                                                                       and c.code = 'InProgressStatusKey'          -- In Progress (Started)
                                                                                       and h.status_time between 
                                                                                            :{2} AND
                                                                                            :{3}
                                                                                    )
                                                                                  ) where time_minutes > duration) m",
                                                     "FromDateFilter", "ToDateFilter",
                                                     "FromDateFilter", "ToDateFilter");

        // The drill-down fragments are keyed and written like the summary ones, testing columns of
        // m. This set also holds an ordering-organization entry.
        mWidgetCompoundSQL.DrillDownWhereConditions = new Dictionary<string, string>();

        mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrganizationStructureFilter.Identifier, String.Format("M.ORG_STRUCTURE_KEY IN(:{0})", OrganizationStructureFilter.Identifier));

        // ordering_organization_key is selected from site_worklist at every level of the
        // drill-down, so m exposes a column for this fragment.
        mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderingOrganizationFilter.Identifier, String.Format("M.ORDERING_ORGANIZATION_KEY IN(:{0})", OrderingOrganizationFilter.Identifier));

        mWidgetCompoundSQL.DrillDownWhereConditions.Add(PatientClassFilter.Identifier, String.Format("M.PATIENT_CLASS_KEY IN (:{0})", PatientClassFilter.Identifier));

        mWidgetCompoundSQL.DrillDownWhereConditions.Add(ModalityTypeFilter.Identifier, String.Format("M.MODALITY_TYPE_KEY IN(:{0})", ModalityTypeFilter.Identifier));

        // Uses the same null-to-0 priority mapping as the summary fragment, so orders without a
        // priority are treated alike in both queries.
        mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderPriorityFilter.Identifier, String.Format("nvl(M.PRIORITY_KEY,0) IN(:{0})", OrderPriorityFilter.Identifier));



      }

      /// <summary>
      /// Fixed display text that no filter state changes.
      /// </summary>
      public override string Description
        {
            get
            {
                return "Percentage of patients taking longer than allotted exam time";
            }
        }

        /// <summary>
        /// A literal equal to the class name, not taken from the type. Renaming the class leaves
        /// this value as it is.
        /// </summary>
        public override string WidgetName
        {
            get
            {
                return "PercOfPatientsTakingLongerThanAllottedExamTime";
            }
        }

        /// <summary>
        /// A dot-separated path whose final segment is a readable label with spaces and a '%' sign.
        /// A dot added inside that label would create an extra segment.
        /// </summary>
        public override string LocationInTree
        {
            get
            {
              return "Widgets.Quality.Gauges.% of patients taking longer than allotted exam time";
            }
        }

        /// <summary>
        /// Returns an empty string to match the empty GroupByClause, since this gauge has no
        /// per-filter grouping.
        /// </summary>
        public override string GroupByRelevantFilter
        {
          get
          {
            return string.Empty;
          }
        }



    }
}
