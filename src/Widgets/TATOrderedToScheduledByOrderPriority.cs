/*
 * Averages, per order priority, the hours from ORDERS.REQUEST_DATETIME to SPS.SPS_CREATED_DATE for
 * a column chart. CreateFilters appends its filters to the inherited FilterData. CreateWidgetSQL
 * writes the chart query parts and a drill-down query into the inherited mWidgetCompoundSQL. The
 * drill-down query returns SITE_WORKLIST keys. Each query carries one condition per filter, keyed
 * by filter identifier. The properties supply the tree path, the texts, and the filter that
 * matches the grouping.
 */
using System;
using System.Collections.Generic;

using Velneto.RISr2.Lib.Dashboard;

using Velneto.RISr2.r2Dashboard.BaseWidgets;
using Velneto.RISr2.r2Dashboard.Filters;

namespace Velneto.RISr2.r2Dashboard.Widgets
{
    public class TATOrderedToScheduledByOrderPriority : ColumnDataChartBase
    {
        public TATOrderedToScheduledByOrderPriority()
            : base()
        { 
    
        }

        /// <summary>
        /// Lists the same six filter keys as the modality-type widget. DateFilter gets no
        /// WhereConditions entry, because its range is bound inside the subquery.
        /// </summary>
        protected override void CreateFilters()
        {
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
        /// Placeholders {0} and {1} become the bind names FromDateFilter and ToDateFilter, giving
        /// :FromDateFilter and :ToDateFilter. The [##...##] tokens are left as written.
        /// </summary>
        protected override void CreateWidgetSQL()
        {
            // TIME_HOURS is the day difference times 24, so 1.5 days gives 36 hours.
            // ROUND(SUM/COUNT, 1) is the group mean: 36 and 12 hours give 24.0. BETWEEN includes
            // both ends of the date range. Rows whose SPS was created before the request are
            // excluded, so no negative value can lower an average.
            mWidgetCompoundSQL.SelectAndFromCaluse = String.Format(@"SELECT 
                                                                (SELECT DESCRIPTION FROM ORDER_PRIORITY OP WHERE OP.PRIORITY_KEY = M.PRIORITY_KEY) DESCRIPTION, ROUND(SUM(TIME_HOURS)/COUNT(0),1)  TIME_HOURS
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
            
            // The dictionary is recreated on every call, and Add throws if two identifiers are
            // equal. Conditions refer to alias M, so they apply to the computed rows.
            mWidgetCompoundSQL.WhereConditions = new Dictionary<string, string>();
            mWidgetCompoundSQL.WhereConditions.Add(OrganizationStructureFilter.Identifier, String.Format("M.ORG_STRUCTURE_KEY IN(:{0})", OrganizationStructureFilter.Identifier));
            mWidgetCompoundSQL.WhereConditions.Add(OrderingOrganizationFilter.Identifier, String.Format("M.ORDERING_ORGANIZATION_KEY IN(:{0})", OrderingOrganizationFilter.Identifier));
            mWidgetCompoundSQL.WhereConditions.Add(PatientClassFilter.Identifier, String.Format("M.PATIENT_CLASS_KEY IN (:{0})", PatientClassFilter.Identifier));
            mWidgetCompoundSQL.WhereConditions.Add(ModalityTypeFilter.Identifier, String.Format("M.MODALITY_TYPE_KEY IN(:{0})", ModalityTypeFilter.Identifier));
            // Orders with no priority are compared as 0 here. However, GROUP BY M.PRIORITY_KEY
            // below still puts them in their own NULL group. That group's DESCRIPTION lookup
            // returns null, because no PRIORITY_KEY equals NULL.
            mWidgetCompoundSQL.WhereConditions.Add(OrderPriorityFilter.Identifier, String.Format("nvl(M.PRIORITY_KEY,0) IN(:{0})", OrderPriorityFilter.Identifier));            
            
            // One column per priority key. The scalar ORDER_PRIORITY lookup depends only on this
            // key, so it is valid within each group.
            mWidgetCompoundSQL.GroupByClause = "GROUP BY M.PRIORITY_KEY";

            #region DrillDown SQL

            // Returns one site_worklist_key per qualifying row instead of averages. Layer n
            // computes the same columns plus the key and a 'MON-YYYY' month label, and the >=
            // check is applied above n. Keep the joins and date range in step with the chart query
            // so that drill-down rows match the plotted mean.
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

            // This mirrors WhereConditions for the drill-down query. The uppercase M. prefix still
            // resolves to the lowercase alias m, because Oracle ignores case in unquoted names.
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
            // Dot-separated tree path; only its last level differs from the other
            // ordered-to-scheduled widgets.
            get { return "Widgets.Turn Around Time.Ordered To Scheduled.By Order Priority"; }
        }       

        public override String Description
        {
            get { return "Turn Around Time from Ordered to Scheduled by Order Priority"; }
        }

        public override String WidgetName
        {
            get
            {
                // Kept equal to the class name by hand.
                return "TATOrderedToScheduledByOrderPriority";
            }
        }

        public override String GroupByRelevantFilter
        {
            // Points at the order priority filter, matching GROUP BY M.PRIORITY_KEY.
            get { return OrderPriorityFilter.Identifier; }
        }
    }
}
