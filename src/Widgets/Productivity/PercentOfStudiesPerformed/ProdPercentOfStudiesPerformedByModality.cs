/*
 * Builds a pie-chart widget that shows each modality's share of procedure steps whose worklist
 * rows are scheduled within a date range and are not in the configured discontinued status. The
 * constructor gives PieChartBase the label and value column names. CreateFilters registers the
 * offered filters. CreateWidgetSQL loads mWidgetCompoundSQL with a grouped chart query, the WHERE
 * predicates keyed by filter identifier, and a drill-down query over the same inner row set that
 * lists worklist keys. The inner set matches the body part widget's exactly; only the label source
 * and the grouping differ.
 */
namespace Velneto.RISr2.r2Dashboard.Widgets.Productivity.PercentOfStudiesPerformed
{
    using System.Collections.Generic;

    using Velneto.RISr2.r2Dashboard.BaseWidgets;
    using Velneto.RISr2.r2Dashboard.Filters;

    /// <summary>
    /// Percent Of Studies Performed By Modality Widget object.
    /// </summary>
    public class ProdPercentOfStudiesPerformedByModality : PieChartBase
    {
        /// <summary>
        /// Display Member String Value.
        /// </summary>
        private static string DisplayMember = "description";

        /// <summary>
        /// Value Member String Value.
        /// </summary>
        private static string ValueMember = "performed Percent";

        /// <summary>
        /// Initializes a new instance of the ProdPercentOfStudiesPerformedByModality class.
        /// </summary>
        public ProdPercentOfStudiesPerformedByModality()
            : base(DisplayMember, ValueMember)
        {
        }

        /// <summary>
        /// Gets the unique description of the widget.
        /// </summary>
        public override string Description
        {
            get
            {
                return "Percentage of studies performed by modality";
            }
        }

        /// <summary>
        /// Gets the widget's location in the predefined folder structure of widgets.
        /// </summary>
        /// <remarks>Value is used to create sub-nodes that break up widgets into related areas when selecting them from a chooser.</remarks>
        public override string LocationInTree
        {
            get
            {
                // Uses the same Percentage of studies performed branch as the body part widget,
                // with a final segment of its own.
                return "Widgets.Productivity.Percentage of studies performed.By Modality";
            }
        }

        /// <summary>
        /// Gets the name of the widget.
        /// </summary>
        public override string WidgetName
        {
            get
            {
                return "ProdPercentOfStudiesPerformedByModality";
            }
        }
        
        /// <summary>
        /// used for saving user selections (to user-config.xml) on favorite dialog
        /// </summary>
        public override string GroupByRelevantFilter { get => ModalityFilter.Identifier; }

        /// <summary>
        /// Create the filters associated with the widget.
        /// </summary>
        protected override void CreateFilters()
        {
            // Offers the same filter set as its siblings. ModalityFilter is also the grouping key
            // that GroupByRelevantFilter returns.
            var filterList = new List<string>()
            {
                "DateFilter",
                PatientClassFilter.Identifier,
                OrderPriorityFilter.Identifier,
                BodyPartFilter.Identifier,
                ModalityTypeFilter.Identifier,
                ModalityFilter.Identifier,
                OrganizationStructureFilter.Identifier
            };

            // Appends the built entries to FilterData instead of replacing what is already there.
            this.FilterData.AddRange(DashboardHelper.CreateWidgetDataList(filterList));
        }

