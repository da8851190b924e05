/*
 * Builds the SQL for a column chart of the mean hours from order request to report approval, with
 * one column per modality type. CreateFilters registers the filter names offered. CreateWidgetSQL
 * sets an aggregate select grouped by M.MODALITY_TYPE_KEY with a filter-keyed predicate map, plus
 * a drill-down select with the same map that lists site_worklist keys. Both queries bind
 * :FromDateFilter and :ToDateFilter by name and leave the [##...##] tokens for later substitution.
 */
using System;
using System.Collections.Generic;

using Velneto.RISr2.r2Dashboard.BaseWidgets;
using Velneto.RISr2.r2Dashboard.Filters;

namespace Velneto.RISr2.r2Dashboard.Widgets
{
    /// <summary>
    /// Its joins, row filters and predicate maps match TATOrderedToApprovedByOrderingOrganization;
    /// only the label subquery, the GROUP BY column and the descriptive properties differ.
    /// </summary>
    public class TATOrderedToApprovedByModalityType : ColumnDataChartBase
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public TATOrderedToApprovedByModalityType()
        {
            
        }


        /// <summary>
        /// Setup the used Filters
        /// </summary>
        protected override void CreateFilters()
        {
            // The queries bind :FromDateFilter and :ToDateFilter rather than DateFilter; each of
            // the other five identifiers also keys a predicate in both maps below.
            var filterGroup = new List<string>() {
                                                    "DateFilter",
                                                    OrderingOrganizationFilter.Identifier,
                                                    PatientClassFilter.Identifier,
                                                    OrderPriorityFilter.Identifier,
                                                    ModalityTypeFilter.Identifier,
                                                    OrganizationStructureFilter.Identifier
                                                 };
            // AddRange appends, so entries already in FilterData are kept.
            FilterData.AddRange(DashboardHelper.CreateWidgetDataList(filterGroup));
        }


        /// <summary>
        /// Build up the SQL
        /// </summary>
        protected override void CreateWidgetSQL()
        {
            // Inner rows join a report to its worklist, pps, modality, order and visit rows. They
            // keep only reports with IS_MAX_VERSION = 'Y' and an approved date, and whose ADDENDUM
            // is not 'Y'; a null ADDENDUM also fails that test. TIME_HOURS is the date difference
            // in days times 24. The outer select averages per group and rounds to one decimal: 2.5
            // h and 4 h give 6.5/2 = 3.25, shown as 3.3. The request time is compared untruncated,
            // with both bounds included.
            mWidgetCompoundSQL.SelectAndFromCaluse = 
            string.Format(
            @"SELECT 
                                                                (SELECT DESCRIPTION FROM MODALITY_TYPE MT WHERE MT.MODALITY_TYPE_KEY = M.MODALITY_TYPE_KEY) DESCR, ROUND(SUM(TIME_HOURS)/COUNT(0),1)  TIME_HOURS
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
                                                                   AND R.APPROVED_DATE IS NOT NULL) M",
            "FromDateFilter", "ToDateFilter");

            // Keyed by filter identifier, each value is a predicate on a column of M that binds a
            // parameter named after its key; Dictionary.Add throws on a duplicate key.
            mWidgetCompoundSQL.WhereConditions = new Dictionary<string, string>();
            mWidgetCompoundSQL.WhereConditions.Add(OrganizationStructureFilter.Identifier, string.Format("M.ORG_STRUCTURE_KEY IN(:{0})", OrganizationStructureFilter.Identifier));
            mWidgetCompoundSQL.WhereConditions.Add(OrderingOrganizationFilter.Identifier, string.Format("M.ORDERING_ORGANIZATION_KEY IN(:{0})", OrderingOrganizationFilter.Identifier));
            mWidgetCompoundSQL.WhereConditions.Add(PatientClassFilter.Identifier, string.Format("M.PATIENT_CLASS_KEY IN (:{0})", PatientClassFilter.Identifier));
            mWidgetCompoundSQL.WhereConditions.Add(ModalityTypeFilter.Identifier, string.Format("M.MODALITY_TYPE_KEY IN(:{0})", ModalityTypeFilter.Identifier));
            // nvl turns a null priority into 0, so such orders match only when 0 is among the
            // selected priorities.
            mWidgetCompoundSQL.WhereConditions.Add(OrderPriorityFilter.Identifier, string.Format("nvl(M.PRIORITY_KEY,0) IN(:{0})", OrderPriorityFilter.Identifier));

            // Grouping by the key lets the scalar subquery in the select list read
            // M.MODALITY_TYPE_KEY. Types that share a description still get separate columns, and
            // a key with no MODALITY_TYPE row gets a null label.
            mWidgetCompoundSQL.GroupByClause = "GROUP BY M.MODALITY_TYPE_KEY";


            // Same joins and row filters as the chart query but with no aggregate, giving one
            // site_worklist_key per qualifying row; time_hours is computed inside but not selected
            // by the outer query.
            mWidgetCompoundSQL.DrillDownSelectAndFromClause =
             string.Format(
            @"select site_worklist_key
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
                                                                               and r.approved_date is not null) m",
            "FromDateFilter", "ToDateFilter");

            // Same predicates as WhereConditions, applied to the drill-down's outer alias m;
            // Oracle ignores the case difference in unquoted names.
            mWidgetCompoundSQL.DrillDownWhereConditions = new Dictionary<string, string>();
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrganizationStructureFilter.Identifier, string.Format("M.ORG_STRUCTURE_KEY IN(:{0})", OrganizationStructureFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderingOrganizationFilter.Identifier, string.Format("M.ORDERING_ORGANIZATION_KEY IN(:{0})", OrderingOrganizationFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(PatientClassFilter.Identifier, string.Format("M.PATIENT_CLASS_KEY IN (:{0})", PatientClassFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(ModalityTypeFilter.Identifier, string.Format("M.MODALITY_TYPE_KEY IN(:{0})", ModalityTypeFilter.Identifier));
            // As in the chart map, a null priority matches only when 0 is selected.
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderPriorityFilter.Identifier, string.Format("nvl(M.PRIORITY_KEY,0) IN(:{0})", OrderPriorityFilter.Identifier));
        }


        public override string LocationInTree { get { return "Widgets.Turn Around Time.Ordered To Approved.By Modality Type"; } }
        public override string Description { get { return "Turn Around Time from Ordered to Approved by Modality Type"; } }
        public override string WidgetName { get { return nameof(TATOrderedToApprovedByModalityType); } }
        /// <summary>
        /// Names the filter whose key the chart groups by, which matches the GROUP BY
        /// M.MODALITY_TYPE_KEY column.
        /// </summary>
        public override string GroupByRelevantFilter => ModalityTypeFilter.Identifier;
    }
}
