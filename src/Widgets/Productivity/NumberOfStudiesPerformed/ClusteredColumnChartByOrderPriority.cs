/*
 * Builds two dashboard widgets that count reports verified within a chosen date range, split by
 * order priority, one bucketed per calendar day and one per calendar month, for a clustered column
 * chart. Each class lists its user filters in CreateFilters. In CreateWidgetSQL it writes into the
 * inherited mWidgetCompoundSQL an Oracle chart query, WHERE fragments keyed by filter identifier,
 * a GROUP BY clause and a drill-down query that returns site_worklist_key values. The chart query
 * stacks up to three verification levels, each switched on by a configuration comparison, and
 * crosses the result with a generated series of day or month labels so counting happens per label.
 * Dates reach the SQL only as the :FromDateFilter and :ToDateFilter binds.
 */
using System.Collections.Generic;
using System.Linq;
using Velneto.RISr2.Lib.Dashboard;
using Velneto.RISr2.r2Dashboard.Filters;

namespace Velneto.RISr2.r2Dashboard.Widgets.Productivity.NumberOfStudiesPerformed
{
    // Clustered Bar, group = Order Priority Key, splitby = day.
    // where filter = patient class, modality, order priority and organization
    public class ProdNumberOfStudiesReadByOrderPriorityByDay : Velneto.RISr2.r2Dashboard.BaseWidgets.ClusteredColumnChartBase
    {
        /// <summary>
        /// Does no work of its own beyond the base constructor. The widget's filters and queries
        /// are set up by the CreateFilters and CreateWidgetSQL overrides below, which fill
        /// inherited state (FilterData and mWidgetCompoundSQL) rather than fields declared in this
        /// class, so any per-widget setup belongs in those overrides.
        /// </summary>
        public ProdNumberOfStudiesReadByOrderPriorityByDay()
            : base()
        {
        }

        #region "SOLO related functions"

        /// <summary>
        /// Declares which filters apply to this widget by turning a list of filter names into
        /// widget data entries through DashboardHelper.CreateWidgetDataList and adding them to
        /// FilterData. The four key filters named here are the same four that CreateWidgetSQL maps
        /// to WHERE fragments, so a filter added here also needs a matching fragment there, in both
        /// the chart and the drill-down dictionaries, before the queries in this file use its
        /// value.
        /// </summary>
        protected override void CreateFilters()
        {
            // The date filter is named by a literal string, while the other four come from each
            // filter class's Identifier constant. Those same Identifier values key the WHERE
            // dictionaries and name the bind variables in CreateWidgetSQL, so they stay matched if
            // an identifier changes. The date range itself is read in SQL under the separate
            // literal bind names FromDateFilter and ToDateFilter, which nothing here ties to the
            // string DateFilter.
            List<string> widgetFilterList = new List<string>
            {
                "DateFilter", PatientClassFilter.Identifier, ModalityTypeFilter.Identifier, OrderPriorityFilter.Identifier, OrganizationStructureFilter.Identifier
            };
            // The entries produced by the helper are added to FilterData rather than assigned to
            // it, so whatever FilterData already holds when this runs stays alongside them.
            FilterData.AddRange(DashboardHelper.CreateWidgetDataList(widgetFilterList));

        }
        #endregion SOLO related functions

        /// <summary>
        /// Rebuilds every part of mWidgetCompoundSQL that this widget supplies: the chart
        /// select-and-from text, its WHERE fragments, its GROUP BY, and the drill-down select with
        /// its own fragments. Each of the three verification branches in both queries yields rows
        /// only when the configuration value for code SignLevel equals the value for that branch's
        /// Signed1StatusKey, Signed2StatusKey or Signed3StatusKey. When either code has no row the
        /// comparison is null and that branch is empty. When a code has more than one row, Oracle
        /// raises an error from the scalar subquery.
        /// </summary>
        protected override void CreateWidgetSQL()
        {
            // Each UNION ALL branch inner-joins site_worklist to its order, visit, report, sps,
            // pps and modality. It keeps report rows flagged is_max_version = 'Y' and addendum =
            // 'N' and takes one level's verifier and verified date, with that date between the two
            // binds inclusive. UNION ALL keeps a report once per open branch it qualifies in. The
            // stacked rows are comma-joined with the label series h, a Cartesian product of events
            // by days. SUM of CASE counts only pairs whose day_signed text equals group_day, so
            // each event adds one to at most one day, and the work grows with events times days.
            mWidgetCompoundSQL.SelectAndFromCaluse = string.Format(@" 
                                                            select m.group_day, (select description from order_priority op where op.priority_key = m.priority_key) Name, sum( case when day_signed=group_day then 1 else 0 end) read_count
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
                                                                           ) m"
                                                                          , "FromDateFilter", "ToDateFilter", "FromDateFilter", "ToDateFilter", "FromDateFilter", "ToDateFilter"
                                                                            ,"FromDateFilter", "FromDateFilter", "ToDateFilter"
                                                                          );
            
