/*
 * Builds a gauge widget that shows what share of reports were created within a given number of
 * hours after the exam was done. CreateFilters registers the filters the widget accepts.
 * CreateWidgetSQL fills the shared compound SQL object with three things: a select that yields one
 * percentage, per-filter where conditions on the outer alias m, and a drill-down select that
 * returns the worklist keys of the rows counted as on time. Both selects take the exam end time
 * from pps, or, where that is null, from the status history row whose status matches the
 * configured exam-done key. The remaining properties return fixed text.
 */
using System.Collections.Generic;
using System.Linq;
using Velneto.RISr2.Lib.Dashboard;
using Velneto.RISr2.r2Dashboard.Filters;
using System.Windows.Forms;
using Velneto.RISr2.Lib;
namespace Velneto.RISr2.r2Dashboard.Widgets
{
    /// <summary>
    /// This class implements a widget that retrieves the percentage of cases reported in a specific timeframe.
    /// </summary>
    public class PercOfCasesReportedWithinXhourOrDaysOfExamDone : BaseWidgets.RadialGaugeWithValue
    {

        /// <summary>
        /// Creates the filters required by the widget.
        /// </summary>
        protected override void CreateFilters()
        {
            // The list mixes two plain names with the Identifier values of filter classes. The SQL
            // below binds :HourParameter, :FromDateFilter and :ToDateFilter, and the where
            // conditions use each Identifier as their bind name.
            List<string> widgetFilters = new List<string>(new string[] {
                  "DateFilter"
                , "HourParameter"
                , PatientClassFilter.Identifier
                , OrderPriorityFilter.Identifier
                , ModalityTypeFilter.Identifier
                , OrderingOrganizationFilter.Identifier
                , OrganizationStructureFilter.Identifier});

            // AddRange appends, so any entries already in FilterData are kept alongside these.
            FilterData.AddRange(DashboardHelper.CreateWidgetDataList(widgetFilters));
        }

