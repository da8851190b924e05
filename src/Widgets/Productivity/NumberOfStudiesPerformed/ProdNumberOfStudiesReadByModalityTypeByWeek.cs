/*
 * Defines a dashboard clustered-column widget that counts signed reports per week and per modality
 * type. Only reports that are the latest version and not an addendum are counted, and only within
 * the chosen date range. CreateFilters registers the five filters the widget offers.
 * CreateWidgetSQL fills the shared mWidgetCompoundSQL object with four parts: the Oracle query
 * text, one where-fragment per optional filter keyed by filter identifier, a group-by clause, and
 * a parallel drill-down query that returns site_worklist_key values. Weeks are identified by the
 * DD-MON-YYYY text of their first day as computed by trunc(date,'D'), on both the report side and
 * the generated side.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Infragistics.Documents.Excel;

using Velneto.RISr2.r2Dashboard.Filters;
using Velneto.RISr2.r2Dashboard.BaseWidgets;
using Velneto.RISr2.Lib.Dashboard;

namespace Velneto.RISr2.r2Dashboard.Widgets.Productivity.NumberOfStudiesPerformed
{
    /// <summary>
    /// Supplies only filters, SQL and identifying strings on top of ClusteredColumnChartBase; each
    /// main-query result row carries a week-start label, the modality type description as Name, and
    /// study_count. The result is empty whenever no report's verification date falls between the
    /// two bound dates, which includes the case where FromDateFilter is later than ToDateFilter,
    /// since BETWEEN then matches nothing.
    /// </summary>
    public class ProdNumberOfStudiesReadByModalityTypeByWeek : ClusteredColumnChartBase
    {
        /// <summary>
        /// ctor
        /// </summary>
        public ProdNumberOfStudiesReadByModalityTypeByWeek()
        {
            
        }

        /// <summary>
        /// Create filters for the widget
        /// </summary>
        protected override void CreateFilters()
        {
            // The date range is listed by the literal "DateFilter" while the other four use their
            // Identifier constants. Only those four get where-fragments in CreateWidgetSQL,
            // because the dates are bound directly inside the inner SQL rather than applied to the
            // alias m.
            List<string> filterNames = new List<string>()
            {
                "DateFilter",
                PatientClassFilter.Identifier,
                ModalityTypeFilter.Identifier,
                OrderPriorityFilter.Identifier,
                OrganizationStructureFilter.Identifier
            };

            // The names are converted by DashboardHelper.CreateWidgetDataList and the resulting
            // entries are added to FilterData.
            FilterData.AddRange(DashboardHelper.CreateWidgetDataList(filterNames));

        }

        /// <summary>
        /// Each of the three union-all branches reads one verification level (the verified1,
        /// verified2 or verified3 columns of report). A branch yields rows only when the
        /// configuration value for SignLevel equals that level's Signed1StatusKey, Signed2StatusKey
        /// or Signed3StatusKey value. So exactly one branch contributes when those three values
        /// differ, and two would both add rows if they shared SignLevel's value. Both
        /// where-condition dictionaries are recreated here, so calling the method again rebuilds
        /// the same state instead of adding duplicate keys.
        /// </summary>
        protected override void CreateWidgetSQL()
        {
            // Slots 0, 2, 4, 6 and 7 become :FromDateFilter; slots 1, 3, 5 and 8 become
            // :ToDateFilter. The [##...##] markers pass through Format untouched. Subquery h
            // counts rows as (week start of From minus week start of To) divided by -7, rounded
            // up, plus one. Both dates are truncated to a week start, so the difference is a whole
            // multiple of 7 and ceil changes nothing. Example: To's week starting 14 days after
            // From's gives -14 / -7 = 2, plus 1 = 3 rows. trunc(From + k*7,'D') then labels the
            // three week starts. Operand order differs from the month query but the result is the
            // same span.
            mWidgetCompoundSQL.SelectAndFromCaluse =
                string.Format(@" 
                                                            select m.group_week, (select description from modality_type mt where mt.modality_type_key = m.modality_type_key) Name, sum( case when week_signed=group_week then 1 else 0 end) study_count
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
                                                                          ) m",
                                                                "FromDateFilter",
                                                                "ToDateFilter",
                                                                "FromDateFilter",
                                                                "ToDateFilter",
                                                                "FromDateFilter",
                                                                "ToDateFilter",
                                                                "FromDateFilter",
                                                                "FromDateFilter",
                                                                "ToDateFilter");


            // A fresh dictionary maps each filter identifier to the SQL fragment that applies that
            // filter to the outer alias m; Dictionary.Add throws if two identifiers share a value.
            // Each fragment binds a variable named after the same identifier, so the key and the
            // name after the colon have to stay identical.
            mWidgetCompoundSQL.WhereConditions = new Dictionary<string, string>();
            // org_structure_key comes from site_worklist (s), the table every branch joins the
            // others through.
            mWidgetCompoundSQL.WhereConditions.Add(OrganizationStructureFilter.Identifier, String.Format("M.ORG_STRUCTURE_KEY IN(:{0})", OrganizationStructureFilter.Identifier));
            // patient_class_key comes from visit, reached through s.visit_key.
            mWidgetCompoundSQL.WhereConditions.Add(PatientClassFilter.Identifier, String.Format("M.PATIENT_CLASS_KEY IN (:{0})", PatientClassFilter.Identifier));
            // Filters on the type of the modality that performed the procedure step (via
            // pps.modality_key), the same column the group-by splits on, so choosing types here
            // limits which Name rows appear.
            mWidgetCompoundSQL.WhereConditions.Add(ModalityTypeFilter.Identifier, String.Format("M.MODALITY_TYPE_KEY IN(:{0})", ModalityTypeFilter.Identifier));
            // nvl maps a null priority_key to 0, so orders without a priority pass only when 0 is
            // among the selected priority values; a plain null would never satisfy IN.
            mWidgetCompoundSQL.WhereConditions.Add(OrderPriorityFilter.Identifier, String.Format("nvl(M.PRIORITY_KEY,0) IN(:{0})", OrderPriorityFilter.Identifier));

            // m cross-joins every signed row with every week label, and the CASE adds 1 only where
            // week_signed equals group_week. Grouping on both columns therefore gives each
            // modality type with any read in range one row per week, including zeros. Example:
            // over three weeks, MR read once in the first week and once in the third gives MR rows
            // 1, 0, 1. Both labels come from trunc(...,'D') under the same session settings, so
            // they agree on which day starts a week. Types with no read in range get no rows.
            mWidgetCompoundSQL.GroupByClause = "group by m.group_week, m.modality_type_key";

            // Returns only site_worklist_key and fills just six slots with the two date names;
            // there is no week list h, so rows carry week_signed, month_signed and day_signed but
            // no group label. The branches are joined with UNION, not UNION ALL, so rows identical
            // in every selected column collapse into one. Including s.site_worklist_key keeps rows
            // from different worklist entries apart.
            mWidgetCompoundSQL.DrillDownSelectAndFromClause =
                                                            string.Format(@"select site_worklist_key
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
            // The drill-down fragments repeat the main-query fragments one for one, so each filter
            // value narrows both queries the same way. A filter present in only one dictionary
            // would make the drill-down list disagree with the chart counts.
            mWidgetCompoundSQL.DrillDownWhereConditions = new Dictionary<string, string>();
            // Applies to the drill-down alias m, which exposes the same org_structure_key column
            // as the main query's m.
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrganizationStructureFilter.Identifier, String.Format("M.ORG_STRUCTURE_KEY IN(:{0})", OrganizationStructureFilter.Identifier));
            // Same patient-class test as in the main query, again against visit's key.
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(PatientClassFilter.Identifier, String.Format("M.PATIENT_CLASS_KEY IN (:{0})", PatientClassFilter.Identifier));
            // Same modality-type test as in the main query, so drill-down rows stay within the
            // selected types.
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(ModalityTypeFilter.Identifier, String.Format("M.MODALITY_TYPE_KEY IN(:{0})", ModalityTypeFilter.Identifier));
            // As in the main query, a null priority counts as 0 and matches only when 0 is
            // selected.
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderPriorityFilter.Identifier, String.Format("nvl(M.PRIORITY_KEY,0) IN(:{0})", OrderPriorityFilter.Identifier));

        }

        /// <summary>
        /// Widget description
        /// </summary>
        public override string Description
        {
            // Returned verbatim; the week granularity it names matches the group_week grouping
            // above.
            get { return "Number of studies read by modality type by week."; }
        }

        /// <summary>
        /// Location in the tree view of the Management console to put the widget
        /// </summary>
        public override string LocationInTree
        {
            // A dot-separated path whose segments end in Productivity, Number of Studies Read, By
            // Modality Type and By Week; spaces inside a segment are part of that segment's text.
            get { return "Widgets.Productivity.Number of Studies Read.By Modality Type.By Week"; }
        }

        /// <summary>
        /// Name of the widget
        /// </summary>
        public override string WidgetName
        {
            // Returns the class name exactly as declared.
            get { return "ProdNumberOfStudiesReadByModalityTypeByWeek"; }
        }

        /// <summary>
        /// relevant filter to group by on
        /// </summary>
        public override string GroupByRelevantFilter
        {
            // Names the modality type filter, the dimension that the second group-by column,
            // m.modality_type_key, splits counts on.
            get { return ModalityTypeFilter.Identifier; }
        }
    }
}
