/*
 * Defines two line-chart dashboard widgets that count non-discontinued worklist studies over a
 * date range: one per ordering organization per month, and one per order priority per day. Each
 * class lists its filters in CreateFilters. In CreateWidgetSQL it fills the inherited
 * mWidgetCompoundSQL with Oracle SQL text: a select-and-from clause, per-filter where fragments
 * keyed by filter identifier, a group-by clause, and a drill-down query with its own fragments.
 * The text keeps [##...##] markers and :FromDateFilter/:ToDateFilter bind names for whatever
 * consumes mWidgetCompoundSQL to fill. Counting cross joins study rows with a generated calendar
 * and sums matching periods.
 */
#region Using
using System.Collections.Generic;

using Velneto.RISr2.r2Dashboard;
using Velneto.RISr2.r2Dashboard.Filters;
#endregion Using
namespace Velneto.RISr2.r2Dashboard.Widgets.Productivity.NumberOfStudiesPerformed
{
	/// <summary>
	/// Line chart whose series are ordering organizations and whose points are the calendar months
	/// from the From date to the To date. Each point is the number of worklist entries scheduled in
	/// that month. The class has no fields of its own; everything it contributes is set through the
	/// overrides below on state held by LineDataChartBase.
	/// </summary>
	public class ProdNumberOfStudiesPerformedByOrderingOrganizationByMonth : Velneto.RISr2.r2Dashboard.BaseWidgets.LineDataChartBase
	{
		/// <summary>
		/// Adds nothing to the base constructor; the filter and SQL setup are in the CreateFilters
		/// and CreateWidgetSQL overrides.
		/// </summary>
		public ProdNumberOfStudiesPerformedByOrderingOrganizationByMonth(): base()
		{
		}
		
		/// <summary>
		/// Appends to the inherited FilterData rather than replacing it, so running this twice on
		/// one instance would list the same filters twice.
		/// </summary>
		protected override void CreateFilters()
		{
			// The date filter is given by the literal "DateFilter", while the SQL binds
			// :FromDateFilter and :ToDateFilter. Each of the other six identifiers has a matching
			// entry in both WhereConditions and DrillDownWhereConditions below, so keep these
			// lists in step when adding or removing a filter.
			List<string> widgetFilterList = 
			new List<string>() {"DateFilter", OrderingOrganizationFilter.Identifier, PatientClassFilter.Identifier, OrderPriorityFilter.Identifier, ModalityTypeFilter.Identifier, ModalityFilter.Identifier, OrganizationStructureFilter.Identifier	};

			// The identifier list is handed to DashboardHelper.CreateWidgetDataList, and whatever
			// entries it returns are added to FilterData in one AddRange call.
			FilterData.AddRange(DashboardHelper.CreateWidgetDataList(widgetFilterList));		
		}