        /// <summary>
        /// The gap is (report_created_date - end_date) * 24, because Oracle date subtraction gives
        /// days: an exam done at 18:00 and reported at 06:00 the next day gives 0.5 * 24 = 12
        /// hours.
        /// </summary>
        protected override void CreateWidgetSQL()
        {
            // The outer query counts the rows with time_hours strictly below :HourParameter and
            // divides by all rows. With HourParameter 24, 12 rows and 9 under 24 hours, it gives
            // round(0.75*100,1) = 75; a row at exactly 24 hours is not counted. With no rows the
            // sum is null, so nvl returns 0. Arguments {0} to {4} become the bind names, and each
            // union branch checks the date pair against its own time column. The [##...##] markers
            // have no braces, so string.Format leaves them unchanged.
            mWidgetCompoundSQL.SelectAndFromCaluse = string.Format
                            (
                               @"select nvl(round(((sum(case when time_hours < :{0} then 1 else 0 end) / count(0))*100),1),0) percent_within_x_hours
                              from (select [##ColumnPlaceHolder##] s.org_structure_key, s.ordering_organization_key, v.patient_class_key, mo.modality_type_key, o.priority_key,
                                           pps.end_datetime end_date,
                                           r.report_created_date,
                                           ((r.report_created_date-pps.end_datetime)*24) time_hours, s.report_key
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
                                       and r.report_created_date is not null
                                       and r.is_max_version = 'Y'
                                       and r.addendum = 'N'
                                       and pps.end_datetime between 
                                        :{1} AND
                                        :{2}
                                    union all
                                    select [##ColumnPlaceHolder##] s.org_structure_key, s.ordering_organization_key, v.patient_class_key, mo.modality_type_key, o.priority_key,
                                           h.status_time end_date,
                                           r.report_created_date,
                                           ((r.report_created_date-h.status_time)*24) time_hours, s.report_key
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
                                       and r.report_created_date is not null
                                       and r.is_max_version = 'Y'
                                       and r.addendum = 'N'
                                       and pps.end_datetime is null
                                       and h.status_key = (select value 
                                                             from configuration 
                                                            where code = 'ExamDoneStatusKey') -- Exam Done
                                       and h.status_time between 
                                        :{3} AND
                                        :{4}
                                    ) m",
                               "HourParameter", "FromDateFilter", "ToDateFilter", "FromDateFilter", "ToDateFilter");

            // Each condition is keyed by its filter's Identifier and uses that same name as its
            // bind variable. The conditions refer to columns of the outer alias m, so they only
            // fit text that wraps the union as m.
            mWidgetCompoundSQL.WhereConditions = new Dictionary<string, string>();
            mWidgetCompoundSQL.WhereConditions.Add(OrganizationStructureFilter.Identifier, string.Format("M.ORG_STRUCTURE_KEY IN(:{0})", OrganizationStructureFilter.Identifier));
            mWidgetCompoundSQL.WhereConditions.Add(PatientClassFilter.Identifier, string.Format("M.PATIENT_CLASS_KEY IN (:{0})", PatientClassFilter.Identifier));
            mWidgetCompoundSQL.WhereConditions.Add(OrderingOrganizationFilter.Identifier, string.Format("M.ORDERING_ORGANIZATION_KEY IN (:{0})", OrderingOrganizationFilter.Identifier));
            mWidgetCompoundSQL.WhereConditions.Add(ModalityTypeFilter.Identifier, string.Format("M.MODALITY_TYPE_KEY IN(:{0})", ModalityTypeFilter.Identifier));
            // nvl maps a null priority to 0, so orders without a priority match only when 0 is
            // among the chosen values.
            mWidgetCompoundSQL.WhereConditions.Add(OrderPriorityFilter.Identifier, string.Format("nvl(M.PRIORITY_KEY,0) IN(:{0})", OrderPriorityFilter.Identifier));


            // An empty group by leaves the select as one aggregate row holding the single gauge
            // value.
            WidgetCompoundSQL.GroupByClause = "";


            // This is the same union with s.site_worklist_key added. Here the time test moves into
            // the where clause on n, so the query returns keys only for the on-time rows, which
            // are the numerator of the gauge. The argument order differs from the main query:
            // HourParameter comes last as {4}. The extra wrapper m lets the drill-down conditions
            // reference M columns just as the main conditions do.
            mWidgetCompoundSQL.DrillDownSelectAndFromClause = string.Format
                            (
                               @"select site_worklist_key
                              from (select *
                              from (select [##ColumnPlaceHolder##] s.site_worklist_key,
                                           s.org_structure_key, s.ordering_organization_key, v.patient_class_key, mo.modality_type_key, o.priority_key,
                                           pps.end_datetime end_date,
                                           r.report_created_date,
                                           ((r.report_created_date-pps.end_datetime)*24) time_hours, s.report_key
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
                                       and r.report_created_date is not null
                                       and r.is_max_version = 'Y'
                                       and r.addendum = 'N'
                                       and pps.end_datetime between 
                                        :{0} AND
                                        :{1}
                                    union all
                                    select [##ColumnPlaceHolder##] s.site_worklist_key,
                                           s.org_structure_key, s.ordering_organization_key, v.patient_class_key, mo.modality_type_key, o.priority_key,
                                           h.status_time end_date,
                                           r.report_created_date,
                                           ((r.report_created_date-h.status_time)*24) time_hours, s.report_key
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
                                       and r.report_created_date is not null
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
                             where n.time_hours < :{4}
                            ) m",
                               "FromDateFilter", "ToDateFilter", "FromDateFilter", "ToDateFilter", "HourParameter");
            // These mirror the main conditions one for one. A change to either dictionary must be
            // repeated in the other, or the drill-down rows will no longer match the rows behind
            // the gauge.
            mWidgetCompoundSQL.DrillDownWhereConditions = new Dictionary<string, string>();
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrganizationStructureFilter.Identifier, string.Format("M.ORG_STRUCTURE_KEY IN(:{0})", OrganizationStructureFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(PatientClassFilter.Identifier, string.Format("M.PATIENT_CLASS_KEY IN (:{0})", PatientClassFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderingOrganizationFilter.Identifier, string.Format("M.ORDERING_ORGANIZATION_KEY IN (:{0})", OrderingOrganizationFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(ModalityTypeFilter.Identifier, string.Format("M.MODALITY_TYPE_KEY IN(:{0})", ModalityTypeFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderPriorityFilter.Identifier, string.Format("nvl(M.PRIORITY_KEY,0) IN(:{0})", OrderPriorityFilter.Identifier));
           
        }

        /// <summary>
        /// Gets the widget description. 
        /// </summary>
        public override string Description
        {
            get
            {
                // The X in this text is the value bound to :HourParameter, and the time is
                // measured from the pps end time or, failing that, the exam-done status time.
                return "percent of cases reported within X hours of Exam, (From Exam Done until a report was created).";
            }
        }

        /// <summary>
        /// Gets the widget name.
        /// </summary>
        public override string WidgetName
        {
            get
            {
                // This returns the class name as a literal string, so renaming the class does not
                // change it.
                return "PercOfCasesReportedWithinXhourOrDaysOfExamDone";
            }
        }

        /// <summary>
        /// Gets the Location in the xml.
        /// </summary>
        public override string LocationInTree
        {
            get
            {
                // The path is dot-separated, and its last segment keeps its spaces and percent
                // sign as part of the text.
                return "Widgets.Quality.Gauges.% of cases reported within X hours of Exam";
            }
        }

        /// <summary>
        /// This returns an empty string, matching the empty GroupByClause set in CreateWidgetSQL.
        /// </summary>
        public override string GroupByRelevantFilter
        {
            get { return string.Empty; }
        }
    }

}
