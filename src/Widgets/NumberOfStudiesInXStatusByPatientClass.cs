/*
 * Builds a column chart that counts worklist entries per patient class over a date range, narrowed
 * by status, organization structure, patient class, modality type and order priority.
 * CreateFilters registers the filter types the widget offers, and CreateWidgetSQL fills the
 * inherited mWidgetCompoundSQL object with a select-and-from text, one where fragment per filter
 * identifier, a group-by clause, and a matching drill-down query. The drill-down query returns
 * individual site_worklist_key values instead of counts. The [##ColumnPlaceHolder##],
 * [##TablePlaceHolder##] and [##RelationPlaceHolder##] markers and the bind variables are left
 * unresolved in the text built here.
 */
using System.Collections.Generic;
using Velneto.RISr2.Lib.Dashboard;
 
using Velneto.RISr2.r2Dashboard.BaseWidgets;
using Velneto.RISr2.r2Dashboard.Filters;

namespace Velneto.RISr2.r2Dashboard.Widgets
{
    /// <summary>
    /// Differs from NumberOfStudiesInXStatusByStatus only in the label subquery, the grouping
    /// column, the tree location, the texts and GroupByRelevantFilter; the inner query and the
    /// where fragments are identical.
    /// </summary>
    public class NumberOfStudiesInXStatusByPatientClass : ColumnDataChartBase
    {
        public NumberOfStudiesInXStatusByPatientClass()
        {
        }

        /// <summary>
        /// Apart from "DateFilter", the identifiers listed here are the same values CreateWidgetSQL
        /// uses as WhereConditions keys and as bind variable names.
        /// </summary>
        protected override void CreateFilters()
        {
            // Hardcoded again as per DATAANAL-7230
            List<string> FilterTypes = new List<string> { "DateFilter", StatusFilter.Identifier, PatientClassFilter.Identifier, OrderPriorityFilter.Identifier, ModalityTypeFilter.Identifier, OrganizationStructureFilter.Identifier };
            // AddRange appends, so any entries already in FilterData stay in place ahead of these.
            FilterData.AddRange(DashboardHelper.CreateWidgetDataList(FilterTypes));
        }

        /// <summary>
        /// The inner query unions two disjoint sets of site_worklist rows. Rows with a scheduled
        /// date in range are joined through sps to modality to get modality_type_key. Rows with no
        /// scheduled date are matched on the order's request date and get a null modality_type_key.
        /// They cannot overlap because trunc of a null scheduled_date never satisfies BETWEEN.
        /// string.Format turns {0} to {3} into :FromDateFilter, :ToDateFilter, :FromDateFilter,
        /// :ToDateFilter, so each date bind appears once per branch. The outer query counts rows
        /// per class and reads its label through a scalar subquery on patient_class.
        /// </summary>
        protected override void CreateWidgetSQL()
        {

            // Query
            mWidgetCompoundSQL.SelectAndFromCaluse = string.Format(@"select (select description from patient_class pc where pc.patient_class_key = m.patient_class_key) class, count(0) status_count 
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
            // Each fragment is keyed by a filter identifier, tests a column of the derived table
            // m, and names its bind after the same identifier; Dictionary.Add throws on a repeated
            // key, so each identifier can be added once.
            mWidgetCompoundSQL.WhereConditions.Add(StatusFilter.Identifier, string.Format("M.STATUS_KEY IN(:{0})", StatusFilter.Identifier));
            mWidgetCompoundSQL.WhereConditions.Add(OrganizationStructureFilter.Identifier, string.Format("M.ORG_STRUCTURE_KEY IN(:{0})", OrganizationStructureFilter.Identifier));
            mWidgetCompoundSQL.WhereConditions.Add(PatientClassFilter.Identifier, string.Format("M.PATIENT_CLASS_KEY IN (:{0})", PatientClassFilter.Identifier));
            // Unscheduled rows carry a null modality_type_key, and a null never satisfies IN, so
            // those rows drop out whenever this condition is in the query.
            mWidgetCompoundSQL.WhereConditions.Add(ModalityTypeFilter.Identifier, string.Format("M.MODALITY_TYPE_KEY IN(:{0})", ModalityTypeFilter.Identifier));
            // nvl turns a missing priority into 0, so orders without a priority are counted when 0
            // is among the selected priority values.
            mWidgetCompoundSQL.WhereConditions.Add(OrderPriorityFilter.Identifier, string.Format("nvl(M.PRIORITY_KEY,0) IN(:{0})", OrderPriorityFilter.Identifier));
            
            // this is addition of groupby clause
            mWidgetCompoundSQL.GroupByClause = "GROUP BY M.PATIENT_CLASS_KEY";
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

            // The grouping above is by M.PATIENT_CLASS_KEY, which keeps the outer select valid
            // because its label subquery uses only m.patient_class_key. The drill-down text reuses
            // the same inner union and date binds but returns one site_worklist_key per row and
            // has no grouping.
            mWidgetCompoundSQL.DrillDownWhereConditions = new Dictionary<string, string>();
            // These fragments repeat the main WhereConditions text for text; if one dictionary
            // changes without the other, the drill-down rows no longer match the counted bars.
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(StatusFilter.Identifier, string.Format("M.STATUS_KEY IN(:{0})", StatusFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrganizationStructureFilter.Identifier, string.Format("M.ORG_STRUCTURE_KEY IN(:{0})", OrganizationStructureFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(PatientClassFilter.Identifier, string.Format("M.PATIENT_CLASS_KEY IN (:{0})", PatientClassFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(ModalityTypeFilter.Identifier, string.Format("M.MODALITY_TYPE_KEY IN(:{0})", ModalityTypeFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderPriorityFilter.Identifier, string.Format("nvl(M.PRIORITY_KEY,0) IN(:{0})", OrderPriorityFilter.Identifier));
        }

        /// <summary>
        /// A dot-separated path whose last segment, "By Patient Class", sits beside the by-status
        /// widget under the same "Number of Studies Having Status X" segment.
        /// </summary>
        public override string LocationInTree
        {
            get
            {
                return "Widgets.Quality.Number of Studies Having Status X.By Patient Class";
            }
        }

        public override string Description
        {
            get
            {
                return "Number of studies having status X by patient class.";
            }
        }
        /// <summary>
        /// The class name is spelled out as a literal, so renaming the class leaves this value
        /// unchanged.
        /// </summary>
        public override string WidgetName
        {
            get
            {
                return "NumberOfStudiesInXStatusByPatientClass";
            }
        }

        #region Grouping
        /// <summary>
        /// Names PatientClassFilter, the filter over M.PATIENT_CLASS_KEY, which is the same column
        /// the GROUP BY uses.
        /// </summary>
        public override string GroupByRelevantFilter => PatientClassFilter.Identifier;
        
        #endregion
    }
}