		/// <summary>
		/// Only builds SQL text and stores it in mWidgetCompoundSQL; no query runs here. The chart
		/// query and the drill-down query share the same inner row source and the same filter
		/// fragments. The drill-down drops the calendar join and the grouping.
		/// </summary>
		protected override void CreateWidgetSQL()
		{
			// {0}, {2} and {3} become FromDateFilter, and {1} and {4} become ToDateFilter. The
			// [##...##] markers are not format items and pass through, but any literal brace added
			// here must be doubled or string.Format throws FormatException. The calendar has
			// ceil(months_between(trunc(From,'MM'), trunc(To,'MM'))/-1) + 1 rows. With From in
			// January and To in April of one year, months_between gives -3, dividing by -1 gives
			// 3, and adding 1 gives 4 rows. Those rows are labelled add_months(From, 0..3), which
			// prints as JAN to APR of that year.
			mWidgetCompoundSQL.SelectAndFromCaluse = string.Format(@" 
                                                            select m.group_month, (select name from ordering_organization oo where oo.ordering_organization_key = m.ordering_organization_key) name, sum( case when month_scheduled=group_month then 1 else 0 end) performed_count 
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
                                                                ((select to_char(add_months(:{2}, (rownum-1)),'MON-YYYY') group_month
                                                                            from (select * 
                                                                                    from dual
                                                                                connect by level <= ceil(months_between(trunc(:{3},'MM'),trunc(:{4},'MM'))/-1) + 1       )) h)
                                                                    ) m", "FromDateFilter", "ToDateFilter","FromDateFilter","FromDateFilter","ToDateFilter");

			// A new dictionary on each call replaces any earlier one. Dictionary.Add throws
			// ArgumentException on a repeated key, so each filter identifier can carry only one
			// fragment. The fragments name upper-case M columns, which Oracle resolves
			// case-insensitively against the alias m that closes the select-and-from text, so they
			// depend on m exposing these columns.
			mWidgetCompoundSQL.WhereConditions = new Dictionary<string, string>();
			
			// Each fragment binds a variable named after the filter identifier itself, such as
			// :<identifier>, inside an IN list, so the filter's selected values must be bound
			// under that same name.
			mWidgetCompoundSQL.WhereConditions.Add(OrganizationStructureFilter.Identifier, string.Format("M.ORG_STRUCTURE_KEY IN(:{0})", OrganizationStructureFilter.Identifier));
			mWidgetCompoundSQL.WhereConditions.Add(OrderingOrganizationFilter.Identifier, string.Format("M.ORDERING_ORGANIZATION_KEY IN(:{0})", OrderingOrganizationFilter.Identifier));
			// Unlike its neighbours, this fragment has a space before the parenthesis; Oracle
			// accepts both forms.
			mWidgetCompoundSQL.WhereConditions.Add(PatientClassFilter.Identifier, string.Format("M.PATIENT_CLASS_KEY IN (:{0})", PatientClassFilter.Identifier));
			mWidgetCompoundSQL.WhereConditions.Add(ModalityTypeFilter.Identifier, string.Format("M.MODALITY_TYPE_KEY IN(:{0})", ModalityTypeFilter.Identifier));
			mWidgetCompoundSQL.WhereConditions.Add(ModalityFilter.Identifier, string.Format("M.MODALITY_KEY IN(:{0})", ModalityFilter.Identifier));
			// nvl turns a null priority key into 0, so orders without a priority match only when
			// the selected priority values include 0.
			mWidgetCompoundSQL.WhereConditions.Add(OrderPriorityFilter.Identifier, string.Format("nvl(M.PRIORITY_KEY,0) IN(:{0})", OrderPriorityFilter.Identifier));
		

			// The comma join repeats every study row once per calendar month. The select then adds
			// 1 only where month_scheduled equals group_month. An organization with at least one
			// study in range therefore gets a point for every month, with 0 where it had none. An
			// organization with no studies in range produces no rows at all. Both month labels
			// come from to_char with the same 'MON-YYYY' mask in one statement, so the text
			// comparison is consistent. The name subquery is allowed because
			// ordering_organization_key is grouped.
			mWidgetCompoundSQL.GroupByClause = "group by m.group_month, m.ordering_organization_key";

			// This is the same inner select as the chart, with site_worklist_key added and no
			// calendar or grouping, so it returns one key per matching worklist row across the
			// whole range. Only {0} and {1} appear, so only the first two arguments are used. The
			// technologist subquery keeps at most one resource id through rownum = 1 and yields
			// null when none matches. Status keys listed in configuration under
			// DiscontinuedStatusKey are excluded, and the between test includes both ends.
			mWidgetCompoundSQL.DrillDownSelectAndFromClause = string.Format(@"select site_worklist_key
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
                                                                                ) m", "FromDateFilter", "ToDateFilter");


			// These fragments are identical to the chart's WhereConditions, so a filter selection
			// narrows drill-down rows by the same columns it narrows the counted rows.
			mWidgetCompoundSQL.DrillDownWhereConditions = new Dictionary<string, string>();
			
			mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrganizationStructureFilter.Identifier, string.Format("M.ORG_STRUCTURE_KEY IN(:{0})", OrganizationStructureFilter.Identifier));
			mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderingOrganizationFilter.Identifier, string.Format("M.ORDERING_ORGANIZATION_KEY IN(:{0})", OrderingOrganizationFilter.Identifier));
			mWidgetCompoundSQL.DrillDownWhereConditions.Add(PatientClassFilter.Identifier, string.Format("M.PATIENT_CLASS_KEY IN (:{0})", PatientClassFilter.Identifier));
			mWidgetCompoundSQL.DrillDownWhereConditions.Add(ModalityTypeFilter.Identifier, string.Format("M.MODALITY_TYPE_KEY IN(:{0})", ModalityTypeFilter.Identifier));
			mWidgetCompoundSQL.DrillDownWhereConditions.Add(ModalityFilter.Identifier, string.Format("M.MODALITY_KEY IN(:{0})", ModalityFilter.Identifier));
			// The same nvl mapping applies here, so drill-down rows without a priority match a
			// priority filter value of 0 as they do in the chart.
			mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderPriorityFilter.Identifier, string.Format("nvl(M.PRIORITY_KEY,0) IN(:{0})", OrderPriorityFilter.Identifier));
		}
		/// <summary>
		/// Widget Description
		/// </summary>
		public override string Description
		{
		    // Constant text; nothing in the getter depends on filters or data.
		    get
		    {
			return "Number of studies performed by ordering organization by month.";
		    }
		}
		
		/// <summary>
		/// Widget Location In Tree
		/// </summary>
		public override string LocationInTree
		{
		    get
		    {
			// Each dot separates a level. After Widgets.Productivity, the levels follow this
			// class's grouping by ordering organization and its monthly period.
			return "Widgets.Productivity.Number of Studies Performed.By Ordering Organization.By Month";
		    }
		}
		
		/// <summary>
		/// Widget Name
		/// </summary>
		public override string WidgetName
		{
		    get
		    {
			// A string literal equal to the class name. Renaming the class does not change it, so
			// the two are kept in step only by hand.
			return "ProdNumberOfStudiesPerformedByOrderingOrganizationByMonth";
		    }
		}
	/// <summary>
	/// Returns the identifier of the filter over ordering_organization_key, the same column the
	/// GroupByClause groups by.
	/// </summary>
	public override string GroupByRelevantFilter
        {
            get
            {
                return OrderingOrganizationFilter.Identifier;
            }
        }
	}
	}
