/*
 * Supplies a clustered column chart widget that counts latest-version addendum reports per
 * calendar year and patient class over a date range. CreateFilters registers the widget's filters.
 * CreateWidgetSQL sets the counting query on mWidgetCompoundSQL, which cross joins filtered report
 * rows with a generated list of years, together with per-filter fragments, grouping and a
 * drill-down query returning site_worklist_key. FromDateFilter and ToDateFilter bind the range,
 * and every other fragment binds a parameter named after its filter. The closing overrides give
 * the widget's text, tree position, name and series filter.
 */
using Velneto.RISr2.Lib.Dashboard;
using Velneto.RISr2.r2Dashboard.BaseWidgets;
using Velneto.RISr2.r2Dashboard.Filters;
using System.Collections.Generic;

namespace Velneto.RISr2.r2Dashboard.Widgets.Quality.NumberOfReportsWithAddendum
{
    /// <summary>
    /// FilterData and mWidgetCompoundSQL come from ClusteredColumnChartBase; this class only fills
    /// them and overrides the descriptive properties.
    /// </summary>
    public class NumberOfReportsWithAddendumByPatientClassByYear : ClusteredColumnChartBase
    {
        /// <summary>
        /// Adds nothing to the base constructor.
        /// </summary>
        public NumberOfReportsWithAddendumByPatientClassByYear()
            : base()
        { }

        /// <summary>
        /// "DateFilter" is a literal, while the other five names are Identifier constants that also
        /// key the fragments in both condition dictionaries below. Keep the list and those
        /// dictionaries in step.
        /// </summary>
        protected override void CreateFilters()
        {
            List<string> filters = new List<string>() { "DateFilter", PatientClassFilter.Identifier, ModalityTypeFilter.Identifier,
                                         OrderPriorityFilter.Identifier, OrderingOrganizationFilter.Identifier, OrganizationStructureFilter.Identifier };
            FilterData.AddRange(DashboardHelper.CreateWidgetDataList(filters));
        }

        /// <summary>
        /// Only assembles SQL text and condition maps. Format turns {0} to {4} into bind names:
        /// From and To for the BETWEEN, From for the first year, and From and To for the year
        /// count. Every filtered row is paired with every generated year, and the sum adds 1 only
        /// where the row's year matches. Years without reports therefore still show 0 for any class
        /// that has reports elsewhere in the range, and with no matching reports at all there are
        /// no rows.
        /// </summary>
        protected override void CreateWidgetSQL()
        {
            // Years count up from From's year by rownum, and the level limit (From year - 1 - To
            // year) * -1 equals To year - From year + 1. For example, 2021 to 2023 gives
            // (2021-1-2023)*-1 = 3 rows labelled 2021, 2022 and 2023. group_year is a number while
            // year_report_created is 'YYYY' text, so the equality relies on Oracle converting that
            // text to a number. Unlike the month and week labels, it does not depend on the date
            // language.
            mWidgetCompoundSQL.SelectAndFromCaluse = string.Format(@" 
                                                            select m.group_year, (select description from patient_class pc where pc.patient_class_key = m.patient_class_key) name, sum( case when year_report_created=group_year then 1 else 0 end) addendum_count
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
                                                                                 ) m", "FromDateFilter", "ToDateFilter", "FromDateFilter", "FromDateFilter", "ToDateFilter");
            // Fragments test columns of the outer alias M, carried through select *. Each uses IN
            // with a bind named after its key, so one filter can hold several keys.
            mWidgetCompoundSQL.WhereConditions = new Dictionary<string, string>();
            mWidgetCompoundSQL.WhereConditions.Add(OrganizationStructureFilter.Identifier, string.Format("M.ORG_STRUCTURE_KEY IN(:{0})", OrganizationStructureFilter.Identifier));
            mWidgetCompoundSQL.WhereConditions.Add(OrderingOrganizationFilter.Identifier, string.Format("M.ORDERING_ORGANIZATION_KEY IN(:{0})", OrderingOrganizationFilter.Identifier));
            mWidgetCompoundSQL.WhereConditions.Add(PatientClassFilter.Identifier, string.Format("M.PATIENT_CLASS_KEY IN (:{0})", PatientClassFilter.Identifier));
            mWidgetCompoundSQL.WhereConditions.Add(ModalityTypeFilter.Identifier, string.Format("M.MODALITY_TYPE_KEY IN(:{0})", ModalityTypeFilter.Identifier));
            // nvl treats a missing priority as 0, so such orders pass only when 0 is among the
            // chosen priority keys.
            mWidgetCompoundSQL.WhereConditions.Add(OrderPriorityFilter.Identifier, string.Format("nvl(M.PRIORITY_KEY,0) IN(:{0})", OrderPriorityFilter.Identifier));
            // The class key must stay in the grouping because the name column is a scalar subquery
            // on it. The sum counts joined rows, so a report that joins to two site_worklist rows
            // adds 2 to its year.
            mWidgetCompoundSQL.GroupByClause = "group by m.group_year, m.PATIENT_CLASS_KEY";

            // Reuses the counting query's inner select with site_worklist_key added and no year
            // list, returning one key per filtered row across the whole range. Its bracketed
            // tokens each precede the first item of a select list, a from list or a where clause,
            // so inserted text must end with a comma, a comma and an and respectively.
            mWidgetCompoundSQL.DrillDownSelectAndFromClause = string.Format(@"select site_worklist_key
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
                                                                              ) m", "FromDateFilter", "ToDateFilter");

            // Mirrors WhereConditions fragment for fragment, so the drill-down lists the same rows
            // the counts are built from.
            mWidgetCompoundSQL.DrillDownWhereConditions = new Dictionary<string, string>();
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrganizationStructureFilter.Identifier, string.Format("M.ORG_STRUCTURE_KEY IN(:{0})", OrganizationStructureFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderingOrganizationFilter.Identifier, string.Format("M.ORDERING_ORGANIZATION_KEY IN(:{0})", OrderingOrganizationFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(PatientClassFilter.Identifier, string.Format("M.PATIENT_CLASS_KEY IN (:{0})", PatientClassFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(ModalityTypeFilter.Identifier, string.Format("M.MODALITY_TYPE_KEY IN(:{0})", ModalityTypeFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderPriorityFilter.Identifier, string.Format("nvl(M.PRIORITY_KEY,0) IN(:{0})", OrderPriorityFilter.Identifier));
        }

        /// <summary>
        /// Fixed text; it does not change with the chosen filters.
        /// </summary>
        public override string Description
        {
            get { return "Number of reports with addendum by patient class by year."; }
        }

        /// <summary>
        /// Dot-separated segments run from Widgets down to By Year and are returned exactly as
        /// written.
        /// </summary>
        public override string LocationInTree
        {
            get { return "Widgets.Quality.Number of Reports With Addendum.By Patient Class.By Year"; }
        }
        /// <summary>
        /// Matches the class name exactly.
        /// </summary>
        public override string WidgetName
        {
            get { return "NumberOfReportsWithAddendumByPatientClassByYear"; }
        }
        /// <summary>
        /// Points at the patient class filter, which matches PATIENT_CLASS_KEY in GroupByClause,
        /// the column that splits each year into clustered bars.
        /// </summary>
        public override string GroupByRelevantFilter => PatientClassFilter.Identifier;
    }
}
