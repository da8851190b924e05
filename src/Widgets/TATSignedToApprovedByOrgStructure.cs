/*
 * Builds the SQL for a column chart of the mean number of hours between each report's
 * VERIFIED1_DATE and APPROVED_DATE, giving one value per organisation structure unit.
 * CreateFilters registers the dashboard filters. CreateWidgetSQL then writes the select text,
 * per-filter conditions on alias M, the grouping and a drill-down query into mWidgetCompoundSQL. A
 * report is measured only if IS_MAX_VERSION = 'Y', ADDENDUM = 'N', APPROVED_DATE is set and
 * VERIFIED1_DATE lies within the selected range.
 */
using System.Collections.Generic;
using Velneto.RISr2.Lib.Dashboard;
using Velneto.RISr2.r2Dashboard.Filters;

namespace Velneto.RISr2.r2Dashboard.Widgets
{
    /// <summary>
    /// Column chart of the average hours per organisation structure unit. The main query and the
    /// drill-down query build their hours from the same columns and filter on the same dates, so
    /// a bar and its drill-down list cover the same reports.
    /// </summary>
    public class TATSignedToApprovedByOrgStructure : BaseWidgets.ColumnDataChartBase
    {
        public TATSignedToApprovedByOrgStructure()
        {
        }

        /// <summary>
        /// Apart from "DateFilter", every identifier here reappears as a key in both condition
        /// dictionaries built in CreateWidgetSQL.
        /// </summary>
        protected override void CreateFilters()
        {
            List<string> strFilterList = new List<string> { "DateFilter", OrderingOrganizationFilter.Identifier, PatientClassFilter.Identifier, 
                                                            OrderPriorityFilter.Identifier, ModalityTypeFilter.Identifier, OrganizationStructureFilter.Identifier };

            FilterData.AddRange(DashboardHelper.CreateWidgetDataList(strFilterList));
        }

        /// <summary>
        /// Both date binds constrain VERIFIED1_DATE only, inclusive at each end. A report verified
        /// inside the range is therefore measured even if its approval came after the range ends.
        /// </summary>
        protected override void CreateWidgetSQL()
        {
            // Subtracting one Oracle DATE from another yields days, so multiplying by 24 gives
            // hours: verified at 08:00 and approved at 14:30 the same day gives 0.2708 × 24 = 6.5.
            // The average is SUM over COUNT(0), rounded to one decimal, so three reports of 6.5,
            // 2.0 and 1.0 hours give 9.5 / 3 = 3.17, shown as 3.2. The APPROVED_DATE IS NOT NULL
            // test matters because a null TIME_HOURS would be skipped by SUM yet still counted by
            // COUNT(0), which would drag the average down.
            mWidgetCompoundSQL.SelectAndFromCaluse = string.Format(
                                                              @"SELECT 
                                                                   (SELECT DESCRIPTION FROM ORG_STRUCTURE OO WHERE OO.ORG_STRUCTURE_KEY = M.ORG_STRUCTURE_KEY) NAME, 
                                                                    ROUND(SUM(TIME_HOURS)/COUNT(0),1) TIME_HOURS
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
                                                                       AND R.ADDENDUM = 'N') M", FromDateFilter.Identifier, ToDateFilter.Identifier);

            // Conditions are keyed by filter identifier and test columns of alias M, so each
            // column they name has to stay in the inner select list.
            mWidgetCompoundSQL.WhereConditions = new Dictionary<string, string>();

            mWidgetCompoundSQL.WhereConditions.Add(OrderingOrganizationFilter.Identifier, $"M.ORDERING_ORGANIZATION_KEY IN(:{OrderingOrganizationFilter.Identifier})");
            mWidgetCompoundSQL.WhereConditions.Add(PatientClassFilter.Identifier, $"M.PATIENT_CLASS_KEY IN (:{PatientClassFilter.Identifier})");
            // A report whose order has no priority counts as priority 0 here; without nvl, a null
            // key could never satisfy the IN list.
            mWidgetCompoundSQL.WhereConditions.Add(OrderPriorityFilter.Identifier, $"nvl(M.PRIORITY_KEY,0) IN(:{OrderPriorityFilter.Identifier})");
            mWidgetCompoundSQL.WhereConditions.Add(OrganizationStructureFilter.Identifier, $"M.ORG_STRUCTURE_KEY IN(:{OrganizationStructureFilter.Identifier})");
            mWidgetCompoundSQL.WhereConditions.Add(ModalityTypeFilter.Identifier, $"M.MODALITY_TYPE_KEY IN(:{ModalityTypeFilter.Identifier})");

            // Grouping by ORG_STRUCTURE_KEY alone gives one value per unit. The NAME scalar
            // subquery correlates on that same key, which is what allows it in the grouped select.
            WidgetCompoundSQL.GroupByClause = "GROUP BY M.ORG_STRUCTURE_KEY";

            // Drill-down selects only site_worklist_key out of M. The time_hours expression is
            // still computed in the inner select, and the date binds fill positions {0} and {1}.
            mWidgetCompoundSQL.DrillDownSelectAndFromClause = string.Format(
                                                          @"select site_worklist_key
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
                                                                       and r.addendum = 'N') m", FromDateFilter.Identifier, ToDateFilter.Identifier);


            // Carries the same five condition texts as WhereConditions, keyed by the same
            // identifiers.
            mWidgetCompoundSQL.DrillDownWhereConditions = new Dictionary<string, string>();
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrganizationStructureFilter.Identifier, $"M.ORG_STRUCTURE_KEY IN(:{OrganizationStructureFilter.Identifier})");
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderingOrganizationFilter.Identifier, $"M.ORDERING_ORGANIZATION_KEY IN(:{OrderingOrganizationFilter.Identifier})");
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(PatientClassFilter.Identifier, $"M.PATIENT_CLASS_KEY IN (:{PatientClassFilter.Identifier})");
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(ModalityTypeFilter.Identifier, $"M.MODALITY_TYPE_KEY IN(:{ModalityTypeFilter.Identifier})");
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderPriorityFilter.Identifier, $"nvl(M.PRIORITY_KEY,0) IN(:{OrderPriorityFilter.Identifier})");

        }

        public override string Description
        {
            get
            {
                return "Turn Around Time from Sign1 to Approved by Organization Structure";
            }
        }
        public override string WidgetName
        {
            get
            {
                // A literal matching the class name, independent of any rename.
                return "TATSignedToApprovedByOrgStructure";
            }
        }
        public override string LocationInTree
        {
            get
            {
                return "Widgets.Turn Around Time.Sign1 To Approved.By Organization Structure";
            }
        }
        /// <summary>
        /// Names the organisation structure filter, matching the GROUP BY key.
        /// </summary>
        public override string GroupByRelevantFilter
        {
            get
            {
                return OrganizationStructureFilter.Identifier;
            }
        }

    }
}
