/*
 * Builds a clustered column chart widget that counts latest-version addendum reports for each
 * calendar month and patient class within a date range. CreateFilters declares the filters the
 * widget offers. CreateWidgetSQL fills mWidgetCompoundSQL with a counting query, where fragments
 * keyed by filter identifier and a grouping clause. It also adds a drill-down query, with its own
 * copy of the fragments, that returns the site_worklist_key of each underlying row. The date range
 * binds FromDateFilter and ToDateFilter, and every other fragment binds a parameter named after
 * its filter. The property overrides give the widget its text, tree position, name and series
 * filter.
 */
using Velneto.RISr2.Lib.Dashboard;
using Velneto.RISr2.r2Dashboard.BaseWidgets;
using Velneto.RISr2.r2Dashboard.Filters;
using System.Collections.Generic;

namespace Velneto.RISr2.r2Dashboard.Widgets.Quality.NumberOfReportsWithAddendum
{
    /// <summary>
    /// FilterData and mWidgetCompoundSQL are not declared in this class and come from
    /// ClusteredColumnChartBase. The class only fills them in and overrides the descriptive
    /// properties.
    /// </summary>
    public class NumberOfReportsWithAddendumByPatientClassByMonth : ClusteredColumnChartBase
    {
        /// <summary>
        /// Adds nothing to the base constructor; all set-up lives in the two Create overrides.
        /// </summary>
        public NumberOfReportsWithAddendumByPatientClassByMonth()
            : base()
        { }

        /// <summary>
        /// The date filter is named by the literal "DateFilter" rather than an Identifier constant,
        /// and its range reaches the SQL as the binds FromDateFilter and ToDateFilter. Each of the
        /// other five filters has a fragment under the same identifier in both condition
        /// dictionaries below, so this list and those dictionaries should be kept in step.
        /// </summary>
        protected override void CreateFilters()
        {
            List<string> filters = new List<string>() { "DateFilter", PatientClassFilter.Identifier, ModalityTypeFilter.Identifier,
                                         OrderPriorityFilter.Identifier, OrderingOrganizationFilter.Identifier, OrganizationStructureFilter.Identifier };
            FilterData.AddRange(DashboardHelper.CreateWidgetDataList(filters));
        }

        /// <summary>
        /// Only assembles SQL text and condition maps; no query runs here. string.Format turns each
        /// :{n} into a bind name such as :FromDateFilter, and passing the same name more than once
        /// lets one filter value feed several places in the query. The three bracketed tokens are
        /// not SQL. Each is followed by the first item of a select list, a from list or a where
        /// clause, so text put in their place must end with a comma, a comma and an and
        /// respectively.
        /// </summary>
        protected override void CreateWidgetSQL()
        {
            // The filtered report rows are cross joined with a generated list of month labels (h).
            // Each report then scores 1 only against its own month, so every month in the range
            // gets a row, with 0 where nothing was created, for each patient class that has
            // reports. With no matching reports at all the query returns no rows. The arguments
            // are From and To for the BETWEEN, then From as the start of the month list, then From
            // and To for its length. months_between(From, To), counted from the first day of From's
            // month, is negative, so dividing by -1 flips
            // it. For example, 01-JAN to 01-APR gives 3 and the labels JAN, FEB and MAR. Both
            // sides use the 'MON-YYYY' format in the same session, so the string comparison agrees
            // whatever the date language is.
            mWidgetCompoundSQL.SelectAndFromCaluse = string.Format(@" 
                                                            select m.group_month, (select description from patient_class pc where pc.patient_class_key = m.patient_class_key) name, sum( case when month_report_created=group_month then 1 else 0 end) addendum_count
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
                                                                      ((select to_char(add_months(:{2}, (rownum-1)),'MON-YYYY') group_month
                                                                          from (select * 
                                                                                  from dual
                                                                                connect by level <= ceil(months_between(trunc(:{3},'MM'),:{4})/-1)       )) h)
                                                                      ) m", "FromDateFilter", "ToDateFilter", "FromDateFilter", "FromDateFilter", "ToDateFilter");
            // Fragments refer to the outer alias M, which carries every inner column through
            // select *. Each uses IN with a bind of the same name as its key, so one filter can
            // hold several keys.
            mWidgetCompoundSQL.WhereConditions = new Dictionary<string, string>();
            mWidgetCompoundSQL.WhereConditions.Add(OrganizationStructureFilter.Identifier, string.Format("M.ORG_STRUCTURE_KEY IN(:{0})", OrganizationStructureFilter.Identifier));
            mWidgetCompoundSQL.WhereConditions.Add(OrderingOrganizationFilter.Identifier, string.Format("M.ORDERING_ORGANIZATION_KEY IN(:{0})", OrderingOrganizationFilter.Identifier));
            mWidgetCompoundSQL.WhereConditions.Add(PatientClassFilter.Identifier, string.Format("M.PATIENT_CLASS_KEY IN (:{0})", PatientClassFilter.Identifier));
            mWidgetCompoundSQL.WhereConditions.Add(ModalityTypeFilter.Identifier, string.Format("M.MODALITY_TYPE_KEY IN(:{0})", ModalityTypeFilter.Identifier));
            // nvl maps a missing priority to 0, so orders without a priority pass this test only
            // when 0 is among the chosen priority keys.
            mWidgetCompoundSQL.WhereConditions.Add(OrderPriorityFilter.Identifier, string.Format("nvl(M.PRIORITY_KEY,0) IN(:{0})", OrderPriorityFilter.Identifier));
            // The class key has to stay in the grouping because the name column is a scalar
            // subquery on m.patient_class_key. The sum adds one per joined row whose month label
            // matches, so a report joined to two site_worklist rows counts twice. For example, one
            // such report created in FEB gives 2 in FEB and 0 in JAN and MAR.
            mWidgetCompoundSQL.GroupByClause = "group by m.group_month, m.PATIENT_CLASS_KEY";

            // Reuses the inner select of the counting query with site_worklist_key added and
            // without the month list, so it returns one key per filtered row instead of counts.
            // The text itself holds no month condition; its rows span the whole From to To range.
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

            // Same five fragments as WhereConditions, applied to the drill-down's M. Keeping the
            // two maps identical keeps the listed rows the same as the counted ones.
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
            get { return "Number of reports with addendum by patient class by month."; }
        }

        /// <summary>
        /// Dot-separated segments run from Widgets down to By Month; spaces and capitals inside a
        /// segment are part of the value.
        /// </summary>
        public override string LocationInTree
        {
            get { return "Widgets.Quality.Number of Reports With Addendum.By patient Class.By Month"; }
        }
        /// <summary>
        /// Returns the class name spelled exactly.
        /// </summary>
        public override string WidgetName
        {
            get { return "NumberOfReportsWithAddendumByPatientClassByMonth"; }
        }

        /// <summary>
        /// Names the patient class filter, which matches PATIENT_CLASS_KEY in GroupByClause, the
        /// column that splits each month into clustered bars.
        /// </summary>
        public override string GroupByRelevantFilter => PatientClassFilter.Identifier;

    }
}
