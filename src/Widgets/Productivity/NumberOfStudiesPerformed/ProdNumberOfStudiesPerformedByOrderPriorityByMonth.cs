/*
 * Two line-chart widgets count performed studies in a From–To date range per order priority: one
 * puts each study into a calendar month bucket, the other into a week bucket. Each widget supplies
 * fixed display text, registers seven filter names and, in CreateWidgetSQL, fills
 * mWidgetCompoundSQL with an aggregate query, per-filter where fragments keyed by filter
 * identifier, a group-by clause, and a drill-down query with its own fragments. The aggregate
 * cross joins the filtered studies with a generated list of period labels so that empty periods
 * still yield a zero count. Both widgets share the same joins, status exclusion, filter fragments
 * and drill-down text; they differ only in how labels are built and which column is compared and
 * grouped.
 */
using Velneto.RISr2.r2Dashboard.BaseWidgets;
using Velneto.RISr2.r2Dashboard.Filters;
using Velneto.RISr2.Lib.Dashboard;
using System.Collections.Generic;
using System.Linq;

namespace Velneto.RISr2.r2Dashboard.Widgets.Productivity.NumberOfStudiesPerformed
{
    /// <summary>
    /// Monthly widget: its aggregate yields one row per 'MON-YYYY' label and priority key, with the
    /// priority's description in name and the number of performed studies in performed_count.
    /// </summary>
    public class ProdNumberOfStudiesPerformedByOrderPriorityByMonth : LineDataChartBase
    {
        /// <summary>
        /// Empty body; the widget keeps no state of its own, and all of its setup is in the
        /// overrides below.
        /// </summary>
        public ProdNumberOfStudiesPerformedByOrderPriorityByMonth()
        {

        }        

        /// <summary>
        /// Fixed display text; the weekly widget uses the same wording with week in place of month.
        /// </summary>
        public override string Description
        {
            get { return "Number of studies performed by order priority by month."; }
        }

        /// <summary>
        /// Dot-separated path whose segments may contain spaces; it matches the weekly widget's
        /// path in every segment except the last, By Month against By Week.
        /// </summary>
        public override string LocationInTree
        {
            get { return "Widgets.Productivity.Number of Studies Performed.By Order Priority.By Month"; }
        }

        protected override void CreateFilters()
        {
            // Seven names: the six Identifier constants are the same keys used in WhereConditions
            // and DrillDownWhereConditions below, so each of those filters has a matching
            // fragment. DateFilter is a literal, and the queries bind FromDateFilter and
            // ToDateFilter rather than a DateFilter name.
            List<string> filterNames = new List<string> { "DateFilter", OrderingOrganizationFilter.Identifier, PatientClassFilter.Identifier, OrderPriorityFilter.Identifier, ModalityTypeFilter.Identifier, ModalityFilter.Identifier, OrganizationStructureFilter.Identifier };

            // DashboardHelper turns the names into widget data entries, which are added to
            // FilterData.
            FilterData.AddRange(DashboardHelper.CreateWidgetDataList(filterNames));
        }

        /// <summary>
        /// Returns the class name exactly; the weekly widget returns its own class name, so the two
        /// names stay distinct.
        /// </summary>
        public override string WidgetName
        {
            get { return "ProdNumberOfStudiesPerformedByOrderPriorityByMonth"; }
        }

