/*
 * Builds a pie-chart widget showing each order priority's share of the technical RVUs on performed
 * procedure items in the chosen date range. Its filters, predicates and drill-down match the
 * modality-type widget above; only the grouping on the order's priority key and the label lookup
 * in order_priority differ. The constructor passes column names to PieChartBase, CreateFilters
 * registers the offered filters, and CreateWidgetSQL sets the grouped query, predicates and
 * drill-down text on mWidgetCompoundSQL, leaving placeholder tokens and bind variables to be
 * filled outside this class.
 */
using Velneto.RISr2.r2Dashboard.BaseWidgets;
using System.Collections.Generic;
using Velneto.RISr2.r2Dashboard.Filters;

namespace Velneto.RISr2.r2Dashboard.Widgets.Productivity.PercentOfStudiesPerformed
{
    /// <summary>
    /// Only names, filter identifiers, SQL text and labels are supplied here; drawing and querying
    /// behaviour comes from PieChartBase.
    /// </summary>
    public class ProdPercentOfRVUsPerformedByOrderPriority : PieChartBase
    {
        /// <summary>
        /// Label column name for the slices. It is static because the base(...) initializer below
        /// cannot reach instance members.
        /// </summary>
        private static string DisplayMember = "description";
        /// <summary>
        /// Value column name for the slice sizes, pointing at the quoted percentage alias, which
        /// keeps its space and case in Oracle.
        /// </summary>
        private static string ValueMember = "rvU Percent";

        public ProdPercentOfRVUsPerformedByOrderPriority() : base(DisplayMember, ValueMember) { }

        /// <summary>
        /// Turns the identifier list into filter entries through DashboardHelper and appends them
        /// to FilterData; a repeated call adds duplicates instead of replacing them.
        /// </summary>
        protected override void CreateFilters()
        {
            // "DateFilter" is written as a literal, unlike the Identifier constants; its range is
            // applied through the :FromDateFilter and :ToDateFilter binds inside the SQL text.
            List<string> MandatoryFilters = new List<string>()
                                        {
                                            "DateFilter",
                                            PatientClassFilter.Identifier,
                                            OrderPriorityFilter.Identifier,
                                            BodyPartFilter.Identifier,
                                            ModalityTypeFilter.Identifier,
                                            ModalityFilter.Identifier,
                                            OrganizationStructureFilter.Identifier
                                        };

            FilterData.AddRange(DashboardHelper.CreateWidgetDataList(MandatoryFilters));
        }

