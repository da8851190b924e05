/*
 * Builds the SQL for a line chart that counts performed studies per patient class for each
 * calendar month between the From and To date filters. CreateFilters registers the filter kinds
 * the widget offers and appends them to the inherited FilterData list. CreateWidgetSQL fills the
 * inherited mWidgetCompoundSQL with a select-and-from text, where fragments keyed by filter
 * identifier, a group-by clause, and a matching drill-down query that returns site_worklist keys.
 * The SQL uses bind names :FromDateFilter and :ToDateFilter plus one list bind per filter
 * identifier, so whatever runs it must supply values under those names. The overridden properties
 * give the widget's description, tree location, name and grouping filter.
 */
using System.Collections.Generic;
using Velneto.RISr2.r2Dashboard.Filters;
using Velneto.RISr2.r2Dashboard.BaseWidgets;

namespace Velneto.RISr2.r2Dashboard.Widgets.Productivity.NumberOfStudiesPerformed
{
    /// <summary>
    /// Widget class for Productivity widget. Shows the number of studies performed per patient class
    /// for each month of the selected date range.
    /// </summary>
    public class ProdNumberOfStudiesPerformedByPatientClassByMonth : LineDataChartBase
    {
        #region Constructors

        /// <summary>
        /// Default construcutor
        /// </summary>
        public ProdNumberOfStudiesPerformedByPatientClassByMonth()
        {
        }

        #endregion

        #region Base Class Methods

        /// <summary>
        /// Overridden method used to add relevant Filter Types into the FilterData List for this widget
        /// </summary>
        protected override void CreateFilters()
        {
            // The date filter is listed as a plain "DateFilter" string, while the others use each
            // filter class's Identifier constant; the list order is passed unchanged to
            // DashboardHelper.CreateWidgetDataList.
            List<string> availableFilters = new List<string>() { "DateFilter", OrderingOrganizationFilter.Identifier, PatientClassFilter.Identifier, OrderPriorityFilter.Identifier, ModalityTypeFilter.Identifier, ModalityFilter.Identifier, OrganizationStructureFilter.Identifier };
            // AddRange appends the created entries, so anything already in FilterData stays in
            // place ahead of them.
            FilterData.AddRange(DashboardHelper.CreateWidgetDataList(availableFilters));
        }

