/*
 * Builds a column chart that counts worklist entries per status over a date range, narrowed by
 * status, organization structure, patient class, modality type and order priority. CreateFilters
 * registers the offered filter types. CreateWidgetSQL then fills the inherited mWidgetCompoundSQL
 * with a counting query, one where fragment per filter identifier, a group-by on the status key,
 * and a drill-down query over the same rows that returns site_worklist_key values. Column, table
 * and relation placeholders and the bind variables stay unresolved in the text built here.
 */
using System.Collections.Generic;
using Velneto.RISr2.Lib.Dashboard;
 
using Velneto.RISr2.r2Dashboard.BaseWidgets;
using Velneto.RISr2.r2Dashboard.Filters;

namespace Velneto.RISr2.r2Dashboard.Widgets
{
    /// <summary>
    /// Shares its inner query and where fragments with NumberOfStudiesInXStatusByPatientClass; only
    /// the label lookup, the grouping column and the descriptive members differ.
    /// </summary>
    public class NumberOfStudiesInXStatusByStatus : ColumnDataChartBase
    {
        public NumberOfStudiesInXStatusByStatus()
        {
        }

        /// <summary>
        /// The non-date identifiers here double as WhereConditions keys and bind variable names in
        /// CreateWidgetSQL, so a filter added to this list has no effect on the query until a
        /// fragment with the same key is added there.
        /// </summary>
        protected override void CreateFilters()
        {
            // Hardcoded again as per DATAANAL-7230
            List<string> FilterTypes = new List<string> { "DateFilter", StatusFilter.Identifier, PatientClassFilter.Identifier, OrderPriorityFilter.Identifier, ModalityTypeFilter.Identifier, OrganizationStructureFilter.Identifier };
            // Entries are appended to FilterData, so anything already in it keeps its position.
            FilterData.AddRange(DashboardHelper.CreateWidgetDataList(FilterTypes));
        }

