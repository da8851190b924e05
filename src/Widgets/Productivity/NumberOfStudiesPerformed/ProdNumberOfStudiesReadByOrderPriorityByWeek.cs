/*
 * Builds the SQL for a clustered column chart that counts signed radiology reports per calendar
 * week, split by order priority. CreateFilters registers the date, patient class, modality type,
 * order priority and organization structure filters. CreateWidgetSQL fills mWidgetCompoundSQL with
 * a chart query, one WHERE fragment per filter, a GROUP BY clause, and a drill-down query that
 * returns the site_worklist_key of the same reports. Both queries pick one of three verification
 * levels at run time by comparing configuration values, and take the date range through the named
 * binds :FromDateFilter and :ToDateFilter. The other members return fixed strings that describe
 * and place the widget.
 */
using System;
using System.Collections.Generic;
using Velneto.RISr2.Lib;
using Velneto.RISr2.Lib.Dashboard;
using Velneto.RISr2.r2Common;
using Velneto.RISr2.r2Dashboard.BaseWidgets;
using log4net.Config;
using log4net;
using Velneto.RISr2.r2Dashboard;
using System.Data.Common;
using System.Linq;
using Velneto.RISr2.r2Dashboard.Filters;

namespace Velneto.RISr2.r2Dashboard.Widgets.Productivity.NumberOfStudiesPerformed
{
    /// <summary>
    /// Radiology Department Dashboard - Productivity & Performance - Number Of Studies Read By Order Priority By Week
    /// </summary>
    public class ProdNumberOfStudiesReadByOrderPriorityByWeek : ClusteredColumnChartBase
    {
        /// <summary>
        /// Does nothing beyond the base constructor; the widget's behaviour comes from the
        /// CreateFilters and CreateWidgetSQL overrides and the property overrides further down.
        /// </summary>
        public ProdNumberOfStudiesReadByOrderPriorityByWeek()
            : base()
        {
        }

        /// <summary>
        /// Declares the filters that apply to this widget. The four entries given as class
        /// Identifiers are the same keys used in WhereConditions and DrillDownWhereConditions in
        /// CreateWidgetSQL, so each listed filter has a fragment ready in both the chart query and
        /// the drill-down query.
        /// </summary>
        protected override void CreateFilters()
        {
            // 'DateFilter' is the one entry written as a literal, and it has no WHERE fragment.
            // The date range enters the SQL only through :FromDateFilter and :ToDateFilter,
            // written into every branch as BETWEEN bounds. Both bounds are inclusive, so a
            // verification stamped exactly at the To value is still counted.
            List<string> relevantFilterNames = new List<string>()
            {
                "DateFilter",PatientClassFilter.Identifier, ModalityTypeFilter.Identifier, OrderPriorityFilter.Identifier, OrganizationStructureFilter.Identifier
            };

            // DashboardHelper.CreateWidgetDataList turns the names into filter data, and the
            // result is added to FilterData with AddRange instead of replacing the collection.
            FilterData.AddRange(DashboardHelper.CreateWidgetDataList(relevantFilterNames));
        }

        /// <summary>
        /// Fills mWidgetCompoundSQL with the chart SELECT and FROM text, one WHERE fragment per
        /// filter, the GROUP BY clause, and a drill-down query with its own fragments. The week
        /// list is built from dual with CONNECT BY. It has ceil((trunc(From,'D') - trunc(To,'D')) /
        /// -7) + 1 rows, and row n yields trunc(From + (n-1)*7, 'D'). Example: if To's week starts
        /// 14 days after From's week start X, then -14 / -7 = 2, giving 3 rows: X, X+7 and X+14.
        /// Oracle's trunc(...,'D') uses the session's first day of the week, and week_signed uses
        /// the same call, so the two always agree.
        /// </summary>
        protected override void CreateWidgetSQL()
        {
            // Each UNION ALL branch reads reports at one verification level (verified1, 2 or 3)
            // whose date lies in the bound range, keeping only rows with is_max_version 'Y' and
            // addendum 'N'. A branch yields rows only when the configuration value for 'SignLevel'
            // equals that level's status key value. The report rows are cross-joined with the week
            // list, and the SUM counts a pair only when week_signed equals group_week. Both are
            // formatted as DD-MON-YYYY, so each priority present gets every week in the range,
            // with 0 where nothing was signed.
            mWidgetCompoundSQL.SelectAndFromCaluse =
              String.Format(@" 
                                                            select m.group_week, (select description from order_priority op where op.priority_key = m.priority_key) Name, sum( case when week_signed=group_week then 1 else 0 end) read_count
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
                                                                          ((select to_char( trunc( (:{6} + (rownum-1)*7),'D')  ,'DD-MON-YYYY') group_week
                                                                              from (select * 
                                                                                    from dual
                                                                                   connect by level <= ceil(  (trunc(:{7},'D')-trunc(:{8},'D'))      /-7) + 1       )) h)
                                                                          ) m"
                                                                          , "FromDateFilter", "ToDateFilter", "FromDateFilter", "ToDateFilter", "FromDateFilter", "ToDateFilter", "FromDateFilter", "FromDateFilter", "ToDateFilter");
            //WHERE CLAUSE
            mWidgetCompoundSQL.WhereConditions = new Dictionary<string, string>();
            // Each fragment is keyed by its filter's Identifier and binds a parameter named after
            // that same Identifier inside IN(...). Dictionary.Add throws if a key is added twice,
            // so each filter can appear only once. Fragments carry no WHERE or AND keyword and
            // refer to the outer alias M, so they can use only columns the inner branches select.
            // Organization structure comes from site_worklist, not from the order or visit.
            mWidgetCompoundSQL.WhereConditions.Add(OrganizationStructureFilter.Identifier, "M." + String.Format("ORG_STRUCTURE_KEY IN(:{0})", OrganizationStructureFilter.Identifier));
            // Patient class is compared without nvl, so a row whose visit has a null
            // patient_class_key never satisfies this IN list and drops out whenever the filter is
            // applied.
            mWidgetCompoundSQL.WhereConditions.Add(PatientClassFilter.Identifier, "M." + String.Format("PATIENT_CLASS_KEY IN (:{0})", PatientClassFilter.Identifier));
            // Modality type is taken from the modality row reached through pps.modality_key, so it
            // reflects the performed step's modality, not anything stored on the order.
            mWidgetCompoundSQL.WhereConditions.Add(ModalityTypeFilter.Identifier, "M." + String.Format("MODALITY_TYPE_KEY IN(:{0})", ModalityTypeFilter.Identifier));
            // Unlike the other three fragments, the priority column is wrapped in nvl(...,0), so
            // orders with no priority are treated as key 0. Example: a null priority_key becomes 0
            // and passes IN(0, 2), but fails IN(1, 2). The GROUP BY still groups on the raw
            // PRIORITY_KEY, so such rows form their own series, and the Name subquery finds no
            // description for them.
            mWidgetCompoundSQL.WhereConditions.Add(OrderPriorityFilter.Identifier, String.Format("nvl(M.PRIORITY_KEY,0) IN(:{0})", OrderPriorityFilter.Identifier));