        /// <summary>
        /// Overridden method for creating the widget sql
        /// </summary>
        protected override void CreateWidgetSQL()
        {
            // The inner query joins each site_worklist row to its order, visit, sps, pps and
            // modality rows, keeps scheduled dates between :FromDateFilter and :ToDateFilter, and
            // drops statuses whose keys are stored under the DiscontinuedStatusKey configuration
            // code. Alias h yields one MON-YYYY label per month. For example, with From in one
            // month and To two months later, both are truncated to the month, months_between gives
            // -2, dividing by -1 and adding 1 gives 3 levels, and add_months with rownum-1 = 0, 1,
            // 2 produces the three labels. month_scheduled uses the same format, so the labels
            // compare equal.
            mWidgetCompoundSQL.SelectAndFromCaluse = string.Format(@" 
                                                            select m.group_month, (select description from patient_class oo where oo.patient_class_key = m.patient_class_key) name, sum( case when month_scheduled=group_month then 1 else 0 end) performed_count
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
                                                                    ) m", "FromDateFilter", "ToDateFilter", "FromDateFilter", "FromDateFilter", "ToDateFilter");
            // Each fragment is stored under its filter's identifier and binds a list parameter
            // with that same name, so the key, the filter and the bind stay in step; every
            // fragment refers to a column of the derived table m.
            mWidgetCompoundSQL.WhereConditions = new Dictionary<string, string>();
            // The column names here must be exposed by the inner select; a filter on a column it
            // does not return would fail against m.
            mWidgetCompoundSQL.WhereConditions.Add(OrganizationStructureFilter.Identifier, string.Format("M.ORG_STRUCTURE_KEY IN(:{0})", OrganizationStructureFilter.Identifier));
            mWidgetCompoundSQL.WhereConditions.Add(OrderingOrganizationFilter.Identifier, string.Format("M.ORDERING_ORGANIZATION_KEY IN(:{0})", OrderingOrganizationFilter.Identifier));
            mWidgetCompoundSQL.WhereConditions.Add(PatientClassFilter.Identifier, string.Format("M.PATIENT_CLASS_KEY IN (:{0})", PatientClassFilter.Identifier));
            mWidgetCompoundSQL.WhereConditions.Add(ModalityTypeFilter.Identifier, string.Format("M.MODALITY_TYPE_KEY IN(:{0})", ModalityTypeFilter.Identifier));
            mWidgetCompoundSQL.WhereConditions.Add(ModalityFilter.Identifier, string.Format("M.MODALITY_KEY IN(:{0})", ModalityFilter.Identifier));
            // Priority is wrapped in nvl, so orders with no priority key match when 0 is among the
            // selected priority values.
            mWidgetCompoundSQL.WhereConditions.Add(OrderPriorityFilter.Identifier, string.Format("nvl(M.PRIORITY_KEY,0) IN(:{0})", OrderPriorityFilter.Identifier));
            // Every study row is paired with every generated month, because the comma join to h
            // has no join condition. Grouping on month and patient class with the conditional sum
            // then counts only the pairs whose month_scheduled equals group_month. As a result,
            // each patient class with at least one study in the range gets a row for every month,
            // holding 0 where it had none. The description shown as name is looked up per group
            // from patient_class.
            mWidgetCompoundSQL.GroupByClause = "group by m.group_month, m.patient_class_key";

            //Create the SQL segments necessary for building drilldown query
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
            // The drill-down text above repeats the joins, date range and discontinued-status
            // exclusion but selects only site_worklist_key and has no month generator. It
            // therefore lists studies across the whole date range. The [##...##] markers in both
            // queries are literal text, not bind parameters, and must be replaced before the SQL
            // can run.
            mWidgetCompoundSQL.DrillDownWhereConditions = new Dictionary<string, string>();
            // These fragments match the chart's fragments key for key, so a selected filter
            // narrows the drill-down list the same way as the chart; a change to one set needs the
            // same change in the other.
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrganizationStructureFilter.Identifier, string.Format("M.ORG_STRUCTURE_KEY IN(:{0})", OrganizationStructureFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderingOrganizationFilter.Identifier, string.Format("M.ORDERING_ORGANIZATION_KEY IN(:{0})", OrderingOrganizationFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(PatientClassFilter.Identifier, string.Format("M.PATIENT_CLASS_KEY IN (:{0})", PatientClassFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(ModalityTypeFilter.Identifier, string.Format("M.MODALITY_TYPE_KEY IN(:{0})", ModalityTypeFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(ModalityFilter.Identifier, string.Format("M.MODALITY_KEY IN(:{0})", ModalityFilter.Identifier));
            // The same nvl default applies here, so unprioritised orders behave identically in the
            // chart and in its drill-down.
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderPriorityFilter.Identifier, string.Format("nvl(M.PRIORITY_KEY,0) IN(:{0})", OrderPriorityFilter.Identifier));
        }

        #endregion

        #region Overridden Properties...

        /// <summary>
        /// A description of the functioning of the widget
        /// </summary>
        public override string Description
        {
            // Returns a fixed sentence; nothing in it depends on the selected filters.
            get
            {
                return "Number of studies performed by patient class by month.";
            }
        }

        /// <summary>
        /// Property used to determine where in the tree to put the widget
        /// </summary>
        public override string LocationInTree
        {
            // The path is split on dots into tree levels, ending under By Patient Class and then
            // By Month.
            get
            {
                // Sibling widgets share the leading segments, so only the final By Month segment
                // separates this widget from others in the same branch.
                return @"Widgets.Productivity.Number of Studies Performed.By Patient Class.By Month";
            }
        }

        /// <summary>
        /// Property used to obtain the name of the widget (used for favorites)
        /// </summary>
        public override string WidgetName
        {
            // The returned literal is the class name spelled out exactly.
            get
            {
                return @"ProdNumberOfStudiesPerformedByPatientClassByMonth";
            }
        }

        /// <summary>
        /// Overridden property used to indicate the widget can have additonal group definitions
        /// </summary>
        public override string GroupByRelevantFilter
        {
            // Returns the patient class filter identifier, the same key used for the patient class
            // where fragment and for the column the chart groups by.
            get
            {
                return PatientClassFilter.Identifier;
            }
        }

        #endregion
    }
}