            // Each fragment is stored under the identifier of the filter it belongs to, and
            // string.Format turns :{0} into a bind variable named by that same identifier, so the
            // key and the bind name cannot drift apart. The fragments test columns of the outer
            // alias m, so after the cross join they remove an event from every day label at once.
            // A fresh dictionary is created before the Add calls because Dictionary.Add throws on
            // a duplicate key, so a repeated call of this method starts empty instead of throwing.
            mWidgetCompoundSQL.WhereConditions = new Dictionary<string, string>();
            // Keeps events whose site_worklist org_structure_key is among the selected
            // organization values.
            mWidgetCompoundSQL.WhereConditions.Add(OrganizationStructureFilter.Identifier, string.Format(@"M.ORG_STRUCTURE_KEY IN(:{0})", OrganizationStructureFilter.Identifier));
            // Keeps events whose visit, joined on site_worklist's visit_key, has a
            // patient_class_key among the selected values.
            mWidgetCompoundSQL.WhereConditions.Add(PatientClassFilter.Identifier, string.Format(@"M.PATIENT_CLASS_KEY IN (:{0})", PatientClassFilter.Identifier));
            // Keeps events whose modality, reached through the worklist entry's pps row, has a
            // modality_type_key among the selected values.
            mWidgetCompoundSQL.WhereConditions.Add(ModalityTypeFilter.Identifier, string.Format(@"M.MODALITY_TYPE_KEY IN(:{0})", ModalityTypeFilter.Identifier));
            // nvl maps a null priority_key to 0 before the IN test, so a selected value of 0
            // matches orders with no priority, and an order without priority drops out whenever 0
            // is not among the selected values.
            mWidgetCompoundSQL.WhereConditions.Add(OrderPriorityFilter.Identifier, string.Format(@"nvl(M.PRIORITY_KEY,0) IN(:{0})", OrderPriorityFilter.Identifier));

            // Produces one output row per day label and priority key. group_day comes from series
            // h, which starts at :FromDateFilter and adds one day per row. The CONNECT BY count,
            // ceil((From - To) / -1) + 1, counts the days from From to To inclusive. For From at
            // midnight of the 1st and To at midnight of the 3rd: -2, divided by -1, is 2; plus 1
            // gives three labels for the 1st, 2nd and 3rd. Because every event pairs with every
            // label, a priority with reads anywhere in the range gets a 0 row for each day without
            // any.
            mWidgetCompoundSQL.GroupByClause = @"group by m.group_day, m.PRIORITY_KEY";

            // Returns site_worklist_key values from the same three verification branches, with the
            // same joins, configuration gating and date binds {0} to {5}, but without the label
            // series, so only six format arguments follow. UNION rather than UNION ALL drops rows
            // identical in every column. The [##ColumnPlaceHolder##], [##TablePlaceHolder##] and
            // [##RelationPlaceHolder##] tokens are left in the text as written. For the SQL to
            // stay valid, anything put in their place must be empty or end with a comma, a comma
            // and an AND respectively.
            mWidgetCompoundSQL.DrillDownSelectAndFromClause = string.Format(@"select site_worklist_key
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
                                                                                   ) m"
                                                                          , "FromDateFilter", "ToDateFilter", "FromDateFilter", "ToDateFilter", "FromDateFilter", "ToDateFilter"
                                                                          );

