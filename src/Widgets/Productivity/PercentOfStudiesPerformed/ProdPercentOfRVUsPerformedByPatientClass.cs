/*
 * Builds a pie-chart widget that shows each patient class's share of the technical RVUs on
 * procedure-step items scheduled within a date range. The constructor passes the label and value
 * column names to PieChartBase. CreateFilters registers the filter identifiers the widget offers.
 * CreateWidgetSQL fills mWidgetCompoundSQL with a grouped chart query, a map of WHERE predicates
 * keyed by filter identifier, a GROUP BY, and a drill-down query with its own matching predicate
 * map. Both queries read the same inner row set m, so a filter choice narrows the chart and the
 * drill-down list alike.
 */
namespace Velneto.RISr2.r2Dashboard.Widgets.Productivity.PercentOfStudiesPerformed
{
    using System.Collections.Generic;

    using Velneto.RISr2.r2Dashboard.BaseWidgets;
    using Velneto.RISr2.r2Dashboard.Filters;

    /// <summary>
    /// Percent RVUs Performed by Patient Class Widget object.
    /// </summary>
    public class ProdPercentOfRVUsPerformedByPatientClass : PieChartBase
    {
        /// <summary>
        /// Display Member String Value.
        /// </summary>
        private static string DisplayMember = "class";

        /// <summary>
        /// Value Member String Value.
        /// </summary>
        private static string ValueMember = "rvU Percent";

