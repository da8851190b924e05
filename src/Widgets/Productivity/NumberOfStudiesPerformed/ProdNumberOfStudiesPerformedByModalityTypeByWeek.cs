/*
 * Defines two line-chart dashboard widgets that count worklist rows per modality type over the
 * chosen date range, one in weekly buckets and one in calendar-year buckets. Each class lists its
 * accepted filters in CreateFilters. CreateWidgetSQL then fills the inherited mWidgetCompoundSQL
 * with four things: an Oracle query template, optional predicates keyed by filter identifier, a
 * group-by clause, and a drill-down query that returns worklist keys. The chart and drill-down
 * templates repeat the same inner row source and date binds. The drilled rows line up with the
 * chart counts only while both copies match.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velneto.RISr2.r2Dashboard;
using Velneto.RISr2.r2Dashboard.BaseWidgets;
using Velneto.RISr2.r2Dashboard.Widgets;
using Velneto.RISr2.r2Dashboard.Filters;

namespace Velneto.RISr2.r2Dashboard.Widgets.Productivity.NumberOfStudiesPerformed
{
    /// <summary>
    /// Week-bucketed widget. It builds a list of week starts spanning the date range and
    /// cross-joins it with the filtered rows, then sums a match flag. Each modality type that has
    /// rows in the range gets a point for every listed week, including 0 for weeks where it has
    /// none.
    /// </summary>
    public class ProdNumberOfStudiesPerformedByModalityTypeByWeek : LineDataChartBase
    {

        #region Constructor
        /// <summary>
        /// Adds nothing to the base constructor; the widget's setup lives entirely in the
        /// overridden methods and properties below.
        /// </summary>
        public ProdNumberOfStudiesPerformedByModalityTypeByWeek()
        {

        }
        #endregion Constructor

        #region Overridden Methods
        /// <summary>
        /// Declares the dashboard filters this widget offers. DashboardHelper turns the identifiers
        /// into widget filter entries, which are appended to the inherited FilterData. Every
        /// identifier here except DateFilter has a predicate in both WhereConditions and
        /// DrillDownWhereConditions below, so a filter added here also needs a predicate there
        /// before the SQL refers to it.
        /// </summary>
        protected override void CreateFilters()
        {
            // DateFilter is the only entry with no predicate in the dictionaries. The queries
            // instead bind the range through FromDateFilter.Identifier and
            // ToDateFilter.Identifier.
            List<string> dashboardWidgetFilterKeyList = new List<string>()
            {
                DateFilter.Identifier
                ,OrderingOrganizationFilter.Identifier
                ,PatientClassFilter.Identifier
                ,OrderPriorityFilter.Identifier
                ,ModalityTypeFilter.Identifier
                ,ModalityFilter.Identifier
                ,OrganizationStructureFilter.Identifier
            };

            // AddRange appends, so any entries already in FilterData are kept ahead of these.
            FilterData.AddRange(DashboardHelper.CreateWidgetDataList(dashboardWidgetFilterKeyList));
        }
        /// <summary>
        /// Builds the chart query. The inner row source joins site_worklist with pps, modality,
        /// sps, orders and visit for rows scheduled between the two date binds. It drops rows whose
        /// status key appears under the DiscontinuedStatusKey configuration code and derives day,
        /// week, month and year labels plus the first technologist found for the pps row. The outer
        /// select cross-joins those rows with the generated week list h and sums 1 where
        /// week_scheduled equals group_week, so each row counts in at most one week bucket.
        /// </summary>
        protected override void CreateWidgetSQL()
        {

            // Arguments fill {0} and {1} (from, to) for the range, {2} (from) as the series start,
            // and {3}, {4} (from, to) for its length; repeated identifiers share one bind name.
            // Length is ceil((trunc(from,'D') - trunc(to,'D')) / -7) + 1: week starts 14 days
            // apart give ceil(-14 / -7) + 1 = 3 rows. Those rows hold from, from+7 and from+14,
            // each truncated to its week start. Both labels are 'DD-MON-YYYY' text, so they match
            // only while the masks agree. Literal braces added here would need doubling for
            // string.Format.
            mWidgetCompoundSQL.SelectAndFromCaluse = string.Format(
                    @" 
                                                            select m.group_week, (select description from modality_type oo where oo.modality_type_key = m.modality_type_key) name,  sum( case when week_scheduled=group_week then 1 else 0 end) performed_count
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
                                                                                connect by level <= ceil(  (trunc(:{3},'D')-trunc(:{4},'D'))      /-7) + 1       )) h)
                                                                   ) m"
                , FromDateFilter.Identifier
                , ToDateFilter.Identifier
                , FromDateFilter.Identifier
                , FromDateFilter.Identifier
                , ToDateFilter.Identifier
                );


            // Each entry pairs a filter identifier with a predicate on the outer m alias that
            // binds a list under that same identifier. The upper-case M resolves to the lower-case
            // alias because Oracle folds unquoted names. Here m is the set after the cross join
            // with the week list. Every tested column comes from the worklist rows, though, so a
            // predicate drops a row from all week buckets at once.
            mWidgetCompoundSQL.WhereConditions = new Dictionary<string, string>();
            mWidgetCompoundSQL.WhereConditions.Add(OrganizationStructureFilter.Identifier, string.Format(@"M.ORG_STRUCTURE_KEY IN(:{0})", OrganizationStructureFilter.Identifier));
            mWidgetCompoundSQL.WhereConditions.Add(OrderingOrganizationFilter.Identifier, string.Format(@"M.ORDERING_ORGANIZATION_KEY IN(:{0})", OrderingOrganizationFilter.Identifier));
            mWidgetCompoundSQL.WhereConditions.Add(PatientClassFilter.Identifier, string.Format(@"M.PATIENT_CLASS_KEY IN (:{0})", PatientClassFilter.Identifier));
            mWidgetCompoundSQL.WhereConditions.Add(ModalityTypeFilter.Identifier, string.Format(@"M.MODALITY_TYPE_KEY IN(:{0})", ModalityTypeFilter.Identifier));
            mWidgetCompoundSQL.WhereConditions.Add(ModalityFilter.Identifier, string.Format(@"M.MODALITY_KEY IN(:{0})", ModalityFilter.Identifier));
            // nvl maps a missing order priority to 0, so selecting 0 also keeps orders without a
            // priority; a null priority alone never satisfies IN.
            mWidgetCompoundSQL.WhereConditions.Add(OrderPriorityFilter.Identifier, string.Format(@"nvl(M.PRIORITY_KEY,0) IN(:{0})", OrderPriorityFilter.Identifier));
            
            // One point per week label per modality type. The scalar name subquery in the select
            // is valid because it depends only on m.modality_type_key, which is a grouping column.
            mWidgetCompoundSQL.GroupByClause = "group by m.group_week, m.MODALITY_TYPE_KEY";





            // The drill-down query has the same inner joins, date binds and discontinued-status
            // exclusion as the chart query. It returns only site_worklist_key and has no week list
            // or grouping, so it yields individual rows across the whole range that pass the
            // filters. It binds only {0} and {1} and carries no week restriction of its own.
            mWidgetCompoundSQL.DrillDownSelectAndFromClause = string.Format(
                    @"select site_worklist_key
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
                                                                                ) m"
                , FromDateFilter.Identifier
                , ToDateFilter.Identifier
                );


            // Same predicates as WhereConditions, but held in a separate dictionary and applied to
            // the drill-down's m alias, so editing one set does not change the other.
            mWidgetCompoundSQL.DrillDownWhereConditions = new Dictionary<string, string>();
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrganizationStructureFilter.Identifier, string.Format(@"M.ORG_STRUCTURE_KEY IN(:{0})", OrganizationStructureFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderingOrganizationFilter.Identifier, string.Format(@"M.ORDERING_ORGANIZATION_KEY IN(:{0})", OrderingOrganizationFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(PatientClassFilter.Identifier, string.Format(@"M.PATIENT_CLASS_KEY IN (:{0})", PatientClassFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(ModalityTypeFilter.Identifier, string.Format(@"M.MODALITY_TYPE_KEY IN(:{0})", ModalityTypeFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(ModalityFilter.Identifier, string.Format(@"M.MODALITY_KEY IN(:{0})", ModalityFilter.Identifier));
            // Same nvl mapping as the chart predicate, so a priority value of 0 selects the same
            // unprioritised rows in both queries.
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderPriorityFilter.Identifier, string.Format(@"nvl(M.PRIORITY_KEY,0) IN(:{0})", OrderPriorityFilter.Identifier));
        }
        #endregion Overridden Methods



        #region Overridden Properties



        public override string Description
        {
            get
            {
                return "Number of studies performed by modality type by week.";
            }
        }
        /// <summary>
        /// Dot-separated tree path; only the last segment separates it from the year widget's path.
        /// </summary>
        public override string LocationInTree
        {
            get
            {
                return "Widgets.Productivity.Number of Studies Performed.By Modality Type.By Week";
            }
        }
        /// <summary>
        /// Same text as the class name.
        /// </summary>
        public override string WidgetName
        {
            get
            {
                return "ProdNumberOfStudiesPerformedByModalityTypeByWeek";
            }
        }
        /// <summary>
        /// Names the modality type filter, the same dimension the chart groups by through
        /// m.MODALITY_TYPE_KEY.
        /// </summary>
        public override string GroupByRelevantFilter
        {
            get
            {
                return  ModalityTypeFilter.Identifier;
            }
        }
        #endregion Overridden Properties
        
    }

    /// <summary>
    /// Year-bucketed counterpart of the week widget. Its filters, predicates and drill-down query
    /// are the same, but the cross-joined series holds calendar years. Rows count where
    /// year_scheduled equals group_year, giving each modality type present a point per year, with 0
    /// for empty years.
    /// </summary>
    public class ProdNumberOfStudiesPerformedByModalityTypeByYear : LineDataChartBase
    {

        #region Constructor
        /// <summary>
        /// Adds nothing to the base constructor; setup lives in the overridden members below.
        /// </summary>
        public ProdNumberOfStudiesPerformedByModalityTypeByYear()
        {

        }
        #endregion Constructor

        #region Overridden Methods
        /// <summary>
        /// Offers the same filter list as the week widget, and each identifier except DateFilter
        /// has a predicate in both dictionaries below.
        /// </summary>
        protected override void CreateFilters()
        {
            List<string> dashboardWidgetFilterKeyList = new List<string>()
            {
                DateFilter.Identifier
                ,OrderingOrganizationFilter.Identifier
                ,PatientClassFilter.Identifier
                ,OrderPriorityFilter.Identifier
                ,ModalityTypeFilter.Identifier
                ,ModalityFilter.Identifier
                ,OrganizationStructureFilter.Identifier
            };

            // Appends to the inherited FilterData, leaving earlier entries in place.
            FilterData.AddRange(DashboardHelper.CreateWidgetDataList(dashboardWidgetFilterKeyList));
        }
        /// <summary>
        /// Fills mWidgetCompoundSQL like the week widget does. The only differences are that series
        /// h holds one row per calendar year and that the grouping uses group_year.
        /// </summary>
        protected override void CreateWidgetSQL()
        {

            // Arguments follow the week layout: {0} and {1} bound the range, {2} starts the
            // series, and {3} and {4} set its length. group_year is the from year plus rownum - 1,
            // a number, while year_scheduled is 'YYYY' text, so their equality depends on Oracle's
            // implicit conversion. Length is (fromYear - 1 - toYear) * -1 = toYear - fromYear + 1;
            // from year Y to year Y + 2 gives 3 rows: Y, Y + 1 and Y + 2. The length passes the
            // binds through to_date with 'DD/MM/YYYY', while the start applies to_char directly.
            mWidgetCompoundSQL.SelectAndFromCaluse = string.Format(
                   @" 
                                                            select m.group_year, (select description from modality_type oo where oo.modality_type_key = m.modality_type_key) name,  sum( case when year_scheduled=group_year then 1 else 0 end) performed_count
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
                                                                       ) m"
                                                                         , FromDateFilter.Identifier
                                                                            , ToDateFilter.Identifier
                                                                            , FromDateFilter.Identifier
                                                                            , FromDateFilter.Identifier
                                                                            , ToDateFilter.Identifier
                );


            // Same per-filter predicates as the week widget, here on m after the cross join with
            // the year list. Each one tests worklist-row columns, so a row is kept or dropped for
            // all years together.
            mWidgetCompoundSQL.WhereConditions = new Dictionary<string, string>();
            mWidgetCompoundSQL.WhereConditions.Add(OrganizationStructureFilter.Identifier, string.Format(@"M.ORG_STRUCTURE_KEY IN(:{0})", OrganizationStructureFilter.Identifier));
            mWidgetCompoundSQL.WhereConditions.Add(OrderingOrganizationFilter.Identifier, string.Format(@"M.ORDERING_ORGANIZATION_KEY IN(:{0})", OrderingOrganizationFilter.Identifier));
            mWidgetCompoundSQL.WhereConditions.Add(PatientClassFilter.Identifier, string.Format(@"M.PATIENT_CLASS_KEY IN (:{0})", PatientClassFilter.Identifier));
            mWidgetCompoundSQL.WhereConditions.Add(ModalityTypeFilter.Identifier, string.Format(@"M.MODALITY_TYPE_KEY IN(:{0})", ModalityTypeFilter.Identifier));
            mWidgetCompoundSQL.WhereConditions.Add(ModalityFilter.Identifier, string.Format(@"M.MODALITY_KEY IN(:{0})", ModalityFilter.Identifier));
            // nvl lets a priority value of 0 match orders that have no priority.
            mWidgetCompoundSQL.WhereConditions.Add(OrderPriorityFilter.Identifier, string.Format(@"nvl(M.PRIORITY_KEY,0) IN(:{0})", OrderPriorityFilter.Identifier));
            
            // One point per year per modality type. The name subquery stays valid because it
            // depends only on the grouped modality type key.
            mWidgetCompoundSQL.GroupByClause = "group by m.group_year, m.MODALITY_TYPE_KEY";



           

            // Same drill-down query as the week widget's. It returns worklist keys across the
            // whole date range, binds only {0} and {1}, and has no year restriction of its own.
            mWidgetCompoundSQL.DrillDownSelectAndFromClause = string.Format(
                   @"select site_worklist_key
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
                                                                                ) m"
                , FromDateFilter.Identifier
                , ToDateFilter.Identifier
                );


            // A separate copy of the chart predicates for the drill-down, so each of the two
            // dictionaries has to be edited on its own.
            mWidgetCompoundSQL.DrillDownWhereConditions = new Dictionary<string, string>();
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrganizationStructureFilter.Identifier, string.Format(@"M.ORG_STRUCTURE_KEY IN(:{0})", OrganizationStructureFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderingOrganizationFilter.Identifier, string.Format(@"M.ORDERING_ORGANIZATION_KEY IN(:{0})", OrderingOrganizationFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(PatientClassFilter.Identifier, string.Format(@"M.PATIENT_CLASS_KEY IN (:{0})", PatientClassFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(ModalityTypeFilter.Identifier, string.Format(@"M.MODALITY_TYPE_KEY IN(:{0})", ModalityTypeFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(ModalityFilter.Identifier, string.Format(@"M.MODALITY_KEY IN(:{0})", ModalityFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderPriorityFilter.Identifier, string.Format(@"nvl(M.PRIORITY_KEY,0) IN(:{0})", OrderPriorityFilter.Identifier));

        }
        #endregion Overridden Methods



        #region Overridden Properties



        public override string Description
        {
            get
            {
                return "Number of studies performed by modality type by year.";
            }
        }
        /// <summary>
        /// Tree path that differs from the week widget's path only in its final segment.
        /// </summary>
        public override string LocationInTree
        {
            get
            {
                return "Widgets.Productivity.Number of Studies Performed.By Modality Type.By Year";
            }
        }
        /// <summary>
        /// Same text as the class name.
        /// </summary>
        public override string WidgetName
        {
            get
            {
                return "ProdNumberOfStudiesPerformedByModalityTypeByYear";
            }
        }
        /// <summary>
        /// Names the modality type filter, matching the grouping on m.MODALITY_TYPE_KEY.
        /// </summary>
        public override string GroupByRelevantFilter
        {
            get
            {
                return ModalityTypeFilter.Identifier;
            }
        }
        #endregion Overridden Properties
        
    }
}
