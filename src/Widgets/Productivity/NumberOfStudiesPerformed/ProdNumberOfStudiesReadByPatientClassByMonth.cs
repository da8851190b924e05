/*
 * Defines a dashboard clustered-column widget that counts report rows verified in each calendar
 * month of the chosen date range, with one series per patient class. CreateFilters registers the
 * filters the widget accepts. CreateWidgetSQL fills mWidgetCompoundSQL with several pieces: a
 * chart query, where-fragments keyed by filter id, a group-by clause, and a drilldown query with
 * its own where-fragments that returns site_worklist_key values. All the SQL is Oracle text built
 * with string.Format, so each {n} slot becomes a bind name such as :FromDateFilter and the
 * [##...##] markers pass through untouched. Any literal brace added to these strings would have to
 * be doubled, or string.Format throws. The remaining overrides return fixed strings for the
 * widget's description, tree location and name, plus the filter id it groups by.
 */
using System.Collections.Generic;
using Velneto.RISr2.r2Dashboard.BaseWidgets;
using Velneto.RISr2.r2Dashboard.Filters;

namespace Velneto.RISr2.r2Dashboard.Widgets.Productivity.NumberOfStudiesPerformed
{
    /// <summary>
    /// Chart widget whose category axis is calendar months and whose series are patient classes.
    /// Everything it adds over ClusteredColumnChartBase is in the overrides below.
    /// </summary>
    public class ProdNumberOfStudiesReadByPatientClassByMonth : ClusteredColumnChartBase
    {
        /// <summary>
        /// Passes straight to the base constructor and sets no state of its own. The filter list
        /// and SQL come only from the overrides.
        /// </summary>
        public ProdNumberOfStudiesReadByPatientClassByMonth() : base()
        {
        }

        /// <summary>
        /// Declares which dashboard filters apply to this widget. Every filter here except the date
        /// filter has an entry under the same Identifier in both WhereConditions and
        /// DrillDownWhereConditions. A filter added here without matching condition entries, or the
        /// reverse, leaves the lists out of step.
        /// </summary>
        protected override void CreateFilters()
        {
            // The date filter is named by the literal "DateFilter", while the other four use their
            // Identifier constants. The SQL below does not bind :DateFilter; it binds
            // :FromDateFilter and :ToDateFilter.
            var filterIdsList = new List<string>
            {
                "DateFilter",
                PatientClassFilter.Identifier,
                ModalityTypeFilter.Identifier,
                OrderPriorityFilter.Identifier,
                OrganizationStructureFilter.Identifier
            };

            // DashboardHelper.CreateWidgetDataList converts the id list into filter entries, and
            // AddRange appends them to FilterData in the order listed above.
            FilterData.AddRange(DashboardHelper.CreateWidgetDataList(filterIdsList));
        }

        /// <summary>
        /// Sets every SQL piece of the widget. The chart query unions three branches, one per
        /// verification level, each using that level's verified date and by-resource key. Each
        /// branch keeps only the latest report version that is not an addendum, with a verified
        /// date between the From and To binds inclusive. A branch yields rows only when the
        /// configuration value for SignLevel equals its Signed1, Signed2 or Signed3 StatusKey
        /// value. The union is then joined, with no join condition, to a generated month list h, so
        /// each report row is repeated once per month.
        /// </summary>
        protected override void CreateWidgetSQL()
        {
            // this is for the Bar Chart
            mWidgetCompoundSQL.SelectAndFromCaluse = string.Format(@" 
                                                            select m.group_month, (select description from patient_class mt where mt.patient_class_key = m.patient_class_key) Name, sum( case when month_signed=group_month then 1 else 0 end) read_count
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
                                                                                    connect by level <= months_between(trunc(:{8},'MM'),trunc(:{7},'MM')) + 1       )) h)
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

