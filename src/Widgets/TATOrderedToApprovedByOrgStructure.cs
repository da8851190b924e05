/*
 * Defines a column-chart dashboard widget giving the average hours between an order being
 * requested and its report being approved, with one bar per organization structure. CreateFilters
 * lists the filters the widget offers. CreateWidgetSQL writes into the inherited
 * mWidgetCompoundSQL a chart query grouped by organization structure key, plus a drill-down query
 * over the same joined rows. Every optional filter is a condition on the inner set M, stored under
 * that filter's identifier.
 */
namespace Velneto.RISr2.r2Dashboard.Widgets
{
    using Velneto.RISr2.r2Dashboard.BaseWidgets;
    using Velneto.RISr2.r2Dashboard.Filters;
    using Velneto.RISr2.Lib.Dashboard;
    using System.Collections.Generic;

    public class TATOrderedToApprovedByOrgStructure : ColumnDataChartBase
    {
        public TATOrderedToApprovedByOrgStructure()
            : base()
        { 

        }

        /// <summary>
        /// Passes six filter names to DashboardHelper.CreateWidgetDataList and adds the entries it
        /// returns to the inherited FilterData.
        /// </summary>
        protected override void CreateFilters()
        {
            // Only "DateFilter" is spelled as a literal. The date window is applied through the
            // :FromDateFilter and :ToDateFilter binds in the query text, not through a condition
            // entry.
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
        /// string.Format substitutes the two bind names into both SQL strings, so a literal brace
        /// added to either must be written as {{ or }}.
        /// </summary>
        protected override void CreateWidgetSQL()
        {
            // Inner joins drop any worklist entry lacking a matching report, procedure step,
            // modality, order or visit. Only the latest, non-addendum, approved report version
            // counts, and only when the order date lies inclusively between the two binds. The day
            // difference is multiplied by 24, so 0.25 days becomes 6 hours. ROUND(SUM/COUNT(0),1)
            // is the group mean to one decimal: 4, 5 and 7 hours give 16/3, shown as 5.3.
            mWidgetCompoundSQL.SelectAndFromCaluse = string.Format(@"SELECT 
                                                                (SELECT DESCRIPTION FROM ORG_STRUCTURE OO WHERE OO.ORG_STRUCTURE_KEY = M.ORG_STRUCTURE_KEY) NAME , ROUND(SUM(TIME_HOURS)/COUNT(0),1) TIME_HOURS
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

            // Replaces any previous dictionary. Each filter identifier maps to a condition on M
            // whose bind variable has the same name, and Add throws on a repeated identifier.
            mWidgetCompoundSQL.WhereConditions = new Dictionary<string, string>();
            // There is no nvl here, so an entry with a null organization structure key is excluded
            // whenever this filter supplies values.
            mWidgetCompoundSQL.WhereConditions.Add(OrganizationStructureFilter.Identifier, string.Format("M.ORG_STRUCTURE_KEY IN(:{0})", OrganizationStructureFilter.Identifier));
            mWidgetCompoundSQL.WhereConditions.Add(OrderingOrganizationFilter.Identifier, string.Format("M.ORDERING_ORGANIZATION_KEY IN(:{0})", OrderingOrganizationFilter.Identifier));
            mWidgetCompoundSQL.WhereConditions.Add(PatientClassFilter.Identifier, string.Format("M.PATIENT_CLASS_KEY IN (:{0})", PatientClassFilter.Identifier));
            mWidgetCompoundSQL.WhereConditions.Add(ModalityTypeFilter.Identifier, string.Format("M.MODALITY_TYPE_KEY IN(:{0})", ModalityTypeFilter.Identifier));
            // A missing priority is read as 0, so such orders pass only when 0 is selected.
            mWidgetCompoundSQL.WhereConditions.Add(OrderPriorityFilter.Identifier, string.Format("nvl(M.PRIORITY_KEY,0) IN(:{0})", OrderPriorityFilter.Identifier));

            // The NAME subquery is correlated on the grouping key alone, which lets it run once
            // per group. A null key forms its own group with a null name.
            mWidgetCompoundSQL.GroupByClause = "GROUP BY M.ORG_STRUCTURE_KEY";

            // Uses the same joins and conditions as the chart query but returns site_worklist_key
            // alone, ungrouped, giving the individual entries rather than averages.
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

            // Copies the chart conditions one for one. A change to either dictionary needs the
            // same change in the other to keep the drill-down rows matching the chart.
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
                // Joins the parts with dots into Widgets.Turn Around Time.Ordered To Approved.By
                // Organization Structure.
                return @"Widgets" + @"." + "Turn Around Time" + @"." + "Ordered To Approved" + @"." + "By Organization Structure";
            }
        }

        public override string Description
        {
            get
            {
                return @"Turn Around Time from Ordered to Approved by Organization Structure";
            }
        }

        public override string WidgetName
        {
            get
            {
                return @"TATOrderedToApprovedByOrgStructure";
            }
        }

        /// <summary>
        /// Returns the organization structure filter, the same dimension GroupByClause uses.
        /// </summary>
        public override string GroupByRelevantFilter
        {
            get
            {
                return OrganizationStructureFilter.Identifier;
            }
        }
        #endregion

    }
}