        /// <summary>
        /// Both union branches yield one row per site_worklist entry. Rows with a scheduled date in
        /// range get their modality type through sps and modality. Rows whose scheduled_date is
        /// null are dated by the order's request_datetime and get a null modality_type_key, so no
        /// entry falls into both branches. Format arguments {0} to {3} produce :FromDateFilter,
        /// :ToDateFilter, :FromDateFilter, :ToDateFilter, binding each date twice. The outer select
        /// labels each group with the status description and counts its rows.
        /// </summary>
        protected override void CreateWidgetSQL()
        {

            // Query
            mWidgetCompoundSQL.SelectAndFromCaluse = string.Format(@"select (select description from status st where st.status_key = m.status_key) class, count(0) status_count 
                                                                  from (select [##ColumnPlaceHolder##] s.site_worklist_key, s.org_structure_key, o.ordering_organization_key, v.patient_class_key, mo.modality_type_key, o.priority_key, s.status_key, s.status, o.order_key
                                                                      from [##TablePlaceHolder##] modality mo,
                                                                           sps,
                                                                           orders o,
                                                                           visit v,
                                                                           site_worklist s
                                                                     where [##RelationPlaceHolder##] o.order_key = s.order_key
                                                                       and v.visit_key = s.visit_key
                                                                       and sps.sps_id = s.sps_id
                                                                       and sps.modality_key = mo.modality_key
                                                                       and trunc(s.scheduled_date) between 
                                                                            :{0} AND
                                                                            :{1}
                                                                    union
                                                                    select [##ColumnPlaceHolder##] s.site_worklist_key, s.org_structure_key, o.ordering_organization_key, v.patient_class_key, null modality_type_key, o.priority_key, s.status_key, s.status, o.order_key
                                                                      from [##TablePlaceHolder##] orders o,
                                                                           visit v,
                                                                           site_worklist s
                                                                     where [##RelationPlaceHolder##] o.order_key = s.order_key
                                                                       and v.visit_key = s.visit_key
                                                                       and s.scheduled_date is null
                                                                       and trunc(o.request_datetime) between 
                                                                            :{2} AND
                                                                            :{3}
                                                                       ) m", "FromDateFilter", "ToDateFilter", "FromDateFilter", "ToDateFilter");

            // Add where conditions
            mWidgetCompoundSQL.WhereConditions = new Dictionary<string, string>();
            // Filtering by status here also limits which bars appear, since the chart groups on
            // the same M.STATUS_KEY column; e.g. selecting two statuses yields at most two bars.
            mWidgetCompoundSQL.WhereConditions.Add(StatusFilter.Identifier, string.Format("M.STATUS_KEY IN(:{0})", StatusFilter.Identifier));
            // Every fragment references the derived table m and a bind named after its dictionary
            // key; adding the same key twice makes Dictionary.Add throw.
            mWidgetCompoundSQL.WhereConditions.Add(OrganizationStructureFilter.Identifier, string.Format("M.ORG_STRUCTURE_KEY IN(:{0})", OrganizationStructureFilter.Identifier));
            mWidgetCompoundSQL.WhereConditions.Add(PatientClassFilter.Identifier, string.Format("M.PATIENT_CLASS_KEY IN (:{0})", PatientClassFilter.Identifier));
            // A null modality_type_key never matches IN, so entries without a scheduled date are
            // excluded whenever this fragment applies.
            mWidgetCompoundSQL.WhereConditions.Add(ModalityTypeFilter.Identifier, string.Format("M.MODALITY_TYPE_KEY IN(:{0})", ModalityTypeFilter.Identifier));
            // Entries whose order has no priority are treated as priority 0 through nvl.
            mWidgetCompoundSQL.WhereConditions.Add(OrderPriorityFilter.Identifier, string.Format("nvl(M.PRIORITY_KEY,0) IN(:{0})", OrderPriorityFilter.Identifier));
            
            // this is addition of groupby clause
            mWidgetCompoundSQL.GroupByClause = "GROUP BY M.STATUS_KEY";
            //This line for drilldown query

            mWidgetCompoundSQL.DrillDownSelectAndFromClause = string.Format(@"select site_worklist_key
                                                                      from (select [##ColumnPlaceHolder##] s.site_worklist_key,
                                                                                   s.org_structure_key, o.ordering_organization_key, v.patient_class_key, mo.modality_type_key, o.priority_key, s.status_key, s.status, o.order_key
                                                                              from [##TablePlaceHolder##] modality mo,
                                                                                   sps,
                                                                                   orders o,
                                                                                   visit v,
                                                                                   site_worklist s
                                                                             where [##RelationPlaceHolder##] o.order_key = s.order_key
                                                                               and v.visit_key = s.visit_key
                                                                               and sps.sps_id = s.sps_id
                                                                               and sps.modality_key = mo.modality_key
                                                                               and trunc(s.scheduled_date) between 
                                                                                    :{0} AND
                                                                                    :{1}
                                                                            union
                                                                            select [##ColumnPlaceHolder##] s.site_worklist_key,
                                                                                   s.org_structure_key, o.ordering_organization_key, v.patient_class_key, null modality_type_key, o.priority_key, s.status_key, s.status, o.order_key
                                                                              from [##TablePlaceHolder##] orders o,
                                                                                   visit v,
                                                                                   site_worklist s
                                                                             where [##RelationPlaceHolder##] o.order_key = s.order_key
                                                                               and v.visit_key = s.visit_key
                                                                               and s.scheduled_date is null
                                                                               and trunc(o.request_datetime) between 
                                                                                    :{2} AND
                                                                                    :{3}
                                                                            ) m", "FromDateFilter", "ToDateFilter", "FromDateFilter", "ToDateFilter");

            // The grouping set above is by M.STATUS_KEY, which the outer label subquery depends
            // on, so changing one requires changing the other. The drill-down uses the same union
            // and date binds, returns plain site_worklist_key rows, and has no grouping.
            mWidgetCompoundSQL.DrillDownWhereConditions = new Dictionary<string, string>();
            // These drill-down fragments must stay identical to the main ones so the listed
            // entries match the counted bars.
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(StatusFilter.Identifier, string.Format("M.STATUS_KEY IN(:{0})", StatusFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrganizationStructureFilter.Identifier, string.Format("M.ORG_STRUCTURE_KEY IN(:{0})", OrganizationStructureFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(PatientClassFilter.Identifier, string.Format("M.PATIENT_CLASS_KEY IN (:{0})", PatientClassFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(ModalityTypeFilter.Identifier, string.Format("M.MODALITY_TYPE_KEY IN(:{0})", ModalityTypeFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderPriorityFilter.Identifier, string.Format("nvl(M.PRIORITY_KEY,0) IN(:{0})", OrderPriorityFilter.Identifier));
        }

        /// <summary>
        /// The final segment "By Status" places this widget next to the by-patient-class variant
        /// under the same parent path.
        /// </summary>
        public override string LocationInTree
        {
            get
            {
                return "Widgets.Quality.Number of Studies Having Status X.By Status";
            }
        }

        public override string Description
        {
            get
            {
                return "Number of studies having status X by status.";            
            }
        }
        /// <summary>
        /// Returned as a fixed literal that equals the class name but does not follow a rename.
        /// </summary>
        public override string WidgetName
        {
            get
            {
                return "NumberOfStudiesInXStatusByStatus";
            }
        }

        #region Grouping
        /// <summary>
        /// Names StatusFilter, the filter over M.STATUS_KEY, which is the column this chart groups
        /// on.
        /// </summary>
        public override string GroupByRelevantFilter => StatusFilter.Identifier;

        #endregion
    }
}
