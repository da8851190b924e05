/*
 * Builds the SQL for a column chart of the mean hours from order request to report approval, with
 * one column per ordering organization. CreateFilters registers the filter names offered.
 * CreateWidgetSQL sets an aggregate select grouped by M.ORDERING_ORGANIZATION_KEY with a
 * filter-keyed predicate map, and a drill-down select with the same map that lists site_worklist
 * keys. Both bind :FromDateFilter and :ToDateFilter by name and leave the [##...##] tokens for
 * later substitution.
 */
using System.Collections.Generic;

using Velneto.RISr2.r2Dashboard.BaseWidgets;
using Velneto.RISr2.r2Dashboard.Filters;

namespace Velneto.RISr2.r2Dashboard.Widgets
{
    /// <summary>
    /// Its joins, row filters and predicate maps match TATOrderedToApprovedByModalityType; only the
    /// label subquery, the GROUP BY column and the descriptive properties differ.
    /// </summary>
    public class TATOrderedToApprovedByOrderingOrganization : ColumnDataChartBase
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public TATOrderedToApprovedByOrderingOrganization()
        {
            
        }


        /// <summary>
        /// Setup the used Filters
        /// </summary>
        protected override void CreateFilters()
        {
            // DateFilter is not bound by name; the queries use :FromDateFilter and :ToDateFilter,
            // and each other identifier keys a predicate in both maps.
            var filterGroup = new List<string>() {
                                                    "DateFilter",
                                                    OrderingOrganizationFilter.Identifier,
                                                    PatientClassFilter.Identifier,
                                                    OrderPriorityFilter.Identifier,
                                                    ModalityTypeFilter.Identifier,
                                                    OrganizationStructureFilter.Identifier
                                                 };
            // Entries are appended to FilterData, not swapped in.
            FilterData.AddRange(DashboardHelper.CreateWidgetDataList(filterGroup));
        }


        /// <summary>
        /// Build up the SQL
        /// </summary>
        protected override void CreateWidgetSQL()
        {
            // Only the latest report version (IS_MAX_VERSION = 'Y') with an approved date counts,
            // and its ADDENDUM must not be 'Y'; null fails that test too. TIME_HOURS is the day
            // difference times 24, so a request at 08:00 approved at 14:30 the same day gives
            // 0.2708 days * 24 = 6.5. Per organization the hours are summed, divided by the row
            // count and rounded to one decimal. REQUEST_DATETIME is compared untruncated, with
            // both bounds included.
            mWidgetCompoundSQL.SelectAndFromCaluse =
           string.Format(
           @"SELECT 
                                                                (SELECT NAME FROM ORDERING_ORGANIZATION OO WHERE OO.ORDERING_ORGANIZATION_KEY = M.ORDERING_ORGANIZATION_KEY) NAME, ROUND(SUM(TIME_HOURS)/COUNT(0),1)  TIME_HOURS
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

            // Each entry pairs a filter identifier with a predicate on M that binds a parameter of
            // the same name; Dictionary.Add throws on a repeated key.
            mWidgetCompoundSQL.WhereConditions = new Dictionary<string, string>();
            mWidgetCompoundSQL.WhereConditions.Add(OrganizationStructureFilter.Identifier, string.Format("M.ORG_STRUCTURE_KEY IN(:{0})", OrganizationStructureFilter.Identifier));
            mWidgetCompoundSQL.WhereConditions.Add(OrderingOrganizationFilter.Identifier, string.Format("M.ORDERING_ORGANIZATION_KEY IN(:{0})", OrderingOrganizationFilter.Identifier));
            mWidgetCompoundSQL.WhereConditions.Add(PatientClassFilter.Identifier, string.Format("M.PATIENT_CLASS_KEY IN (:{0})", PatientClassFilter.Identifier));
            mWidgetCompoundSQL.WhereConditions.Add(ModalityTypeFilter.Identifier, string.Format("M.MODALITY_TYPE_KEY IN(:{0})", ModalityTypeFilter.Identifier));
            // nvl turns a null priority into 0, so orders with no priority match only when 0 is
            // among the selected values.
            mWidgetCompoundSQL.WhereConditions.Add(OrderPriorityFilter.Identifier, string.Format("nvl(M.PRIORITY_KEY,0) IN(:{0})", OrderPriorityFilter.Identifier));


            // The scalar subquery reads only M.ORDERING_ORGANIZATION_KEY, the grouped column, so
            // it is valid in the grouped select. Organizations that share a name still get
            // separate columns, and a key with no ORDERING_ORGANIZATION row gets a null label.
            mWidgetCompoundSQL.GroupByClause = "GROUP BY M.ORDERING_ORGANIZATION_KEY";


            // Repeats the chart's joins and row filters without aggregating, so it returns one
            // site_worklist_key per counted row; time_hours stays unused by the outer select.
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

            // The drill-down map repeats WhereConditions entry for entry, so a drill-down lists
            // the same rows the chart averages.
            mWidgetCompoundSQL.DrillDownWhereConditions = new Dictionary<string, string>();
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrganizationStructureFilter.Identifier, string.Format("M.ORG_STRUCTURE_KEY IN(:{0})", OrganizationStructureFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderingOrganizationFilter.Identifier, string.Format("M.ORDERING_ORGANIZATION_KEY IN(:{0})", OrderingOrganizationFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(PatientClassFilter.Identifier, string.Format("M.PATIENT_CLASS_KEY IN (:{0})", PatientClassFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(ModalityTypeFilter.Identifier, string.Format("M.MODALITY_TYPE_KEY IN(:{0})", ModalityTypeFilter.Identifier));
            // A null priority becomes 0 here as well.
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderPriorityFilter.Identifier, string.Format("nvl(M.PRIORITY_KEY,0) IN(:{0})", OrderPriorityFilter.Identifier));
        }


        public override string LocationInTree { get { return "Widgets.Turn Around Time.Ordered To Approved.By Ordering Organization"; } }
        public override string Description { get { return "Turn Around Time from Ordered to Approved by Ordering Organization"; } }
        public override string WidgetName { get { return nameof(TATOrderedToApprovedByOrderingOrganization); } }
        /// <summary>
        /// Names the filter whose key the chart groups by, which matches GROUP BY
        /// M.ORDERING_ORGANIZATION_KEY.
        /// </summary>
        public override string GroupByRelevantFilter => OrderingOrganizationFilter.Identifier;
    }
}
