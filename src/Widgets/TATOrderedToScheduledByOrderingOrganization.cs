/*
 * Averages, per ordering organization, the hours from ORDERS.REQUEST_DATETIME to
 * SPS.SPS_CREATED_DATE for a column chart. CreateFilters appends six filters to the inherited
 * FilterData. CreateWidgetSQL stores the chart query's SELECT/FROM, per-filter conditions and
 * GROUP BY in the inherited mWidgetCompoundSQL, followed by a drill-down query of SITE_WORKLIST
 * keys with its own copy of the conditions. The properties return fixed texts and the filter tied
 * to the grouping.
 */
using System;
using System.Collections.Generic;

using Velneto.RISr2.Lib.Dashboard;

using Velneto.RISr2.r2Dashboard.BaseWidgets;
using Velneto.RISr2.r2Dashboard.Filters;

namespace Velneto.RISr2.r2Dashboard.Widgets
{
    public class TATOrderedToScheduledByOrderingOrganization : ColumnDataChartBase
    {
        public TATOrderedToScheduledByOrderingOrganization()
            : base()
        { 
    
        }

        /// <summary>
        /// Appends entries built from the key list. Because AddRange appends, entries already in
        /// FilterData stay.
        /// </summary>
        protected override void CreateFilters()
        {
            // The DateFilter key pairs with the :FromDateFilter and :ToDateFilter binds in the
            // subquery. The other keys pair with WhereConditions entries.
            List<String> filtersKeys = new List<string>()
            {
                "DateFilter",
                OrderingOrganizationFilter.Identifier,
                PatientClassFilter.Identifier, 
                OrderPriorityFilter.Identifier,
                ModalityTypeFilter.Identifier,
                OrganizationStructureFilter.Identifier 
                
            };

            this.FilterData.AddRange(DashboardHelper.CreateWidgetDataList(filtersKeys));
        }