            //GROUP BY CLAUSE
            mWidgetCompoundSQL.GroupByClause = "group by m.group_week, m.PRIORITY_KEY" ;


            // Drill-down source: the same three verification branches, each also selecting
            // s.site_worklist_key, but without the week list. The branches are joined with UNION
            // instead of UNION ALL, so identical rows collapse to one. Only six markers, {0} to
            // {5}, are used, alternating :FromDateFilter and :ToDateFilter. String.Format replaces
            // only these {n} markers, so the [##...##] markers pass through unchanged, and any
            // literal brace added to the SQL would have to be doubled.
            mWidgetCompoundSQL.DrillDownSelectAndFromClause =
            String.Format(@"select site_worklist_key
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
              , "FromDateFilter", "ToDateFilter", "FromDateFilter", "ToDateFilter", "FromDateFilter", "ToDateFilter");

            // A separate dictionary holding the same four fragments as WhereConditions, so
            // drill-down rows are filtered exactly like the rows counted in the chart. Here M is
            // the alias closing the drill-down subquery. If one set of fragments changes, the
            // other needs the same change to keep both views consistent.
            mWidgetCompoundSQL.DrillDownWhereConditions = new Dictionary<string, string>();
            // Same organization structure condition as the chart fragment, applied to
            // s.org_structure_key as selected inside the drill-down branches.
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrganizationStructureFilter.Identifier, "M." + String.Format("ORG_STRUCTURE_KEY IN(:{0})", OrganizationStructureFilter.Identifier));
            // Same patient class condition as the chart, including the exclusion of rows with a
            // null patient class.
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(PatientClassFilter.Identifier, "M." + String.Format("PATIENT_CLASS_KEY IN (:{0})", PatientClassFilter.Identifier));
            // Same modality type condition as the chart, read from the modality joined through the
            // performed step.
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(ModalityTypeFilter.Identifier, "M." + String.Format("MODALITY_TYPE_KEY IN(:{0})", ModalityTypeFilter.Identifier));
            // Same nvl(...,0) mapping as the chart fragment, so a study with no priority, counted
            // under key 0 in the chart, is also returned when drilling down with 0 selected.
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderPriorityFilter.Identifier, String.Format("nvl(M.PRIORITY_KEY,0) IN(:{0})", OrderPriorityFilter.Identifier));
        }

        /// <summary>
        /// Fixed human-readable text describing what the chart counts.
        /// </summary>
        public override string Description
        {
            get { return "Number of studies read by order priority by week."; }
        }

        /// <summary>
        /// Dot-separated path, spaces included in each segment, that places the widget under Number
        /// of Studies Read, then By Order Priority, then By Week.
        /// </summary>
        public override string LocationInTree
        {
            get { return "Widgets.Productivity.Number of Studies Read.By Order Priority.By Week"; }
        }

        /// <summary>
        /// Returns the class name as a literal string, so renaming the class leaves this value
        /// unchanged.
        /// </summary>
        public override string WidgetName
        {
            get { return "ProdNumberOfStudiesReadByOrderPriorityByWeek"; }
        }

        /// <summary>
        /// Returns the order priority filter's Identifier, the same dimension the GROUP BY clause
        /// pairs with the week and the Name subquery turns into a description.
        /// </summary>
        public override string GroupByRelevantFilter => OrderPriorityFilter.Identifier;
    }
}
