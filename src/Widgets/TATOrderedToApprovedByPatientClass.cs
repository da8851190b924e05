/*
 * Defines a column-chart dashboard widget that averages, per patient class, the hours from an
 * order's request to the approval of its report. CreateFilters registers the filters this widget
 * exposes. CreateWidgetSQL stores in the inherited mWidgetCompoundSQL a chart query grouped by
 * patient class key and a drill-down query built on the same joins and date window. Optional
 * filters are held as conditions on the inner set M, keyed by filter identifier.
 */
namespace Velneto.RISr2.r2Dashboard.Widgets
{
    using Velneto.RISr2.r2Dashboard.BaseWidgets;
    using Velneto.RISr2.r2Dashboard.Filters;
    using Velneto.RISr2.Lib.Dashboard;
    using System.Collections.Generic;

    public class TATOrderedToApprovedByPatientClass : ColumnDataChartBase
    {
        public TATOrderedToApprovedByPatientClass()
            : base()
        { 

        }
        /// <summary>
        /// Converts the listed filter names with DashboardHelper.CreateWidgetDataList and appends
        /// the result to the inherited FilterData.
        /// </summary>
        protected override void CreateFilters()
        {
            // "DateFilter" is a literal name. The date range is bound through :FromDateFilter and
            // :ToDateFilter inside the SQL rather than through a condition entry.
            List<string> aFilters = new List<string>
                                    {
                                        "DateFilter",
                                        OrderingOrganizationFilter.Identifier,
                                        PatientClassFilter.Identifier,
                                        OrderPriorityFilter.Identifier,
                                        ModalityTypeFilter.Identifier,
                                        OrganizationStructureFilter.Identifier
                                    };

            FilterData.AddRange(DashboardHelper.CreateWidgetDataList(aFilters));
        }
       
