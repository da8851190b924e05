/*
 * Builds a pie-chart widget that shows each body part's share of procedure steps whose worklist
 * rows are scheduled within a date range and are not in the configured discontinued status. The
 * constructor gives PieChartBase the label and value column names. CreateFilters registers the
 * offered filters. CreateWidgetSQL loads mWidgetCompoundSQL with a grouped chart query, its
 * per-filter predicates, and a drill-down query over the same inner row set that returns worklist
 * keys. Unlike the RVU widget, this widget counts distinct steps and never joins procedure items
 * or procedure codes.
 */
namespace Velneto.RISr2.r2Dashboard.Widgets.Productivity.PercentOfStudiesPerformed
{
    using System.Collections.Generic;

    using Velneto.RISr2.r2Dashboard.BaseWidgets;
    using Velneto.RISr2.r2Dashboard.Filters;

    /// <summary>
    /// Percent Of Studies Performed By Body Part Widget object.
    /// </summary>
    public class ProdPercentOfStudiesPerformedByBodyPart : PieChartBase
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
        /// Initializes a new instance of the ProdPercentOfStudiesPerformedByBodyPart class.
        /// </summary>
        public ProdPercentOfStudiesPerformedByBodyPart()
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
                return "Percentage of studies performed by body part";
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
                // Shares the Percentage of studies performed branch with the modality widget,
                // which is separate from the RVU widget's branch.
                return "Widgets.Productivity.Percentage of studies performed.By Body Part";
            }
        }

        /// <summary>
        /// Gets the name of the widget.
        /// </summary>
        public override string WidgetName
        {
            get
            {
                return "ProdPercentOfStudiesPerformedByBodyPart";
            }
        }
        
        /// <summary>
        /// used for saving user selections (to user-config.xml) on favorite dialog
        /// </summary>
        public override string GroupByRelevantFilter { get => BodyPartFilter.Identifier; }

        /// <summary>
        /// Create the filters associated with the widget.
        /// </summary>
        protected override void CreateFilters()
        {
            // Holds the same seven entries as the other widgets here. BodyPartFilter doubles as
            // the grouping key that GroupByRelevantFilter reports.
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

            // Appends the built entries, leaving any existing FilterData content in place.
            this.FilterData.AddRange(DashboardHelper.CreateWidgetDataList(filterList));
        }

        /// <summary>
        /// Create the SQL associated with the widget.
        /// </summary>
        protected override void CreateWidgetSQL()
        {
            // Each body part's slice is its count of distinct procedure steps divided by the sum
            // of those counts over all body parts, times 100, rounded to one decimal: counts 3 and
            // 1 give 75.0 and 25.0. The technologist column takes one resource_id_key, using
            // rownum = 1 with no ORDER BY, from the step's person references whose type has the
            // role configured under TechnologistRoleKey. A step with no such reference gets null
            // and keeps its row.
            mWidgetCompoundSQL.SelectAndFromCaluse = @"SELECT
                                                            (select description from body_part b where b.body_part_key = m.body_part_key) Description , round( (ratio_to_report( count( distinct pps_key ) ) over () )*100 ,1) ""Performed Percent""" +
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

            // Predicates are keyed by filter identifier and bound through parameters with the same
            // names. A new dictionary is assigned on each call, and Add throws if a key repeats.
            mWidgetCompoundSQL.WhereConditions = new Dictionary<string, string>();
            // Organization structure filters on the org_structure_key that m takes from
            // site_worklist.
            mWidgetCompoundSQL.WhereConditions.Add(OrganizationStructureFilter.Identifier, $@"M.ORG_STRUCTURE_KEY IN (:{OrganizationStructureFilter.Identifier})");
            mWidgetCompoundSQL.WhereConditions.Add(PatientClassFilter.Identifier, $@"M.PATIENT_CLASS_KEY IN (:{PatientClassFilter.Identifier})");
            mWidgetCompoundSQL.WhereConditions.Add(ModalityTypeFilter.Identifier, $@"M.MODALITY_TYPE_KEY IN(:{ModalityTypeFilter.Identifier})");
            mWidgetCompoundSQL.WhereConditions.Add(ModalityFilter.Identifier, $@"M.MODALITY_KEY IN (:{ModalityFilter.Identifier})");
            // Choosing body parts narrows the grouping column, so the remaining slices are
            // rescaled against a smaller total. Through nvl, a step with no body part key passes
            // only when 0 is among the selected keys.
            mWidgetCompoundSQL.WhereConditions.Add(BodyPartFilter.Identifier, $@"nvl(M.body_part_key,0) IN (:{BodyPartFilter.Identifier})");
            // In the same way, orders with no priority pass only when 0 is among the selected
            // priority keys.
            mWidgetCompoundSQL.WhereConditions.Add(OrderPriorityFilter.Identifier, $@"nvl(M.PRIORITY_KEY,0) IN(:{OrderPriorityFilter.Identifier})");

            // Gives one slice per body part key, labelled by the description subquery. Steps with
            // no body part fall into one group with a null description. A step whose worklist rows
            // carry different body parts is counted in each of those groups, so the denominator is
            // the sum of group counts, which can exceed the number of distinct steps.
            mWidgetCompoundSQL.GroupByClause = $@"GROUP BY M.BODY_PART_KEY";

            // Returns site_worklist_key for every row of the same inner set, without grouping or
            // distinct counting, so one step can yield several keys. As in the chart query, the
            // [##...##] tokens must be replaced before the text runs. Because the relation token
            // comes right before o.order_key with no AND, its replacement must be empty or end in
            // its own connector.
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

            // Mirrors the chart predicates key for key and in the same order, so filter choices
            // narrow the drill-down list exactly as they narrow the chart. Keep the two maps in
            // step.
            mWidgetCompoundSQL.DrillDownWhereConditions = new Dictionary<string, string>();
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrganizationStructureFilter.Identifier, $@"M.ORG_STRUCTURE_KEY IN (:{OrganizationStructureFilter.Identifier})");
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(PatientClassFilter.Identifier, $@"M.PATIENT_CLASS_KEY IN (:{PatientClassFilter.Identifier})");
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(ModalityTypeFilter.Identifier, $@"M.MODALITY_TYPE_KEY IN(:{ModalityTypeFilter.Identifier})");
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(ModalityFilter.Identifier, $@"M.MODALITY_KEY IN (:{ModalityFilter.Identifier})");
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(BodyPartFilter.Identifier, $@"nvl(M.body_part_key,0) IN (:{BodyPartFilter.Identifier})");
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderPriorityFilter.Identifier, $@"nvl(M.PRIORITY_KEY,0) IN(:{OrderPriorityFilter.Identifier})");
        }
    }

}
