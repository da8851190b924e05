/*
 * Configures a clustered column chart that counts reports carrying an addendum, with one series
 * per patient class and one category per calendar day of the report creation date. CreateFilters
 * registers the same six filters as the order priority widgets. CreateWidgetSQL fills
 * mWidgetCompoundSQL with a chart query built from a generated day list, the same where fragments,
 * a day-and-class group-by and the shared drill-down query. All five attribute filters still
 * apply, so priority, modality type and organization selections narrow the counts even though the
 * series is patient class.
 */
using Velneto.RISr2.r2Dashboard.BaseWidgets;
using Velneto.RISr2.r2Dashboard.Filters;
using System.Collections.Generic;
using System.Linq;

namespace Velneto.RISr2.r2Dashboard.Widgets.Quality.NumberOfReportsWithAddendum
{
	/// <summary>
	/// Holds no state of its own; it overrides ClusteredColumnChartBase members and fills the
	/// inherited FilterData and mWidgetCompoundSQL.
	/// </summary>
	public class NumberOfReportsWithAddendumByPatientClassByDay : ClusteredColumnChartBase
	{
		#region Constructors
		/// <summary>
		/// The base constructor does all construction; the widget's settings are made in the
		/// overrides.
		/// </summary>
		public NumberOfReportsWithAddendumByPatientClassByDay() : base()
		{
		}
		#endregion

		#region Protected Methods
		/// <summary>
		/// Creates the Filters
		/// </summary>
		protected override void CreateFilters()
		{
			// Patient class is listed among the filters and also defines the series. Each of the
			// five attribute identifiers needs a matching key in both where-condition dictionaries
			// for its selection to reach this widget's SQL.
			var filters = new List<string>()
			{
				"DateFilter",
																Velneto.RISr2.r2Dashboard.Filters.PatientClassFilter.Identifier,
				Velneto.RISr2.r2Dashboard.Filters.ModalityTypeFilter.Identifier, Velneto.RISr2.r2Dashboard.Filters.OrderPriorityFilter.Identifier,
																Velneto.RISr2.r2Dashboard.Filters.OrderingOrganizationFilter.Identifier,
																Velneto.RISr2.r2Dashboard.Filters.OrganizationStructureFilter.Identifier
			};
			// DashboardHelper.CreateWidgetDataList converts the entries, which are then appended
			// to FilterData in list order, after whatever it already holds.
			this.FilterData.AddRange(DashboardHelper.CreateWidgetDataList(filters));
		}