        /// <summary>
        /// The two format arguments become Oracle bind names in both queries, so any literal brace
        /// added to the SQL text must be doubled for string.Format.
        /// </summary>
        protected override void CreateWidgetSQL()
        {
            // Comma joins act as inner joins, so an entry missing its report, procedure step,
            // modality, order or visit is dropped. Rows are limited to approved, latest,
            // non-addendum report versions whose order date is inclusively inside the bound range.
            // Multiplying the day difference by 24 gives hours, so 2 days is 48. The outer mean
            // rounds to one decimal: 10, 12 and 15 hours give 37/3, shown as 12.3.
            mWidgetCompoundSQL.SelectAndFromCaluse = string.Format(@"SELECT 
                                                                (SELECT DESCRIPTION FROM PATIENT_CLASS PC WHERE PC.PATIENT_CLASS_KEY = M.PATIENT_CLASS_KEY) CLASS, ROUND(SUM(TIME_HOURS)/COUNT(0),1)  TIME_HOURS
                                                                FROM (SELECT [##ColumnPlaceHolder##] S.ORG_STRUCTURE_KEY, S.ORDERING_ORGANIZATION_KEY, V.PATIENT_CLASS_KEY, MO.MODALITY_TYPE_KEY, O.PRIORITY_KEY, ((R.APPROVED_DATE-O.REQUEST_DATETIME)*24) TIME_HOURS
                                                                  FROM [##TablePlaceHolder##] REPORT R,
                                                                       PPS,
                                                                       MODALITY MO,
                                                                       ORDERS O,
                                                                       VISIT V,
                                                                       SITE_WORKLIST S
                                                                 WHERE [##RelationPlaceHolder##] R.REPORT_KEY = S.REPORT_KEY
                                                                   AND R.IS_MAX_VERSION = 'Y'
                                                                   AND R.ADDENDUM != 'Y'
                                                                   AND PPS.PPS_KEY = S.PPS_KEY
                                                                   AND PPS.MODALITY_KEY = MO.MODALITY_KEY
                                                                   AND O.ORDER_KEY = S.ORDER_KEY
                                                                   AND V.VISIT_KEY = S.VISIT_KEY
                                                                   AND O.REQUEST_DATETIME BETWEEN 
                                                                            :{0} AND
                                                                            :{1}
                                                                   AND R.APPROVED_DATE IS NOT NULL) M", "FromDateFilter", "ToDateFilter");

            // Starts a new dictionary. Each key is a filter identifier and each value a condition
            // using a bind of the same name; a duplicate key makes Add throw.
            mWidgetCompoundSQL.WhereConditions = new Dictionary<string, string>();
            mWidgetCompoundSQL.WhereConditions.Add(OrganizationStructureFilter.Identifier, string.Format("M.ORG_STRUCTURE_KEY IN(:{0})", OrganizationStructureFilter.Identifier));
            mWidgetCompoundSQL.WhereConditions.Add(OrderingOrganizationFilter.Identifier, string.Format("M.ORDERING_ORGANIZATION_KEY IN(:{0})", OrderingOrganizationFilter.Identifier));
            // With no nvl on this column, a visit whose patient class key is null never matches
            // once this filter has values.
            mWidgetCompoundSQL.WhereConditions.Add(PatientClassFilter.Identifier, string.Format("M.PATIENT_CLASS_KEY IN (:{0})", PatientClassFilter.Identifier));
            mWidgetCompoundSQL.WhereConditions.Add(ModalityTypeFilter.Identifier, string.Format("M.MODALITY_TYPE_KEY IN(:{0})", ModalityTypeFilter.Identifier));
            // nvl turns a null priority into 0, so those orders are kept only if 0 is selected.
            mWidgetCompoundSQL.WhereConditions.Add(OrderPriorityFilter.Identifier, string.Format("nvl(M.PRIORITY_KEY,0) IN(:{0})", OrderPriorityFilter.Identifier));

            // The CLASS subquery depends only on the grouping key, so it runs per group. Visits
            // with a null class key share one group whose CLASS is null.
            mWidgetCompoundSQL.GroupByClause = "GROUP BY M.PATIENT_CLASS_KEY";

            // Repeats the joins and conditions of M, adds site_worklist_key, and returns just that
            // column without grouping, listing entries rather than averages.
            mWidgetCompoundSQL.DrillDownSelectAndFromClause = string.Format(@"select site_worklist_key
                                                                      from (select [##ColumnPlaceHolder##] s.site_worklist_key,
                                                                                   s.org_structure_key, s.ordering_organization_key, v.patient_class_key, mo.modality_type_key, o.priority_key, ((r.approved_date-o.request_datetime)*24) time_hours
                                                                              from [##TablePlaceHolder##] report r,
                                                                                   pps,
                                                                                   modality mo,
                                                                                   orders o,
                                                                                   visit v,
                                                                                   site_worklist s
                                                                             where [##RelationPlaceHolder##] r.report_key = s.report_key
                                                                               and r.is_max_version = 'Y'
                                                                               and r.addendum != 'Y'
                                                                               and pps.pps_key = s.pps_key
                                                                               and pps.modality_key = mo.modality_key
                                                                               and o.order_key = s.order_key
                                                                               and v.visit_key = s.visit_key
                                                                               and o.request_datetime between 
                                                                                    :{0} AND
                                                                                    :{1}
                                                                               and r.approved_date is not null) m", "FromDateFilter", "ToDateFilter");

            // Kept identical to the chart conditions. Editing one dictionary without the other
            // makes the drill-down rows diverge from the chart.
            mWidgetCompoundSQL.DrillDownWhereConditions = new Dictionary<string, string>();
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrganizationStructureFilter.Identifier, string.Format("M.ORG_STRUCTURE_KEY IN(:{0})", OrganizationStructureFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderingOrganizationFilter.Identifier, string.Format("M.ORDERING_ORGANIZATION_KEY IN(:{0})", OrderingOrganizationFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(PatientClassFilter.Identifier, string.Format("M.PATIENT_CLASS_KEY IN (:{0})", PatientClassFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(ModalityTypeFilter.Identifier, string.Format("M.MODALITY_TYPE_KEY IN(:{0})", ModalityTypeFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderPriorityFilter.Identifier, string.Format("nvl(M.PRIORITY_KEY,0) IN(:{0})", OrderPriorityFilter.Identifier));

        }

        #region WidgetName Implementation
        public override string LocationInTree
        {
            get
            {
                // Concatenates to Widgets.Turn Around Time.Ordered To Approved.By Patient Class.
                return @"Widgets" + @"." + "Turn Around Time" + @"." + "Ordered To Approved" + @"." + "By Patient Class";
            }
        }

        public override string Description
        {
            get
            {
                return @"Turn Around Time from Ordered to Approved by Patient Class";
            }
        }

        public override string WidgetName
        {
            get
            {
                return @"TATOrderedToApprovedByPatientClass";
            }
        }

        /// <summary>
        /// Returns the patient class filter, matching the column named in GroupByClause.
        /// </summary>
        public override string GroupByRelevantFilter
        {
            get
            {
                return PatientClassFilter.Identifier;
            }
        }
        #endregion
    }
}
