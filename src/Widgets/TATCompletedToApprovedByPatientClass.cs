/*
 * Builds a column chart of report turnaround per patient class: the mean number of hours from exam
 * completion to report approval, rounded to two decimals. CreateFilters registers the accepted
 * filter identifiers. CreateWidgetSQL fills the inherited mWidgetCompoundSQL with an Oracle
 * summary query grouped by patient class key, per-filter where fragments, and a drill-down query
 * returning worklist keys. Completion time is the performed step's end time or, when that is null,
 * a status-history time for the configured exam-done status. GroupByRelevantFilter names the
 * patient class filter so it matches the GROUP BY.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Infragistics.Documents.Excel;
using Velneto.RISr2.Lib.Dashboard;
using Velneto.RISr2.r2Dashboard.Filters;
using Velneto.RISr2.r2Dashboard.BaseWidgets;

namespace Velneto.RISr2.r2Dashboard.Widgets
{
  /// <summary>
  /// Holds no fields of its own. It only supplies filter identifiers, SQL text and fixed labels to
  /// the ColumnDataChartBase base.
  /// </summary>
  public class TATCompletedToApprovedByPatientClass : ColumnDataChartBase
  {
    /// <summary>
    /// Only chains to the base constructor.
    /// </summary>
    public TATCompletedToApprovedByPatientClass()
      : base()
    {
    }

    /// <summary>
    /// Each identifier other than "DateFilter" also keys a where fragment in CreateWidgetSQL. The
    /// date range is bound directly inside the SQL through FromDateFilter and ToDateFilter.
    /// </summary>
    protected override void CreateFilters()
    {
      List<string> wdlIdentifierList = new List<string>()
      {
        "DateFilter",
        OrderingOrganizationFilter.Identifier,
        PatientClassFilter.Identifier,
        OrderPriorityFilter.Identifier,
        ModalityTypeFilter.Identifier,
        OrganizationStructureFilter.Identifier
      };

      FilterData.AddRange(DashboardHelper.CreateWidgetDataList(wdlIdentifierList));
    }
    /// <summary>
    /// Sets the summary select, five filter fragments and a GROUP BY on patient class key, then the
    /// drill-down select and its fragments. Both selects union two branches. The first takes
    /// reports whose performed step ended inside the bound range. The second takes reports with no
    /// performed end, using a history entry for the status configured under 'ExamDoneStatusKey'
    /// timed inside the range. Each branch keeps only reports with a non-null approved_date,
    /// is_max_version = 'Y' and addendum = 'N'.
    /// </summary>
    protected override void CreateWidgetSQL()
    {

      // time_hours is an Oracle date difference in days times 24; an end of 12:00 and an approval
      // at 14:30 give 0.1041667*24 = 2.5. Subquery n drops rows where the approval is not after
      // the end, including a null end. Per class the mean is sum/count rounded to two places, so
      // 2.5, 1.0 and 4.0 give 7.5/3 = 2.5. The class label comes from patient_class by the grouped
      // key. With no rows, the GROUP BY returns no rows at all, not a zero.
      mWidgetCompoundSQL.SelectAndFromCaluse = String.Format(
                                                          @"SELECT 
                                                                (select description from patient_class pc where pc.patient_class_key = m.patient_class_key) class, round(sum(time_hours)/count(0),2)  time_hours
                                                                from (select [##ColumnPlaceHolderOnlyName##] org_structure_key, ordering_organization_key, patient_class_key, modality_type_key, priority_key, end_date, approved_date, time_hours, report_key
                                                                        from (select [##ColumnPlaceHolder##] s.org_structure_key, s.ordering_organization_key, v.patient_class_key, mo.modality_type_key, o.priority_key,
                                                                                    pps.end_datetime end_date,
                                                                                    r.approved_date,
                                                                                    ((r.approved_date-pps.end_datetime)*24) time_hours, s.report_key
                                                                                from [##TablePlaceHolder##] report r,
                                                                                    pps,
                                                                                    modality mo,
                                                                                    orders o,
                                                                                    visit v,
                                                                                    site_worklist s
                                                                                where [##RelationPlaceHolder##] r.report_key = s.report_key
                                                                                and pps.pps_key = s.pps_key
                                                                                and pps.modality_key = mo.modality_key
                                                                                and o.order_key = s.order_key
                                                                                and v.visit_key = s.visit_key
                                                                                and r.approved_date is not null
                                                                                and r.is_max_version = 'Y'
                                                                                and r.addendum = 'N'
                                                                                and pps.end_datetime between 
                                                                                    :{0} AND
                                                                                    :{1}
                                                                            union all
                                                                            select [##ColumnPlaceHolder##] s.org_structure_key, s.ordering_organization_key, v.patient_class_key, mo.modality_type_key, o.priority_key,
                                                                                    h.status_time end_date,
                                                                                    r.approved_date,
                                                                                    ((r.approved_date-h.status_time)*24) time_hours, s.report_key
                                                                                from [##TablePlaceHolder##] report r,
                                                                                    pps,
                                                                                    modality mo,
                                                                                    orders o,
                                                                                    visit v,
                                                                                    site_worklist s,
                                                                                    worklist_status_history h
                                                                                where [##RelationPlaceHolder##] r.report_key = s.report_key
                                                                                and pps.pps_key = s.pps_key
                                                                                and pps.modality_key = mo.modality_key
                                                                                and o.order_key = s.order_key
                                                                                and v.visit_key = s.visit_key
                                                                                and h.site_worklist_key = s.site_worklist_key
                                                                                and r.approved_date is not null
                                                                                and r.is_max_version = 'Y'
                                                                                and r.addendum = 'N'
                                                                                and pps.end_datetime is null
                                                                                and h.status_key = (select value 
                                                                                                        from configuration 
                                                                                                    where code = 'ExamDoneStatusKey') -- Exam Done
                                                                                and h.status_time between 
                                                                            :{2} AND
                                                                            :{3}
                                                                            ) n
                                                                        where n.approved_date > n.end_date) m",
                                                                            "FromDateFilter", "ToDateFilter",
                                                                            "FromDateFilter", "ToDateFilter");

      // Each entry maps a filter identifier to a fragment testing a column of the outer alias m,
      // with a bind of the same name. M matches m because unquoted Oracle identifiers are
      // case-insensitive.
      mWidgetCompoundSQL.WhereConditions = new Dictionary<string, string>();

      mWidgetCompoundSQL.WhereConditions.Add(OrganizationStructureFilter.Identifier, String.Format("M.ORG_STRUCTURE_KEY IN(:{0})", OrganizationStructureFilter.Identifier));

      // ordering_organization_key is taken from site_worklist in both branches.
      mWidgetCompoundSQL.WhereConditions.Add(OrderingOrganizationFilter.Identifier, String.Format("M.ORDERING_ORGANIZATION_KEY IN(:{0})", OrderingOrganizationFilter.Identifier));

      // patient_class_key comes from the visit, the same key the GROUP BY uses.
      mWidgetCompoundSQL.WhereConditions.Add(PatientClassFilter.Identifier, String.Format("M.PATIENT_CLASS_KEY IN (:{0})", PatientClassFilter.Identifier));

      // modality_type_key here comes from the performed step's modality (pps.modality_key), not
      // from a scheduled step.
      mWidgetCompoundSQL.WhereConditions.Add(ModalityTypeFilter.Identifier, String.Format("M.MODALITY_TYPE_KEY IN(:{0})", ModalityTypeFilter.Identifier));

      // nvl maps a null priority to 0, so selecting key 0 also includes orders that have no
      // priority.
      mWidgetCompoundSQL.WhereConditions.Add(OrderPriorityFilter.Identifier, String.Format("nvl(M.PRIORITY_KEY,0) IN(:{0})", OrderPriorityFilter.Identifier));

      // Groups by the key rather than the description, so the description subquery yields one
      // label per group. Two keys sharing a description would show as two columns with the same
      // label.
      mWidgetCompoundSQL.GroupByClause = "GROUP BY M.PATIENT_CLASS_KEY";

      // Returns site_worklist_key for each row that passes the same branch and approval-after-end
      // rules, with no grouping. m also carries several extra columns that fragments can test.
      // week_end_date is trunc(end_date,'D'), the first day of that week under the session's NLS
      // territory, formatted DD-MON-YYYY. month_end_date uses MONTH-YYYY, and Oracle blank-pads
      // MONTH. radiologist comes from approved_by_resource_id_key. The exam-done lookup is a
      // scalar subquery: more than one configuration row raises an error, and none leaves that
      // branch empty.
      mWidgetCompoundSQL.DrillDownSelectAndFromClause = String.Format(
                                                          @"select site_worklist_key
                                                                      from (select [##ColumnPlaceHolderOnlyName##] site_worklist_key, org_structure_key, ordering_organization_key, patient_class_key, modality_type_key, priority_key, end_date, approved_date, time_hours, report_key, radiologist,
                                                                                   to_char(trunc(end_date, 'D'),'DD-MON-YYYY') week_end_date,
                                                                                   to_char(end_date,'MONTH-YYYY') month_end_date
                                                                              from (select [##ColumnPlaceHolder##] s.site_worklist_key,
                                                                                           s.org_structure_key, s.ordering_organization_key, v.patient_class_key, mo.modality_type_key, o.priority_key,
                                                                                           pps.end_datetime end_date,
                                                                                           r.approved_date,
                                                                                           ((r.approved_date-pps.end_datetime)*24) time_hours, s.report_key, r.approved_by_resource_id_key radiologist
                                                                                      from [##TablePlaceHolder##] report r,
                                                                                           pps,
                                                                                           modality mo,
                                                                                           orders o,
                                                                                           visit v,
                                                                                           site_worklist s
                                                                                     where [##RelationPlaceHolder##] r.report_key = s.report_key
                                                                                       and pps.pps_key = s.pps_key
                                                                                       and pps.modality_key = mo.modality_key
                                                                                       and o.order_key = s.order_key
                                                                                       and v.visit_key = s.visit_key
                                                                                       and r.approved_date is not null
                                                                                       and r.is_max_version = 'Y'
                                                                                       and r.addendum = 'N'
                                                                                       and pps.end_datetime between 
                                                                                        :{0} AND
                                                                                        :{1}
                                                                                    union all
                                                                                    select [##ColumnPlaceHolder##] s.site_worklist_key,
                                                                                           s.org_structure_key, s.ordering_organization_key, v.patient_class_key, mo.modality_type_key, o.priority_key,
                                                                                           h.status_time end_date,
                                                                                           r.approved_date,
                                                                                           ((r.approved_date-h.status_time)*24) time_hours, s.report_key, r.approved_by_resource_id_key radiologist
                                                                                      from [##TablePlaceHolder##] report r,
                                                                                           pps,
                                                                                           modality mo,
                                                                                           orders o,
                                                                                           visit v,
                                                                                           site_worklist s,
                                                                                           worklist_status_history h
                                                                                     where [##RelationPlaceHolder##] r.report_key = s.report_key
                                                                                       and pps.pps_key = s.pps_key
                                                                                       and pps.modality_key = mo.modality_key
                                                                                       and o.order_key = s.order_key
                                                                                       and v.visit_key = s.visit_key
                                                                                       and h.site_worklist_key = s.site_worklist_key
                                                                                       and r.approved_date is not null
                                                                                       and r.is_max_version = 'Y'
                                                                                       and r.addendum = 'N'
                                                                                       and pps.end_datetime is null
                                                                                       and h.status_key = (select value 
                                                                                                             from configuration 
                                                                                                            where code = 'ExamDoneStatusKey') -- Exam Done
                                                                                       and h.status_time between 
                                                                                        :{2} AND
                                                                                        :{3}
                                                                                    ) n
                                                                             where n.approved_date > n.end_date) m",
                                                 "FromDateFilter", "ToDateFilter",
                                                 "FromDateFilter", "ToDateFilter");

      // Holds the same five fragments as the summary, so drill-down rows are filtered on the same
      // columns of m.
      mWidgetCompoundSQL.DrillDownWhereConditions = new Dictionary<string, string>();

      mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrganizationStructureFilter.Identifier, String.Format("M.ORG_STRUCTURE_KEY IN(:{0})", OrganizationStructureFilter.Identifier));

      mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderingOrganizationFilter.Identifier, String.Format("M.ORDERING_ORGANIZATION_KEY IN(:{0})", OrderingOrganizationFilter.Identifier));

      mWidgetCompoundSQL.DrillDownWhereConditions.Add(PatientClassFilter.Identifier, String.Format("M.PATIENT_CLASS_KEY IN (:{0})", PatientClassFilter.Identifier));

      mWidgetCompoundSQL.DrillDownWhereConditions.Add(ModalityTypeFilter.Identifier, String.Format("M.MODALITY_TYPE_KEY IN(:{0})", ModalityTypeFilter.Identifier));

      // Uses the same null-to-0 priority mapping as the summary fragment, so both queries include
      // orders without a priority alike.
      mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderPriorityFilter.Identifier, String.Format("nvl(M.PRIORITY_KEY,0) IN(:{0})", OrderPriorityFilter.Identifier));

    }



    /// <summary>
    /// A dot-separated path, so a dot added inside a segment label would split it into an extra
    /// segment.
    /// </summary>
    public override string LocationInTree
    {
      get
      {
        return "Widgets.Turn Around Time.Completed To Approved.By Patient Class";
      }
    }

    public override string Description
    {
      get
      {
        return "Turn Around Time from Completed to Approved by Patient Class";
      }
    }

    /// <summary>
    /// A literal equal to the class name, not taken from the type, so it stays the same if the
    /// class is renamed.
    /// </summary>
    public override string WidgetName
    {
      get
      {
        return "TATCompletedToApprovedByPatientClass";
      }
    }

    /// <summary>
    /// Returns the patient class identifier, the same filter whose key column appears in
    /// GroupByClause.
    /// </summary>
    public override string GroupByRelevantFilter
    {
      get
      {
        return PatientClassFilter.Identifier;
      }
    }
  }
}
