/*
 * Configures a clustered column chart that counts reports carrying an addendum, with one series
 * per order priority and one category per week of the report creation date. CreateFilters
 * registers the date filter and five attribute filters in FilterData. CreateWidgetSQL fills the
 * inherited mWidgetCompoundSQL with the chart text, one where fragment per attribute filter, a
 * group-by clause, and a drill-down query with its own fragments. The date range binds as
 * FromDateFilter and ToDateFilter, while each attribute fragment binds under its filter's
 * identifier. The properties give the widget's text, tree path, name and grouping filter.
 */
using Velneto.RISr2.r2Dashboard.BaseWidgets;
using Velneto.RISr2.r2Dashboard.Filters;
using System.Collections.Generic;
using System.Linq;

namespace Velneto.RISr2.r2Dashboard.Widgets.Quality.NumberOfReportsWithAddendum
{
	/// <summary>
	/// The class holds no state of its own; it only overrides members of ClusteredColumnChartBase
	/// and writes into the inherited FilterData and mWidgetCompoundSQL.
	/// </summary>
	public class NumberOfReportsWithAddendumByOrderPriorityByWeek : ClusteredColumnChartBase
	{
		#region Constructors
		/// <summary>
		/// Adds nothing to the base constructor; every widget-specific setting is made in the
		/// overrides below.
		/// </summary>
		public NumberOfReportsWithAddendumByOrderPriorityByWeek() : base()
		{
		}
		#endregion

		#region Protected Methods
		/// <summary>
		/// Creates the Filters
		/// </summary>
		protected override void CreateFilters()
		{
			// The five attribute identifiers here are the same five keys used in WhereConditions
			// and DrillDownWhereConditions. A filter added to or removed from this list therefore
			// needs its fragment added or removed in both dictionaries to affect the SQL. The date
			// filter is given as a literal string rather than an Identifier constant, and the
			// SQL's date binds are named FromDateFilter and ToDateFilter rather than after it.
			var filters = new List<string>()
			{
				"DateFilter",
																Velneto.RISr2.r2Dashboard.Filters.PatientClassFilter.Identifier,
				Velneto.RISr2.r2Dashboard.Filters.ModalityTypeFilter.Identifier, Velneto.RISr2.r2Dashboard.Filters.OrderPriorityFilter.Identifier,
																Velneto.RISr2.r2Dashboard.Filters.OrderingOrganizationFilter.Identifier,
																Velneto.RISr2.r2Dashboard.Filters.OrganizationStructureFilter.Identifier
			};
			// Each identifier is turned into widget data by DashboardHelper.CreateWidgetDataList
			// and appended in list order to FilterData, after any entries already there.
			this.FilterData.AddRange(DashboardHelper.CreateWidgetDataList(filters));
		}

