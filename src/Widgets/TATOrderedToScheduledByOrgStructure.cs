/*
 * Produces the SQL pieces for a column chart of the average hours from an order's request time to
 * the creation of its scheduled procedure step, with one column per organization structure.
 * CreateFilters registers the filter identifiers the widget offers. CreateWidgetSQL fills
 * mWidgetCompoundSQL with a select, WHERE fragments keyed by those identifiers, a GROUP BY, and a
 * drill-down select with its own fragments. The date range is built into both selects as bind
 * variables named by DashboardHelper.FromDateFilter and ToDateFilter, so it has no fragment. The
 * overridden properties give the widget's tree path, texts and grouping filter.
 */
using Velneto.RISr2.r2Dashboard.BaseWidgets;
using Velneto.RISr2.r2Dashboard.Filters;
using System.Collections.Generic;


namespace Velneto.RISr2.r2Dashboard.Widgets
{
    public class TATOrderedToScheduledByOrgStructure : ColumnDataChartBase
    {
        public TATOrderedToScheduledByOrgStructure()
            : base()
        {

        }

        protected override void CreateFilters()
        {
            // Every identifier except DateFilter has a fragment with the same key in
            // WhereConditions and DrillDownWhereConditions, so keep the three lists in step when
            // adding or removing a filter.
            List<string> lstSelectedFilters = new List<string>() 
            { 
                DateFilter.Identifier, 
                OrderingOrganizationFilter.Identifier, 
                PatientClassFilter.Identifier, 
                OrderPriorityFilter.Identifier,                
                ModalityTypeFilter.Identifier,                 
                OrganizationStructureFilter.Identifier 
            };

            // AddRange appends, so any entries already in FilterData stay ahead of these.
            FilterData.AddRange(DashboardHelper.CreateWidgetDataList(lstSelectedFilters));
        }

        protected override void CreateWidgetSQL()
        {
            // Oracle date subtraction gives days, so a step created 1.5 days after the request
            // gets TIME_HOURS 1.5*24 = 36. Rows whose step was created before the request are
            // dropped, which keeps negative times out of the average. The outer select averages
            // each group as SUM/COUNT rounded to one decimal (36 and 13 hours give 49/2 = 24.5)
            // and looks up the description by key. string.Format fills only {0} and {1} with the
            // bind names; the [##...##] tokens pass through as written.
            mWidgetCompoundSQL.SelectAndFromCaluse = string.Format(@"SELECT 
                                                                (SELECT DESCRIPTION FROM ORG_STRUCTURE OO WHERE OO.ORG_STRUCTURE_KEY = M.ORG_STRUCTURE_KEY) NAME , ROUND(SUM(TIME_HOURS)/COUNT(0),1) TIME_HOURS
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
            // A new dictionary is built on each call, so repeated calls don't fail on duplicate
            // keys in Add. The fragments filter on columns of alias M, so the inner select must
            // keep exposing those columns. Each IN list binds to a variable named after its filter
            // identifier.
            mWidgetCompoundSQL.WhereConditions = new Dictionary<string, string>();
            this.mWidgetCompoundSQL.WhereConditions.Add(OrganizationStructureFilter.Identifier, string.Format("M.ORG_STRUCTURE_KEY IN(:{0})", OrganizationStructureFilter.Identifier));
            this.mWidgetCompoundSQL.WhereConditions.Add(OrderingOrganizationFilter.Identifier, string.Format("M.ORDERING_ORGANIZATION_KEY IN(:{0})", OrderingOrganizationFilter.Identifier));
            this.mWidgetCompoundSQL.WhereConditions.Add(PatientClassFilter.Identifier, string.Format("M.PATIENT_CLASS_KEY IN (:{0})", PatientClassFilter.Identifier));
            this.mWidgetCompoundSQL.WhereConditions.Add(ModalityTypeFilter.Identifier, string.Format("M.MODALITY_TYPE_KEY IN(:{0})", ModalityTypeFilter.Identifier));
            // nvl maps a null priority to 0, so orders without one match only when 0 is among the
            // selected priorities.
            this.mWidgetCompoundSQL.WhereConditions.Add(OrderPriorityFilter.Identifier, string.Format("nvl(M.PRIORITY_KEY,0) IN(:{0})", OrderPriorityFilter.Identifier));

            // The query groups on the key, not the description, so structures that share a
            // description still get separate columns. The scalar subquery is allowed because it
            // uses only the grouped key. A null key forms one group with a null NAME.
            this.mWidgetCompoundSQL.GroupByClause = "GROUP BY M.ORG_STRUCTURE_KEY";

            // Returns the individual site_worklist_key values instead of averages, with no GROUP
            // BY. It repeats the joins and the date range, and adds month_request_datetime as
            // to_char 'MON-YYYY' of the request time. The created-after-request check is applied
            // on n outside the joins, which selects the same rows as the main query.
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

            // These are the same five fragments as WhereConditions, applied to the drill-down's
            // alias m. Oracle matches m to M because unquoted names are case-insensitive, so the
            // listed rows follow the same filters as the chart.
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
                return @"Widgets.Turn Around Time.Ordered To Scheduled.By Organization Structure";
            }
        }

        public override string Description
        {
            get
            {
                return @"Turn Around Time from Ordered to Scheduled by Organization Structure";
            }
        }

        public override string WidgetName
        {
            get
            {
                return "TATOrderedToScheduledByOrgStructure";
            }
        }

        /// <summary>
        /// Returns the identifier of the filter whose key column the GROUP BY uses, which ties
        /// chart columns to OrganizationStructureFilter values.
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
