/*
 * Produces a clustered column chart widget that counts latest-version addendum reports for each
 * week and patient class within a date range. CreateFilters registers the widget's filters.
 * CreateWidgetSQL loads mWidgetCompoundSQL with the counting query, its filter fragments and
 * grouping, and a drill-down query returning site_worklist_key with an identical fragment set. A
 * week is identified by its start date as a 'DD-MON-YYYY' string from trunc(date,'D'), both for
 * report rows and for generated labels. The overrides at the end supply the widget's text, tree
 * position, name and series filter.
 */
using Velneto.RISr2.Lib.Dashboard;
using Velneto.RISr2.r2Dashboard.BaseWidgets;
using Velneto.RISr2.r2Dashboard.Filters;
using System.Collections.Generic;

namespace Velneto.RISr2.r2Dashboard.Widgets.Quality.NumberOfReportsWithAddendum
{
    /// <summary>
    /// Fills in FilterData and mWidgetCompoundSQL from ClusteredColumnChartBase. In its SQL it
    /// differs from the month and year widgets of this folder in the period label it compares and
    /// the list it generates.
    /// </summary>
    public class NumberOfReportsWithAddendumByPatientClassByWeek: ClusteredColumnChartBase
    {
        /// <summary>
        /// The base constructor does all the construction; set-up is in the Create overrides.
        /// </summary>
        public NumberOfReportsWithAddendumByPatientClassByWeek( )
            : base()
        { }

        /// <summary>
        /// Same filter set as the month and year widgets. "DateFilter" is a literal, while the
        /// other five use Identifier constants that also key the fragments in both condition
        /// dictionaries below, so changes here should be mirrored there.
        /// </summary>
        protected override void CreateFilters()
        {
            List<string> filters = new List<string>() { "DateFilter", PatientClassFilter.Identifier, ModalityTypeFilter.Identifier,
                                         OrderPriorityFilter.Identifier, OrderingOrganizationFilter.Identifier, OrganizationStructureFilter.Identifier };
            FilterData.AddRange(DashboardHelper.CreateWidgetDataList(filters));
        }

        /// <summary>
        /// Builds the query text and maps only. Format slots {0} to {4} become bind names:
        /// FromDateFilter is bound three times, for the BETWEEN, the first week and the week count,
        /// and ToDateFilter twice. The day that trunc(...,'D') treats as a week's first day comes
        /// from the session's NLS_TERRITORY, so the week starts shown can shift with that setting,
        /// while both sides still agree.
        /// </summary>
        protected override void CreateWidgetSQL()
        {
           
            // The week list starts at From and steps 7 days per rownum. Each step is truncated
            // with the same 'D' rule used for week_report_created, so both labels land on the same
            // week start and compare equal as 'DD-MON-YYYY' strings. The count is the number of
            // days between the week starts of From and To divided by 7, plus 1. For example, 01-JAN
            // to 22-JAN gives 4 weeks. The arguments are From and To for the BETWEEN,
            // From as the start, and From and To for the count. Because of the cross join, each
            // report contributes 1 only to its own week, and empty weeks still show 0 for classes
            // present elsewhere.
            mWidgetCompoundSQL.SelectAndFromCaluse   = string.Format(@" 
                                                            select m.group_week, (select description from patient_class pc where pc.patient_class_key = m.patient_class_key) name, sum( case when week_report_created=group_week then 1 else 0 end) addendum_count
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
                                                                              ) m", "FromDateFilter", "ToDateFilter", "FromDateFilter", "FromDateFilter", "ToDateFilter");
            // Fragments test columns of the outer alias M. Each binds a parameter named after its
            // own key and uses IN, so a filter can carry several keys.
            mWidgetCompoundSQL.WhereConditions = new Dictionary<string, string>();
            mWidgetCompoundSQL.WhereConditions.Add(OrganizationStructureFilter.Identifier, string.Format("M.ORG_STRUCTURE_KEY IN(:{0})", OrganizationStructureFilter.Identifier));
            mWidgetCompoundSQL.WhereConditions.Add(OrderingOrganizationFilter.Identifier, string.Format("M.ORDERING_ORGANIZATION_KEY IN(:{0})", OrderingOrganizationFilter.Identifier));
            mWidgetCompoundSQL.WhereConditions.Add(PatientClassFilter.Identifier, string.Format("M.PATIENT_CLASS_KEY IN (:{0})", PatientClassFilter.Identifier));
            mWidgetCompoundSQL.WhereConditions.Add(ModalityTypeFilter.Identifier, string.Format("M.MODALITY_TYPE_KEY IN(:{0})", ModalityTypeFilter.Identifier));
            // nvl counts a missing priority as 0, so such orders stay in only when 0 is one of the
            // selected priority keys.
            mWidgetCompoundSQL.WhereConditions.Add(OrderPriorityFilter.Identifier, string.Format("nvl(M.PRIORITY_KEY,0) IN(:{0})", OrderPriorityFilter.Identifier));
            // Grouping by the week label and class key keeps the scalar subquery on
            // patient_class_key valid. The first label is the start of the week containing From,
            // which can fall before From. The BETWEEN still drops reports before From, so the
            // first and last bars may cover only part of a week.
            mWidgetCompoundSQL.GroupByClause = "group by m.group_week, m.PATIENT_CLASS_KEY";
            // Lists the site_worklist_key of every row the counting query draws on, using the same
            // joins and BETWEEN but no week list, so the text itself carries no week condition.
            // The bracketed tokens sit where they do in the counting query, each before the first
            // item of a continuing list. Inserted text must therefore end in a comma for the
            // columns and tables and in an and for the relations.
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

            // Copies the main fragments one for one; if they diverge, drill-down rows no longer
            // match the counted ones.
            mWidgetCompoundSQL.DrillDownWhereConditions = new Dictionary<string, string>();
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrganizationStructureFilter.Identifier, string.Format("M.ORG_STRUCTURE_KEY IN(:{0})", OrganizationStructureFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderingOrganizationFilter.Identifier, string.Format("M.ORDERING_ORGANIZATION_KEY IN(:{0})", OrderingOrganizationFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(PatientClassFilter.Identifier, string.Format("M.PATIENT_CLASS_KEY IN (:{0})", PatientClassFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(ModalityTypeFilter.Identifier, string.Format("M.MODALITY_TYPE_KEY IN(:{0})", ModalityTypeFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderPriorityFilter.Identifier, string.Format("nvl(M.PRIORITY_KEY,0) IN(:{0})", OrderPriorityFilter.Identifier));
        }


        /// <summary>
        /// Fixed text, independent of the chosen filters.
        /// </summary>
        public override string Description
        {
            get { return "Number of reports with addendum by patient class by week."; }
        }

        /// <summary>
        /// Dot-separated path from Widgets to By Week, returned exactly as written.
        /// </summary>
        public override string LocationInTree
        {
            get { return "Widgets.Quality.Number of Reports With Addendum.By Patient Class.By Week"; }
        }
        /// <summary>
        /// Equal to the class name.
        /// </summary>
        public override string WidgetName
        {
            get { return "NumberOfReportsWithAddendumByPatientClassByWeek"; }
        }
        /// <summary>
        /// The patient class filter matches PATIENT_CLASS_KEY in GroupByClause, the column that
        /// forms the chart's series.
        /// </summary>
        public override string GroupByRelevantFilter => PatientClassFilter.Identifier;
    }
}
