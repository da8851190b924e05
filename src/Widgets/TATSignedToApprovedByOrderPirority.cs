/*
 * Builds the SQL for a column chart of average hours from sign1 (VERIFIED1_DATE) to APPROVED_DATE,
 * with one bar per order priority. The filter list, the inner row set M and the drill-down query
 * match the modality type variant. Only the label subquery, the label column name (DESCRIPTION)
 * and the GROUP BY column differ. CreateFilters registers the filters, CreateWidgetSQL fills the
 * inherited mWidgetCompoundSQL, and the property overrides give the name, description, tree path
 * and grouping filter.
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
    public class TATSignedToApprovedByOrderPirority : ColumnDataChartBase
     {
        public TATSignedToApprovedByOrderPirority()
        {
        }
        /// <summary>
        /// "DateFilter" is a literal rather than an Identifier. Its range is bound inside the inner
        /// query, not through a keyed WHERE fragment.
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
            FilterData.AddRange(DashboardHelper.CreateWidgetDataList(lFilterList));
        }
        /// <summary>
        /// string.Format fills only {0} and {1}, which become :FromDateFilter and :ToDateFilter.
        /// The placeholder tokens in brackets are left in the text as written.
        /// </summary>
        protected override void CreateWidgetSQL()
        {
            // The average is SUM/COUNT(0) over each priority's rows, rounded to one decimal. For
            // example, rows of 1.5, 2 and 4 hours give 7.5/3 = 2.5. TIME_HOURS is (APPROVED_DATE -
            // VERIFIED1_DATE) * 24, so a gap of 0.25 days gives 6. Conditions appear in a
            // different order from the drill-down, but they select the same rows: latest version
            // only, no addenda, approval date present, and VERIFIED1_DATE inclusive in the range.
            mWidgetCompoundSQL.SelectAndFromCaluse = string.Format(@"SELECT 
                                                                   (SELECT DESCRIPTION FROM ORDER_PRIORITY OP WHERE OP.PRIORITY_KEY = M.PRIORITY_KEY) DESCRIPTION, 
                                                                    ROUND(SUM(TIME_HOURS)/COUNT(0),1)  TIME_HOURS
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
                                                                       AND O.ORDER_KEY = S.ORDER_KEY
                                                                       AND V.VISIT_KEY = S.VISIT_KEY
                                                                       AND R.VERIFIED1_DATE BETWEEN
                                                                           :{0} AND
                                                                           :{1}
                                                                       AND R.IS_MAX_VERSION = 'Y'
                                                                       AND R.ADDENDUM = 'N'
                                                                       AND R.APPROVED_DATE IS NOT NULL) M", "FromDateFilter", "ToDateFilter");
            // Each fragment refers to M, so it applies only at the outer level. Each key is one
            // filter identifier and may be added once.
            mWidgetCompoundSQL.WhereConditions = new Dictionary<string, string>();
            // The interpolation builds the whole string, and string.Format with no arguments
            // returns it unchanged unless it contains a brace, in which case Format throws.
            mWidgetCompoundSQL.WhereConditions.Add(OrderingOrganizationFilter.Identifier, string.Format($"M.ORDERING_ORGANIZATION_KEY IN(:{OrderingOrganizationFilter.Identifier})"));
            mWidgetCompoundSQL.WhereConditions.Add(PatientClassFilter.Identifier, string.Format($"M.PATIENT_CLASS_KEY IN (:{PatientClassFilter.Identifier})"));
            // The filter maps a null priority to 0 through nvl, but the GROUP BY below uses the
            // raw key. Rows with no priority can pass the filter only when 0 is selected. They
            // then form their own group, and its DESCRIPTION is null because the subquery's
            // equality test never matches a null key.
            mWidgetCompoundSQL.WhereConditions.Add(OrderPriorityFilter.Identifier, string.Format($"nvl(M.PRIORITY_KEY,0) IN(:{OrderPriorityFilter.Identifier})"));
            mWidgetCompoundSQL.WhereConditions.Add(OrganizationStructureFilter.Identifier, string.Format($"M.ORG_STRUCTURE_KEY IN(:{OrganizationStructureFilter.Identifier})"));
            mWidgetCompoundSQL.WhereConditions.Add(ModalityTypeFilter.Identifier, string.Format($"M.MODALITY_TYPE_KEY IN(:{ModalityTypeFilter.Identifier})"));
            // This column must match the one the DESCRIPTION subquery compares against
            // OP.PRIORITY_KEY, or the labels will not match the bars.
            mWidgetCompoundSQL.GroupByClause = "GROUP BY M.PRIORITY_KEY";
            // The drill-down returns one SITE_WORKLIST_KEY per qualifying row, using the same
            // joins and conditions as the main inner query. Changing only one of the two queries
            // would make the listed rows differ from the rows that were averaged.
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
            // These are the same fragments as the main WHERE set. The capital M still resolves to
            // the lower-case alias m, since unquoted Oracle names ignore case.
            mWidgetCompoundSQL.DrillDownWhereConditions = new Dictionary<string, string>();
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrganizationStructureFilter.Identifier, string.Format($"M.ORG_STRUCTURE_KEY IN(:{OrganizationStructureFilter.Identifier})"));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderingOrganizationFilter.Identifier, string.Format($"M.ORDERING_ORGANIZATION_KEY IN(:{OrderingOrganizationFilter.Identifier})"));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(PatientClassFilter.Identifier, string.Format($"M.PATIENT_CLASS_KEY IN (:{PatientClassFilter.Identifier})"));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(ModalityTypeFilter.Identifier, string.Format($"M.MODALITY_TYPE_KEY IN(:{ModalityTypeFilter.Identifier})"));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderPriorityFilter.Identifier, string.Format($"nvl(M.PRIORITY_KEY,0) IN(:{OrderPriorityFilter.Identifier})"));
        }

        public override string Description
        {
            get
            {
                return "Turn Around Time from Sign1 to Approved by Order Priority";
            }
        }
        public override string WidgetName
        {
            get
            {
                return "TATSignedToApprovedByOrderPriority";
            }
        }
        /// <summary>
        /// The path differs from the sibling widgets only in its last segment.
        /// </summary>
        public override String LocationInTree
        {
            get
            {
                return "Widgets.Turn Around Time.Sign1 To Approved.By Order Priority";
            }
        }
        /// <summary>
        /// This names the order priority filter, which is the dimension the GROUP BY splits on.
        /// </summary>
        public override String GroupByRelevantFilter => (OrderPriorityFilter.Identifier);
    }
}