namespace Velneto.RISr2.r2Dashboard.Widgets.Productivity.NumberOfStudiesPerformed
{
	/// <summary>
	/// Line chart whose series are order priorities and whose points are the days from the From
	/// date to the To date. It uses the same filters, inner row source, filter fragments and
	/// drill-down as the monthly organization widget. What differs is the daily calendar, the
	/// grouping key and the name lookup against order_priority.
	/// </summary>
	public class ProdNumberOfStudiesPerformedByOrderPriorityByDay : Velneto.RISr2.r2Dashboard.BaseWidgets.LineDataChartBase
	{
		public ProdNumberOfStudiesPerformedByOrderPriorityByDay(): base()
		{
		}
		
		/// <summary>
		/// Same filter set as the monthly organization widget; the same rule holds that each
		/// non-date identifier has a matching fragment in CreateWidgetSQL.
		/// </summary>
		protected override void CreateFilters()
		{
			List<string> widgetFilterList = 
			new List<string>() {"DateFilter", OrderingOrganizationFilter.Identifier, PatientClassFilter.Identifier, OrderPriorityFilter.Identifier, ModalityTypeFilter.Identifier, ModalityFilter.Identifier, OrganizationStructureFilter.Identifier	};

			FilterData.AddRange(DashboardHelper.CreateWidgetDataList(widgetFilterList));		
		}