        /// <summary>
        /// Create the SQL associated with the widget.
        /// </summary>
        protected override void CreateWidgetSQL()
        {
            // The label is the modality description read straight from m, not through a lookup
            // subquery. The value is each modality's share of distinct procedure steps: counts 6,
            // 3 and 1 give 60.0, 30.0 and 10.0, while counts 1, 1 and 1 give 33.3 each, so the
            // rounded slices can total 99.9. m links each step to its modality through
            // pps.modality_key. It keeps worklist rows scheduled between both date bounds,
            // inclusive, whose status_key is not among the configuration values coded
            // DiscontinuedStatusKey.
            mWidgetCompoundSQL.SelectAndFromCaluse = @"SELECT
                                                            m.descr Description,  round( (ratio_to_report( count( distinct pps_key ) ) over () )*100 ,1) ""Performed Percent""" +
                        $@"from (select [##ColumnPlaceHolder##] s.org_structure_key, o.ordering_organization_key, v.patient_class_key, mo.modality_type_key, mo.modality_key, mo.description descr, o.priority_key, sps.body_part_key, s.status, 
                                                               pps.pps_key, pps.status_key pps_status_key,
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
                                                                   and rownum = 1) technologist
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
                                                            :{FromDateFilter.Identifier} AND
                                                            :{ToDateFilter.Identifier}
                                                           and s.status_key not in
                                                               (select value
                                                                  from configuration t
                                                                 where code in ('DiscontinuedStatusKey'))
                                                        ) m";

            // A fresh dictionary is assigned on each call, with one predicate per filter
            // identifier, each bound through a parameter of the same name. Add throws if a key
            // repeats.
            mWidgetCompoundSQL.WhereConditions = new Dictionary<string, string>();
            mWidgetCompoundSQL.WhereConditions.Add(OrganizationStructureFilter.Identifier, $@"M.ORG_STRUCTURE_KEY IN (:{OrganizationStructureFilter.Identifier})");
            mWidgetCompoundSQL.WhereConditions.Add(PatientClassFilter.Identifier, $@"M.PATIENT_CLASS_KEY IN (:{PatientClassFilter.Identifier})");
            // Modality type narrows rows by the type on each modality but leaves the grouping
            // alone, so the slices stay per modality.
            mWidgetCompoundSQL.WhereConditions.Add(ModalityTypeFilter.Identifier, $@"M.MODALITY_TYPE_KEY IN(:{ModalityTypeFilter.Identifier})");
            // Choosing modalities narrows the grouping column itself. Only the chosen modalities
            // remain as slices, and their shares are taken of the narrowed total.
            mWidgetCompoundSQL.WhereConditions.Add(ModalityFilter.Identifier, $@"M.MODALITY_KEY IN (:{ModalityFilter.Identifier})");
            mWidgetCompoundSQL.WhereConditions.Add(BodyPartFilter.Identifier, $@"nvl(M.body_part_key,0) IN (:{BodyPartFilter.Identifier})");
            // nvl maps a missing priority to 0, so such orders pass only when 0 is among the
            // selected priority keys.
            mWidgetCompoundSQL.WhereConditions.Add(OrderPriorityFilter.Identifier, $@"nvl(M.PRIORITY_KEY,0) IN(:{OrderPriorityFilter.Identifier})");

            // m.descr must appear in the GROUP BY because the select list uses it directly.
            // Grouping on modality_key as well keeps two modalities that share a description as
            // separate slices with the same label.
            mWidgetCompoundSQL.GroupByClause = $@"GROUP BY M.MODALITY_KEY, m.descr";

            // Lists site_worklist_key for each row of the same inner set, ungrouped, so one step
            // reached through several worklist rows yields several keys. The [##...##] tokens
            // still need replacing, and the relation token's replacement must be empty or end in a
            // connector, because o.order_key follows it directly.
            mWidgetCompoundSQL.DrillDownSelectAndFromClause = $@"select site_worklist_key
                                                                    from (select [##ColumnPlaceHolder##] s.site_worklist_key,
                                                                                s.org_structure_key, o.ordering_organization_key, v.patient_class_key, mo.modality_type_key, mo.modality_key, mo.description descr, o.priority_key, sps.body_part_key, s.status, 
                                                                                pps.pps_key, pps.status_key pps_status_key,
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
                                                                                    and rownum = 1) technologist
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
                                                                                :{FromDateFilter.Identifier} AND
                                                                                :{ToDateFilter.Identifier}
                                                                            and s.status_key not in
                                                                                (select value
                                                                                    from configuration t
                                                                                    where code in ('DiscontinuedStatusKey'))
                                                                        ) m";

            // Repeats the chart predicates key for key, so the drill-down list is narrowed by
            // exactly the same filter choices as the slices. A change to either map needs the same
            // change in the other.
            mWidgetCompoundSQL.DrillDownWhereConditions = new Dictionary<string, string>();
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrganizationStructureFilter.Identifier, $@"M.ORG_STRUCTURE_KEY IN (:{OrganizationStructureFilter.Identifier})");
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(PatientClassFilter.Identifier, $@"M.PATIENT_CLASS_KEY IN (:{PatientClassFilter.Identifier})");
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(ModalityTypeFilter.Identifier, $@"M.MODALITY_TYPE_KEY IN(:{ModalityTypeFilter.Identifier})");
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(ModalityFilter.Identifier, $@"M.MODALITY_KEY IN (:{ModalityFilter.Identifier})");
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(BodyPartFilter.Identifier, $@"nvl(M.body_part_key,0) IN (:{BodyPartFilter.Identifier})");
            // Orders with no priority reach the drill-down list only when 0 is among the selected
            // priority keys, the same as in the chart.
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderPriorityFilter.Identifier, $@"nvl(M.PRIORITY_KEY,0) IN(:{OrderPriorityFilter.Identifier})");
        }
    }

}
