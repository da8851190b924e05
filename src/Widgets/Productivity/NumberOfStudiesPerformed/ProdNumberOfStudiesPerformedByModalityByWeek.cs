/*
 * Builds an Oracle query that counts, for each modality description and each calendar week in the
 * chosen date range, the worklist entries scheduled in that week, leaving out entries whose status
 * key is configured under 'DiscontinuedStatusKey', so a line chart can show them. CreateFilters
 * registers the filters the widget offers. CreateWidgetSQL fills the inherited mWidgetCompoundSQL
 * with a select-and-from text, where fragments keyed by the same filter identifiers, a group-by,
 * and a drill-down query that returns site_worklist_key values. A generated list of week starts is
 * cross joined to the entries, so a week without studies still shows zero for any modality that
 * has studies elsewhere in the range.
 */
using System.Linq;
using Velneto.RISr2.Lib.Dashboard;
using Velneto.RISr2.r2Dashboard.Filters;
using Velneto.RISr2.r2Dashboard.BaseWidgets;
using System.Collections.Generic;

namespace Velneto.RISr2.r2Dashboard.Widgets.Productivity.NumberOfStudiesPerformed
{
    /// <summary>
    /// Line-chart widget whose series are modality descriptions and whose points are week-start
    /// labels in 'DD-MON-YYYY' form.
    /// </summary>
    public class ProdNumberOfStudiesPerformedByModalityByWeek : LineDataChartBase
    {
        /// <summary>
        /// Empty constructor: the filters and the SQL are set up in the overrides below, not here.
        /// </summary>
        public ProdNumberOfStudiesPerformedByModalityByWeek()
        {
        }

        /// <summary>
        /// Every identifier listed here except "DateFilter" has a where fragment under the same key
        /// in CreateWidgetSQL. The date range is written straight into the query text instead, as
        /// the :FromDateFilter and :ToDateFilter binds.
        /// </summary>
        protected override void CreateFilters()
        {
            // The date filter is named by a string literal, while the others come from their
            // Identifier constants.
            List<string> neededFilters = new List<string>() {
                            "DateFilter",
                            OrderingOrganizationFilter.Identifier,
                            PatientClassFilter.Identifier,
                            OrderPriorityFilter.Identifier,
                            ModalityTypeFilter.Identifier,
                            ModalityFilter.Identifier,
                            OrganizationStructureFilter.Identifier };
            // Turns the identifier list into widget-data entries through
            // DashboardHelper.CreateWidgetDataList and adds them to the inherited FilterData.
            FilterData.AddRange(DashboardHelper.CreateWidgetDataList(neededFilters));
        }

