/*
 * Averages, for a column chart, the hours from ORDERS.REQUEST_DATETIME to SPS.SPS_CREATED_DATE,
 * with one column per modality type. CreateFilters appends the selectable filters to the inherited
 * FilterData. CreateWidgetSQL fills the inherited mWidgetCompoundSQL with the parts of the chart
 * query, then a drill-down query that lists the SITE_WORKLIST rows behind each column. Both
 * queries use the same joins and date range. Each keeps one condition per filter, keyed by the
 * filter identifier. The properties give the widget's tree path, its texts, and the filter that
 * matches the grouping column.
 */
using System;
using System.Collections.Generic;

using Velneto.RISr2.Lib.Dashboard;

using Velneto.RISr2.r2Dashboard.BaseWidgets;
using Velneto.RISr2.r2Dashboard.Filters;

namespace Velneto.RISr2.r2Dashboard.Widgets
{
    public class TATOrderedToScheduledByModalityType : ColumnDataChartBase
    {
        public TATOrderedToScheduledByModalityType()
            : base()
        { 
    
        }

        /// <summary>
        /// Builds widget data entries from the key list through DashboardHelper. AddRange adds them
        /// to whatever FilterData already holds rather than replacing it.
        /// </summary>
        protected override void CreateFilters()
        {
            // Every key except DateFilter has a condition under the same identifier in
            // CreateWidgetSQL. The date range is bound inside the subquery instead, as
            // :FromDateFilter and :ToDateFilter.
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
        /// String.Format touches only {0} and {1}, so the [##...##] tokens pass through unchanged.
        /// A literal brace added to these strings would have to be doubled, or Format throws.
        /// </summary>
        protected override void CreateWidgetSQL()
        {
            // Subquery M gives one row per joined worklist entry. Its TIME_HOURS is the date
            // difference in days times 24: a request at 08:00 and creation at 14:00 the same day
            // gives 0.25 * 24 = 6. The outer query takes the group mean rounded to one decimal, so
            // rows of 2, 3 and 5.5 hours give 10.5 / 3 = 3.5. The >= condition drops rows created
            // before the request and rows with either date null. As a result, COUNT(0) never
            // counts a row whose TIME_HOURS is null.
            mWidgetCompoundSQL.SelectAndFromCaluse = String.Format(@"SELECT 
                                                                (SELECT DESCRIPTION FROM MODALITY_TYPE MT WHERE MT.MODALITY_TYPE_KEY = M.MODALITY_TYPE_KEY) DESCR, ROUND(SUM(TIME_HOURS)/COUNT(0),1)  TIME_HOURS
                                                                  FROM (SELECT 
                                                                   [##ColumnPlaceHolder##]
                                                                    S.ORG_STRUCTURE_KEY, S.ORDERING_ORGANIZATION_KEY, V.PATIENT_CLASS_KEY, MO.MODALITY_TYPE_KEY, O.PRIORITY_KEY, ((SPS.SPS_CREATED_DATE-O.REQUEST_DATETIME)*24) TIME_HOURS,
                                                                   SPS.SPS_CREATED_DATE, O.REQUEST_DATETIME
                                                              FROM 
                                                                   [##TablePlaceHolder##]
                                                                   SPS,
                                                                   MODALITY MO,
                                                                   ORDERS O,
                                                                   VISIT V,
                                                                   SITE_WORKLIST S
                                                             WHERE 
                                                                   [##RelationPlaceHolder##]
                                                                   SPS.SPS_ID = S.SPS_ID
                                                               AND SPS.MODALITY_KEY = MO.MODALITY_KEY
                                                               AND O.ORDER_KEY = S.ORDER_KEY
                                                               AND V.VISIT_KEY = S.VISIT_KEY
                                                               AND O.REQUEST_DATETIME BETWEEN 
                                                               :{0} AND
                                                               :{1}
                                                             AND SPS.SPS_CREATED_DATE >= O.REQUEST_DATETIME) M", "FromDateFilter", "ToDateFilter");
            
            // A new dictionary is made on each call, so earlier conditions are discarded. Add
            // throws on a repeated key. The conditions name columns of alias M, so they filter the
            // subquery's output after the joins and date range have been applied.
            mWidgetCompoundSQL.WhereConditions = new Dictionary<string, string>();
            // Each value binds a list parameter named after its own filter identifier inside
            // IN(...).
            mWidgetCompoundSQL.WhereConditions.Add(OrganizationStructureFilter.Identifier, String.Format("M.ORG_STRUCTURE_KEY IN(:{0})", OrganizationStructureFilter.Identifier));
            mWidgetCompoundSQL.WhereConditions.Add(OrderingOrganizationFilter.Identifier, String.Format("M.ORDERING_ORGANIZATION_KEY IN(:{0})", OrderingOrganizationFilter.Identifier));
            mWidgetCompoundSQL.WhereConditions.Add(PatientClassFilter.Identifier, String.Format("M.PATIENT_CLASS_KEY IN (:{0})", PatientClassFilter.Identifier));
            mWidgetCompoundSQL.WhereConditions.Add(ModalityTypeFilter.Identifier, String.Format("M.MODALITY_TYPE_KEY IN(:{0})", ModalityTypeFilter.Identifier));
            // nvl maps a missing priority to 0, so orders without one are kept when 0 is among the
            // chosen values. A bare NULL never matches IN, so those orders would otherwise always
            // drop out.
            mWidgetCompoundSQL.WhereConditions.Add(OrderPriorityFilter.Identifier, String.Format("nvl(M.PRIORITY_KEY,0) IN(:{0})", OrderPriorityFilter.Identifier));            
            
            // Grouping by the key rather than the description keeps two modality types that share
            // a description in separate columns. The DESCR lookup refers only to
            // M.MODALITY_TYPE_KEY, which this grouping allows.
            mWidgetCompoundSQL.GroupByClause = "GROUP BY M.MODALITY_TYPE_KEY";

            #region DrillDown SQL

            // The inner layer adds s.site_worklist_key and a to_char 'MON-YYYY' month label. The
            // >= check moves to the layer over n. The outer layer returns only site_worklist_key,
            // one per row, with no grouping. The joins and date range must match the chart query,
            // or drilling into a column lists rows that were not averaged into it.
            mWidgetCompoundSQL.DrillDownSelectAndFromClause = String.Format(@"select site_worklist_key
                                                                      from (select 
                                                                              [##ColumnPlaceHolderOnlyName##]
                                                                              site_worklist_key, org_structure_key, ordering_organization_key, patient_class_key, modality_type_key, priority_key, time_hours, sps_created_date, request_datetime, month_request_datetime
                                                                              from (select 
                                                                                           [##ColumnPlaceHolder##]
                                                                                           s.site_worklist_key,
                                                                                           s.org_structure_key, s.ordering_organization_key, v.patient_class_key, mo.modality_type_key, o.priority_key, ((sps.sps_created_date-o.request_datetime)*24) time_hours,
                                                                                           sps.sps_created_date, o.request_datetime,
                                                                                           to_char(o.request_datetime, 'MON-YYYY') month_request_datetime
                                                                                      from 
                                                                                           [##TablePlaceHolder##]
                                                                                           sps,
                                                                                           modality mo,
                                                                                           orders o,
                                                                                           visit v,
                                                                                           site_worklist s
                                                                                     where 
                                                                                           [##RelationPlaceHolder##]
                                                                                           sps.sps_id = s.sps_id
                                                                                       and sps.modality_key = mo.modality_key
                                                                                       and o.order_key = s.order_key
                                                                                       and v.visit_key = s.visit_key
                                                                                       and o.request_datetime between 
                                                                                           :{0} AND
                                                                                           :{1}
                                                                                     ) n
                                                                     where n.sps_created_date >= n.request_datetime) m", "FromDateFilter", "ToDateFilter");            

            // These are the same five conditions as WhereConditions, and the two dictionaries
            // should be changed together. They write M. while this query's outer alias is
            // lowercase m; they still match because unquoted Oracle identifiers ignore case.
            mWidgetCompoundSQL.DrillDownWhereConditions = new Dictionary<string, string>();
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrganizationStructureFilter.Identifier, String.Format("M.ORG_STRUCTURE_KEY IN(:{0})", OrganizationStructureFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderingOrganizationFilter.Identifier, String.Format("M.ORDERING_ORGANIZATION_KEY IN(:{0})", OrderingOrganizationFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(PatientClassFilter.Identifier, String.Format("M.PATIENT_CLASS_KEY IN (:{0})", PatientClassFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(ModalityTypeFilter.Identifier, String.Format("M.MODALITY_TYPE_KEY IN(:{0})", ModalityTypeFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderPriorityFilter.Identifier, String.Format("nvl(M.PRIORITY_KEY,0) IN(:{0})", OrderPriorityFilter.Identifier));

            #endregion
        }

        /// <summary>
        /// Dot-separated path of levels, from Widgets down to this widget's own entry.
        /// </summary>
        public override String LocationInTree
        {
            get { return "Widgets.Turn Around Time.Ordered To Scheduled.By Modality Type"; }
        }       

        public override String Description
        {
            get { return "Turn Around Time from Ordered to Scheduled by Modality Type"; }
        }

        public override String WidgetName
        {
            get
            {
                // A fixed string equal to the class name; renaming the class does not change it.
                return "TATOrderedToScheduledByModalityType";
            }
        }

        public override String GroupByRelevantFilter
        {
            // Names the modality type filter, the same dimension the GROUP BY uses.
            get { return ModalityTypeFilter.Identifier; }
        }
    }
}
