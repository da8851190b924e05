/*
 * Builds the SQL for a column chart of average hours from sign1 (VERIFIED1_DATE) to APPROVED_DATE,
 * with one bar per ordering organization, labelled by the organization's NAME. It registers the
 * same filters and the same inner row set M as the modality type and order priority variants, and
 * it has the same drill-down query. It differs only in the label subquery and the GROUP BY column.
 * CreateFilters supplies the filter identifiers, CreateWidgetSQL fills the inherited
 * mWidgetCompoundSQL, and the overrides give the name, description, tree path and grouping filter.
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
    public class TATSignedToApprovedByOrderingOrganization : ColumnDataChartBase
     {
        public TATSignedToApprovedByOrderingOrganization()
        {
        }
        /// <summary>
        /// "DateFilter" is listed as a literal. Its range is bound in the inner query rather than
        /// through a WHERE fragment keyed by identifier.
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
        /// Only {0} and {1} are replaced, producing the bind names :FromDateFilter and
        /// :ToDateFilter. The bracketed placeholder tokens pass through string.Format unchanged.
        /// </summary>
        protected override void CreateWidgetSQL()
        {
            // TIME_HOURS is (APPROVED_DATE - VERIFIED1_DATE) * 24, so a two-day gap gives 48. Each
            // organization's bar is SUM/COUNT(0) rounded to one decimal: rows of 48, 24 and 1 give
            // 73/3 = 24.33, shown as 24.3. COUNT(0) counts all rows in a group, so division by
            // zero cannot happen. NAME is null for a key with no ORDERING_ORGANIZATION row.
            mWidgetCompoundSQL.SelectAndFromCaluse = string.Format(@"SELECT 
                                                                   (SELECT NAME FROM ORDERING_ORGANIZATION OO WHERE OO.ORDERING_ORGANIZATION_KEY = M.ORDERING_ORGANIZATION_KEY) NAME, 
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
                                                                       AND R.IS_MAX_VERSION = 'Y'
                                                                       AND R.VERIFIED1_DATE BETWEEN
                                                                           :{0} AND
                                                                           :{1}
                                                                       AND R.APPROVED_DATE IS NOT NULL
                                                                       AND R.ADDENDUM = 'N') M", "FromDateFilter", "ToDateFilter");

            // The fragments name M's columns, so they fit only at the outer level. Adding the same
            // identifier twice would make Dictionary.Add throw.
            mWidgetCompoundSQL.WhereConditions = new Dictionary<string, string>();
            // The $-string is already complete. string.Format with no arguments hands it back
            // unchanged, unless a brace appears, in which case Format throws.
            mWidgetCompoundSQL.WhereConditions.Add(OrderingOrganizationFilter.Identifier, string.Format($"M.ORDERING_ORGANIZATION_KEY IN(:{OrderingOrganizationFilter.Identifier})"));
            mWidgetCompoundSQL.WhereConditions.Add(PatientClassFilter.Identifier, string.Format($"M.PATIENT_CLASS_KEY IN (:{PatientClassFilter.Identifier})"));
            // Through nvl, a null priority counts as 0, so unprioritised orders pass only when 0
            // is chosen.
            mWidgetCompoundSQL.WhereConditions.Add(OrderPriorityFilter.Identifier, string.Format($"nvl(M.PRIORITY_KEY,0) IN(:{OrderPriorityFilter.Identifier})"));
            mWidgetCompoundSQL.WhereConditions.Add(OrganizationStructureFilter.Identifier, string.Format($"M.ORG_STRUCTURE_KEY IN(:{OrganizationStructureFilter.Identifier})"));
            mWidgetCompoundSQL.WhereConditions.Add(ModalityTypeFilter.Identifier, string.Format($"M.MODALITY_TYPE_KEY IN(:{ModalityTypeFilter.Identifier})"));
            // Grouping by key keeps two organizations with the same NAME as separate bars. The
            // column must match the one the NAME subquery compares against.
            mWidgetCompoundSQL.GroupByClause = "GROUP BY M.ORDERING_ORGANIZATION_KEY";
            // The drill-down returns one SITE_WORKLIST_KEY per row that feeds the average, using
            // the same joins and conditions as the main inner query. Both queries must be changed
            // together to stay consistent.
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
            // These mirror the main WHERE fragments. The upper-case M still matches the alias m,
            // because unquoted Oracle identifiers ignore case.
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
                return "Turn Around Time from Sign1 to Approved by Ordering Organization";
            }
        }
        public override string WidgetName
        {
            get
            {
                return "TATSignedToApprovedByOrderingOrganization";
            }
        }
        /// <summary>
        /// The path differs from the sibling widgets only in its last segment.
        /// </summary>
        public override String LocationInTree
        {
            get
            {
                return "Widgets.Turn Around Time.Sign1 To Approved.By Ordering Organization";
            }
        }
        /// <summary>
        /// This names the ordering organization filter, which matches the column the GROUP BY
        /// splits on.
        /// </summary>
        public override String GroupByRelevantFilter => (OrderingOrganizationFilter.Identifier);
    }
}