		/// <summary>
		/// Creates the Widget SQL
		/// </summary>
		protected override void CreateWidgetSQL()
		{
			// Cross joins the matching reports, created between the {0} and {1} binds, with one
			// generated calendar day per row starting at {2}. group_day adds whole days to that
			// bind and formats with 'DD-MON-YYYY', the mask day_report_created also uses, so the
			// time of day drops out on both sides, leaving a match by calendar day. The connect by
			// limit ceil(({3} - {4}) / -1) + 1 is ceil(To - From) + 1: with To exactly two days
			// after From, ceil(2) + 1 = 3 rows, From's day and the two after it. From must stay at
			// {2} and {3}, To at {4}.
			this.mWidgetCompoundSQL.SelectAndFromCaluse = string.Format(@" 
                                                            select m.group_day, (select description from patient_class pc where pc.patient_class_key = m.patient_class_key) name, sum( case when day_report_created=group_day then 1 else 0 end) addendum_count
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
                                                                              ((select to_char( (:{2} + (rownum-1))  ,'DD-MON-YYYY') group_day
                                                                                  from (select * 
                                                                                          from dual
                                                                                        connect by level <= ceil(  (:{3}-:{4})      /-1) +1      )) h)
                                                                               ) m", new object[] { "FromDateFilter", "ToDateFilter", "FromDateFilter", "FromDateFilter", "ToDateFilter" });
			// A new dictionary replaces any previous one, so repeated calls do not trip Add's
			// duplicate-key exception. Each fragment binds its filter under the filter's own
			// identifier and refers to the alias m closing the chart text, whose select * exposes
			// these columns.
			this.mWidgetCompoundSQL.WhereConditions = new Dictionary<string, string>();
			this.mWidgetCompoundSQL.WhereConditions.Add(Velneto.RISr2.r2Dashboard.Filters.OrganizationStructureFilter.Identifier, string.Format("M.ORG_STRUCTURE_KEY IN(:{0})", Velneto.RISr2.r2Dashboard.Filters.OrganizationStructureFilter.Identifier));
			this.mWidgetCompoundSQL.WhereConditions.Add(Velneto.RISr2.r2Dashboard.Filters.OrderingOrganizationFilter.Identifier, string.Format("M.ORDERING_ORGANIZATION_KEY IN(:{0})", Velneto.RISr2.r2Dashboard.Filters.OrderingOrganizationFilter.Identifier));
			// When applied, this fragment removes whole series, since a class with no matching
			// reports never reaches the group-by and gets no bars.
			this.mWidgetCompoundSQL.WhereConditions.Add(Velneto.RISr2.r2Dashboard.Filters.PatientClassFilter.Identifier, string.Format("M.PATIENT_CLASS_KEY IN (:{0})", Velneto.RISr2.r2Dashboard.Filters.PatientClassFilter.Identifier));
			this.mWidgetCompoundSQL.WhereConditions.Add(Velneto.RISr2.r2Dashboard.Filters.ModalityTypeFilter.Identifier, string.Format("M.MODALITY_TYPE_KEY IN(:{0})", Velneto.RISr2.r2Dashboard.Filters.ModalityTypeFilter.Identifier));
			// nvl treats a missing priority as 0, so such reports count only when 0 is among the
			// bound priority values.
			this.mWidgetCompoundSQL.WhereConditions.Add(Velneto.RISr2.r2Dashboard.Filters.OrderPriorityFilter.Identifier, string.Format("nvl(M.PRIORITY_KEY,0) IN(:{0})", Velneto.RISr2.r2Dashboard.Filters.OrderPriorityFilter.Identifier));
			// Produces one row per day and class. A null class forms its own group whose name is
			// null, because the patient_class subquery finds no row for a null key, and that
			// subquery raises an error if two patient_class rows share one key. If no reports
			// match, including when ToDateFilter is before FromDateFilter, the cross join is empty
			// and no days are returned.
			this.mWidgetCompoundSQL.GroupByClause = @"group by m.group_day, m.PATIENT_CLASS_KEY";
			// The same drill-down text as the order priority widgets: the report query plus
			// s.site_worklist_key, without the day list, binding only the two date names. It stays
			// in step with the chart text only while their joins and report conditions match.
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
			// Holds the same five fragments as WhereConditions, so each filter narrows the
			// drill-down list as it narrows the chart; here m is the derived table closing the
			// drill-down text.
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
				// A fixed sentence, unaffected by filters or range.
				return "Number of reports with addendum by patient class by day."; 
			} 
		}

		/// <summary>
		/// Returns the Location of the widget in the tree
		/// </summary>
		public override string LocationInTree 
		{ 
			get
			{ 
				// Places the widget under a patient class branch; the order priority widgets share
				// the first three segments of this path.
				return "Widgets.Quality.Number of Reports With Addendum.By Patient Class.By Day"; 
			} 
		}

		/// <summary>
		/// Returns the class name
		/// </summary>
		public override string WidgetName
		{
			get 
			{ 
				// A literal copy of the class name, kept by hand in step with the type.
				return "NumberOfReportsWithAddendumByPatientClassByDay"; 
			}
		}
		/// <summary>
		/// Returns the patient class filter, written with its full namespace, because patient class
		/// is the dimension this query groups by and the series the chart draws.
		/// </summary>
		public override string GroupByRelevantFilter => Velneto.RISr2.r2Dashboard.Filters.PatientClassFilter.Identifier; 
		#endregion
	}
}
