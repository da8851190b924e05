/*
 * Builds a pie-chart widget that shows each body part's share of the technical RVUs on procedures
 * scheduled within a date range. The constructor hands the label and value column names to
 * PieChartBase. CreateFilters registers the filters the widget offers. CreateWidgetSQL fills
 * mWidgetCompoundSQL with a chart query, one WHERE fragment per filter identifier and a GROUP BY
 * clause, plus a drill-down query over the same inner row source that returns site worklist keys.
 * Because both queries share that row source and the same conditions, a change to one belongs in
 * the other as well.
 */
using System.Collections.Generic;
using Velneto.RISr2.r2Dashboard.BaseWidgets;
using Velneto.RISr2.r2Dashboard.Filters;
using Velneto.RISr2.r2Dashboard.Interfaces;

namespace Velneto.RISr2.r2Dashboard.Widgets.Productivity.PercentOfStudiesPerformed
{
    public class ProdPercentOfRVUsPerformedByBodyPart: PieChartBase
    {
        /// <summary>
        /// Passed to the base constructor as the slice-label column; the main query supplies it
        /// through its Description column.
        /// </summary>
        static private string DisplayMember = "description";
        /// <summary>
        /// Passed to the base constructor as the slice-size column, paired with the rounded
        /// percentage the main query computes.
        /// </summary>
        static private string ValueMember = "rvU Percent";
       

        /// <summary>
        /// Has no body of its own; the two static column names are initialised before any instance
        /// exists, so they are set when this call passes them to PieChartBase.
        /// </summary>
        public ProdPercentOfRVUsPerformedByBodyPart() : base(DisplayMember, ValueMember)
        {
        }

        /// <summary>
        /// Builds the list of filter identifiers this widget offers, turns it into entries with
        /// DashboardHelper.CreateWidgetDataList and appends them to FilterData.
        /// </summary>
        protected override void CreateFilters()
        {
            // DateFilter is a string literal rather than an Identifier property; the query's date
            // bounds are bound through parameters named FromDateFilter and ToDateFilter.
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
        /// SelectAndFromCaluse and GroupByClause make the chart query. WhereConditions maps filter
        /// identifiers to IN conditions over columns of the inner view m. The DrillDown pair lists
        /// the worklist rows behind the chart.
        /// </summary>
        protected override void CreateWidgetSQL()
        {
            // Inner view m has one row per procedure item of a performed step, joined to worklist,
            // order, visit, scheduled step, modality and procedure code, so a step with several
            // items adds each item's tech RVU. Rows scheduled outside :FromDateFilter to
            // :ToDateFilter are dropped; BETWEEN is inclusive at both ends. Rows whose status is
            // configured under DiscontinuedStatusKey, or that lack a tech RVU, are dropped as
            // well. The outer query sums tech_rvu per group, and ratio_to_report divides each sum
            // by the total of all groups. Sums 30, 50 and 20 give 30.0, 50.0 and 20.0; sums 1 and
            // 2 give 33.3 and 66.7.
            mWidgetCompoundSQL.SelectAndFromCaluse = @"SELECT
                                                            (select description from body_part b where b.body_part_key = m.body_part_key) Description , round( (ratio_to_report( sum( tech_rvu ) ) over () )*100 ,1)""RVU Percent""" + string.Format(@"from (select [##ColumnPlaceHolder##] s.org_structure_key, o.ordering_organization_key, v.patient_class_key, mo.modality_type_key, mo.modality_key, mo.description descr, o.priority_key, sps.body_part_key, pps.pps_key, pi.procedure_code_key, 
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

			// Each condition binds a parameter named after its own key, for example
			// M.PATIENT_CLASS_KEY IN with the PatientClassFilter identifier as the bind name. This
			// dictionary is created fresh on every call.
			mWidgetCompoundSQL.WhereConditions = new Dictionary<string, string>();
			mWidgetCompoundSQL.WhereConditions.Add(OrderingOrganizationFilter.Identifier, string.Format("M.ORDERING_ORGANIZATION_KEY IN (:{0})", OrderingOrganizationFilter.Identifier));
            mWidgetCompoundSQL.WhereConditions.Add(PatientClassFilter.Identifier, string.Format("M.PATIENT_CLASS_KEY IN (:{0})", PatientClassFilter.Identifier));
            mWidgetCompoundSQL.WhereConditions.Add(ModalityTypeFilter.Identifier, string.Format("M.MODALITY_TYPE_KEY IN(:{0})", ModalityTypeFilter.Identifier));
            // nvl turns a missing priority into 0, so a selected value of 0 keeps orders with no
            // priority. Without it, those rows could never satisfy the IN list.
            mWidgetCompoundSQL.WhereConditions.Add(OrderPriorityFilter.Identifier, string.Format("nvl(M.PRIORITY_KEY,0) IN(:{0})", OrderPriorityFilter.Identifier));
            mWidgetCompoundSQL.WhereConditions.Add(ModalityFilter.Identifier, string.Format("M.MODALITY_KEY IN (:{0})", ModalityFilter.Identifier));
            // Uses the same nvl mapping: selecting 0 keeps rows whose scheduled step has no body
            // part, and those rows form the chart slice with a null description.
            mWidgetCompoundSQL.WhereConditions.Add(BodyPartFilter.Identifier, string.Format("nvl(M.body_part_key,0) IN (:{0})", BodyPartFilter.Identifier));
            mWidgetCompoundSQL.WhereConditions.Add(OrganizationStructureFilter.Identifier, string.Format("M.ORG_STRUCTURE_KEY IN (:{0})", OrganizationStructureFilter.Identifier));

            // Groups on the key alone. The Description scalar subquery is correlated on that key,
            // so it is valid in the grouped query and yields one label per slice. All rows with a
            // null body part fall into one group.
            mWidgetCompoundSQL.GroupByClause = "GROUP BY M.BODY_PART_KEY";


            #region DrillDown

            // Repeats the main inner view, adds s.site_worklist_key and returns that key without
            // grouping. A worklist entry with several procedure items therefore appears once per
            // item. The date bounds use the same parameter names as the chart query. The
            // technologist column keeps at most one person through rownum = 1 and is not read by
            // the outer select.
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

			// Matches WhereConditions entry for entry, with the same keys and text, so the
			// drill-down rows meet the same filters the chart summed. An edit to one dictionary
			// needs the same edit to the other.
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
			get { return "Percentage of RVUs performed by body part"; }
		}

		/// <summary>
		/// The dot-separated path places this widget beside the by-modality variant under the
		/// shared Percentage of RVUs performed segment.
		/// </summary>
		public override string LocationInTree
		{
			get { return "Widgets.Productivity.Percentage of RVUs performed.By Body Part"; }
		}

		/// <summary>
		/// This is a string literal, so renaming the class does not change the value.
		/// </summary>
		public override string WidgetName
		{
			get { return "ProdPercentOfRVUsPerformedByBodyPart"; }
		}

		/// <summary>
		/// Returns the body part filter, whose condition tests the same body_part_key the main
		/// query groups on.
		/// </summary>
		public override string GroupByRelevantFilter
		{
			get { return BodyPartFilter.Identifier; }
		}

		#endregion
	}
}
