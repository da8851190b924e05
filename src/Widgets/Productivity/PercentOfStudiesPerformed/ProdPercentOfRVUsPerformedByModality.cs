/*
 * Builds a pie-chart widget that shows each modality's share of the technical RVUs on procedures
 * scheduled within a date range. PieChartBase receives the label and value column names from the
 * constructor. CreateFilters registers the widget's filter list. CreateWidgetSQL populates
 * mWidgetCompoundSQL with a grouped chart query, per-filter WHERE fragments and a drill-down query
 * that returns the underlying site worklist keys. The inner row source, the conditions and the
 * filter list match the by-body-part widget; only the label column and the grouping differ.
 */
using System.Collections.Generic;
using Velneto.RISr2.r2Dashboard.BaseWidgets;
using Velneto.RISr2.r2Dashboard.Filters;
using Velneto.RISr2.r2Dashboard.Interfaces;

namespace Velneto.RISr2.r2Dashboard.Widgets.Productivity.PercentOfStudiesPerformed
{
    public class ProdPercentOfRVUsPerformedByModality: PieChartBase
    {
		/// <summary>
		/// Slice-label column given to the base constructor; the query fills it from the modality
		/// description.
		/// </summary>
		static private string DisplayMember = "description";
		/// <summary>
		/// Slice-size column given to the base constructor, matched to the percentage column the
		/// main query produces.
		/// </summary>
		static private string ValueMember = "rvU Percent";

        /// <summary>
        /// Forwards the static column names to PieChartBase and adds nothing else.
        /// </summary>
        public ProdPercentOfRVUsPerformedByModality() : base(DisplayMember, ValueMember)
        {
        }

        /// <summary>
        /// Turns the filter identifiers into widget entries through
        /// DashboardHelper.CreateWidgetDataList and appends them to FilterData, which the base
        /// class owns.
        /// </summary>
        protected override void CreateFilters()
        {
            // The body part filter is offered here even though the chart groups by modality; it
            // narrows the rows through the nvl(M.body_part_key,0) condition.
            var widgetFilterList = new List<string> { "DateFilter", 
                                                      PatientClassFilter.Identifier, 
                                                      OrderPriorityFilter.Identifier,
                                                      BodyPartFilter.Identifier,
                                                      ModalityTypeFilter.Identifier,
                                                      ModalityFilter.Identifier,
                                                      OrganizationStructureFilter.Identifier,
                                                      };

            
            FilterData.AddRange(DashboardHelper.CreateWidgetDataList(widgetFilterList));
        }