		/// <summary>
		/// Creates the Widget SQL
		/// </summary>
		protected override void CreateWidgetSQL()
		{
			// The inner select returns one row per latest report version that has an addendum and
			// was created between the two date binds. It is cross joined with a generated list of
			// week starts, and each pair counts 1 only when the report's week matches that bucket.
			// Every priority that has at least one report therefore gets a bar for every week,
			// with 0 where nothing matched. If no reports match at all, the cross join is empty
			// and no buckets are returned. The format arguments are bind names: {0} and {1} bound
			// the report date, {2} seeds the first week, and {3} and {4} size the series.
			// Reordering this array changes which bind lands where. Both the week buckets and
			// week_report_created use trunc(...,'D') with the same 'DD-MON-YYYY' mask, so the
			// string comparison in the sum depends on them staying identical. The bucket count is
			// the number of weeks between the week starts of From and To, plus one, so a partial
			// last week still gets a bucket. For example, a Wednesday to the next Tuesday gives 2 rows.
			this.mWidgetCompoundSQL.SelectAndFromCaluse = string.Format(@" 
                                                            select m.group_week, (select description from order_priority op where op.priority_key = m.priority_key) name, sum( case when week_report_created=group_week then 1 else 0 end) addendum_count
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
                                                                              ((select to_char( trunc( (:{2} + (rownum-1)*7),'D')  ,'DD-MON-YYYY') group_week
                                                                                  from (select * 
                                                                                        from dual
                                                                                       connect by level <= ceil(  (trunc(:{3},'D')-trunc(:{4},'D'))      /-7) + 1       )) h)
                                                                              ) m", new object[] { "FromDateFilter", "ToDateFilter", "FromDateFilter", "FromDateFilter", "ToDateFilter" });
			// A fresh dictionary replaces whatever an earlier call left, so running
			// CreateWidgetSQL twice does not trip Add's duplicate-key exception; within one call
			// each identifier can be added only once. Each key is a filter identifier, and its
			// fragment binds a parameter of that same name.
			this.mWidgetCompoundSQL.WhereConditions = new Dictionary<string, string>();
			// The fragments use the alias m, the derived table that closes the select/from text.
			// They can reach these columns because that table is a select * over the report rows
			// and the week list.
			this.mWidgetCompoundSQL.WhereConditions.Add(Velneto.RISr2.r2Dashboard.Filters.OrganizationStructureFilter.Identifier, string.Format("M.ORG_STRUCTURE_KEY IN(:{0})", Velneto.RISr2.r2Dashboard.Filters.OrganizationStructureFilter.Identifier));
			this.mWidgetCompoundSQL.WhereConditions.Add(Velneto.RISr2.r2Dashboard.Filters.OrderingOrganizationFilter.Identifier, string.Format("M.ORDERING_ORGANIZATION_KEY IN(:{0})", Velneto.RISr2.r2Dashboard.Filters.OrderingOrganizationFilter.Identifier));
			this.mWidgetCompoundSQL.WhereConditions.Add(Velneto.RISr2.r2Dashboard.Filters.PatientClassFilter.Identifier, string.Format("M.PATIENT_CLASS_KEY IN (:{0})", Velneto.RISr2.r2Dashboard.Filters.PatientClassFilter.Identifier));
			this.mWidgetCompoundSQL.WhereConditions.Add(Velneto.RISr2.r2Dashboard.Filters.ModalityTypeFilter.Identifier, string.Format("M.MODALITY_TYPE_KEY IN(:{0})", Velneto.RISr2.r2Dashboard.Filters.ModalityTypeFilter.Identifier));
			// nvl turns a missing priority into 0, so a report whose order has no priority passes
			// this filter only when 0 is among the bound values.
			this.mWidgetCompoundSQL.WhereConditions.Add(Velneto.RISr2.r2Dashboard.Filters.OrderPriorityFilter.Identifier, string.Format("nvl(M.PRIORITY_KEY,0) IN(:{0})", Velneto.RISr2.r2Dashboard.Filters.OrderPriorityFilter.Identifier));
			// Produces one result row per week and priority. Grouping on the raw key rather than
			// the nvl form keeps priority-less reports in their own group, and that group's name
			// is null because the scalar subquery finds no order_priority row for a null key. The
			// subquery may sit in the select list because priority_key is a grouping column, but
			// it raises an error if order_priority ever holds two rows with one key.
			this.mWidgetCompoundSQL.GroupByClause = @"group by m.group_week, m.PRIORITY_KEY";
			// Repeats the inner report query with s.site_worklist_key added and without the week
			// list or the count, binding only the two date names as {0} and {1}. The chart and its
			// drill-down select the same reports only while the joins and report conditions of the
			// two strings stay alike. As in the chart text, any literal brace added here must be
			// doubled, or string.Format treats it as a format item.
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
			// Mirrors WhereConditions entry for entry with the same fragments and bind names, so
			// each filter narrows the drill-down list the way it narrows the chart; the alias m
			// here is the derived table closing the drill-down text.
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
				// A fixed sentence that does not change with the filters or the date range.
				return "Number of reports with addendum by order priority by week."; 
			} 
		}

		/// <summary>
		/// Returns the Location of the widget in the tree
		/// </summary>
		public override string LocationInTree 
		{ 
			get
			{ 
				// A dot-separated path; the widgets in this folder differ only in the last two
				// segments, which name the series dimension and the time bucket.
				return "Widgets.Quality.Number of Reports With Addendum.By Order Priority.By Week"; 
			} 
		}

		/// <summary>
		/// Returns the class name
		/// </summary>
		public override string WidgetName
		{
			get 
			{ 
				// The class name is written as a literal, so renaming the class does not update
				// it.
				return "NumberOfReportsWithAddendumByOrderPriorityByWeek"; 
			}
		}
		/// <summary>
		/// Names the order priority filter because priority is the dimension the query groups by
		/// and the series the chart draws.
		/// </summary>
		public override string GroupByRelevantFilter => OrderPriorityFilter.Identifier; 
		#endregion
	}
}
