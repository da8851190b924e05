/*
 * Builds a pie-chart widget that splits the technical RVU total of performed procedure items
 * across modality types, with one slice per type. The constructor passes the label and value
 * column names to PieChartBase. CreateFilters registers the filters the widget offers.
 * CreateWidgetSQL fills mWidgetCompoundSQL with a grouped chart query, one predicate per filter,
 * and a drill-down query that lists the underlying site worklist keys. Placeholder tokens and bind
 * variables in that SQL are not filled in this class, and the property overrides supply the text
 * and identifiers the dashboard shows or uses to locate the widget.
 */
using Velneto.RISr2.r2Dashboard.BaseWidgets;
using System.Collections.Generic;
using Velneto.RISr2.r2Dashboard.Filters;

namespace Velneto.RISr2.r2Dashboard.Widgets.Productivity.PercentOfStudiesPerformed
{
    /// <summary>
    /// Chart behaviour comes from PieChartBase; this class only supplies column names, filter
    /// identifiers, SQL text and labels.
    /// </summary>
    public class ProdPercentOfRVUsPerformedByModalityType : PieChartBase
    {
        /// <summary>
        /// Result column used for slice labels, matching the description alias of the scalar
        /// subquery in the SELECT. Both names are static because a constructor initializer such as
        /// base(...) may reference only static members.
        /// </summary>
        private static string DisplayMember = "description";
        /// <summary>
        /// Result column used for slice sizes, referring to the quoted percentage alias in the
        /// SELECT; a quoted Oracle alias keeps its space and letter case.
        /// </summary>
        private static string ValueMember = "rvU Percent";

        public ProdPercentOfRVUsPerformedByModalityType() : base(DisplayMember, ValueMember) { }

        /// <summary>
        /// Appends the entries DashboardHelper creates for these identifiers to FilterData, so
        /// calling it again adds a second set rather than replacing the first.
        /// </summary>
        protected override void CreateFilters()
        {
            // The date entry is a literal string while the others come from each filter class's
            // Identifier; the date range reaches the SQL through the :FromDateFilter and
            // :ToDateFilter binds rather than through the predicate dictionary.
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
        /// Sets the chart query, its per-filter predicates and GROUP BY text, then a drill-down
        /// query with its own predicate set, all on mWidgetCompoundSQL.
        /// </summary>
        protected override void CreateWidgetSQL()
        {
            // Inner query m joins each worklist entry to its performed step, modality, order,
            // visit, scheduled step and every pps_item, so a step with items of 1.5 and 2.0 RVU
            // adds 3.5 to its type; entries outside the inclusive date binds, in the configured
            // discontinued status, or whose procedure code lacks a tech RVU are dropped. The outer
            // query sums tech_rvu per group and ratio_to_report divides each sum by the total of
            // all groups, times 100, rounded to one place: sums 2, 3 and 5 give 20, 30 and 50, but
            // three equal sums give 33.3 each, totalling 99.9.
            mWidgetCompoundSQL.SelectAndFromCaluse = @"SELECT
                                                            (select description from modality_type mt where mt.modality_type_key = m.modality_type_key) description, round( (ratio_to_report( sum( tech_rvu ) ) over () )*100 ,1)""RVU Percent""" +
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
            // A fresh dictionary on each call keeps a rerun of CreateWidgetSQL from making Add
            // throw on a key already present. Each entry maps a filter identifier to a predicate
            // on alias M whose bind variable has the same name; since these test columns such as
            // PATIENT_CLASS_KEY that are not grouped, they can only act on m's rows before GROUP
            // BY, so percentages are shares of the filtered total.
            mWidgetCompoundSQL.WhereConditions = new Dictionary<string, string>();
            mWidgetCompoundSQL.WhereConditions.Add(OrderingOrganizationFilter.Identifier, $"M.ORDERING_ORGANIZATION_KEY IN (:{OrderingOrganizationFilter.Identifier})");
            mWidgetCompoundSQL.WhereConditions.Add(PatientClassFilter.Identifier, $"M.PATIENT_CLASS_KEY IN (:{PatientClassFilter.Identifier})");
            mWidgetCompoundSQL.WhereConditions.Add(ModalityTypeFilter.Identifier, $"M.MODALITY_TYPE_KEY IN(:{ModalityTypeFilter.Identifier})");
            // nvl turns a missing priority into 0, so orders without a priority pass only when the
            // bound list includes 0.
            mWidgetCompoundSQL.WhereConditions.Add(OrderPriorityFilter.Identifier, $"nvl(M.PRIORITY_KEY,0) IN(:{OrderPriorityFilter.Identifier})");
            mWidgetCompoundSQL.WhereConditions.Add(ModalityFilter.Identifier, $"M.MODALITY_KEY IN (:{ModalityFilter.Identifier})");
            // Same null handling for body part: steps without a body part count as key 0.
            mWidgetCompoundSQL.WhereConditions.Add(BodyPartFilter.Identifier, $"nvl(M.body_part_key,0) IN (:{BodyPartFilter.Identifier})");
            mWidgetCompoundSQL.WhereConditions.Add(OrganizationStructureFilter.Identifier, $"M.ORG_STRUCTURE_KEY IN (:{OrganizationStructureFilter.Identifier})");

            // The label subquery in the SELECT correlates on m.modality_type_key, which Oracle
            // accepts only because it is the grouping column. Two modality types sharing a
            // description still give two slices with the same label.
            mWidgetCompoundSQL.GroupByClause = "GROUP BY M.MODALITY_TYPE_KEY";

             // Reuses the chart's inner query plus s.site_worklist_key. Text replacing
             // [##ColumnPlaceHolder##] must be empty or end with a comma, [##TablePlaceHolder##]
             // stands where the table aliased pps belongs, and [##RelationPlaceHolder##] must be
             // empty or end with a connective such as AND, since join conditions follow it
             // directly. With no grouping or DISTINCT, an entry appears once per pps item row. The
             // technologist subquery uses rownum = 1 so several matching person references still
             // yield a single value.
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
                // Holds the same predicates as WhereConditions; keeping the two dictionaries in
                // step keeps the listed worklist keys consistent with the rows behind the chart.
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
            get { return "Percentage of RVUs performed by modality type"; }
        }

        /// <summary>
        /// Dot-separated path whose segments contain spaces; the last segment separates this widget
        /// from the order-priority one under the same parent.
        /// </summary>
        public override string LocationInTree
        {
            get { return "Widgets.Productivity.Percentage of RVUs performed.By Modality Type"; }
        }


        /// <summary>
        /// Returns the class name as a fixed literal; renaming the class leaves this value
        /// unchanged.
        /// </summary>
        public override string WidgetName
        {
            get { return "ProdPercentOfRVUsPerformedByModalityType"; }
        }

        /// <summary>
        /// Names the filter whose key matches the GROUP BY column, so slices and this filter share
        /// the same modality type keys.
        /// </summary>
        public override string GroupByRelevantFilter
        {
            get { return ModalityTypeFilter.Identifier; }
        }
    }
}
