/*
 * Produces the SQL pieces for a column chart of the average hours between an order's request and
 * the creation of its scheduled procedure step, with one column per patient class. CreateFilters
 * lists the filter identifiers offered to the user. CreateWidgetSQL writes into mWidgetCompoundSQL
 * the aggregate select, its WHERE fragments, the GROUP BY on the visit's patient class, and a
 * drill-down select with matching fragments. Both selects carry the date range as bind variables
 * named by DashboardHelper, so only the non-date filters have fragments. Apart from the grouping
 * column, the label and the description lookup, the queries are identical to those of
 * TATOrderedToScheduledByOrgStructure.
 */
using Velneto.RISr2.r2Dashboard.BaseWidgets;
using Velneto.RISr2.r2Dashboard.Filters;
using System.Collections.Generic;


namespace Velneto.RISr2.r2Dashboard.Widgets
{
    public class TATOrderedToScheduledByPatientClass : ColumnDataChartBase
    {
        public TATOrderedToScheduledByPatientClass()
            : base()
        {

        }

        protected override void CreateFilters()
        {
            // Organization structure, patient class, priority, modality type and ordering
            // organization each map to a fragment keyed by the same identifier below. DateFilter
            // has none because the range is already inside the selects.
            List<string> lstSelectedFilters = new List<string>() 
            { 
                DateFilter.Identifier, 
                OrderingOrganizationFilter.Identifier, 
                PatientClassFilter.Identifier, 
                OrderPriorityFilter.Identifier,                
                ModalityTypeFilter.Identifier,                 
                OrganizationStructureFilter.Identifier 
            };

            // AddRange appends, keeping any earlier FilterData entries first.
            FilterData.AddRange(DashboardHelper.CreateWidgetDataList(lstSelectedFilters));
        }

        protected override void CreateWidgetSQL()
        {
            // TIME_HOURS multiplies the Oracle date difference in days by 24, so a step created
            // 0.25 days after the request yields 6 hours. Only steps created at or after the
            // request time count. The outer select averages each class as SUM/COUNT rounded to one
            // decimal and looks up the class description: 6, 6 and 7 hours give 19/3 = 6.333…,
            // shown as 6.3. Format fills only {0} and {1}; the bracketed ## tokens stay in the
            // text.
            mWidgetCompoundSQL.SelectAndFromCaluse = string.Format(@"SELECT 
                                                                (SELECT DESCRIPTION FROM PATIENT_CLASS PC WHERE PC.PATIENT_CLASS_KEY = M.PATIENT_CLASS_KEY) CLASS, ROUND(SUM(TIME_HOURS)/COUNT(0),1)  TIME_HOURS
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
                                                             AND SPS.SPS_CREATED_DATE >= O.REQUEST_DATETIME) M",
                                                        DashboardHelper.FromDateFilter, DashboardHelper.ToDateFilter);
            // The dictionary is recreated on every call, so Add never meets an existing key. Each
            // fragment names an M column and binds an IN list to a variable named after its filter
            // identifier, so the inner select must keep those columns.
            mWidgetCompoundSQL.WhereConditions = new Dictionary<string, string>();
            this.mWidgetCompoundSQL.WhereConditions.Add(OrganizationStructureFilter.Identifier, string.Format("M.ORG_STRUCTURE_KEY IN(:{0})", OrganizationStructureFilter.Identifier));
            this.mWidgetCompoundSQL.WhereConditions.Add(OrderingOrganizationFilter.Identifier, string.Format("M.ORDERING_ORGANIZATION_KEY IN(:{0})", OrderingOrganizationFilter.Identifier));
            this.mWidgetCompoundSQL.WhereConditions.Add(PatientClassFilter.Identifier, string.Format("M.PATIENT_CLASS_KEY IN (:{0})", PatientClassFilter.Identifier));
            this.mWidgetCompoundSQL.WhereConditions.Add(ModalityTypeFilter.Identifier, string.Format("M.MODALITY_TYPE_KEY IN(:{0})", ModalityTypeFilter.Identifier));
            // A null PRIORITY_KEY is compared as 0, so selecting priority 0 includes orders with
            // no priority.
            this.mWidgetCompoundSQL.WhereConditions.Add(OrderPriorityFilter.Identifier, string.Format("nvl(M.PRIORITY_KEY,0) IN(:{0})", OrderPriorityFilter.Identifier));

            // Grouping on PATIENT_CLASS_KEY lets the select use a scalar lookup of that key.
            // Classes with equal descriptions stay separate, and visits with a null class form one
            // group whose CLASS is null.
            this.mWidgetCompoundSQL.GroupByClause = "GROUP BY M.PATIENT_CLASS_KEY";

            // Lists the site_worklist_key of each contributing row, ungrouped. Its joins and date
            // range match the main select. The request-month text and the
            // created-at-or-after-request test sit in the outer layers over n, which leaves the
            // row set unchanged.
            mWidgetCompoundSQL.DrillDownSelectAndFromClause = string.Format(@"select site_worklist_key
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
                                                                     where n.sps_created_date >= n.request_datetime) m",
                                                                                 DashboardHelper.FromDateFilter, DashboardHelper.ToDateFilter);

            // Mirrors WhereConditions against the drill-down's alias m, which Oracle treats the
            // same as M, so the listed keys obey the same five filters.
            mWidgetCompoundSQL.DrillDownWhereConditions = new Dictionary<string, string>();
            this.mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrganizationStructureFilter.Identifier, string.Format("M.ORG_STRUCTURE_KEY IN(:{0})", OrganizationStructureFilter.Identifier));
            this.mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderingOrganizationFilter.Identifier, string.Format("M.ORDERING_ORGANIZATION_KEY IN(:{0})", OrderingOrganizationFilter.Identifier));
            this.mWidgetCompoundSQL.DrillDownWhereConditions.Add(PatientClassFilter.Identifier, string.Format("M.PATIENT_CLASS_KEY IN (:{0})", PatientClassFilter.Identifier));
            this.mWidgetCompoundSQL.DrillDownWhereConditions.Add(ModalityTypeFilter.Identifier, string.Format("M.MODALITY_TYPE_KEY IN(:{0})", ModalityTypeFilter.Identifier));
            this.mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderPriorityFilter.Identifier, string.Format("nvl(M.PRIORITY_KEY,0) IN(:{0})", OrderPriorityFilter.Identifier));
        
        }

        public override string LocationInTree
        {
            get
            {
                return @"Widgets.Turn Around Time.Ordered To Scheduled.By Patient Class";
            }
        }

        public override string Description
        {
            get
            {
                return @"Turn Around Time from Ordered to Scheduled by Patient Class";
            }
        }

        public override string WidgetName
        {
            get
            {
                return "TATOrderedToScheduledByPatientClass";
            }
        }

        /// <summary>
        /// Names PatientClassFilter because its key column is the one in the GROUP BY, so chart
        /// columns correspond to values of that filter.
        /// </summary>
        public override string GroupByRelevantFilter
        {
            get
            {
                return PatientClassFilter.Identifier;
            }
        }
    }
}
