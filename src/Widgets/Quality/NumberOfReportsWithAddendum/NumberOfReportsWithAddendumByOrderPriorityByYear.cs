/*
 * Configures a clustered column chart that counts reports carrying an addendum, with one series
 * per order priority and one category per calendar year of the report creation date. It follows
 * the same path as the week widget: CreateFilters registers the filters, and CreateWidgetSQL fills
 * mWidgetCompoundSQL with the chart text, the where fragments, the group-by and the drill-down
 * query. Apart from the generated series and the columns it is compared and grouped with, the SQL
 * text is the same as in the week widget.
 */
using Velneto.RISr2.r2Dashboard.BaseWidgets;
using Velneto.RISr2.r2Dashboard.Filters;
using System.Collections.Generic;
using System.Linq;

namespace Velneto.RISr2.r2Dashboard.Widgets.Quality.NumberOfReportsWithAddendum
{
	/// <summary>
	/// Holds no state of its own; it overrides ClusteredColumnChartBase members and writes into the
	/// inherited FilterData and mWidgetCompoundSQL.
	/// </summary>
	public class NumberOfReportsWithAddendumByOrderPriorityByYear : ClusteredColumnChartBase
	{
		#region Constructors
		/// <summary>
		/// Adds nothing to the base constructor; the overrides below carry all the widget's
		/// settings.
		/// </summary>
		public NumberOfReportsWithAddendumByOrderPriorityByYear() : base()
		{
		}
		#endregion

		#region Protected Methods
		/// <summary>
		/// Creates the Filters
		/// </summary>
		protected override void CreateFilters()
		{
			// The same six filters appear in the same order as in the week widget. Each of the
			// five attribute identifiers has a matching key in both where-condition dictionaries;
			// a filter added here without one has no fragment in this widget's SQL.
			var filters = new List<string>()
			{
				"DateFilter",
																Velneto.RISr2.r2Dashboard.Filters.PatientClassFilter.Identifier,
				Velneto.RISr2.r2Dashboard.Filters.ModalityTypeFilter.Identifier, Velneto.RISr2.r2Dashboard.Filters.OrderPriorityFilter.Identifier,
																Velneto.RISr2.r2Dashboard.Filters.OrderingOrganizationFilter.Identifier,
																Velneto.RISr2.r2Dashboard.Filters.OrganizationStructureFilter.Identifier
			};
			// DashboardHelper.CreateWidgetDataList converts the identifiers, and AddRange appends
			// the results to FilterData in list order.
			this.FilterData.AddRange(DashboardHelper.CreateWidgetDataList(filters));
		}

