/*
 * Builds the SQL and filter list for a line chart that counts, per calendar year and per patient
 * class, the worklist entries scheduled within the selected date range. Entries whose status key
 * is listed under the 'DiscontinuedStatusKey' configuration code are left out. CreateFilters
 * registers the filters the user can set. CreateWidgetSQL fills the inherited mWidgetCompoundSQL
 * object with four pieces: the aggregate select-and-from text, where fragments keyed by filter
 * identifier, a group-by clause, and a drill-down query returning the underlying site_worklist_key
 * values. The where fragments and both query texts share the column names of the inner row set
 * aliased m, so a renamed column has to be changed in all of them.
 */
using System;
using System.Collections.Generic;

using Velneto.RISr2.Lib.Dashboard;
using Velneto.RISr2.r2Dashboard.BaseWidgets;
using Velneto.RISr2.r2Dashboard.Filters;
using Velneto.RISr2.r2Dashboard.Properties;

namespace Velneto.RISr2.r2Dashboard.Widgets.Productivity.NumberOfStudiesPerformed
{
	/// <summary>
	/// The aggregate returns one row per year and patient class, with the columns group_year, name
	/// (the patient class description) and performed_count. The inner row set also computes a
	/// technologist column, where rownum = 1 keeps a single resource holding the role configured
	/// under 'TechnologistRoleKey'. It also computes day, week and month strings, but the count
	/// here compares only year_scheduled.
	/// </summary>
	public class ProdNumberOfStudiesPerformedByPatientClassByYear : LineDataChartBase
	{
		#region constructors

		/// <summary>
		/// Adds no setup of its own beyond calling the base constructor.
		/// </summary>
		public ProdNumberOfStudiesPerformedByPatientClassByYear() : base()
		{
		}

		#endregion constructors

		#region methods

		/// <summary>
		/// Create each relevant filter and add it the list of the widget's filters.
		/// </summary>
		protected override void CreateFilters()
		{
			// "DateFilter" has no entry in WhereConditions because its bounds are written straight
			// into the SQL as the :FromDateFilter and :ToDateFilter bind variables. Every other
			// identifier listed here has a matching where fragment in CreateWidgetSQL.
			List<string> relevantFilterIds = new List<string> { "DateFilter", OrderingOrganizationFilter.Identifier, PatientClassFilter.Identifier, OrderPriorityFilter.Identifier, ModalityTypeFilter.Identifier, ModalityFilter.Identifier, OrganizationStructureFilter.Identifier };
			// Appends to the existing FilterData rather than replacing it, so entries are added in
			// the order of relevantFilterIds.
			FilterData.AddRange(
				 DashboardHelper.CreateWidgetDataList(relevantFilterIds));
		}


