/*
 * Defines a line-chart widget that counts performed studies per year for each ordering
 * organization. CreateFilters registers a date filter and six selection filters. CreateWidgetSQL
 * stores three things in the inherited mWidgetCompoundSQL: a grouped chart query, a map from
 * filter identifiers to WHERE fragments, and a drill-down query with its own matching map that
 * lists the underlying worklist keys. Both queries share the same joins, scheduled-date bounds and
 * status exclusion. The other overrides return fixed text that identifies the widget and names the
 * ordering organization filter, which matches the grouping.
 */
using System;
using System.Collections.Generic;
using log4net;

using Velneto.RISr2.r2Dashboard;
using Velneto.RISr2.r2Dashboard.Filters;
using Velneto.RISr2.r2Dashboard.BaseWidgets;
using Velneto.RISr2.r2Dashboard.Settings;
using Velneto.RISr2.r2Dashboard.Utils;
using Velneto.RISr2.Lib.Dashboard;

namespace Velneto.RISr2.r2Dashboard.Widgets.Productivity.NumberOfStudiesPerformed
{
    /// <summary>
    /// Productivity --> DashBoard --> displays count of studies performed per year for each ordering organization, as per user selection through filters.
    /// </summary>
    public class ProdNumberOfStudiesPerformedByOrderingOrganizationByYear : LineDataChartBase
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ProdNumberOfStudiesPerformedByOrderingOrganizationByYear()
        {
            /*Initialize any Object Members or your Specific Requirement data here, but do not User CleanUp(),
             * Since it gets called before loading the widget and you might lose your initialized data*/
        }

        /// <summary>
        /// Creates all the filters for the widget.
        /// </summary>
        protected override void CreateFilters()
        {
            // The date filter is named by a literal string rather than an Identifier constant.
            // Each other entry here is also a key in both condition maps in CreateWidgetSQL, so
            // keep the list and the two maps in step when adding or removing a filter.
            System.Collections.Generic.List<string> filterList = new System.Collections.Generic.List<string>() { "DateFilter", OrderingOrganizationFilter.Identifier, PatientClassFilter.Identifier, OrderPriorityFilter.Identifier, ModalityTypeFilter.Identifier, ModalityFilter.Identifier, OrganizationStructureFilter.Identifier };
            // DashboardHelper.CreateWidgetDataList turns the identifiers into filter entries, and
            // AddRange appends them to FilterData rather than replacing what is already there.
            this.FilterData.AddRange(DashboardHelper.CreateWidgetDataList(filterList));
        }