        /// <summary>
        /// Initializes a new instance of the ProdPercentOfRVUsPerformedByPatientClass class.
        /// </summary>
        public ProdPercentOfRVUsPerformedByPatientClass()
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
                return "Percentage of RVUs performed by patient class";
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
                // This widget sits under its own Percentage of RVUs performed branch, while the
                // two study-count widgets in this namespace share a Percentage of studies
                // performed branch.
                return "Widgets.Productivity.Percentage of RVUs performed.By Patient Class";
            }
        }

        /// <summary>
        /// Gets the name of the widget.
        /// </summary>
        public override string WidgetName
        {
            get
            {
                return "ProdPercentOfRVUsPerformedByPatientClass";
            }
        }

        /// <summary>
        /// used for saving user selections (to user-config.xml) on favorite dialog
        /// </summary>
        public override string GroupByRelevantFilter { get => PatientClassFilter.Identifier; }

        /// <summary>
        /// Create the filters associated with the widget.
        /// </summary>
        protected override void CreateFilters()
        {
            // Lists the filter identifiers the widget exposes. All entries except the literal date
            // entry come from the filter classes' Identifier members. PatientClassFilter here is
            // also the grouping key that GroupByRelevantFilter returns.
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

            // AddRange appends the entries built by CreateWidgetDataList, so anything already in
            // FilterData stays in place.
            this.FilterData.AddRange(DashboardHelper.CreateWidgetDataList(filterList));
        }

        /// <summary>
        /// Create the SQL associated with the widget.
        /// </summary>
        protected override void CreateWidgetSQL()
        {
            // Produces one row per group: the patient class description, looked up by a scalar
            // subquery on the grouped key, and that group's share of all technical RVUs.
            // ratio_to_report over an empty window divides each group's sum by the total across
            // every group left after filtering. Sums 30, 50 and 20 give 30.0, 50.0 and 20.0. Sums
            // 1 and 2 give 33.3 and 66.7, so the rounded slices need not total exactly 100. The
            // inner set m has one row per procedure-step item whose code has a TECH_RVU and whose
            // worklist row is scheduled between both bounds, inclusive.
            mWidgetCompoundSQL.SelectAndFromCaluse = @"SELECT
                                                            (select description from patient_class pc where pc.patient_class_key = m.patient_class_key) class, round( (ratio_to_report( sum( tech_rvu ) ) over () )*100 ,1)""RVU Percent""" +
                        $@"from (select [##ColumnPlaceHolder##] s.org_structure_key, o.ordering_organization_key, v.patient_class_key, mo.modality_type_key, mo.modality_key, mo.description descr, o.priority_key, sps.body_part_key, pps.pps_key, pi.procedure_code_key, 
                                                                nvl(pc.tech_rvu,0) tech_rvu,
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
                                                                site_worklist s,
                                                                pps_item pi,
                                                                procedure_code pc
                                                            where [##RelationPlaceHolder##] o.order_key = s.order_key
                                                            and v.visit_key = s.visit_key
                                                            and sps.sps_id = s.sps_id
                                                            and pps.pps_key = s.pps_key
                                                            and pps.modality_key = mo.modality_key
                                                            and pps.pps_key = pi.pps_key
                                                            and pi.procedure_code_key = pc.procedure_code_key
                                                            and s.scheduled_date between 
                                                            :{FromDateFilter.Identifier} AND
                                                            :{ToDateFilter.Identifier}
                                                            and s.status_key not in
                                                                (select value
                                                                    from configuration t
                                                                    where code in ('DiscontinuedStatusKey'))
                                                            AND PC.TECH_RVU is not null) m";

            // Each entry maps a filter identifier to a predicate on m's columns, bound through a
            // parameter with the same name. A fresh dictionary is assigned on each call, and
            // Dictionary.Add throws on a repeated key, so each identifier can appear only once.
            mWidgetCompoundSQL.WhereConditions = new Dictionary<string, string>();
            mWidgetCompoundSQL.WhereConditions.Add(OrderingOrganizationFilter.Identifier, $@"M.ORDERING_ORGANIZATION_KEY IN (:{OrderingOrganizationFilter.Identifier})");
            // This narrows the very column the chart groups by. Choosing some classes leaves only
            // their slices, and their shares are recomputed against the smaller total, so they
            // still divide up 100.
            mWidgetCompoundSQL.WhereConditions.Add(PatientClassFilter.Identifier, $@"M.PATIENT_CLASS_KEY IN (:{PatientClassFilter.Identifier})");
            mWidgetCompoundSQL.WhereConditions.Add(ModalityTypeFilter.Identifier, $@"M.MODALITY_TYPE_KEY IN(:{ModalityTypeFilter.Identifier})");
            // nvl turns a missing priority into 0, so orders without a priority are kept only when
            // 0 is among the selected priority keys. A plain IN would drop them, because null
            // never matches.
            mWidgetCompoundSQL.WhereConditions.Add(OrderPriorityFilter.Identifier, $@"nvl(M.PRIORITY_KEY,0) IN(:{OrderPriorityFilter.Identifier})");
            mWidgetCompoundSQL.WhereConditions.Add(ModalityFilter.Identifier, $@"M.MODALITY_KEY IN (:{ModalityFilter.Identifier})");
            // Body part uses the same null handling: an item with no body part key passes only
            // when 0 is among the selected body part keys.
            mWidgetCompoundSQL.WhereConditions.Add(BodyPartFilter.Identifier, $@"nvl(M.body_part_key,0) IN (:{BodyPartFilter.Identifier})");
            mWidgetCompoundSQL.WhereConditions.Add(OrganizationStructureFilter.Identifier, $@"M.ORG_STRUCTURE_KEY IN (:{OrganizationStructureFilter.Identifier})");

            // Gives one slice per patient class key. The description subquery can refer to
            // m.patient_class_key only because it is the grouping column. Rows with no patient
            // class form a single group whose description subquery returns null.
            mWidgetCompoundSQL.GroupByClause = $@"GROUP BY M.PATIENT_CLASS_KEY";

            // The drill-down returns worklist keys for the rows behind the chart. Like the chart,
            // it keeps only items that carry a TECH_RVU.
            mWidgetCompoundSQL.DrillDownSelectAndFromClause = $@"select site_worklist_key
                                                                          from (select [##ColumnPlaceHolder##] s.site_worklist_key,
                                                                                       s.org_structure_key, o.ordering_organization_key, v.patient_class_key, mo.modality_type_key, mo.modality_key, mo.description descr, o.priority_key, sps.body_part_key, pps.pps_key, pi.procedure_code_key, 
                                                                                       nvl(pc.tech_rvu,0) tech_rvu,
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
                                                                                       site_worklist s,
                                                                                       pps_item pi,
                                                                                       procedure_code pc
                                                                                 where [##RelationPlaceHolder##] o.order_key = s.order_key
                                                                                   and v.visit_key = s.visit_key
                                                                                   and sps.sps_id = s.sps_id
                                                                                   and pps.pps_key = s.pps_key
                                                                                   and pps.modality_key = mo.modality_key
                                                                                   and pps.pps_key = pi.pps_key
                                                                                   and pi.procedure_code_key = pc.procedure_code_key
                                                                                   and s.scheduled_date between 
                                                                                    :{FromDateFilter.Identifier} AND
                                                                                    :{ToDateFilter.Identifier}
                                                                                   and s.status_key not in
                                                                                       (select value
                                                                                          from configuration t
                                                                                         where code in ('DiscontinuedStatusKey'))
                                                                                   AND PC.TECH_RVU is not null) m";

            // Repeats the chart predicates key for key, so any filter choice narrows the listed
            // worklist rows the same way it narrows the chart. A change to one map needs the same
            // change in the other.
            mWidgetCompoundSQL.DrillDownWhereConditions = new Dictionary<string, string>();
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderingOrganizationFilter.Identifier, $@"M.ORDERING_ORGANIZATION_KEY IN (:{OrderingOrganizationFilter.Identifier})");
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(PatientClassFilter.Identifier, $@"M.PATIENT_CLASS_KEY IN (:{PatientClassFilter.Identifier})");
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(ModalityTypeFilter.Identifier, $@"M.MODALITY_TYPE_KEY IN(:{ModalityTypeFilter.Identifier})");
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderPriorityFilter.Identifier, $@"nvl(M.PRIORITY_KEY,0) IN(:{OrderPriorityFilter.Identifier})");
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(ModalityFilter.Identifier, $@"M.MODALITY_KEY IN (:{ModalityFilter.Identifier})");
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(BodyPartFilter.Identifier, $@"nvl(M.body_part_key,0) IN (:{BodyPartFilter.Identifier})");
            // Organization structure filters on the site_worklist org_structure_key carried into
            // m. The ordering organization is filtered separately, through its own key.
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrganizationStructureFilter.Identifier, $@"M.ORG_STRUCTURE_KEY IN (:{OrganizationStructureFilter.Identifier})");
        }
    }

}