        /// <summary>
        /// Sets the chart query, its per-filter conditions and grouping, then the drill-down query
        /// and its own copy of the conditions.
        /// </summary>
        protected override void CreateWidgetSQL()
        {
            // Description is m.descr, the modality's description carried up from the inner view.
            // Each group's tech RVU sum is divided by the total across groups, multiplied by 100
            // and rounded to one place; sums 2, 3 and 5 give 20.0, 30.0 and 50.0. The discontinued
            // check uses NOT IN over configuration values, so if any matching value is null, no
            // row passes. Only rows with a non-null tech RVU and a date inside the inclusive
            // :FromDateFilter to :ToDateFilter range are counted.
            mWidgetCompoundSQL.SelectAndFromCaluse = @"SELECT
                                                            m.descr Description,  round( (ratio_to_report( sum( tech_rvu ) ) over () )*100 ,1)""RVU Percent""" + string.Format(@"from (select [##ColumnPlaceHolder##] s.org_structure_key, o.ordering_organization_key, v.patient_class_key, mo.modality_type_key, mo.modality_key, mo.description descr, o.priority_key, sps.body_part_key, pps.pps_key, pi.procedure_code_key, 
                                                                nvl(pc.tech_rvu,0) tech_rvu,
                                                                (select resource_id_key
                                                                    from pps_person_reference ppr
                                                                    where ppr.pps_key = pps.pps_key
                                                                    and ppr.person_reference_type_key in
                                                                        (select person_reference_type_key
                                                                            from person_reference_type
                                                                            where resource_role_key in
                                                                                (select value
                                                                                    from configuration
                                                                                    where code = 'TechnologistRoleKey'))
                                                                    and rownum = 1) technologist
                                                            from [##TablePlaceHolder##] pps,
                                                                modality mo,
                                                                sps,
                                                                orders o,
                                                                visit v,
                                                                site_worklist s,
                                                                pps_item pi,
                                                                procedure_code pc
                                                            where [##RelationPlaceHolder##] o.order_key = s.order_key
                                                            and v.visit_key = s.visit_key
                                                            and sps.sps_id = s.sps_id
                                                            and pps.pps_key = s.pps_key
                                                            and pps.modality_key = mo.modality_key
                                                            and pps.pps_key = pi.pps_key
                                                            and pi.procedure_code_key = pc.procedure_code_key
                                                            and s.scheduled_date between 
                                                            :{0} AND
                                                            :{1}
                                                            and s.status_key not in
                                                                (select value
                                                                    from configuration t
                                                                    where code in ('DiscontinuedStatusKey'))
                                                            AND PC.TECH_RVU is not null) m", "FromDateFilter", "ToDateFilter");

			// Each value is an IN test on a column of m that binds a parameter named after its
			// key. The dictionary is rebuilt on every call.
			mWidgetCompoundSQL.WhereConditions = new Dictionary<string, string>();
			mWidgetCompoundSQL.WhereConditions.Add(OrderingOrganizationFilter.Identifier, string.Format("M.ORDERING_ORGANIZATION_KEY IN (:{0})", OrderingOrganizationFilter.Identifier));
            mWidgetCompoundSQL.WhereConditions.Add(PatientClassFilter.Identifier, string.Format("M.PATIENT_CLASS_KEY IN (:{0})", PatientClassFilter.Identifier));
			mWidgetCompoundSQL.WhereConditions.Add(ModalityTypeFilter.Identifier, string.Format("M.MODALITY_TYPE_KEY IN(:{0})", ModalityTypeFilter.Identifier));
			// With nvl, orders without a priority count as 0, so they match only when 0 is among
			// the selected values.
			mWidgetCompoundSQL.WhereConditions.Add(OrderPriorityFilter.Identifier, string.Format("nvl(M.PRIORITY_KEY,0) IN(:{0})", OrderPriorityFilter.Identifier));
			mWidgetCompoundSQL.WhereConditions.Add(ModalityFilter.Identifier, string.Format("M.MODALITY_KEY IN (:{0})", ModalityFilter.Identifier));
            // A step without a body part counts as 0 under nvl, so it survives this filter only
            // when 0 is selected.
            mWidgetCompoundSQL.WhereConditions.Add(BodyPartFilter.Identifier, string.Format("nvl(M.body_part_key,0) IN (:{0})", BodyPartFilter.Identifier));
            mWidgetCompoundSQL.WhereConditions.Add(OrganizationStructureFilter.Identifier, string.Format("M.ORG_STRUCTURE_KEY IN (:{0})", OrganizationStructureFilter.Identifier));

			// Grouping by key and description together lets m.descr appear in the select list. Two
			// modalities with the same description still form separate slices that carry the same
			// label.
			mWidgetCompoundSQL.GroupByClause = "GROUP BY M.MODALITY_KEY, m.descr";
            #region DrillDown

            // Uses the same inner view as the chart, adds s.site_worklist_key and returns only
            // that key, ungrouped. One worklist entry can appear once per procedure item. It takes
            // the same date parameters, and its technologist subquery is limited to one row by
            // rownum = 1.
            mWidgetCompoundSQL.DrillDownSelectAndFromClause = string.Format(@"select site_worklist_key
                                                                          from (select [##ColumnPlaceHolder##] s.site_worklist_key,
                                                                                       s.org_structure_key, o.ordering_organization_key, v.patient_class_key, mo.modality_type_key, mo.modality_key, mo.description descr, o.priority_key, sps.body_part_key, pps.pps_key, pi.procedure_code_key, 
                                                                                       nvl(pc.tech_rvu,0) tech_rvu,
                                                                                       (select resource_id_key
                                                                                          from pps_person_reference ppr
                                                                                         where ppr.pps_key = pps.pps_key
                                                                                           and ppr.person_reference_type_key in
                                                                                               (select person_reference_type_key
                                                                                                  from person_reference_type
                                                                                                 where resource_role_key in
                                                                                                       (select value
                                                                                                          from configuration
                                                                                                         where code = 'TechnologistRoleKey'))
                                                                                           and rownum = 1) technologist
                                                                                  from [##TablePlaceHolder##] pps,
                                                                                       modality mo,
                                                                                       sps,
                                                                                       orders o,
                                                                                       visit v,
                                                                                       site_worklist s,
                                                                                       pps_item pi,
                                                                                       procedure_code pc
                                                                                 where [##RelationPlaceHolder##] o.order_key = s.order_key
                                                                                   and v.visit_key = s.visit_key
                                                                                   and sps.sps_id = s.sps_id
                                                                                   and pps.pps_key = s.pps_key
                                                                                   and pps.modality_key = mo.modality_key
                                                                                   and pps.pps_key = pi.pps_key
                                                                                   and pi.procedure_code_key = pc.procedure_code_key
                                                                                   and s.scheduled_date between 
                                                                                    :{0} AND
                                                                                    :{1}
                                                                                   and s.status_key not in
                                                                                       (select value
                                                                                          from configuration t
                                                                                         where code in ('DiscontinuedStatusKey'))
                                                                                   AND PC.TECH_RVU is not null) m", "FromDateFilter", "ToDateFilter");

			// Holds the same keys and condition text as WhereConditions, so the drill-down rows
			// agree with the chart. Both dictionaries must be edited together.
			mWidgetCompoundSQL.DrillDownWhereConditions = new Dictionary<string, string>();
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderingOrganizationFilter.Identifier, string.Format("M.ORDERING_ORGANIZATION_KEY IN (:{0})", OrderingOrganizationFilter.Identifier));
			mWidgetCompoundSQL.DrillDownWhereConditions.Add(PatientClassFilter.Identifier, string.Format("M.PATIENT_CLASS_KEY IN (:{0})", PatientClassFilter.Identifier));
			mWidgetCompoundSQL.DrillDownWhereConditions.Add(ModalityTypeFilter.Identifier, string.Format("M.MODALITY_TYPE_KEY IN(:{0})", ModalityTypeFilter.Identifier));
			mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderPriorityFilter.Identifier, string.Format("nvl(M.PRIORITY_KEY,0) IN(:{0})", OrderPriorityFilter.Identifier));
			mWidgetCompoundSQL.DrillDownWhereConditions.Add(ModalityFilter.Identifier, string.Format("M.MODALITY_KEY IN (:{0})", ModalityFilter.Identifier));
			mWidgetCompoundSQL.DrillDownWhereConditions.Add(BodyPartFilter.Identifier, string.Format("nvl(M.body_part_key,0) IN (:{0})", BodyPartFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrganizationStructureFilter.Identifier, string.Format("M.ORG_STRUCTURE_KEY IN (:{0})", OrganizationStructureFilter.Identifier));

			#endregion
        }

		#region IDashboardWidget Members

		public override string Description
		{
			get { return "Percentage of RVUs performed by modality"; }
		}

		/// <summary>
		/// The path shares its Percentage of RVUs performed segment with the by-body-part widget,
		/// so the two appear under the same node.
		/// </summary>
		public override string LocationInTree
		{
			get { return "Widgets.Productivity.Percentage of RVUs performed.By Modality"; }
		}

		public override string WidgetName
		{
			get { return "ProdPercentOfRVUsPerformedByModality"; }
		}

		/// <summary>
		/// Names the modality filter, whose condition tests M.MODALITY_KEY, the first column the
		/// chart groups on.
		/// </summary>
		public override string GroupByRelevantFilter
		{
			get { return ModalityFilter.Identifier; }
		}

		#endregion
	}
}