        /// <summary>
        /// Builds both queries with the same joins. Only {0} and {1} are Format placeholders, so
        /// any literal brace added to these strings must be doubled.
        /// </summary>
        protected override void CreateWidgetSQL()
        {
            // The organization key is S.ORDERING_ORGANIZATION_KEY from SITE_WORKLIST, not from
            // ORDERS, so the grouping and its filter both use the worklist's value. Each row's
            // TIME_HOURS is (creation minus request) in days times 24: half a day gives 12. Groups
            // of 12 and 6 hours give ROUND(18 / 2, 1) = 9.0. A row with either date null fails the
            // >= test and is left out.
            mWidgetCompoundSQL.SelectAndFromCaluse = String.Format(@"SELECT 
                                                                (SELECT NAME FROM ORDERING_ORGANIZATION OO WHERE OO.ORDERING_ORGANIZATION_KEY = M.ORDERING_ORGANIZATION_KEY) NAME, ROUND(SUM(TIME_HOURS)/COUNT(0),1)  TIME_HOURS
                                                                  FROM (SELECT [##ColumnPlaceHolder##] S.ORG_STRUCTURE_KEY, S.ORDERING_ORGANIZATION_KEY, V.PATIENT_CLASS_KEY, MO.MODALITY_TYPE_KEY, O.PRIORITY_KEY, ((SPS.SPS_CREATED_DATE-O.REQUEST_DATETIME)*24) TIME_HOURS,
                                                                   SPS.SPS_CREATED_DATE, O.REQUEST_DATETIME
                                                              FROM [##TablePlaceHolder##] SPS,
                                                                   MODALITY MO,
                                                                   ORDERS O,
                                                                   VISIT V,
                                                                   SITE_WORKLIST S
                                                             WHERE [##RelationPlaceHolder##] SPS.SPS_ID = S.SPS_ID
                                                               AND SPS.MODALITY_KEY = MO.MODALITY_KEY
                                                               AND O.ORDER_KEY = S.ORDER_KEY
                                                               AND V.VISIT_KEY = S.VISIT_KEY
                                                               AND O.REQUEST_DATETIME BETWEEN 
                                                               :{0} AND
                                                               :{1}
                                                             AND SPS.SPS_CREATED_DATE >= O.REQUEST_DATETIME) M", "FromDateFilter", "ToDateFilter");
            
            // The conditions are reset on each call and keyed by filter identifier; a duplicate
            // key makes Add throw. They act on alias M, after the date range is applied.
            mWidgetCompoundSQL.WhereConditions = new Dictionary<string, string>();
            mWidgetCompoundSQL.WhereConditions.Add(OrganizationStructureFilter.Identifier, String.Format("M.ORG_STRUCTURE_KEY IN(:{0})", OrganizationStructureFilter.Identifier));
            mWidgetCompoundSQL.WhereConditions.Add(OrderingOrganizationFilter.Identifier, String.Format("M.ORDERING_ORGANIZATION_KEY IN(:{0})", OrderingOrganizationFilter.Identifier));
            mWidgetCompoundSQL.WhereConditions.Add(PatientClassFilter.Identifier, String.Format("M.PATIENT_CLASS_KEY IN (:{0})", PatientClassFilter.Identifier));
            mWidgetCompoundSQL.WhereConditions.Add(ModalityTypeFilter.Identifier, String.Format("M.MODALITY_TYPE_KEY IN(:{0})", ModalityTypeFilter.Identifier));
            // nvl treats a null priority as 0, so such orders pass only when 0 is among the
            // selected priorities.
            mWidgetCompoundSQL.WhereConditions.Add(OrderPriorityFilter.Identifier, String.Format("nvl(M.PRIORITY_KEY,0) IN(:{0})", OrderPriorityFilter.Identifier));            
            
            // Groups by key, so organizations with equal names still get separate columns. The
            // NAME lookup uses only the grouped key.
            mWidgetCompoundSQL.GroupByClause = "GROUP BY M.ORDERING_ORGANIZATION_KEY";

            #region DrillDown SQL

            // The drill-down lists site_worklist_key per row, with the >= filter moved above layer
            // n and a 'MON-YYYY' month label added. Its joins and date range must stay identical
            // to the chart query, so that the listed rows are the ones that were averaged.
            mWidgetCompoundSQL.DrillDownSelectAndFromClause = String.Format(@"select site_worklist_key
                                                                      from (select [##ColumnPlaceHolderOnlyName##] site_worklist_key, org_structure_key, ordering_organization_key, patient_class_key, modality_type_key, priority_key, time_hours, sps_created_date, request_datetime, month_request_datetime
                                                                              from (select [##ColumnPlaceHolder##] s.site_worklist_key,
                                                                                           s.org_structure_key, s.ordering_organization_key, v.patient_class_key, mo.modality_type_key, o.priority_key, ((sps.sps_created_date-o.request_datetime)*24) time_hours,
                                                                                           sps.sps_created_date, o.request_datetime,
                                                                                           to_char(o.request_datetime, 'MON-YYYY') month_request_datetime
                                                                                      from [##TablePlaceHolder##] sps,
                                                                                           modality mo,
                                                                                           orders o,
                                                                                           visit v,
                                                                                           site_worklist s
                                                                                     where [##RelationPlaceHolder##] sps.sps_id = s.sps_id
                                                                                       and sps.modality_key = mo.modality_key
                                                                                       and o.order_key = s.order_key
                                                                                       and v.visit_key = s.visit_key
                                                                                       and o.request_datetime between 
                                                                                           :{0} AND
                                                                                           :{1}
                                                                                     ) n
                                                                     where n.sps_created_date >= n.request_datetime) m", "FromDateFilter", "ToDateFilter");            

            // These are the same conditions as the chart query; the M. prefix matches the
            // lowercase alias m, because unquoted Oracle names ignore case. Edit both dictionaries
            // together.
            mWidgetCompoundSQL.DrillDownWhereConditions = new Dictionary<string, string>();
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrganizationStructureFilter.Identifier, String.Format("M.ORG_STRUCTURE_KEY IN(:{0})", OrganizationStructureFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderingOrganizationFilter.Identifier, String.Format("M.ORDERING_ORGANIZATION_KEY IN(:{0})", OrderingOrganizationFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(PatientClassFilter.Identifier, String.Format("M.PATIENT_CLASS_KEY IN (:{0})", PatientClassFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(ModalityTypeFilter.Identifier, String.Format("M.MODALITY_TYPE_KEY IN(:{0})", ModalityTypeFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderPriorityFilter.Identifier, String.Format("nvl(M.PRIORITY_KEY,0) IN(:{0})", OrderPriorityFilter.Identifier));

            #endregion

        }

        public override String LocationInTree
        {
            // Dot-separated tree path ending in this widget's own level.
            get { return "Widgets.Turn Around Time.Ordered To Scheduled.By Ordering Organization"; }
        }       

        public override String Description
        {
            get { return "Turn Around Time from Ordered to Scheduled by Ordering Organization"; }
        }

        public override String WidgetName
        {
            get
            {
                // A literal matching the class name; it does not follow a rename.
                return "TATOrderedToScheduledByOrderingOrganization";
            }
        }

        public override String GroupByRelevantFilter
        {
            // Returns the ordering organization filter, the same dimension as GROUP BY
            // M.ORDERING_ORGANIZATION_KEY.
            get { return OrderingOrganizationFilter.Identifier; }
        }
    }
}