        /// <summary>
        /// Writes the grouped chart query, the predicate dictionary, the GROUP BY text and the
        /// drill-down query with its own predicates onto mWidgetCompoundSQL.
        /// </summary>
        protected override void CreateWidgetSQL()
        {
            // m holds one row per pps item joined to its worklist entry, step, modality, order,
            // visit and scheduled step, kept only when the entry's scheduled date lies in the
            // inclusive bind range, its status is not the configured discontinued one, and the
            // procedure code has a tech RVU. Per priority, ratio_to_report turns summed RVUs into
            // shares of the grand total, times 100 rounded to one place: sums of 1 and 3 give 25
            // and 75, sums of 1 and 2 give 33.3 and 66.7. The technologist column uses rownum = 1
            // so its scalar subquery never returns more than one row.
            mWidgetCompoundSQL.SelectAndFromCaluse = @"SELECT
                                                            (select description from order_priority op where op.priority_key = m.priority_key) Description, round( (ratio_to_report( sum( tech_rvu ) ) over () )*100 ,1)""RVU Percent""" +
                                                        @"from (select [##ColumnPlaceHolder##] s.org_structure_key, o.ordering_organization_key, v.patient_class_key, mo.modality_type_key, mo.modality_key, mo.description descr, o.priority_key, sps.body_part_key, pps.pps_key, pi.procedure_code_key, 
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
                                                            :FromDateFilter AND
                                                            :ToDateFilter
                                                            and s.status_key not in
                                                                (select value
                                                                    from configuration t
                                                                    where code in ('DiscontinuedStatusKey'))
                                                            AND PC.TECH_RVU is not null) m";
            // Recreated on every call, so Add never meets a key left from an earlier run. Keys are
            // filter identifiers, and each predicate's bind variable reuses that name; because the
            // predicates test ungrouped M columns, they can only filter m's rows before grouping,
            // making each slice a share of the filtered total.
            mWidgetCompoundSQL.WhereConditions = new Dictionary<string, string>();
            mWidgetCompoundSQL.WhereConditions.Add(OrderingOrganizationFilter.Identifier, $"M.ORDERING_ORGANIZATION_KEY IN (:{OrderingOrganizationFilter.Identifier})");
            mWidgetCompoundSQL.WhereConditions.Add(PatientClassFilter.Identifier, $"M.PATIENT_CLASS_KEY IN (:{PatientClassFilter.Identifier})");
            mWidgetCompoundSQL.WhereConditions.Add(ModalityTypeFilter.Identifier, $"M.MODALITY_TYPE_KEY IN(:{ModalityTypeFilter.Identifier})");
            // A null priority counts as 0 here, so those orders pass only when 0 is among the
            // bound values.
            mWidgetCompoundSQL.WhereConditions.Add(OrderPriorityFilter.Identifier, $"nvl(M.PRIORITY_KEY,0) IN(:{OrderPriorityFilter.Identifier})");
            mWidgetCompoundSQL.WhereConditions.Add(ModalityFilter.Identifier, $"M.MODALITY_KEY IN (:{ModalityFilter.Identifier})");
            // Steps with no body part likewise count as key 0.
            mWidgetCompoundSQL.WhereConditions.Add(BodyPartFilter.Identifier, $"nvl(M.body_part_key,0) IN (:{BodyPartFilter.Identifier})");
            mWidgetCompoundSQL.WhereConditions.Add(OrganizationStructureFilter.Identifier, $"M.ORG_STRUCTURE_KEY IN (:{OrganizationStructureFilter.Identifier})");

            // The label subquery correlates on m.priority_key, valid only because it is the
            // grouping column. Orders with no priority form one group of their own, and no
            // order_priority row matches a null key, so that slice's label is null.
            mWidgetCompoundSQL.GroupByClause = "GROUP BY M.PRIORITY_KEY";

             // Same inner query with s.site_worklist_key added. Text replacing
             // [##ColumnPlaceHolder##] must be empty or end with a comma, and text replacing
             // [##RelationPlaceHolder##] must be empty or end with a connective such as AND,
             // because a column or join condition follows each directly. There is no grouping or
             // DISTINCT, so a worklist key repeats once per pps item.
             mWidgetCompoundSQL.DrillDownSelectAndFromClause = @"select site_worklist_key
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
                                                                                    :FromDateFilter AND
                                                                                    :ToDateFilter
                                                                                   and s.status_key not in
                                                                                       (select value
                                                                                          from configuration t
                                                                                         where code in ('DiscontinuedStatusKey'))
                                                                                   AND PC.TECH_RVU is not null) m";
                // Carries the same predicates as WhereConditions; changing one dictionary without
                // the other makes the drill-down list rows that differ from the chart's.
                mWidgetCompoundSQL.DrillDownWhereConditions = new Dictionary<string, string>();
                mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderingOrganizationFilter.Identifier, $"M.ORDERING_ORGANIZATION_KEY IN (:{OrderingOrganizationFilter.Identifier})");
                mWidgetCompoundSQL.DrillDownWhereConditions.Add(PatientClassFilter.Identifier, $"M.PATIENT_CLASS_KEY IN (:{PatientClassFilter.Identifier})");
                mWidgetCompoundSQL.DrillDownWhereConditions.Add(ModalityTypeFilter.Identifier, $"M.MODALITY_TYPE_KEY IN(:{ModalityTypeFilter.Identifier})");
                mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderPriorityFilter.Identifier, $"nvl(M.PRIORITY_KEY,0) IN(:{OrderPriorityFilter.Identifier})");
                mWidgetCompoundSQL.DrillDownWhereConditions.Add(ModalityFilter.Identifier, $"M.MODALITY_KEY IN (:{ModalityFilter.Identifier})");
                mWidgetCompoundSQL.DrillDownWhereConditions.Add(BodyPartFilter.Identifier, $"nvl(M.body_part_key,0) IN (:{BodyPartFilter.Identifier})");
                mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrganizationStructureFilter.Identifier, $"M.ORG_STRUCTURE_KEY IN (:{OrganizationStructureFilter.Identifier})");
            
        }

        public override string Description
        {
            get { return "Percentage of RVUs performed by order priority"; }
        }

        /// <summary>
        /// Dot-separated path with spaces inside segments; its last segment sets it apart from the
        /// modality-type widget under the same parent.
        /// </summary>
        public override string LocationInTree
        {
            get { return "Widgets.Productivity.Percentage of RVUs performed.By Order Priority"; }
        }


        /// <summary>
        /// A fixed literal equal to the class name, not derived from it, so a class rename leaves
        /// this unchanged.
        /// </summary>
        public override string WidgetName
        {
            get { return "ProdPercentOfRVUsPerformedByOrderPriority"; }
        }

        /// <summary>
        /// Points at the filter whose key is the GROUP BY column, so the slices and this filter use
        /// the same priority keys.
        /// </summary>
        public override string GroupByRelevantFilter
        {
            get { return OrderPriorityFilter.Identifier; }
        }
    }
}