		/// <summary>
		/// Fills mWidgetCompoundSQL from scratch in the same way as the monthly widget; only the
		/// select-and-from text and the group-by clause differ.
		/// </summary>
		protected override void CreateWidgetSQL()
		{
			// The format arguments are the same as in the monthly widget. Here the calendar has
			// ceil((From - To)/-1) + 1 rows, where date subtraction counts days. With From at
			// midnight on the 1st and To at midnight on the 4th, the difference is -3, dividing by
			// -1 gives 3, and adding 1 gives 4 rows labelled From + 0..3. ceil rounds up any
			// fractional difference that comes from time-of-day parts. day_scheduled and group_day
			// use the same 'DD-MON-YYYY' mask, so the match test compares like text.
			mWidgetCompoundSQL.SelectAndFromCaluse = string.Format(@" 
                                                            select m.group_day, (select description from order_priority oo where oo.PRIORITY_KEY = m.PRIORITY_KEY) name, sum( case when day_scheduled=group_day then 1 else 0 end) performed_count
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
                                                                ((select to_char( (:{2} + (rownum-1))  ,'DD-MON-YYYY') group_day
                                                                            from (select * 
                                                                                    from dual
                                                                                connect by level <= ceil(  (:{3}-:{4})      /-1) +1      )) h)
                                                                    ) m", "FromDateFilter", "ToDateFilter","FromDateFilter","FromDateFilter","ToDateFilter");

			// The same dictionary rules apply: the dictionary is rebuilt on each call, and a
			// repeated identifier makes Add throw.
			mWidgetCompoundSQL.WhereConditions = new Dictionary<string, string>();
			
			mWidgetCompoundSQL.WhereConditions.Add(OrganizationStructureFilter.Identifier, string.Format("M.ORG_STRUCTURE_KEY IN(:{0})", OrganizationStructureFilter.Identifier));
			mWidgetCompoundSQL.WhereConditions.Add(OrderingOrganizationFilter.Identifier, string.Format("M.ORDERING_ORGANIZATION_KEY IN(:{0})", OrderingOrganizationFilter.Identifier));
			mWidgetCompoundSQL.WhereConditions.Add(PatientClassFilter.Identifier, string.Format("M.PATIENT_CLASS_KEY IN (:{0})", PatientClassFilter.Identifier));
			mWidgetCompoundSQL.WhereConditions.Add(ModalityTypeFilter.Identifier, string.Format("M.MODALITY_TYPE_KEY IN(:{0})", ModalityTypeFilter.Identifier));
			mWidgetCompoundSQL.WhereConditions.Add(ModalityFilter.Identifier, string.Format("M.MODALITY_KEY IN(:{0})", ModalityFilter.Identifier));
			// nvl affects only filtering. Grouping below uses the raw PRIORITY_KEY, so
			// null-priority rows pass a 0 filter value but are still grouped under null.
			mWidgetCompoundSQL.WhereConditions.Add(OrderPriorityFilter.Identifier, string.Format("nvl(M.PRIORITY_KEY,0) IN(:{0})", OrderPriorityFilter.Identifier));
		

			// Each study row is repeated for every day by the comma join, so a priority with any
			// study in range gets a point for every day, with 0 where none matched. Rows with a
			// null priority form one group. Their name lookup compares with = against null, which
			// never matches, so that series has a null name. Priorities with no studies in range
			// produce no rows.
			mWidgetCompoundSQL.GroupByClause = "group by m.group_day, m.PRIORITY_KEY";

			// Identical to the monthly widget's drill-down. It carries no day or priority
			// restriction of its own, so any narrowing comes from DrillDownWhereConditions and the
			// filled placeholders.
			mWidgetCompoundSQL.DrillDownSelectAndFromClause = string.Format(@"select site_worklist_key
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
                                                                                ) m", "FromDateFilter", "ToDateFilter");


			// These fragments mirror the chart's WhereConditions for this widget, as in the
			// monthly widget.
			mWidgetCompoundSQL.DrillDownWhereConditions = new Dictionary<string, string>();
			
			mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrganizationStructureFilter.Identifier, string.Format("M.ORG_STRUCTURE_KEY IN(:{0})", OrganizationStructureFilter.Identifier));
			mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderingOrganizationFilter.Identifier, string.Format("M.ORDERING_ORGANIZATION_KEY IN(:{0})", OrderingOrganizationFilter.Identifier));
			mWidgetCompoundSQL.DrillDownWhereConditions.Add(PatientClassFilter.Identifier, string.Format("M.PATIENT_CLASS_KEY IN (:{0})", PatientClassFilter.Identifier));
			mWidgetCompoundSQL.DrillDownWhereConditions.Add(ModalityTypeFilter.Identifier, string.Format("M.MODALITY_TYPE_KEY IN(:{0})", ModalityTypeFilter.Identifier));
			mWidgetCompoundSQL.DrillDownWhereConditions.Add(ModalityFilter.Identifier, string.Format("M.MODALITY_KEY IN(:{0})", ModalityFilter.Identifier));
			mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderPriorityFilter.Identifier, string.Format("nvl(M.PRIORITY_KEY,0) IN(:{0})", OrderPriorityFilter.Identifier));
		}
		/// <summary>
		/// Widget Description
		/// </summary>
		public override string Description
		{
		    get
		    {
			// Constant text, independent of filters and data.
			return "Number of studies performed by order priority by day.";
		    }
		}
		
		/// <summary>
		/// Widget Location In Tree
		/// </summary>
		public override string LocationInTree
		{
		    get
		    {
			// After Widgets.Productivity, the path levels follow this class's grouping by order
			// priority and its daily period.
			return "Widgets.Productivity.Number of Studies Performed.By Order Priority.By Day";
		    }
		}
		
		/// <summary>
		/// Widget Name
		/// </summary>
		public override string WidgetName
		{
		    get
		    {
			// A literal equal to the class name; it is not derived from the type, so a rename must
			// be copied here by hand.
			return "ProdNumberOfStudiesPerformedByOrderPriorityByDay";
		    }
		}
	public override string GroupByRelevantFilter
        {
            get
            {
                // Returns the identifier of the filter over priority_key, the same column the
                // GroupByClause groups by.
                return OrderPriorityFilter.Identifier;
            }
        }
	}
	}
