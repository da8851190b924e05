/*
 * Builds the SQL and filter list for a clustered column chart that counts, per signing day and per
 * modality type, reports verified within the selected date range. Only reports marked as the
 * latest version and not an addendum are counted. The query has one branch each for the verified1,
 * verified2 and verified3 signer and date. A branch yields rows only when the configured
 * 'SignLevel' value equals that branch's 'Signed1StatusKey', 'Signed2StatusKey' or
 * 'Signed3StatusKey' value; "code in 'SignLevel'" with a single value acts as an equality test.
 * CreateFilters registers the user-settable filters, and CreateWidgetSQL fills mWidgetCompoundSQL
 * with the aggregate text, where fragments, the group-by clause and a drill-down query.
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
	/// The aggregate returns one row per day and modality type, with the columns group_day, name
	/// (the modality type description) and study_count. The inner row set has no ordering
	/// organization or modality key column. An OrderingOrganizationFilter or ModalityFilter
	/// fragment on M would therefore name a column that does not exist, unless the column is first
	/// added to every branch of both queries.
	/// </summary>
	public class ProdNumberOfStudiesReadByModalityTypeByDay : ClusteredColumnChartBase
	{
		#region constructors

		/// <summary>
		/// Adds no setup of its own beyond calling the base constructor.
		/// </summary>
		public ProdNumberOfStudiesReadByModalityTypeByDay() : base()
		{
		}

		#endregion constructors

		#region methods

		/// <summary>
		/// Create each relevant filter and add it the list of the widget's filters.
		/// </summary>
		protected override void CreateFilters()
		{
			// Lists only filters whose columns exist in the inner row set. "DateFilter" has no
			// where fragment because its bounds are written into each branch as :FromDateFilter
			// and :ToDateFilter bind variables.
			List<string> relevantFilterIds = new List<string> { "DateFilter", PatientClassFilter.Identifier, ModalityTypeFilter.Identifier, OrderPriorityFilter.Identifier, OrganizationStructureFilter.Identifier };
			// Appends to the existing FilterData in the order of relevantFilterIds.
			FilterData.AddRange(
				 DashboardHelper.CreateWidgetDataList(relevantFilterIds));
		}


		/// <summary> Create the widget compound SQL. </summary>
		protected override void CreateWidgetSQL()
		{
			// If the three status-key configuration values differ, at most one branch passes its
			// SignLevel check, and union all keeps every row of any branch that does. The nine
			// format arguments are from/to pairs for the three branches, then from, from, to for
			// the day generator. The day count is ceil((from - to) / -1) + 1. From 1 March 00:00
			// to 3 March 00:00 gives ceil(2) + 1 = 3 days, 01-MAR to 03-MAR. A to date of 3 March
			// 12:00 gives ceil(2.5) + 1 = 4, and the extra 4 March day only carries zeros.
			this.mWidgetCompoundSQL.SelectAndFromCaluse = string.Format(@" 
                                                            select m.group_day, (select description from modality_type mt where mt.modality_type_key = m.modality_type_key) name, sum( case when day_signed=group_day then 1 else 0 end) study_count
                                                                from (select *
                                                                  from (select [##ColumnPlaceHolder##] s.org_structure_key, v.patient_class_key, mo.modality_type_key, o.priority_key, pps.pps_key, r.verified1_by_resource_id_key radiologist,
                                                                               to_char(r.verified1_date, 'DD-MON-YYYY') day_signed,
                                                                               to_char(trunc(r.verified1_date,'D'), 'DD-MON-YYYY') week_signed,
                                                                               to_char(r.verified1_date, 'MON-YYYY') month_signed
                                                                          from [##TablePlaceHolder##] report r,
                                                                               pps,
                                                                               modality mo,
                                                                               sps,
                                                                               orders o,
                                                                               visit v,
                                                                               site_worklist s
                                                                         where [##RelationPlaceHolder##] o.order_key = s.order_key
                                                                           and v.visit_key = s.visit_key
                                                                           and r.report_key = s.report_key
                                                                           and r.is_max_version = 'Y'
                                                                           and r.addendum = 'N'
                                                                           and sps.sps_id = s.sps_id
                                                                           and pps.pps_key = s.pps_key
                                                                           and pps.modality_key = mo.modality_key
                                                                           and r.verified1_date between 
                                                                                :{0} AND
                                                                                :{1}
                                                                           and (select value
                                                                                  from configuration t
                                                                                 where code in 'SignLevel') = (select value
                                                                                                                 from configuration t
                                                                                                                where code in 'Signed1StatusKey')
                                                                        union all
                                                                        select [##ColumnPlaceHolder##] s.org_structure_key, v.patient_class_key, mo.modality_type_key, o.priority_key, pps.pps_key, r.verified2_by_resource_id_key radiologist,
                                                                               to_char(r.verified2_date, 'DD-MON-YYYY') day_signed,
                                                                               to_char(trunc(r.verified2_date,'D'), 'DD-MON-YYYY') week_signed,
                                                                               to_char(r.verified2_date, 'MON-YYYY') month_signed
                                                                          from [##TablePlaceHolder##] report r,
                                                                               pps,
                                                                               modality mo,
                                                                               sps,
                                                                               orders o,
                                                                               visit v,
                                                                               site_worklist s
                                                                         where [##RelationPlaceHolder##] o.order_key = s.order_key
                                                                           and v.visit_key = s.visit_key
                                                                           and r.report_key = s.report_key
                                                                           and r.is_max_version = 'Y'
                                                                           and r.addendum = 'N'
                                                                           and sps.sps_id = s.sps_id
                                                                           and pps.pps_key = s.pps_key
                                                                           and pps.modality_key = mo.modality_key
                                                                           and r.verified2_date between 
                                                                                :{2} AND
                                                                                :{3}
                                                                           and (select value
                                                                                  from configuration t
                                                                                 where code in 'SignLevel') = (select value
                                                                                                                 from configuration t
                                                                                                                where code in 'Signed2StatusKey')
                                                                        union all
                                                                        select [##ColumnPlaceHolder##] s.org_structure_key, v.patient_class_key, mo.modality_type_key, o.priority_key, pps.pps_key, r.verified3_by_resource_id_key radiologist,
                                                                               to_char(r.verified3_date, 'DD-MON-YYYY') day_signed,
                                                                               to_char(trunc(r.verified3_date,'D'), 'DD-MON-YYYY') week_signed,
                                                                               to_char(r.verified3_date, 'MON-YYYY') month_signed
                                                                          from [##TablePlaceHolder##] report r,
                                                                               pps,
                                                                               modality mo,
                                                                               sps,
                                                                               orders o,
                                                                               visit v,
                                                                               site_worklist s
                                                                         where [##RelationPlaceHolder##] o.order_key = s.order_key
                                                                           and v.visit_key = s.visit_key
                                                                           and r.report_key = s.report_key
                                                                           and r.is_max_version = 'Y'
                                                                           and r.addendum = 'N'
                                                                           and sps.sps_id = s.sps_id
                                                                           and pps.pps_key = s.pps_key
                                                                           and pps.modality_key = mo.modality_key
                                                                           and r.verified3_date between 
                                                                                :{4} AND
                                                                                :{5}
                                                                           and (select value
                                                                                  from configuration t
                                                                                 where code in 'SignLevel') = (select value
                                                                                                                 from configuration t
                                                                                                                where code in 'Signed3StatusKey')
                                                                          ),
                                                                          ((select to_char( (:{6} + (rownum-1))  ,'DD-MON-YYYY') group_day
                                                                              from (select * 
                                                                                      from dual
                                                                                    connect by level <= ceil(  (:{7}-:{8})      /-1) +1      )) h)
                                                                           ) m",

				new object[]
				{
					"FromDateFilter",
					"ToDateFilter",

					"FromDateFilter",
					"ToDateFilter",

					"FromDateFilter",
					"ToDateFilter",

					"FromDateFilter",
					"FromDateFilter",
					"ToDateFilter"
				});

			// Keys are filter identifiers, and values are fragments on the outer alias M whose
			// bind variable has the identifier's name. Dictionary.Add throws on a repeated
			// identifier. Only the four non-date filters registered in CreateFilters have entries.
			this.mWidgetCompoundSQL.WhereConditions = new Dictionary<string, string>();
			// ORG_STRUCTURE_KEY is the worklist entry's s.org_structure_key, selected the same way
			// in all three branches.
			this.mWidgetCompoundSQL.WhereConditions.Add(OrganizationStructureFilter.Identifier, string.Format(@"M.ORG_STRUCTURE_KEY IN(:{0})", OrganizationStructureFilter.Identifier));
			// PATIENT_CLASS_KEY comes from the visit joined through s.visit_key.
			this.mWidgetCompoundSQL.WhereConditions.Add(PatientClassFilter.Identifier, string.Format(@"M.PATIENT_CLASS_KEY IN (:{0})", PatientClassFilter.Identifier));
			// MODALITY_TYPE_KEY is the type of the modality joined through pps.modality_key. It is
			// also the grouping column, so a selection here removes whole groups from the result.
			this.mWidgetCompoundSQL.WhereConditions.Add(ModalityTypeFilter.Identifier, string.Format(@"M.MODALITY_TYPE_KEY IN(:{0})", ModalityTypeFilter.Identifier));
			// nvl turns a null priority into 0, so such orders are kept only when 0 is among the
			// selected priorities.
			this.mWidgetCompoundSQL.WhereConditions.Add(OrderPriorityFilter.Identifier, string.Format(@"nvl(M.PRIORITY_KEY,0) IN(:{0})", OrderPriorityFilter.Identifier));
			// group_day is the day rendered as a 'DD-MON-YYYY' string, the same format as
			// day_signed, so the case expression compares text. The cross join with the generated
			// days gives each modality type present a row with study_count 0 for days without
			// signed reports. Grouping on modality_type_key rather than the description keeps
			// types with equal descriptions apart.
			this.mWidgetCompoundSQL.GroupByClause = @"group by m.group_day, m.modality_type_key";


			// Returns the site_worklist_key of each entry behind the counts: the same three
			// verification branches with s.site_worklist_key added and no day cross join. The
			// branches are combined with union, which drops rows identical in every column, while
			// the aggregate uses union all and keeps them. Each row carries its signer and date
			// strings, so two branches give a duplicate only when all of those match.
			// string.Format fills six placeholders with from/to pairs and leaves the [##...##]
			// tokens as text; any literal brace would have to be doubled.
			this.mWidgetCompoundSQL.DrillDownSelectAndFromClause = string.Format(@"select site_worklist_key
                                                                          from (select [##ColumnPlaceHolder##] s.site_worklist_key, 
                                                                                       s.org_structure_key, v.patient_class_key, mo.modality_type_key, o.priority_key, pps.pps_key, r.verified1_by_resource_id_key radiologist,
                                                                                       to_char(r.verified1_date, 'DD-MON-YYYY') day_signed,
                                                                                       to_char(trunc(r.verified1_date,'D'), 'DD-MON-YYYY') week_signed,
                                                                                       to_char(r.verified1_date, 'MON-YYYY') month_signed
                                                                                  from [##TablePlaceHolder##] report r,
                                                                                       pps,
                                                                                       modality mo,
                                                                                       sps,
                                                                                       orders o,
                                                                                       visit v,
                                                                                       site_worklist s
                                                                                 where [##RelationPlaceHolder##] o.order_key = s.order_key
                                                                                   and v.visit_key = s.visit_key
                                                                                   and r.report_key = s.report_key
                                                                                   and r.is_max_version = 'Y'
                                                                                   and r.addendum = 'N'
                                                                                   and sps.sps_id = s.sps_id
                                                                                   and pps.pps_key = s.pps_key
                                                                                   and pps.modality_key = mo.modality_key
                                                                                   and r.verified1_date between 
                                                                                       :{0} AND
                                                                                       :{1}
                                                                                   and (select value
                                                                                          from configuration t
                                                                                         where code in 'SignLevel') = (select value
                                                                                                                         from configuration t
                                                                                                                        where code in 'Signed1StatusKey')
                                                                                union
                                                                                select [##ColumnPlaceHolder##] s.site_worklist_key, 
                                                                                       s.org_structure_key, v.patient_class_key, mo.modality_type_key, o.priority_key, pps.pps_key, r.verified2_by_resource_id_key radiologist,
                                                                                       to_char(r.verified2_date, 'DD-MON-YYYY') day_signed,
                                                                                       to_char(trunc(r.verified2_date,'D'), 'DD-MON-YYYY') week_signed,
                                                                                       to_char(r.verified2_date, 'MON-YYYY') month_signed
                                                                                  from [##TablePlaceHolder##] report r,
                                                                                       pps,
                                                                                       modality mo,
                                                                                       sps,
                                                                                       orders o,
                                                                                       visit v,
                                                                                       site_worklist s
                                                                                 where [##RelationPlaceHolder##] o.order_key = s.order_key
                                                                                   and v.visit_key = s.visit_key
                                                                                   and r.report_key = s.report_key
                                                                                   and r.is_max_version = 'Y'
                                                                                   and r.addendum = 'N'
                                                                                   and sps.sps_id = s.sps_id
                                                                                   and pps.pps_key = s.pps_key
                                                                                   and pps.modality_key = mo.modality_key
                                                                                   and r.verified2_date between 
                                                                                       :{2} AND
                                                                                       :{3}
                                                                                   and (select value
                                                                                          from configuration t
                                                                                         where code in 'SignLevel') = (select value
                                                                                                                         from configuration t
                                                                                                                        where code in 'Signed2StatusKey')
                                                                                union
                                                                                select [##ColumnPlaceHolder##] s.site_worklist_key,
                                                                                       s.org_structure_key, v.patient_class_key, mo.modality_type_key, o.priority_key, pps.pps_key, r.verified3_by_resource_id_key radiologist,
                                                                                       to_char(r.verified3_date, 'DD-MON-YYYY') day_signed,
                                                                                       to_char(trunc(r.verified3_date,'D'), 'DD-MON-YYYY') week_signed,
                                                                                       to_char(r.verified3_date, 'MON-YYYY') month_signed
                                                                                  from [##TablePlaceHolder##] report r,
                                                                                       pps,
                                                                                       modality mo,
                                                                                       sps,
                                                                                       orders o,
                                                                                       visit v,
                                                                                       site_worklist s
                                                                                 where [##RelationPlaceHolder##] o.order_key = s.order_key
                                                                                   and v.visit_key = s.visit_key
                                                                                   and r.report_key = s.report_key
                                                                                   and r.is_max_version = 'Y'
                                                                                   and r.addendum = 'N'
                                                                                   and sps.sps_id = s.sps_id
                                                                                   and pps.pps_key = s.pps_key
                                                                                   and pps.modality_key = mo.modality_key
                                                                                   and r.verified3_date between 
                                                                                       :{4} AND
                                                                                       :{5}
                                                                                   and (select value
                                                                                          from configuration t
                                                                                         where code in 'SignLevel') = (select value
                                                                                                                         from configuration t
                                                                                                                        where code in 'Signed3StatusKey')
                                                                                   ) m",
				"FromDateFilter",
				"ToDateFilter",

				"FromDateFilter",
				"ToDateFilter",

				"FromDateFilter",
				"ToDateFilter");

			// Repeats WhereConditions one for one so the drill-down rows are narrowed by the same
			// filters as the counts. A fragment added to only one of the two dictionaries lets the
			// chart and its drill-down disagree.
			this.mWidgetCompoundSQL.DrillDownWhereConditions = new Dictionary<string, string>();
			this.mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrganizationStructureFilter.Identifier, string.Format(@"M.ORG_STRUCTURE_KEY IN(:{0})", OrganizationStructureFilter.Identifier));
			this.mWidgetCompoundSQL.DrillDownWhereConditions.Add(PatientClassFilter.Identifier, string.Format(@"M.PATIENT_CLASS_KEY IN (:{0})", PatientClassFilter.Identifier));
			this.mWidgetCompoundSQL.DrillDownWhereConditions.Add(ModalityTypeFilter.Identifier, string.Format(@"M.MODALITY_TYPE_KEY IN(:{0})", ModalityTypeFilter.Identifier));
			this.mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderPriorityFilter.Identifier, string.Format(@"nvl(M.PRIORITY_KEY,0) IN(:{0})", OrderPriorityFilter.Identifier));
		}
		#endregion methods

		#region Properties
		/// <summary>
		/// Description, LocationInTree and WidgetName are fixed strings. LocationInTree is a
		/// dot-separated path, and WidgetName equals the class name.
		/// </summary>
		public override string Description => @"Number of studies read by modality type by day.";

		public override String LocationInTree => @"Widgets.Productivity.Number of Studies Read.By Modality Type.By Day";

		public override string WidgetName => "ProdNumberOfStudiesReadByModalityTypeByDay";

		/// <summary>
		/// Names the modality type filter as the one tied to the grouping column, in line with
		/// modality_type_key in GroupByClause.
		/// </summary>
		public override string GroupByRelevantFilter => ModalityTypeFilter.Identifier;

		#endregion Properties

	}
}