        /// <summary>
        /// Fills the inherited mWidgetCompoundSQL with the chart query, its filter fragments and
        /// its grouping, then with the drill-down query and its own fragments; it takes no input
        /// and returns nothing.
        /// </summary>
        protected override void CreateWidgetSQL()
        {
            // string.Format fills {0}-{4} with bind names. {0} and {1} bound the scheduled date,
            // {2} gives the first year, and {3} and {4} are read through to_date with 'DD/MM/YYYY'
            // to count the years. For from-year Y and to-year Y+2 the count is ((Y-1)-(Y+2))*-1 =
            // 3, so h yields group_year Y, Y+1 and Y+2. h is joined without a condition, which
            // repeats each study row once per year. The CASE adds 1 only where year_scheduled
            // equals group_year, so an organization with any study in range gets a row, possibly
            // zero, for every year.
            mWidgetCompoundSQL.SelectAndFromCaluse = string.Format(@" 
                                                            select m.group_year, (select name from ordering_organization oo where oo.ordering_organization_key = m.ordering_organization_key) name, sum( case when year_scheduled=group_year then 1 else 0 end) performed_count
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
                                                                    ((select to_number(to_char(:{2},'YYYY'))+(rownum-1) group_year
                                                                              from (select * 
                                                                                      from dual
                                                                                    connect by level <=  ((to_number(to_char( to_date(:{3},'DD/MM/YYYY' ),'YYYY'))-1 - to_number(to_char( to_date(:{4},'DD/MM/YYYY' ),'YYYY')))*-1)       )) h)
                                                                       ) m", "FromDateFilter", "ToDateFilter", "FromDateFilter", "FromDateFilter", "ToDateFilter");

            // A new dictionary on each call replaces any earlier map, so the Add calls below
            // cannot hit a duplicate key if the SQL is built again. Keys are filter identifiers;
            // each value is a condition on the derived table m that binds a variable named after
            // its filter.
            mWidgetCompoundSQL.WhereConditions = new Dictionary<string, string>();
            mWidgetCompoundSQL.WhereConditions.Add(OrganizationStructureFilter.Identifier, string.Format("M.ORG_STRUCTURE_KEY IN(:{0})", OrganizationStructureFilter.Identifier));
            // Each M. column used here is selected inside the derived table, so renaming a column
            // there means changing the matching fragment here and in the drill-down map.
            mWidgetCompoundSQL.WhereConditions.Add(OrderingOrganizationFilter.Identifier, string.Format("M.ORDERING_ORGANIZATION_KEY IN(:{0})", OrderingOrganizationFilter.Identifier));
            mWidgetCompoundSQL.WhereConditions.Add(PatientClassFilter.Identifier, string.Format("M.PATIENT_CLASS_KEY IN (:{0})", PatientClassFilter.Identifier));
            mWidgetCompoundSQL.WhereConditions.Add(ModalityTypeFilter.Identifier, string.Format("M.MODALITY_TYPE_KEY IN(:{0})", ModalityTypeFilter.Identifier));
            mWidgetCompoundSQL.WhereConditions.Add(ModalityFilter.Identifier, string.Format("M.MODALITY_KEY IN(:{0})", ModalityFilter.Identifier));
            // nvl turns a null priority into 0, so orders with no priority are matched when 0 is
            // among the selected priority values.
            mWidgetCompoundSQL.WhereConditions.Add(OrderPriorityFilter.Identifier, string.Format("nvl(M.PRIORITY_KEY,0) IN(:{0})", OrderPriorityFilter.Identifier));

            // Grouping is by the organization key, not its name; the scalar subquery in the select
            // looks up the name per key, so two organizations with the same name still give
            // separate rows.
            mWidgetCompoundSQL.GroupByClause = "group by m.group_year, m.ordering_organization_key";

            // Repeats the chart query's derived table with s.site_worklist_key added, but without
            // the year generator, grouping or name lookup, so it returns one key per matching
            // study instead of counts. Only {0} and {1} are filled, bounding the scheduled date.
            // In both queries, technologist takes the first pps_person_reference row whose type
            // has the role configured as TechnologistRoleKey, and statuses configured as
            // DiscontinuedStatusKey are left out. The [##...##] tokens stay in the text, placed
            // before a column, before alias pps and before the first join condition, so any text
            // put there must keep the column list and the AND chain valid.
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

            // These fragments copy the chart map key for key, so the drill-down applies the same
            // filter selections as the counted rows; change both maps together.
            mWidgetCompoundSQL.DrillDownWhereConditions = new Dictionary<string, string>();
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrganizationStructureFilter.Identifier, string.Format("M.ORG_STRUCTURE_KEY IN(:{0})", OrganizationStructureFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderingOrganizationFilter.Identifier, string.Format("M.ORDERING_ORGANIZATION_KEY IN(:{0})", OrderingOrganizationFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(PatientClassFilter.Identifier, string.Format("M.PATIENT_CLASS_KEY IN (:{0})", PatientClassFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(ModalityTypeFilter.Identifier, string.Format("M.MODALITY_TYPE_KEY IN(:{0})", ModalityTypeFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(ModalityFilter.Identifier, string.Format("M.MODALITY_KEY IN(:{0})", ModalityFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderPriorityFilter.Identifier, string.Format("nvl(M.PRIORITY_KEY,0) IN(:{0})", OrderPriorityFilter.Identifier));
        }
        /// <summary>
        /// Fixed text describing the widget; it does not change with the filter choices.
        /// </summary>
        public override string Description
        {
            get
            {
                return "Number of studies performed by ordering organization by year.";
            }
        }
        /// <summary>
        /// A dot-separated path whose segments contain spaces, placing the widget under
        /// Productivity, Number of Studies Performed, By Ordering Organization, By Year.
        /// </summary>
        public override string LocationInTree
        {
            get
            {
                return "Widgets.Productivity.Number of Studies Performed.By Ordering Organization.By Year";
            }
        }
        /// <summary>
        /// Returns the class name written out as a literal, so renaming the class does not change
        /// this value.
        /// </summary>
        public override string WidgetName
        {
            get
            {
                return "ProdNumberOfStudiesPerformedByOrderingOrganizationByYear";
            }
        }
        /// <summary>
        /// Names the ordering organization filter, the same dimension the chart query groups by
        /// alongside group_year.
        /// </summary>
        public override string GroupByRelevantFilter
        {
            get { return OrderingOrganizationFilter.Identifier; }
        }
    }
}