            // OVERRIDE IF YOU WANT TO HAVE WHERE CONDITIONS on the widget but remove NULL to override completely
            // these are for the Grid
            mWidgetCompoundSQL.WhereConditions = new Dictionary<string, string>();
            // Each condition is keyed by a filter Identifier, and its bind name is a colon
            // followed by that same Identifier. The M prefix refers to the derived table aliased m
            // at the end of the chart query. Its columns come from the union branches, so a column
            // named here has to stay in every branch's select list.
            mWidgetCompoundSQL.WhereConditions.Add(OrganizationStructureFilter.Identifier, string.Format("M.ORG_STRUCTURE_KEY IN(:{0})", OrganizationStructureFilter.Identifier));
            // Patient class is also the series dimension, so this filter decides which series can
            // appear. Each series label is the patient_class description looked up by the same key
            // in the chart's Name subquery.
            mWidgetCompoundSQL.WhereConditions.Add(PatientClassFilter.Identifier, string.Format("M.PATIENT_CLASS_KEY IN (:{0})", PatientClassFilter.Identifier));
            // The modality type comes from the modality row that each union branch reaches through
            // pps.modality_key.
            mWidgetCompoundSQL.WhereConditions.Add(ModalityTypeFilter.Identifier, string.Format("M.MODALITY_TYPE_KEY IN(:{0})", ModalityTypeFilter.Identifier));
            // nvl turns a missing order priority into 0. Orders with no priority are therefore
            // kept only when 0 is among the chosen priority values, and are dropped otherwise.
            mWidgetCompoundSQL.WhereConditions.Add(OrderPriorityFilter.Identifier, string.Format("nvl(M.PRIORITY_KEY,0) IN(:{0})", OrderPriorityFilter.Identifier));
            
            // Groups on the two non-aggregated inputs of the select; Name depends only on
            // patient_class_key. ORDER BY 1 sorts on the first selected column, the month label
            // string. The month list has months_between(trunc(To,'MM'), trunc(From,'MM')) + 1
            // rows. For example, From 15 January and To 3 March give 2 + 1 = 3 rows: add_months of
            // From by 0, 1 and 2. Their labels use the same 'MON-YYYY' format as month_signed.
            // Because every report row meets every month, the sum adds 1 only where the labels
            // match, so a class with reads in some month still gets zero bars for its empty
            // months.
            mWidgetCompoundSQL.GroupByClause = "group by m.group_month, m.PATIENT_CLASS_KEY ORDER BY 1 ASC";

            // OVERRIDE IF YOU WANT TO CUSTOMIZE DRILLDOWN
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
                                                                                   ) m", 
                                                                "FromDateFilter",
                                                                "ToDateFilter",
                                                                "FromDateFilter",
                                                                "ToDateFilter",
                                                                "FromDateFilter",
                                                                "ToDateFilter");

            // OVERRIDE IF YOU WANT TO HAVE WHERE CONDITIONS ON DRILLDOWN
            mWidgetCompoundSQL.DrillDownWhereConditions = new Dictionary<string, string>();
            // The drilldown query set just above returns site_worklist_key under the same three
            // verification branches and joins as the chart. It has no month list, so rows are not
            // multiplied by months. It combines branches with UNION, which drops duplicate rows,
            // where the chart uses UNION ALL. It takes six binds, From and To for each branch. Its
            // result is also aliased m, so these fragments repeat the chart's M-prefixed columns.
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrganizationStructureFilter.Identifier, string.Format("M.ORG_STRUCTURE_KEY IN(:{0})", OrganizationStructureFilter.Identifier));
            // Same text as the chart's patient class condition, so the drilldown is narrowed by
            // the same chosen classes as the chart series.
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(PatientClassFilter.Identifier, string.Format("M.PATIENT_CLASS_KEY IN (:{0})", PatientClassFilter.Identifier));
            // Same modality type fragment as the chart side. It relies on modality_type_key
            // staying in each drilldown branch's select list.
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(ModalityTypeFilter.Identifier, string.Format("M.MODALITY_TYPE_KEY IN(:{0})", ModalityTypeFilter.Identifier));
            // Uses the same nvl mapping of a missing priority to 0 as the chart condition, so both
            // queries treat orders without a priority alike.
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderPriorityFilter.Identifier, string.Format("nvl(M.PRIORITY_KEY,0) IN(:{0})", OrderPriorityFilter.Identifier));
        }


        /// <summary>
        /// Fixed text describing the widget.
        /// </summary>
        public override string Description
        {
            // Returns a constant; nothing in it depends on filters or data.
            get { return "Number of studies read by patient class by month."; } 
        }

        /// <summary>
        /// Fixed location string for the widget.
        /// </summary>
        public override string LocationInTree
        {
            // Dot-separated path whose segments keep their inner spaces. Only the last segment, By
            // Month, differs from the weekly sibling widget's path.
            get { return "Widgets.Productivity.Number of Studies Read.By Patient Class.By Month"; }
        }

        /// <summary>
        /// Fixed widget name.
        /// </summary>
        public override string WidgetName
        {
            // Returns exactly the class name as a string, so renaming the class means changing
            // this literal too.
            get { return "ProdNumberOfStudiesReadByPatientClassByMonth"; }
        }

        /// <summary>
        /// Returns the patient class filter id, the same key the chart groups its series by in
        /// GroupByClause.
        /// </summary>
        public override string GroupByRelevantFilter { get => PatientClassFilter.Identifier; }
    }
}