            // Drill-down fragments are built the same way as the chart ones and over the same four
            // filters, keyed and bound by filter identifier against alias m, so the drill-down
            // selection and the chart counts are filtered alike. A change to one dictionary needs
            // the same change in the other, and this dictionary is also replaced before its Add
            // calls for the same duplicate-key reason.
            mWidgetCompoundSQL.DrillDownWhereConditions = new Dictionary<string, string>();
            // Same organization test as the chart fragment, applied to the drill-down's alias m.
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrganizationStructureFilter.Identifier, string.Format(@"M.ORG_STRUCTURE_KEY IN(:{0})", OrganizationStructureFilter.Identifier));
            // Same patient class test as the chart fragment; the bind name again equals the
            // dictionary key.
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(PatientClassFilter.Identifier, string.Format(@"M.PATIENT_CLASS_KEY IN (:{0})", PatientClassFilter.Identifier));
            // Same modality type test as the chart fragment, on the modality joined through pps.
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(ModalityTypeFilter.Identifier, string.Format(@"M.MODALITY_TYPE_KEY IN(:{0})", ModalityTypeFilter.Identifier));
            // As in the chart fragment, nvl lets a selected 0 match orders whose priority_key is
            // null.
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderPriorityFilter.Identifier, string.Format(@"nvl(M.PRIORITY_KEY,0) IN(:{0})", OrderPriorityFilter.Identifier));

        }

        /// <summary>
        /// Fixed text describing the widget; it does not change with the filters chosen.
        /// </summary>
        public override string Description
        {
            get
            {
                return "Number of studies read by order priority by day.";
            }
        }
        /// <summary>
        /// Dot-separated path that places the widget in a tree. It differs from the monthly
        /// widget's path only in its final segment, so the two sit side by side under the same By
        /// Order Priority node.
        /// </summary>
        public override string LocationInTree
        {
            get
            {
                return "Widgets.Productivity.Number of Studies Read.By Order Priority.By Day";
            }
        }
        /// <summary>
        /// Returns the class name as a string literal. It is not derived from the type, so renaming
        /// the class leaves this value unchanged, and the two need updating together if they are to
        /// stay equal.
        /// </summary>
        public override string WidgetName
        {
            get
            {
                return "ProdNumberOfStudiesReadByOrderPriorityByDay";
            }
        }
        /// <summary>
        /// Names the order priority filter, whose key column priority_key is the second GROUP BY
        /// column that splits each day into clustered bars.
        /// </summary>
        public override string GroupByRelevantFilter
        {
            get
            {
                return OrderPriorityFilter.Identifier;
            }
        }
    }

    // Clustered Bar, group = Order Priority Key, splitby = Month.
    // where filter = patient class, modality, order priority and organization
    public class ProdNumberOfStudiesReadByOrderPriorityByMonth : Velneto.RISr2.r2Dashboard.BaseWidgets.ClusteredColumnChartBase
    {


        /// <summary>
        /// Only runs the base constructor. This class differs from the daily widget in its label
        /// series, its count expression and its GROUP BY. Its filters, WHERE fragments and
        /// drill-down query are the same.
        /// </summary>
        public ProdNumberOfStudiesReadByOrderPriorityByMonth()
            : base()
        {
        }

        #region "SOLO related functions"

        /// <summary>
        /// Registers the same five filters as the daily widget, through the same helper, so both
        /// widgets accept identical filter settings.
        /// </summary>
        protected override void CreateFilters()
        {
            // Each key filter listed here has a matching WHERE fragment in CreateWidgetSQL. The
            // date filter has none and is read instead through the FromDateFilter and ToDateFilter
            // binds inside the query text.
            List<string> widgetFilterList = new List<string>
            {
                "DateFilter", PatientClassFilter.Identifier, ModalityTypeFilter.Identifier, OrderPriorityFilter.Identifier, OrganizationStructureFilter.Identifier
            };
            // As in the daily widget, the helper's entries are added to FilterData rather than
            // replacing its contents.
            FilterData.AddRange(DashboardHelper.CreateWidgetDataList(widgetFilterList));

        }
        #endregion SOLO related functions

        /// <summary>
        /// Builds the monthly queries. string.Format fills {0}, {2} and {4} with FromDateFilter and
        /// {1}, {3} and {5} with ToDateFilter, giving each verification branch its own pair of
        /// references to the same two bind names. It then fills {6} and {7} with FromDateFilter and
        /// {8} with ToDateFilter for the month series. Because of string.Format, a literal brace
        /// added to these SQL strings must be doubled. A new placeholder needs a matching argument,
        /// or the call throws a FormatException.
        /// </summary>
        protected override void CreateWidgetSQL()
        {
            // The branches match the daily query; only the counting and the series change. SUM of
            // CASE compares month_signed, the verified date as MON-YYYY text, with group_month;
            // both sides use the same format in one session, so they agree. Row n of the series
            // adds n-1 months to :FromDateFilter. The count trunc()s both ends to the month first.
            // From on the 20th of January and To on the 5th of March: months_between gives -2,
            // then 2, plus 1 is 3 labels, January to March.
            mWidgetCompoundSQL.SelectAndFromCaluse = string.Format(@" 
                                                            select m.group_month, (select description from order_priority op where op.priority_key = m.priority_key) Name, sum( case when month_signed=group_month then 1 else 0 end) read_count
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
                                                                          ((select to_char(add_months(:{6}, (rownum-1)),'MON-YYYY') group_month
                                                                              from (select * 
                                                                                      from dual
                                                                                    connect by level <= ceil(months_between(trunc(:{7},'MM'),trunc(:{8},'MM'))/-1) +1      )) h)
                                                                          ) m"
                                                                          , "FromDateFilter", "ToDateFilter", "FromDateFilter", "ToDateFilter", "FromDateFilter", "ToDateFilter"
                                                                            ,"FromDateFilter", "FromDateFilter", "ToDateFilter"
                                                                          );
            // Same four fragments as the daily widget, over the same columns of alias m. Each is
            // stored under its filter's identifier, which is also the bind name inside it. A new
            // dictionary replaces the old one before the Add calls, so repeating this method never
            // hits a duplicate key.
            mWidgetCompoundSQL.WhereConditions = new Dictionary<string, string>();
            // Organization filter on site_worklist's org_structure_key, applied to each event row
            // before grouping.
            mWidgetCompoundSQL.WhereConditions.Add(OrganizationStructureFilter.Identifier, string.Format(@"M.ORG_STRUCTURE_KEY IN(:{0})", OrganizationStructureFilter.Identifier));
            // Patient class filter on the visit joined through site_worklist's visit_key.
            mWidgetCompoundSQL.WhereConditions.Add(PatientClassFilter.Identifier, string.Format(@"M.PATIENT_CLASS_KEY IN (:{0})", PatientClassFilter.Identifier));
            // Modality type filter on the modality reached through the worklist entry's pps row.
            mWidgetCompoundSQL.WhereConditions.Add(ModalityTypeFilter.Identifier, string.Format(@"M.MODALITY_TYPE_KEY IN(:{0})", ModalityTypeFilter.Identifier));
            // A null priority counts as 0 here, so selecting 0 keeps orders with no priority in
            // every month's count.
            mWidgetCompoundSQL.WhereConditions.Add(OrderPriorityFilter.Identifier, string.Format(@"nvl(M.PRIORITY_KEY,0) IN(:{0})", OrderPriorityFilter.Identifier));

            // Produces one output row per month label and priority key. Grouping by the key rather
            // than its description lets the select's correlated subquery look up
            // order_priority.description from m.priority_key once per group. A null key forms its
            // own group, whose Name is null. Each month in the range with no reads for a priority
            // that has reads elsewhere still gets a row with count 0, through the cross join with
            // the month series.
            mWidgetCompoundSQL.GroupByClause = @"group by m.group_month, m.PRIORITY_KEY";

            // Same drill-down text and arguments as the daily widget. As written, it carries no
            // month series or month condition, only the six date binds. It returns
            // site_worklist_key for each qualifying event in the whole range that passes the
            // drill-down fragments. UNION across the three branches drops only rows identical in
            // every selected column, including verifier and dates.
            mWidgetCompoundSQL.DrillDownSelectAndFromClause = string.Format(@"select site_worklist_key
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
                                                                                   ) m"
                                                                          , "FromDateFilter", "ToDateFilter", "FromDateFilter", "ToDateFilter", "FromDateFilter", "ToDateFilter"
                                                                          );

            // Kept identical to the chart fragments so that the drill-down and the chart apply the
            // selected filters the same way; edit both together.
            mWidgetCompoundSQL.DrillDownWhereConditions = new Dictionary<string, string>();
            // Organization test on the drill-down's alias m, bound by the filter's identifier.
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrganizationStructureFilter.Identifier, string.Format(@"M.ORG_STRUCTURE_KEY IN(:{0})", OrganizationStructureFilter.Identifier));
            // Patient class test on the drill-down's alias m.
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(PatientClassFilter.Identifier, string.Format(@"M.PATIENT_CLASS_KEY IN (:{0})", PatientClassFilter.Identifier));
            // Modality type test on the drill-down's alias m.
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(ModalityTypeFilter.Identifier, string.Format(@"M.MODALITY_TYPE_KEY IN(:{0})", ModalityTypeFilter.Identifier));
            // Null priorities map to 0, as in the chart fragment, so a selected 0 reaches orders
            // with no priority.
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderPriorityFilter.Identifier, string.Format(@"nvl(M.PRIORITY_KEY,0) IN(:{0})", OrderPriorityFilter.Identifier));

        }

        /// <summary>
        /// Fixed description text; it differs from the daily widget's only in its last word.
        /// </summary>
        public override string Description
        {
            get
            {
                return "Number of studies read by order priority by month.";
            }
        }
        /// <summary>
        /// Tree path for this widget; it matches the daily widget's path up to its final By Month
        /// segment.
        /// </summary>
        public override string LocationInTree
        {
            get
            {
                return "Widgets.Productivity.Number of Studies Read.By Order Priority.By Month";
            }
        }
        /// <summary>
        /// String literal equal to the class name. It is not derived from the type, so a rename
        /// needs this updated too if they are to stay equal.
        /// </summary>
        public override string WidgetName
        {
            get
            {
                return "ProdNumberOfStudiesReadByOrderPriorityByMonth";
            }
        }
        /// <summary>
        /// Same priority filter as the daily widget, matching priority_key, the second GROUP BY
        /// column that splits each month into clustered bars.
        /// </summary>
        public override string GroupByRelevantFilter
        {
            get
            {
                return OrderPriorityFilter.Identifier;
            }
        }



    }

}
