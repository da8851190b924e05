/*
 * Builds a column-chart dashboard widget showing the mean hours from an order's request to its
 * report's approval, with one bar per order priority. CreateFilters declares the filters the
 * widget offers. CreateWidgetSQL fills the inherited mWidgetCompoundSQL with a grouped chart query
 * and a drill-down query, which share the same joins and date window. Each optional filter becomes
 * a condition on the inner result set M, keyed by that filter's identifier.
 */
namespace Velneto.RISr2.r2Dashboard.Widgets
{
    using Velneto.RISr2.r2Dashboard.BaseWidgets;
    using Velneto.RISr2.r2Dashboard.Filters;
    using Velneto.RISr2.Lib.Dashboard;
    using System.Collections.Generic;

    public class TATOrderedToApprovedByOrderPriority : ColumnDataChartBase
    {
        public TATOrderedToApprovedByOrderPriority()
            : base()
        { 

        }
        /// <summary>
        /// Turns the filter names below into entries through DashboardHelper.CreateWidgetDataList
        /// and appends them to the inherited FilterData.
        /// </summary>
        protected override void CreateFilters()
        {
            // "DateFilter" is a literal while the others use each filter class's Identifier. The
            // date range has no where-condition entry; it reaches the SQL through the
            // FromDateFilter and ToDateFilter bind names instead.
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
        /// Both queries pass through string.Format, so {0} and {1} become the bind names
        /// :FromDateFilter and :ToDateFilter. Any literal brace later added to this SQL must be
        /// doubled.
        /// </summary>
        protected override void CreateWidgetSQL()
        {
            // The comma joins are inner joins, so a worklist entry missing its report, procedure
            // step, modality, order or visit is left out. The query keeps only the latest report
            // version that is not an addendum, has an approval date, and whose order falls within
            // the inclusive date window. Oracle date subtraction gives days, so multiplying by 24
            // gives hours: approval 1.5 days after the request gives 36. The outer select averages
            // each group to one decimal, so rows of 2, 3 and 4.5 hours give 9.5/3, shown as 3.2.
            mWidgetCompoundSQL.SelectAndFromCaluse = string.Format(@"SELECT 
                                                                (SELECT DESCRIPTION FROM ORDER_PRIORITY OP WHERE OP.PRIORITY_KEY = M.PRIORITY_KEY) DESCRIPTION, ROUND(SUM(TIME_HOURS)/COUNT(0),1)  TIME_HOURS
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

            // A new dictionary replaces any earlier one. Each key is a filter identifier, and each
            // value is a condition whose bind variable has that same name. Dictionary.Add throws
            // if two identifiers are equal.
            mWidgetCompoundSQL.WhereConditions = new Dictionary<string, string>();
            mWidgetCompoundSQL.WhereConditions.Add(OrganizationStructureFilter.Identifier, string.Format("M.ORG_STRUCTURE_KEY IN(:{0})", OrganizationStructureFilter.Identifier));
            mWidgetCompoundSQL.WhereConditions.Add(OrderingOrganizationFilter.Identifier, string.Format("M.ORDERING_ORGANIZATION_KEY IN(:{0})", OrderingOrganizationFilter.Identifier));
            mWidgetCompoundSQL.WhereConditions.Add(PatientClassFilter.Identifier, string.Format("M.PATIENT_CLASS_KEY IN (:{0})", PatientClassFilter.Identifier));
            mWidgetCompoundSQL.WhereConditions.Add(ModalityTypeFilter.Identifier, string.Format("M.MODALITY_TYPE_KEY IN(:{0})", ModalityTypeFilter.Identifier));
            // nvl turns a null priority into 0, so an order with no priority matches only when 0
            // is among the selected values.
            mWidgetCompoundSQL.WhereConditions.Add(OrderPriorityFilter.Identifier, string.Format("nvl(M.PRIORITY_KEY,0) IN(:{0})", OrderPriorityFilter.Identifier));

            // The correlated DESCRIPTION subquery depends only on this key, so it is valid per
            // group. Orders with a null priority form one group whose description is null.
            mWidgetCompoundSQL.GroupByClause = "GROUP BY M.PRIORITY_KEY";

            // Repeats the joins and conditions of M, adds site_worklist_key, and returns only that
            // column without grouping. The result lists individual worklist entries rather than
            // averages.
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

            // Matches the chart conditions entry for entry. Keep the two dictionaries in step, or
            // the drill-down rows will stop matching the chart.
            mWidgetCompoundSQL.DrillDownWhereConditions = new Dictionary<string, string>();
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrganizationStructureFilter.Identifier, string.Format("M.ORG_STRUCTURE_KEY IN(:{0})", OrganizationStructureFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderingOrganizationFilter.Identifier, string.Format("M.ORDERING_ORGANIZATION_KEY IN(:{0})", OrderingOrganizationFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(PatientClassFilter.Identifier, string.Format("M.PATIENT_CLASS_KEY IN (:{0})", PatientClassFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(ModalityTypeFilter.Identifier, string.Format("M.MODALITY_TYPE_KEY IN(:{0})", ModalityTypeFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderPriorityFilter.Identifier, string.Format("nvl(M.PRIORITY_KEY,0) IN(:{0})", OrderPriorityFilter.Identifier));

        }
        
        #region WidgetName Implementation
        /// <summary>
        /// Produces the dot-separated path Widgets.Turn Around Time.Ordered To Approved.By Order
        /// Priority.
        /// </summary>
        public override string LocationInTree
        {
            get
            {
                return @"Widgets" + @"." + "Turn Around Time" + @"." + "Ordered To Approved" + @"." + "By Order Priority";
            }
        }

        public override string Description
        {
            get
            {
                return @"Turn Around Time from Ordered to Approved by Order Priority";
            }
        }

        public override string WidgetName
        {
            get
            {
                return @"TATOrderedToApprovedByOrderPriority";
            }
        }

        /// <summary>
        /// Names the order-priority filter, the same dimension that GroupByClause groups on.
        /// </summary>
        public override string GroupByRelevantFilter
        {
            get
            {
                return OrderPriorityFilter.Identifier;
            }
        }
        #endregion

    }
}