        /// <summary>
        /// Assigns five parts of mWidgetCompoundSQL, in this order: aggregate select, where
        /// fragments, group-by, drill-down select, drill-down fragments. The inner rows come from
        /// site_worklist joined to orders, visit, sps, modality and the pps table, with any status
        /// listed under the DiscontinuedStatusKey configuration code left out. Month labels are
        /// From plus n-1 months formatted 'MON-YYYY'. For example, From 31-JAN gives add_months
        /// results on the last day of later months, but only the month part reaches the label.
        /// Because both months_between arguments are month starts, the result is a whole number and
        /// ceil leaves it unchanged. If To lies before From, between selects no studies, so the
        /// cross join and the result are empty.
        /// </summary>
        protected override void CreateWidgetSQL()
        {
            // The inner rows are cross joined with a generated list of month labels. Each study is
            // then counted only where its month_scheduled equals group_month, so every month in
            // the range yields a row per priority, with count 0 when nothing was performed. Bind
            // order for the format slots is {0} From, {1} To, {2} From, {3} From, {4} To. The
            // month list needs From in months_between's first slot so that the division by -1
            // makes the count positive. Both dates are truncated to their month start and 1 is
            // added. For example, with From 01-JAN and To 31-MAR, months_between of the month
            // starts gives -2; divided by -1 that is 2, and adding 1 gives 3, so
            // the labels are JAN, FEB and MAR. The [##...##] tokens have no braces, so
            // string.Format leaves them in the text unchanged. The technologist subquery takes the
            // first matching row via rownum = 1, so it never returns more than one value per pps.
            mWidgetCompoundSQL.SelectAndFromCaluse = string.Format(@" 
                                                            select m.group_month, (select description from order_priority oo where oo.PRIORITY_KEY = m.PRIORITY_KEY) name, sum( case when month_scheduled=group_month then 1 else 0 end) performed_count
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

            // New dictionary keyed by filter identifier. Each value is an IN fragment whose bind
            // name equals its key, so a filter's selected values bind under that same name. The
            // uppercase alias M matches the query's lowercase m because Oracle folds unquoted
            // names to uppercase. The fragments test columns of m, and every study appears once
            // for each label, so a fragment drops a study from every month's count at once.
            mWidgetCompoundSQL.WhereConditions = new Dictionary<string, string>();
            mWidgetCompoundSQL.WhereConditions.Add(OrganizationStructureFilter.Identifier, string.Format("M.ORG_STRUCTURE_KEY IN(:{0})", OrganizationStructureFilter.Identifier));
            mWidgetCompoundSQL.WhereConditions.Add(OrderingOrganizationFilter.Identifier, string.Format("M.ORDERING_ORGANIZATION_KEY IN(:{0})", OrderingOrganizationFilter.Identifier));
            mWidgetCompoundSQL.WhereConditions.Add(PatientClassFilter.Identifier, string.Format("M.PATIENT_CLASS_KEY IN (:{0})", PatientClassFilter.Identifier));
            mWidgetCompoundSQL.WhereConditions.Add(ModalityTypeFilter.Identifier, string.Format("M.MODALITY_TYPE_KEY IN(:{0})", ModalityTypeFilter.Identifier));
            mWidgetCompoundSQL.WhereConditions.Add(ModalityFilter.Identifier, string.Format("M.MODALITY_KEY IN(:{0})", ModalityFilter.Identifier));
            // nvl turns a missing priority into 0, so a selection that includes 0 keeps orders
            // with no priority; a plain IN never matches a null key.
            mWidgetCompoundSQL.WhereConditions.Add(OrderPriorityFilter.Identifier, string.Format("nvl(M.PRIORITY_KEY,0) IN(:{0})", OrderPriorityFilter.Identifier));


            // Groups on the raw PRIORITY_KEY, not the nvl value, so orders with no priority form
            // their own group whose name subquery returns null. The zero rows for a priority come
            // from that priority's own studies paired with the labels. For example, if a priority
            // has two studies in March and none in January or February, it still gets JAN and FEB
            // rows with count 0. A priority with no study in the filtered range gets no rows at
            // all.
            mWidgetCompoundSQL.GroupByClause = "group by m.group_month, m.PRIORITY_KEY";

            // Drill-down query: same joins, date range and discontinued-status exclusion as the
            // aggregate, but it also selects s.site_worklist_key. It has no label cross join and
            // no grouping, and returns that key once for each matching study. Only two format
            // slots are used, {0} From and {1} To, filled with FromDateFilter and ToDateFilter. It
            // has no month column, so nothing in this text narrows the list to a single month.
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

            // Same keys and fragments as WhereConditions; keep the two dictionaries in step so the
            // drill-down list applies the same filtering as the counted rows.
            mWidgetCompoundSQL.DrillDownWhereConditions = new Dictionary<string, string>();
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrganizationStructureFilter.Identifier, string.Format("M.ORG_STRUCTURE_KEY IN(:{0})", OrganizationStructureFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderingOrganizationFilter.Identifier, string.Format("M.ORDERING_ORGANIZATION_KEY IN(:{0})", OrderingOrganizationFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(PatientClassFilter.Identifier, string.Format("M.PATIENT_CLASS_KEY IN (:{0})", PatientClassFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(ModalityTypeFilter.Identifier, string.Format("M.MODALITY_TYPE_KEY IN(:{0})", ModalityTypeFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(ModalityFilter.Identifier, string.Format("M.MODALITY_KEY IN(:{0})", ModalityFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderPriorityFilter.Identifier, string.Format("nvl(M.PRIORITY_KEY,0) IN(:{0})", OrderPriorityFilter.Identifier));

        }

        /// <summary>
        /// Returns the order priority filter, whose values are the same keys that group by
        /// PRIORITY_KEY turns into separate series.
        /// </summary>
        public override string GroupByRelevantFilter 
        {
            get
            {
                return OrderPriorityFilter.Identifier;
            }
        }

    }

    /// <summary>
    /// Weekly widget: same filters, joins, fragments and drill-down query as the monthly one. Only
    /// the label list, the compared column week_scheduled and the group-by column differ. Its
    /// labels are full week-start dates in 'DD-MON-YYYY' rather than 'MON-YYYY'.
    /// </summary>
    public class ProdNumberOfStudiesPerformedByOrderPriorityByWeek : LineDataChartBase
    {
        /// <summary>
        /// Empty body, as in the monthly widget; all setup is in the overrides.
        /// </summary>
        public ProdNumberOfStudiesPerformedByOrderPriorityByWeek()
        {

        }
        /// <summary>
        /// Fixed display text, parallel to the monthly widget's.
        /// </summary>
        public override string Description
        {
            get { return "Number of studies performed by order priority by week."; }
        }

        /// <summary>
        /// Differs from the monthly path only in its last segment.
        /// </summary>
        public override string LocationInTree
        {
            get { return "Widgets.Productivity.Number of Studies Performed.By Order Priority.By Week"; }
        }

        /// <summary>
        /// Same seven filter names as the monthly widget, so both widgets take the same filter
        /// selections.
        /// </summary>
        protected override void CreateFilters()
        {
            List<string> filterNames = new List<string> { "DateFilter", OrderingOrganizationFilter.Identifier, PatientClassFilter.Identifier, OrderPriorityFilter.Identifier, ModalityTypeFilter.Identifier, ModalityFilter.Identifier, OrganizationStructureFilter.Identifier };

            FilterData.AddRange(DashboardHelper.CreateWidgetDataList(filterNames));
        }

        /// <summary>
        /// The class name exactly, distinct from the monthly widget's.
        /// </summary>
        public override string WidgetName
        {
            get { return "ProdNumberOfStudiesPerformedByOrderPriorityByWeek"; }
        }

        /// <summary>
        /// In Oracle the week start from trunc(date,'D') depends on the session's territory
        /// setting; labels and week_scheduled are both computed in the same session, so they stay
        /// aligned. Example with From in mid-week: From a Wednesday and To the Wednesday two weeks
        /// later truncate to week starts 14 days apart; -14 divided by -7 is 2, plus 1 gives 3
        /// labels. The first label is the start of From's week, so that bucket only counts studies
        /// from From onward, because between removes the earlier days.
        /// </summary>
        protected override void CreateWidgetSQL()
        {
            // The studies are cross joined with week labels, and rows are counted where
            // week_scheduled equals group_week. Both sides use trunc(...,'D') with 'DD-MON-YYYY',
            // so the labels compare equal only when formatted the same way. The number of labels
            // is ceil((trunc(From,'D') - trunc(To,'D')) / -7) + 1. For example, with From 01-JAN
            // and To 29-JAN both on a week start, the difference is -28; divided by -7 that is 4,
            // plus 1 gives 5 labels. Each label is From plus
            // 7*(n-1) days, truncated to its week start. Bind order is {0} From, {1} To, {2} From,
            // {3} From, {4} To.
            mWidgetCompoundSQL.SelectAndFromCaluse = string.Format(@" 
                                                            select m.group_week, (select description from order_priority oo where oo.PRIORITY_KEY = m.PRIORITY_KEY) name, sum( case when week_scheduled=group_week then 1 else 0 end) performed_count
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
                                                                   ) m", "FromDateFilter", "ToDateFilter", "FromDateFilter", "FromDateFilter", "ToDateFilter");

            // Same six fragments and bind names as the monthly widget. A fragment removes a study
            // from every week's count at once.
            mWidgetCompoundSQL.WhereConditions = new Dictionary<string, string>();
            mWidgetCompoundSQL.WhereConditions.Add(OrganizationStructureFilter.Identifier, string.Format("M.ORG_STRUCTURE_KEY IN(:{0})", OrganizationStructureFilter.Identifier));
            mWidgetCompoundSQL.WhereConditions.Add(OrderingOrganizationFilter.Identifier, string.Format("M.ORDERING_ORGANIZATION_KEY IN(:{0})", OrderingOrganizationFilter.Identifier));
            mWidgetCompoundSQL.WhereConditions.Add(PatientClassFilter.Identifier, string.Format("M.PATIENT_CLASS_KEY IN (:{0})", PatientClassFilter.Identifier));
            mWidgetCompoundSQL.WhereConditions.Add(ModalityTypeFilter.Identifier, string.Format("M.MODALITY_TYPE_KEY IN(:{0})", ModalityTypeFilter.Identifier));
            mWidgetCompoundSQL.WhereConditions.Add(ModalityFilter.Identifier, string.Format("M.MODALITY_KEY IN(:{0})", ModalityFilter.Identifier));
            // nvl maps a missing priority to 0 here too, so a filter value of 0 keeps orders with
            // no priority.
            mWidgetCompoundSQL.WhereConditions.Add(OrderPriorityFilter.Identifier, string.Format("nvl(M.PRIORITY_KEY,0) IN(:{0})", OrderPriorityFilter.Identifier));

            // Groups on the 'DD-MON-YYYY' week label and the raw priority key. As in the monthly
            // widget, a priority gets zero-count weeks only if it has at least one study in the
            // range, and a null priority forms its own group.
            mWidgetCompoundSQL.GroupByClause = "group by m.group_week, m.PRIORITY_KEY";

            // Same text as the monthly drill-down query: one site_worklist_key for each matching
            // study across the whole From–To range, with no week column.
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

            // Keep these fragments in step with WhereConditions above so the drill-down list
            // matches the counted rows.
            mWidgetCompoundSQL.DrillDownWhereConditions = new Dictionary<string, string>();
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrganizationStructureFilter.Identifier, string.Format("M.ORG_STRUCTURE_KEY IN(:{0})", OrganizationStructureFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderingOrganizationFilter.Identifier, string.Format("M.ORDERING_ORGANIZATION_KEY IN(:{0})", OrderingOrganizationFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(PatientClassFilter.Identifier, string.Format("M.PATIENT_CLASS_KEY IN (:{0})", PatientClassFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(ModalityTypeFilter.Identifier, string.Format("M.MODALITY_TYPE_KEY IN(:{0})", ModalityTypeFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(ModalityFilter.Identifier, string.Format("M.MODALITY_KEY IN(:{0})", ModalityFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderPriorityFilter.Identifier, string.Format("nvl(M.PRIORITY_KEY,0) IN(:{0})", OrderPriorityFilter.Identifier));
        }

        /// <summary>
        /// Returns the order priority filter, matching the per-priority series of this widget.
        /// </summary>
        public override string GroupByRelevantFilter 
        {
            get
            {
                return OrderPriorityFilter.Identifier;
            }
        }
    }

}
