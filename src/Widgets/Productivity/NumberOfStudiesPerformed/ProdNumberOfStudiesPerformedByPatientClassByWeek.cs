/*
 * Builds the SQL for a line chart that counts performed studies per patient class for each week
 * between the From and To date filters. CreateFilters appends the offered filter kinds to the
 * inherited FilterData list, and CreateWidgetSQL fills the inherited mWidgetCompoundSQL with a
 * chart query, per-filter where fragments, a group-by clause and a drill-down query. Weeks are
 * labelled by the first day of the week, formatted DD-MON-YYYY, on both the generated list and
 * each study, and the count relies on these labels matching. Bind names :FromDateFilter,
 * :ToDateFilter and each filter identifier must be supplied when the query runs.
 */
using System.Collections.Generic;
using Velneto.RISr2.r2Dashboard.Filters;
using Velneto.RISr2.r2Dashboard.BaseWidgets;

namespace Velneto.RISr2.r2Dashboard.Widgets.Productivity.NumberOfStudiesPerformed
{
    /// <summary>
    /// Widget class for Productivity widget. Shows the number of studies performed per patient class
    /// for each week of the selected date range.
    /// </summary>
    public class ProdNumberOfStudiesPerformedByPatientClassByWeek : LineDataChartBase
    {
        #region Constructors

        /// <summary>
        /// Default construcutor
        /// </summary>
        public ProdNumberOfStudiesPerformedByPatientClassByWeek()
        {
        }

        #endregion

        #region Base Class Methods

        /// <summary>
        /// Overridden method used to add relevant Filter Types into the FilterData List for this widget
        /// </summary>
        protected override void CreateFilters()
        {
            // Apart from the date filter, which is given as the literal "DateFilter", every entry
            // is a filter class's Identifier constant, and these same identifiers key the where
            // fragments built below.
            List<string> availableFilters = new List<string>() { "DateFilter", OrderingOrganizationFilter.Identifier, PatientClassFilter.Identifier, OrderPriorityFilter.Identifier, ModalityTypeFilter.Identifier, ModalityFilter.Identifier, OrganizationStructureFilter.Identifier };
            // The created entries are appended to FilterData, not substituted for it.
            FilterData.AddRange(DashboardHelper.CreateWidgetDataList(availableFilters));
        }