        /// <summary>
        /// The inner query gives one row per entry scheduled between the two date binds, with its
        /// week start as week_scheduled. It is cross joined, with no join condition, to h, a list
        /// of week starts made by connect by level. Each entry row pairs with every generated week,
        /// and the sum counts only the pairs whose labels match. Week starts 14 days apart give
        /// ceil(-14/-7)+1 = 3 weeks. trunc with 'D' takes the week start from the session's
        /// territory setting. A modality with no entries in the range gets no rows and so no
        /// series.
        /// </summary>
        protected override void CreateWidgetSQL()
        {
            // The format arguments fill bind names in order: {0} and {1} bound the scheduled date,
            // {2} anchors the first generated week, and the weeks of {3} to {4} size the series.
            // Reordering the argument list changes which filter value lands in each slot.
            mWidgetCompoundSQL.SelectAndFromCaluse = string.Format(" \r\n                                                            select m.group_week, m.descr name,  sum( case when week_scheduled=group_week then 1 else 0 end) performed_count\r\n                                                                from (\r\n                                                                select *\r\n                                                                   from \r\n                                                                 (select [##ColumnPlaceHolder##] s.org_structure_key, o.ordering_organization_key, v.patient_class_key, mo.modality_type_key, mo.modality_key, mo.description descr, o.priority_key, s.status_key, s.status, pps.pps_key, pps.status_key pps_status_key,\r\n                                                                         s.scheduled_date,\r\n                                                                       (select resource_id_key\r\n                                                                          from pps_person_reference ppr\r\n                                                                         where ppr.pps_key = pps.pps_key\r\n                                                                           and ppr.person_reference_type_key in\r\n                                                                               (select person_reference_type_key\r\n                                                                                  from person_reference_type\r\n                                                                                 where resource_role_key in\r\n                                                                                       (select value\r\n                                                                                          from configuration\r\n                                                                                         where code = 'TechnologistRoleKey'))\r\n                                                                           and rownum = 1) technologist,\r\n                                                                       to_char(s.scheduled_date, 'DD-MON-YYYY') day_scheduled,\r\n                                                                       to_char(trunc(s.scheduled_date,'D'), 'DD-MON-YYYY') week_scheduled,\r\n                                                                       to_char(s.scheduled_date, 'MON-YYYY') month_scheduled,\r\n                                                                       to_char(s.scheduled_date, 'YYYY') year_scheduled\r\n                                                                  from [##TablePlaceHolder##] pps,\r\n                                                                       modality mo,\r\n                                                                       sps,\r\n                                                                       orders o,\r\n                                                                       visit v,\r\n                                                                       site_worklist s\r\n                                                                 where [##RelationPlaceHolder##] o.order_key = s.order_key\r\n                                                                   and v.visit_key = s.visit_key\r\n                                                                   and sps.sps_id = s.sps_id\r\n                                                                   and pps.pps_key = s.pps_key\r\n                                                                   and pps.modality_key = mo.modality_key\r\n                                                                   and s.scheduled_date between \r\n                                                                        :{0} AND\r\n                                                                        :{1}\r\n                                                                   and s.status_key not in\r\n                                                                       (select value\r\n                                                                          from configuration t\r\n                                                                         where code in ('DiscontinuedStatusKey'))         \r\n                                                                ),\r\n                                                                ((select to_char( trunc( (:{2} + (rownum-1)*7),'D')  ,'DD-MON-YYYY') group_week\r\n                                                                          from (select * \r\n                                                                                  from dual\r\n                                                                                connect by level <= ceil(  (trunc(:{3},'D')-trunc(:{4},'D'))      /-7) + 1 )) h)\r\n                                                                   ) m", "FromDateFilter", "ToDateFilter", "FromDateFilter", "FromDateFilter", "ToDateFilter");

            // A new dictionary replaces any earlier one. Each key is a filter identifier from
            // CreateFilters, and each value is an SQL fragment whose bind has that same name.
            mWidgetCompoundSQL.WhereConditions = new Dictionary<string, string>();
            // Each fragment tests columns of the outer alias m, which carries the inner query's
            // columns through select *. The conditions therefore act on the entry-and-week pairs.
            mWidgetCompoundSQL.WhereConditions.Add(OrganizationStructureFilter.Identifier, string.Format("M.ORG_STRUCTURE_KEY IN(:{0})", OrganizationStructureFilter.Identifier));
            mWidgetCompoundSQL.WhereConditions.Add(OrderingOrganizationFilter.Identifier, string.Format("M.ORDERING_ORGANIZATION_KEY IN(:{0})", OrderingOrganizationFilter.Identifier));
            // IN (:id) takes the filter's list of selected values. The space before the
            // parenthesis makes no difference to SQL.
            mWidgetCompoundSQL.WhereConditions.Add(PatientClassFilter.Identifier, string.Format("M.PATIENT_CLASS_KEY IN (:{0})", PatientClassFilter.Identifier));
            mWidgetCompoundSQL.WhereConditions.Add(ModalityTypeFilter.Identifier, string.Format("M.MODALITY_TYPE_KEY IN(:{0})", ModalityTypeFilter.Identifier));
            mWidgetCompoundSQL.WhereConditions.Add(ModalityFilter.Identifier, string.Format("M.MODALITY_KEY IN(:{0})", ModalityFilter.Identifier));
            // nvl turns a null priority into 0, so orders with no priority match only when 0 is
            // among the selected priority values.
            mWidgetCompoundSQL.WhereConditions.Add(OrderPriorityFilter.Identifier, string.Format("nvl(M.PRIORITY_KEY,0) IN(:{0})", OrderPriorityFilter.Identifier));


            // Grouping is by week label and modality description, not modality key, so two
            // modalities that share a description merge into one series.
            mWidgetCompoundSQL.GroupByClause = "group by m.group_week, m.descr";
            // The drill-down query uses the same inner rows but has no week list and returns
            // site_worklist_key. Only {0} and {1} are filled, with the from and to date binds. The
            // [##...##] tokens stay literal. The column token sits before s.site_worklist_key, so
            // whatever replaces it must end in a comma or be empty. The relation token comes
            // before the first join test, so its text must end in "and" or be empty. The table
            // token is aliased pps and joined on pps_key and modality_key. The technologist
            // subquery keeps rownum = 1 so it returns at most one row.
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
                                                                                ) m", "FromDateFilter", "ToDateFilter");

            // Repeats the chart fragments under the same keys, so the drill-down rows obey the
            // same filter choices as the chart counts.
            mWidgetCompoundSQL.DrillDownWhereConditions = new Dictionary<string, string>();
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrganizationStructureFilter.Identifier, string.Format("M.ORG_STRUCTURE_KEY IN(:{0})", OrganizationStructureFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderingOrganizationFilter.Identifier, string.Format("M.ORDERING_ORGANIZATION_KEY IN(:{0})", OrderingOrganizationFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(PatientClassFilter.Identifier, string.Format("M.PATIENT_CLASS_KEY IN (:{0})", PatientClassFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(ModalityTypeFilter.Identifier, string.Format("M.MODALITY_TYPE_KEY IN(:{0})", ModalityTypeFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(ModalityFilter.Identifier, string.Format("M.MODALITY_KEY IN(:{0})", ModalityFilter.Identifier));
            // Uses the same null-priority-to-0 mapping as the chart condition.
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderPriorityFilter.Identifier, string.Format("nvl(M.PRIORITY_KEY,0) IN(:{0})", OrderPriorityFilter.Identifier));
        }

        /// <summary>
        /// Human-readable description of the widget.
        /// </summary>
        public override string Description
        {
            get { return "Number of studies performed by modality by week."; }
        }

        public override string LocationInTree
        {
            // Dot-separated path. The spaces inside each segment are part of the names.
            get { return "Widgets.Productivity.Number of Studies Performed.By Modality.By Week"; }
        }

        public override string WidgetName
        {
            // Same as the class name.
            get { return "ProdNumberOfStudiesPerformedByModalityByWeek"; }
        }

        /// <summary>
        /// Names the modality filter as the one tied to the grouping, which fits the per-modality
        /// series.
        /// </summary>
        public override string GroupByRelevantFilter => ModalityFilter.Identifier;
    }
}
