/*
 * Builds the SQL for a column chart of average hours from a report's sign1 date (VERIFIED1_DATE)
 * to its APPROVED_DATE, with one bar per modality type. CreateFilters registers the filters the
 * widget offers. CreateWidgetSQL then fills the inherited mWidgetCompoundSQL with several parts: a
 * main query, WHERE fragments keyed by filter identifier, a GROUP BY, and a drill-down query. Both
 * queries read the same inner row set, aliased M, so one fragment written against M's columns fits
 * either query. The overridden properties supply the widget's name, description, tree path and
 * grouping filter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velneto.RISr2.r2Dashboard.BaseWidgets;
using Velneto.RISr2.r2Dashboard.Filters;
using Velneto.RISr2.Lib.Dashboard;
using Infragistics.Documents.Excel;
using Infragistics.Win.UltraWinGrid;
using Velneto.RISr2.r2Common;

namespace Velneto.RISr2.r2Dashboard.Widgets
{
    /// <summary>
    /// Column chart of average hours per modality type. Each bar averages approved reports whose
    /// sign1 (verified1) date falls in the chosen date range.
    /// </summary>
    public class TATSignedToApprovedByModalityType : ColumnDataChartBase
     {
        public TATSignedToApprovedByModalityType()
        {
        }
        /// <summary>
        /// Only "DateFilter" is written as a literal; the other entries use each filter class's
        /// Identifier. The date range is not matched by a keyed WHERE fragment below. It is bound
        /// inside the inner query as :FromDateFilter and :ToDateFilter.
        /// </summary>
        protected override void CreateFilters()
        {
            List<string> lFilterList = new List<string>{    "DateFilter",
                                                            OrderingOrganizationFilter.Identifier,
                                                            PatientClassFilter.Identifier,
                                                            OrderPriorityFilter.Identifier,
                                                            ModalityTypeFilter.Identifier,
                                                            OrganizationStructureFilter.Identifier
                                                        };
            // The identifiers go to CreateWidgetDataList in the order listed above.
            FilterData.AddRange(DashboardHelper.CreateWidgetDataList(lFilterList));
        }
        /// <summary>
        /// string.Format replaces only {0} and {1} in the SQL texts. The [##ColumnPlaceHolder##],
        /// [##TablePlaceHolder##] and [##RelationPlaceHolder##] tokens stay in the text exactly as
        /// written.
        /// </summary>
        protected override void CreateWidgetSQL()
        {
            // Each inner row computes TIME_HOURS = (APPROVED_DATE - VERIFIED1_DATE) * 24, so a gap
            // of 1.5 days gives 36. The outer level averages this as SUM/COUNT(0): rows of 2, 3
            // and 5 give 10/3 = 3.33, which rounds to 3.3. COUNT(0) counts every row, so a group's
            // divisor is never zero. If no rows qualify, there are no groups and no bars. DESCR is
            // null for a key with no MODALITY_TYPE row. BETWEEN includes both dates.
            mWidgetCompoundSQL.SelectAndFromCaluse = string.Format(@"SELECT 
                                                                (SELECT DESCRIPTION FROM MODALITY_TYPE MT WHERE MT.MODALITY_TYPE_KEY = M.MODALITY_TYPE_KEY) DESCR, ROUND(SUM(TIME_HOURS)/COUNT(0),1)  TIME_HOURS
                                                              FROM (SELECT [##ColumnPlaceHolder##] S.ORG_STRUCTURE_KEY,
                                                                           S.ORDERING_ORGANIZATION_KEY,
                                                                           V.PATIENT_CLASS_KEY,
                                                                           MO.MODALITY_TYPE_KEY,
                                                                           O.PRIORITY_KEY,
                                                                           ((R.APPROVED_DATE - R.VERIFIED1_DATE) * 24) TIME_HOURS
                                                                      FROM [##TablePlaceHolder##] REPORT R,
                                                                           PPS,
                                                                           MODALITY MO,
                                                                           ORDERS O,
                                                                           VISIT V,
                                                                           SITE_WORKLIST S
                                                                     WHERE [##RelationPlaceHolder##] R.REPORT_KEY = S.REPORT_KEY
                                                                       AND PPS.PPS_KEY = S.PPS_KEY
                                                                       AND PPS.MODALITY_KEY = MO.MODALITY_KEY
                                                                       AND R.IS_MAX_VERSION = 'Y'
                                                                       AND O.ORDER_KEY = S.ORDER_KEY
                                                                       AND V.VISIT_KEY = S.VISIT_KEY
                                                                       AND R.VERIFIED1_DATE BETWEEN
                                                                           :{0} AND
                                                                           :{1}
                                                                       AND R.APPROVED_DATE IS NOT NULL
                                                                       AND R.ADDENDUM = 'N') M", "FromDateFilter", "ToDateFilter");
           
            // The fragments use the alias M, so they only fit at the outer level, around the inner
            // query. Each key is one filter identifier, and Dictionary.Add throws if the same key
            // is added twice.
            mWidgetCompoundSQL.WhereConditions = new Dictionary<string, string>();
            // The interpolated string is complete before string.Format sees it. With no arguments,
            // Format returns the text unchanged, but any brace in it would make Format throw.
            mWidgetCompoundSQL.WhereConditions.Add(OrderingOrganizationFilter.Identifier, string.Format($"M.ORDERING_ORGANIZATION_KEY IN(:{OrderingOrganizationFilter.Identifier})"));
            mWidgetCompoundSQL.WhereConditions.Add(PatientClassFilter.Identifier, string.Format($"M.PATIENT_CLASS_KEY IN (:{PatientClassFilter.Identifier})"));
            // nvl turns a null PRIORITY_KEY into 0. Rows with no priority therefore pass only when
            // 0 is among the selected priority values.
            mWidgetCompoundSQL.WhereConditions.Add(OrderPriorityFilter.Identifier, string.Format($"nvl(M.PRIORITY_KEY,0) IN(:{OrderPriorityFilter.Identifier})"));
            mWidgetCompoundSQL.WhereConditions.Add(OrganizationStructureFilter.Identifier, string.Format($"M.ORG_STRUCTURE_KEY IN(:{OrganizationStructureFilter.Identifier})"));
            mWidgetCompoundSQL.WhereConditions.Add(ModalityTypeFilter.Identifier, string.Format($"M.MODALITY_TYPE_KEY IN(:{ModalityTypeFilter.Identifier})"));
            // The query groups by key rather than by label, so two modality types that share a
            // DESCRIPTION still get separate bars. This must stay the same column the DESCR
            // subquery matches on.
            mWidgetCompoundSQL.GroupByClause = "GROUP BY M.MODALITY_TYPE_KEY";
            // The drill-down repeats the inner row set, adds S.SITE_WORKLIST_KEY, and returns one
            // key per row instead of an average. Its joins and its version, addendum, approval and
            // date conditions match the main query. A change to one query must also be made in the
            // other, or the drill-down will list rows that the bars never counted.
            mWidgetCompoundSQL.DrillDownSelectAndFromClause = string.Format(@"select site_worklist_key
                                                                        from (select [##ColumnPlaceHolder##] s.site_worklist_key,
                                                                           s.org_structure_key, s.ordering_organization_key, v.patient_class_key, mo.modality_type_key, o.priority_key, ((r.approved_date-r.verified1_date)*24) time_hours
                                                                      from [##TablePlaceHolder##] report r,
                                                                           pps,
                                                                           modality mo,
                                                                           orders o,
                                                                           visit v,
                                                                           site_worklist s
                                                                     where [##RelationPlaceHolder##] r.report_key = s.report_key
                                                                       and pps.pps_key = s.pps_key
                                                                       and pps.modality_key = mo.modality_key
                                                                       and r.is_max_version = 'Y'
                                                                       and o.order_key = s.order_key
                                                                       and v.visit_key = s.visit_key
                                                                       and r.verified1_date between 
                                                                           :{0} AND
                                                                           :{1}
                                                                       and r.approved_date is not null
                                                                       and r.addendum = 'N') m", "FromDateFilter", "ToDateFilter");

            // These are the same five fragments as the main WHERE set, in a different order.
            // Upper-case M matches the lower-case alias m because unquoted Oracle identifiers
            // ignore case.
            mWidgetCompoundSQL.DrillDownWhereConditions = new Dictionary<string, string>();
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrganizationStructureFilter.Identifier, string.Format($"M.ORG_STRUCTURE_KEY IN(:{OrganizationStructureFilter.Identifier})"));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderingOrganizationFilter.Identifier, string.Format($"M.ORDERING_ORGANIZATION_KEY IN(:{OrderingOrganizationFilter.Identifier})"));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(PatientClassFilter.Identifier, string.Format($"M.PATIENT_CLASS_KEY IN (:{PatientClassFilter.Identifier})"));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(ModalityTypeFilter.Identifier, string.Format($"M.MODALITY_TYPE_KEY IN(:{ModalityTypeFilter.Identifier})"));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderPriorityFilter.Identifier, string.Format($"nvl(M.PRIORITY_KEY,0) IN(:{OrderPriorityFilter.Identifier})"));
        }
    
        /// <summary>
        /// The sibling widgets, grouped by order priority and by ordering organization, share this
        /// path except for its last segment.
        /// </summary>
        public override string LocationInTree
        {
            get
            {
                return "Widgets.Turn Around Time.Sign1 To Approved.By Modality Type";
            }
        }
        public override string Description
        {
            get
            {
                return "Turn Around Time from Sign1 to Approved by Modality Type";
            }
        }
        public override string WidgetName
        {
            get
            {
                return "TATSignedToApprovedByModalityType";
            }
        }
        /// <summary>
        /// This names the modality type filter, which is the same dimension the GROUP BY splits on.
        /// </summary>
        public override String GroupByRelevantFilter => (ModalityTypeFilter.Identifier);

    }
}