        /// <summary>
        /// Overridden method for creating the widget sql
        /// </summary>
        protected override void CreateWidgetSQL()
        {
            // trunc(date,'D') moves a date back to the first day of its week, so week_scheduled
            // and group_week use the same week start. The generator counts weeks from the
            // truncated dates. For example, if the two week starts are 21 days apart, the
            // difference is -21, dividing by -7 gives 3, and adding 1 gives 4 levels. Each level
            // adds (rownum-1)*7 days to :FromDateFilter before truncating, giving four consecutive
            // week starts. The five format arguments name the bind parameters, so the two date
            // names are reused.
            mWidgetCompoundSQL.SelectAndFromCaluse = string.Format(@" 
                                                            select m.group_week, (select description from patient_class oo where oo.patient_class_key = m.patient_class_key) name, sum( case when week_scheduled=group_week then 1 else 0 end) performed_count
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
                                                                ((select to_char( trunc( (:{2} + (rownum-1)*7),'D')  ,'DD-MON-YYYY') group_week
                                                                          from (select * 
                                                                                  from dual
                                                                                connect by level <= (trunc(:{3},'D') - trunc(:{4},'D'))/-7 + 1 )) h)
                                                                   ) m", "FromDateFilter", "ToDateFilter", "FromDateFilter", "FromDateFilter", "ToDateFilter");
            // Each fragment sits under its filter's identifier and binds a list parameter of the
            // same name against a column of the derived table m, so any filtered column must be
            // returned by the inner select.
            mWidgetCompoundSQL.WhereConditions = new Dictionary<string, string>();
            mWidgetCompoundSQL.WhereConditions.Add(OrganizationStructureFilter.Identifier, string.Format("M.ORG_STRUCTURE_KEY IN(:{0})", OrganizationStructureFilter.Identifier));
            mWidgetCompoundSQL.WhereConditions.Add(OrderingOrganizationFilter.Identifier, string.Format("M.ORDERING_ORGANIZATION_KEY IN(:{0})", OrderingOrganizationFilter.Identifier));
            // This fragment is the one tied to the patient class filter, the same identifier the
            // widget reports as its grouping filter.
            mWidgetCompoundSQL.WhereConditions.Add(PatientClassFilter.Identifier, string.Format("M.PATIENT_CLASS_KEY IN (:{0})", PatientClassFilter.Identifier));
            mWidgetCompoundSQL.WhereConditions.Add(ModalityTypeFilter.Identifier, string.Format("M.MODALITY_TYPE_KEY IN(:{0})", ModalityTypeFilter.Identifier));
            mWidgetCompoundSQL.WhereConditions.Add(ModalityFilter.Identifier, string.Format("M.MODALITY_KEY IN(:{0})", ModalityFilter.Identifier));
            // nvl maps a missing priority key to 0, so such orders are kept when 0 is among the
            // chosen priorities.
            mWidgetCompoundSQL.WhereConditions.Add(OrderPriorityFilter.Identifier, string.Format("nvl(M.PRIORITY_KEY,0) IN(:{0})", OrderPriorityFilter.Identifier));
            // The comma join to h pairs every study with every generated week, and the conditional
            // sum counts a pair only when week_scheduled equals group_week. Grouping by week and
            // patient class therefore gives each patient class that has any study in the range a
            // row for every week, with 0 for weeks without studies.
            mWidgetCompoundSQL.GroupByClause = "group by m.group_week, m.patient_class_key";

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
            // The drill-down text above selects site_worklist_key from the same joins, date bounds
            // and discontinued-status exclusion, without the week generator, so it covers the
            // whole range. The [##...##] markers there and in the chart query are literal text
            // that has to be replaced before execution.
            mWidgetCompoundSQL.DrillDownWhereConditions = new Dictionary<string, string>();
            // These entries copy the chart fragments one for one, so drill-down rows are narrowed
            // by the same filters as the chart; a change to one set needs the same change in the
            // other.
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrganizationStructureFilter.Identifier, string.Format("M.ORG_STRUCTURE_KEY IN(:{0})", OrganizationStructureFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderingOrganizationFilter.Identifier, string.Format("M.ORDERING_ORGANIZATION_KEY IN(:{0})", OrderingOrganizationFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(PatientClassFilter.Identifier, string.Format("M.PATIENT_CLASS_KEY IN (:{0})", PatientClassFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(ModalityTypeFilter.Identifier, string.Format("M.MODALITY_TYPE_KEY IN(:{0})", ModalityTypeFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(ModalityFilter.Identifier, string.Format("M.MODALITY_KEY IN(:{0})", ModalityFilter.Identifier));
            // The nvl default matches the chart fragment, so unprioritised orders are treated the
            // same in both queries.
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderPriorityFilter.Identifier, string.Format("nvl(M.PRIORITY_KEY,0) IN(:{0})", OrderPriorityFilter.Identifier));
        }

        #endregion

        #region Overridden Properties...

        /// <summary>
        /// A description of the functioning of the widget
        /// </summary>
        public override string Description
        {
            // Returns fixed text that does not vary with the selected filters.
            get
            {
                return "Number of studies performed by patient class by week.";
            }
        }

        /// <summary>
        /// Property used to determine where in the tree to put the widget
        /// </summary>
        public override string LocationInTree
        {
            // The dotted path places the widget beside its monthly counterpart, differing only in
            // the last segment.
            get
            {
                // Keeping the earlier segments equal to the monthly widget's path is what puts
                // both under the same By Patient Class node.
                return @"Widgets.Productivity.Number of Studies Performed.By Patient Class.By Week";
            }
        }

        /// <summary>
        /// Property used to obtain the name of the widget (used for favorites)
        /// </summary>
        public override string WidgetName
        {
            // The literal is identical to the class name.
            get
            {
                return @"ProdNumberOfStudiesPerformedByPatientClassByWeek";
            }
        }

        /// <summary>
        /// Overridden property used to indicate the widget can have additonal group definitions
        /// </summary>
        public override string GroupByRelevantFilter
        {
            // Names the patient class filter, which matches both the patient class where fragment
            // and the patient_class_key grouping column.
            get
            {
                return PatientClassFilter.Identifier;
            }
        }

        #endregion
    }
}