		/// <summary>
		/// Creates the Widget SQL
		/// </summary>
		protected override void CreateWidgetSQL()
		{
			// The inner select returns one row per worklist entry whose report is flagged
			// is_max_version and addendum and was created between the {0} and {1} binds, cross
			// joined with years starting at the year of {2}. group_year is a number while
			// year_report_created is 'YYYY' text, so Oracle converts the text for the equality in
			// the sum. The connect by limit (year({3}) - 1 - year({4})) * -1 equals year(To) -
			// year(From) + 1: From in year Y and To in Y+2 give 3 rows, Y to Y+2. From must stay
			// at {2} and {3}, To at {4}.
			this.mWidgetCompoundSQL.SelectAndFromCaluse = string.Format(@" 
                                                            select m.group_year, (select description from order_priority op where op.priority_key = m.priority_key) name, sum( case when year_report_created=group_year then 1 else 0 end) addendum_count
                                                              from (select *
                                                                      from (select [##ColumnPlaceHolder##] s.org_structure_key, s.ordering_organization_key, v.patient_class_key, mo.modality_type_key, o.priority_key, r.approved_by_resource_id_key radiologist, r.report_key,
                                                                                   to_char(r.report_created_date, 'DD-MON-YYYY') day_report_created,
                                                                                   to_char(trunc(r.report_created_date,'D'), 'DD-MON-YYYY') week_report_created,
                                                                                   to_char(r.report_created_date, 'MON-YYYY') month_report_created,
                                                                                   to_char(r.report_created_date, 'YYYY') year_report_created
                                                                              from [##TablePlaceHolder##] modality mo,
                                                                                   report r,
                                                                                   sps,
                                                                                   pps,
                                                                                   orders o,
                                                                                   visit v,
                                                                                   site_worklist s
                                                                             where [##RelationPlaceHolder##] r.report_key = s.report_key
                                                                               and r.is_max_version = 'Y'
                                                                               and r.addendum = 'Y'
                                                                               and sps.sps_id = s.sps_id
                                                                               and pps.pps_key = s.pps_key
                                                                               and pps.modality_key = mo.modality_key
                                                                               and o.order_key = s.order_key
                                                                               and v.visit_key = s.visit_key
                                                                               and r.report_created_date between 
                                                                                :{0} AND
                                                                                :{1}
                                                                              ),
                                                                              ((select to_number(to_char(:{2},'YYYY'))+(rownum-1) group_year
                                                                                  from (select *
                                                                                          from dual
                                                                                        connect by level <=  ((to_number(to_char( :{3},'YYYY'))-1 - to_number(to_char( :{4},'YYYY')))*-1) )) h )
                                                                                 ) m", new object[] { "FromDateFilter", "ToDateFilter", "FromDateFilter", "FromDateFilter", "ToDateFilter" });
			// A fresh dictionary replaces the one from any earlier call, so Add's duplicate-key
			// exception can only come from two entries within this method. Every fragment binds
			// its filter's identifier as the parameter name and refers to the alias m closing the
			// chart text.
			this.mWidgetCompoundSQL.WhereConditions = new Dictionary<string, string>();
			// m exposes these columns because the derived table is a select * over the report rows
			// and the year list.
			this.mWidgetCompoundSQL.WhereConditions.Add(Velneto.RISr2.r2Dashboard.Filters.OrganizationStructureFilter.Identifier, string.Format("M.ORG_STRUCTURE_KEY IN(:{0})", Velneto.RISr2.r2Dashboard.Filters.OrganizationStructureFilter.Identifier));
			this.mWidgetCompoundSQL.WhereConditions.Add(Velneto.RISr2.r2Dashboard.Filters.OrderingOrganizationFilter.Identifier, string.Format("M.ORDERING_ORGANIZATION_KEY IN(:{0})", Velneto.RISr2.r2Dashboard.Filters.OrderingOrganizationFilter.Identifier));
			this.mWidgetCompoundSQL.WhereConditions.Add(Velneto.RISr2.r2Dashboard.Filters.PatientClassFilter.Identifier, string.Format("M.PATIENT_CLASS_KEY IN (:{0})", Velneto.RISr2.r2Dashboard.Filters.PatientClassFilter.Identifier));
			this.mWidgetCompoundSQL.WhereConditions.Add(Velneto.RISr2.r2Dashboard.Filters.ModalityTypeFilter.Identifier, string.Format("M.MODALITY_TYPE_KEY IN(:{0})", Velneto.RISr2.r2Dashboard.Filters.ModalityTypeFilter.Identifier));
			// nvl makes a missing priority compare as 0, so such reports pass only when 0 is among
			// the bound priority values.
			this.mWidgetCompoundSQL.WhereConditions.Add(Velneto.RISr2.r2Dashboard.Filters.OrderPriorityFilter.Identifier, string.Format("nvl(M.PRIORITY_KEY,0) IN(:{0})", Velneto.RISr2.r2Dashboard.Filters.OrderPriorityFilter.Identifier));
			// Produces one row per year and priority; a null priority forms its own group with a
			// null name, since the scalar subquery matches no order_priority row. If no report
			// falls in the range, the cross join is empty and no years come back at all. The same
			// happens when ToDateFilter is earlier than FromDateFilter, because between then
			// matches nothing.
			this.mWidgetCompoundSQL.GroupByClause = @"group by m.group_year, m.PRIORITY_KEY";
			// The same report query as the chart text plus s.site_worklist_key, without the year
			// list, binding only the date names as {0} and {1}. The drill-down lists the reports
			// the chart counts only while its joins and conditions match those of the chart text.
			this.mWidgetCompoundSQL.DrillDownSelectAndFromClause = string.Format(@"select site_worklist_key
                                                                        from (select [##ColumnPlaceHolder##] s.site_worklist_key,
                                                                                     s.org_structure_key, s.ordering_organization_key, v.patient_class_key, mo.modality_type_key, o.priority_key, r.approved_by_resource_id_key radiologist, r.report_key,
                                                                                     to_char(r.report_created_date, 'DD-MON-YYYY') day_report_created,
                                                                                     to_char(trunc(r.report_created_date,'D'), 'DD-MON-YYYY') week_report_created,
                                                                                     to_char(r.report_created_date, 'MON-YYYY') month_report_created,
                                                                                     to_char(r.report_created_date, 'YYYY') year_report_created
                                                                                from [##TablePlaceHolder##] modality mo,
                                                                                     report r,
                                                                                     sps,
                                                                                     pps,
                                                                                     orders o,
                                                                                     visit v,
                                                                                     site_worklist s
                                                                               where [##RelationPlaceHolder##] r.report_key = s.report_key
                                                                                 and r.is_max_version = 'Y'
                                                                                 and r.addendum = 'Y'
                                                                                 and sps.sps_id = s.sps_id
                                                                                 and pps.pps_key = s.pps_key
                                                                                 and pps.modality_key = mo.modality_key
                                                                                 and o.order_key = s.order_key
                                                                                 and v.visit_key = s.visit_key
                                                                                 and r.report_created_date between 
                                                                                :{0} AND
                                                                                :{1}
                                                                              ) m", new object[] { "FromDateFilter", "ToDateFilter" });
			// Mirrors WhereConditions key for key, so every filter narrows the drill-down list
			// with the same fragment it applies to the chart.
			this.mWidgetCompoundSQL.DrillDownWhereConditions = new Dictionary<string, string>();
			this.mWidgetCompoundSQL.DrillDownWhereConditions.Add(Velneto.RISr2.r2Dashboard.Filters.OrganizationStructureFilter.Identifier, string.Format("M.ORG_STRUCTURE_KEY IN(:{0})", Velneto.RISr2.r2Dashboard.Filters.OrganizationStructureFilter.Identifier));
			this.mWidgetCompoundSQL.DrillDownWhereConditions.Add(Velneto.RISr2.r2Dashboard.Filters.OrderingOrganizationFilter.Identifier, string.Format("M.ORDERING_ORGANIZATION_KEY IN(:{0})", Velneto.RISr2.r2Dashboard.Filters.OrderingOrganizationFilter.Identifier));
			this.mWidgetCompoundSQL.DrillDownWhereConditions.Add(Velneto.RISr2.r2Dashboard.Filters.PatientClassFilter.Identifier, string.Format("M.PATIENT_CLASS_KEY IN (:{0})", Velneto.RISr2.r2Dashboard.Filters.PatientClassFilter.Identifier));
			this.mWidgetCompoundSQL.DrillDownWhereConditions.Add(Velneto.RISr2.r2Dashboard.Filters.ModalityTypeFilter.Identifier, string.Format("M.MODALITY_TYPE_KEY IN(:{0})", Velneto.RISr2.r2Dashboard.Filters.ModalityTypeFilter.Identifier));
			this.mWidgetCompoundSQL.DrillDownWhereConditions.Add(Velneto.RISr2.r2Dashboard.Filters.OrderPriorityFilter.Identifier, string.Format("nvl(M.PRIORITY_KEY,0) IN(:{0})", Velneto.RISr2.r2Dashboard.Filters.OrderPriorityFilter.Identifier));
		}
		#endregion

		#region Properties
		/// <summary>
		/// Returns the Description of the widget
		/// </summary>
		public override string Description
		{ 
			get
			{ 
				// A fixed sentence, independent of the selected filters and range.
				return "Number of reports with addendum by order priority by year."; 
			} 
		}

		/// <summary>
		/// Returns the Location of the widget in the tree
		/// </summary>
		public override string LocationInTree 
		{ 
			get
			{ 
				// The final segment places this widget under the order priority branch next to the
				// week widget, whose path differs only in that last segment.
				return "Widgets.Quality.Number of Reports With Addendum.By Order Priority.By Year"; 
			} 
		}

		/// <summary>
		/// Returns the class name
		/// </summary>
		public override string WidgetName
		{
			get 
			{ 
				// A literal copy of the class name; it is not derived from the type, so a rename
				// must be mirrored here.
				return "NumberOfReportsWithAddendumByOrderPriorityByYear"; 
			}
		}
		/// <summary>
		/// Order priority is the grouped dimension and the chart's series, so it is the filter
		/// reported as relevant to the grouping.
		/// </summary>
		public override string GroupByRelevantFilter => OrderPriorityFilter.Identifier; 
		#endregion
	}
}