		/// <summary> Create the widget compound SQL. </summary>
		protected override void CreateWidgetSQL()
		{
			// The inner row set keeps entries scheduled between :FromDateFilter and :ToDateFilter
			// whose status is not discontinued, and is cross-joined with one generated row per
			// year. The sum counts a pair only when year_scheduled equals group_year, so each
			// patient class present gets 0 for years without studies. With {3} bound to the from
			// date and {4} to the to date, the year count is (fromYear - 1 - toYear) * -1. For
			// 2021 to 2023 that is (2021 - 1 - 2023) * -1 = 3 rows, giving group_year 2021, 2022
			// and 2023 counted up from {2}.
			this.mWidgetCompoundSQL.SelectAndFromCaluse = string.Format(@" 
                                                            select m.group_year, (select description from patient_class oo where oo.patient_class_key = m.patient_class_key) name, sum( case when year_scheduled=group_year then 1 else 0 end) performed_count
                                                                from (
                                                                    select *
                                                                       from    
                                                                     (select [##ColumnPlaceHolder##] s.org_structure_key, o.ordering_organization_key, v.patient_class_key, mo.modality_type_key, mo.modality_key, mo.description descr, o.priority_key, s.status_key, s.status, pps.pps_key, pps.status_key pps_status_key,
                                                                             s.scheduled_date,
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
                                                                               and rownum = 1) technologist,
                                                                           to_char(s.scheduled_date, 'DD-MON-YYYY') day_scheduled,
                                                                           to_char(trunc(s.scheduled_date,'D'), 'DD-MON-YYYY') week_scheduled,
                                                                           to_char(s.scheduled_date, 'MON-YYYY') month_scheduled,
                                                                           to_char(s.scheduled_date, 'YYYY') year_scheduled
                                                                      from [##TablePlaceHolder##] pps,
                                                                           modality mo,
                                                                           sps,
                                                                           orders o,
                                                                           visit v,
                                                                           site_worklist s
                                                                     where [##RelationPlaceHolder##] o.order_key = s.order_key
                                                                       and v.visit_key = s.visit_key
                                                                       and sps.sps_id = s.sps_id
                                                                       and pps.pps_key = s.pps_key
                                                                       and pps.modality_key = mo.modality_key
                                                                       and s.scheduled_date between 
                                                                                    :{0} AND
                                                                                    :{1}
                                                                       and s.status_key not in
                                                                           (select value
                                                                              from configuration t
                                                                             where code in ('DiscontinuedStatusKey'))         
                                                                    ),
                                                                    ((select to_number(to_char(:{2},'YYYY'))+(rownum-1) group_year
                                                                              from (select * 
                                                                                      from dual
                                                                                    connect by level <=  ((to_number(to_char( to_date(:{3},'DD/MM/YYYY' ),'YYYY'))-1 - to_number(to_char( to_date(:{4},'DD/MM/YYYY' ),'YYYY')))*-1)       )) h)
                                                                       ) m",

				new object[]
				{
					"FromDateFilter",
					"ToDateFilter",
					"FromDateFilter",
					"FromDateFilter",
					"ToDateFilter"
				});

			// Each entry is keyed by a filter identifier and holds a fragment on the outer alias M
			// whose bind variable carries the same name, such as M.PATIENT_CLASS_KEY IN
			// (:identifier). Dictionary.Add throws if an identifier is added twice.
			this.mWidgetCompoundSQL.WhereConditions = new Dictionary<string, string>();
			this.mWidgetCompoundSQL.WhereConditions.Add(OrganizationStructureFilter.Identifier, string.Format(@"M.ORG_STRUCTURE_KEY IN(:{0})", OrganizationStructureFilter.Identifier));
			// ORDERING_ORGANIZATION_KEY comes from the order joined through s.order_key.
			this.mWidgetCompoundSQL.WhereConditions.Add(OrderingOrganizationFilter.Identifier, string.Format(@"M.ORDERING_ORGANIZATION_KEY IN(:{0})", OrderingOrganizationFilter.Identifier));
			this.mWidgetCompoundSQL.WhereConditions.Add(PatientClassFilter.Identifier, string.Format(@"M.PATIENT_CLASS_KEY IN (:{0})", PatientClassFilter.Identifier));
			this.mWidgetCompoundSQL.WhereConditions.Add(ModalityTypeFilter.Identifier, string.Format(@"M.MODALITY_TYPE_KEY IN(:{0})", ModalityTypeFilter.Identifier));
			// MODALITY_KEY is the modality of the pps, while MODALITY_TYPE_KEY is that modality's
			// type, so both filters can narrow the same rows at once.
			this.mWidgetCompoundSQL.WhereConditions.Add(ModalityFilter.Identifier, string.Format(@"M.MODALITY_KEY IN(:{0})", ModalityFilter.Identifier));
			// nvl maps a null priority to 0, so orders without a priority are kept only when 0 is
			// among the selected priority values.
			this.mWidgetCompoundSQL.WhereConditions.Add(OrderPriorityFilter.Identifier, string.Format(@"nvl(M.PRIORITY_KEY,0) IN(:{0})", OrderPriorityFilter.Identifier));
			// Grouping is on patient_class_key, not on its description, so the scalar subquery in
			// the select list is resolved once per group. Two classes sharing a description still
			// give separate rows.
			this.mWidgetCompoundSQL.GroupByClause = @"group by m.group_year, m.patient_class_key";


			// Repeats the inner row set of the aggregate with s.site_worklist_key added and
			// without the year cross join, so it returns individual entries rather than counts.
			// string.Format turns {0} and {1} into :FromDateFilter and :ToDateFilter and leaves
			// the [##...##] tokens as text because they use square brackets. Any literal brace
			// added to this SQL or the aggregate would have to be doubled. A change to the joins
			// or the date and status conditions above must be repeated here, or drill-down rows
			// stop matching the counts.
			this.mWidgetCompoundSQL.DrillDownSelectAndFromClause = string.Format(@"select site_worklist_key
                                                                        from (select [##ColumnPlaceHolder##] s.site_worklist_key,
                                                                                    s.org_structure_key, o.ordering_organization_key, v.patient_class_key, mo.modality_type_key, mo.modality_key, mo.description descr, o.priority_key, s.status_key, s.status, pps.pps_key, pps.status_key pps_status_key,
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
                                                                                        and rownum = 1) technologist,
                                                                                    to_char(s.scheduled_date, 'DD-MON-YYYY') day_scheduled,
                                                                                    to_char(trunc(s.scheduled_date,'D'), 'DD-MON-YYYY') week_scheduled,
                                                                                    to_char(s.scheduled_date, 'MON-YYYY') month_scheduled,
                                                                                    to_char(s.scheduled_date, 'YYYY') year_scheduled
                                                                                from [##TablePlaceHolder##] pps,
                                                                                    modality mo,
                                                                                    sps,
                                                                                    orders o,
                                                                                    visit v,
                                                                                    site_worklist s
                                                                                where [##RelationPlaceHolder##] o.order_key = s.order_key
                                                                                and v.visit_key = s.visit_key
                                                                                and sps.sps_id = s.sps_id
                                                                                and pps.pps_key = s.pps_key
                                                                                and pps.modality_key = mo.modality_key
                                                                                and s.scheduled_date between 
                                                                                        :{0} AND
                                                                                        :{1}
                                                                                and s.status_key not in
                                                                                    (select value
                                                                                        from configuration t
                                                                                        where code in ('DiscontinuedStatusKey'))
                                                                                ) m",
				"FromDateFilter",
				"ToDateFilter");

			// Mirrors WhereConditions entry for entry, so the same filter selection narrows both
			// the counts and the drill-down rows. A fragment added to only one dictionary lets the
			// two disagree.
			this.mWidgetCompoundSQL.DrillDownWhereConditions = new Dictionary<string, string>();
			this.mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrganizationStructureFilter.Identifier, string.Format(@"M.ORG_STRUCTURE_KEY IN(:{0})", OrganizationStructureFilter.Identifier));
			this.mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderingOrganizationFilter.Identifier, string.Format(@"M.ORDERING_ORGANIZATION_KEY IN(:{0})", OrderingOrganizationFilter.Identifier));
			this.mWidgetCompoundSQL.DrillDownWhereConditions.Add(PatientClassFilter.Identifier, string.Format(@"M.PATIENT_CLASS_KEY IN (:{0})", PatientClassFilter.Identifier));
			this.mWidgetCompoundSQL.DrillDownWhereConditions.Add(ModalityTypeFilter.Identifier, string.Format(@"M.MODALITY_TYPE_KEY IN(:{0})", ModalityTypeFilter.Identifier));
			this.mWidgetCompoundSQL.DrillDownWhereConditions.Add(ModalityFilter.Identifier, string.Format(@"M.MODALITY_KEY IN(:{0})", ModalityFilter.Identifier));
			this.mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderPriorityFilter.Identifier, string.Format(@"nvl(M.PRIORITY_KEY,0) IN(:{0})", OrderPriorityFilter.Identifier));
		}
		#endregion methods

		#region Properties
		/// <summary>
		/// Description, LocationInTree and WidgetName are fixed strings. LocationInTree is a
		/// dot-separated path, and WidgetName equals the class name.
		/// </summary>
		public override string Description => @"Number of studies performed by patient class by year.";

		public override String LocationInTree => @"Widgets.Productivity.Number of Studies Performed.By Patient Class.By Year";

		public override string WidgetName => "ProdNumberOfStudiesPerformedByPatientClassByYear";

		/// <summary>
		/// Names the patient class filter as the one tied to the grouping column, in line with
		/// patient_class_key in GroupByClause.
		/// </summary>
		public override string GroupByRelevantFilter => PatientClassFilter.Identifier;

		#endregion Properties

	}
}
