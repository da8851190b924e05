/*
 * Builds a pie-chart widget that divides distinct pps_key values among patient classes, for work
 * scheduled within a chosen date range. CreateFilters registers the filter identifiers.
 * CreateWidgetSQL writes into the inherited mWidgetCompoundSQL an aggregate query, a drill-down
 * query listing site_worklist_key values, and two predicate dictionaries keyed by those
 * identifiers. DisplayMember and ValueMember reach PieChartBase through the constructor and must
 * match the column aliases the aggregate query produces. GroupByRelevantFilter returns the patient
 * class filter, whose predicate tests the grouped column.
 */
using System.Collections.Generic;
using Velneto.RISr2.Lib.Dashboard;
using Velneto.RISr2.r2Dashboard;
using Velneto.RISr2.r2Dashboard.BaseWidgets;
using Velneto.RISr2.r2Dashboard.Filters;

namespace Velneto.RISr2.r2Dashboard.Widgets.Productivity.PercentOfStudiesPerformed
{
    /// <summary>
    /// Percent Of Studies Performed By Patient Class widget.  Displays
    /// the percentage of studies per patient class with specified
    /// time range
    /// </summary>
    public class ProdPercentOfStudiesPerformedByPatientClass : PieChartBase
    {
        #region Public Methods
        /// <summary>
        /// The static DisplayMember and ValueMember are initialized before this constructor runs,
        /// so the base receives "class" and "performed Percent".
        /// </summary>
        public ProdPercentOfStudiesPerformedByPatientClass() : base(DisplayMember, ValueMember)
        {
        }

        #endregion;

        #region Protected Methods
        /// <summary>
        /// Seven identifiers are registered; six match predicates in CreateWidgetSQL, and the date
        /// range is bound inside the inner query instead.
        /// </summary>
        protected override void CreateFilters()
        {
            List<string> filterIdentifierList = new List<string>() {
                                                                DateFilter.Identifier,
                                                                PatientClassFilter.Identifier,
                                                                OrderPriorityFilter.Identifier,
                                                                BodyPartFilter.Identifier,
                                                                ModalityTypeFilter.Identifier,
                                                                ModalityFilter.Identifier,
                                                                OrganizationStructureFilter.Identifier };

            // Entries built by DashboardHelper are appended to FilterData, not substituted for it.
            FilterData.AddRange(DashboardHelper.CreateWidgetDataList(filterIdentifierList));
        }

        /// <summary>
        /// Label column name; the aggregate SELECT aliases its patient class lookup as class to
        /// match it. Being static and writable, it is shared by every instance.
        /// </summary>
        private static string DisplayMember = "class";
        /// <summary>
        /// Value column name, paired with the quoted "Performed Percent" alias in the SELECT.
        /// </summary>
        private static string ValueMember = "performed Percent";

        /// <summary>
        /// The inner view m joins the pps alias (table supplied through the table token) to
        /// modality, sps, orders, visit and site_worklist. It keeps rows scheduled between the two
        /// bound dates whose status_key is not a configuration value coded DiscontinuedStatusKey.
        /// The technologist column holds one resource_id_key, picked by rownum = 1, from references
        /// whose type has the role configured under TechnologistRoleKey.
        /// </summary>
        protected override void CreateWidgetSQL()
        {
            // Each class group's distinct pps_key count is divided by ratio_to_report over () by
            // the sum of all group counts, then scaled by 100 and rounded to one place. Counts 2,
            // 2 and 4 give 25.0, 25.0 and 50.0. The label is looked up from the grouped key, so a
            // key with no patient_class row shows as null. Only the trailing literal is passed to
            // string.Format, which fills :{0} and :{1} with the date filter identifiers.
            mWidgetCompoundSQL.SelectAndFromCaluse = @"SELECT
                                                            (select description from patient_class pc where pc.patient_class_key = m.patient_class_key) class, round( (ratio_to_report( count( distinct pps_key ) ) over () )*100 ,1) ""Performed Percent""" +
                string.Format(@"from (select [##ColumnPlaceHolder##] s.org_structure_key, o.ordering_organization_key, v.patient_class_key, mo.modality_type_key, mo.modality_key, mo.description descr, o.priority_key, sps.body_part_key, s.status, 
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
                                                            :{0} AND
                                                            :{1}
                                                           and s.status_key not in
                                                               (select value
                                                                  from configuration t
                                                                 where code in ('DiscontinuedStatusKey'))
                                                        ) m", FromDateFilter.Identifier, ToDateFilter.Identifier);

            // Rebuilt with new before adding, so repeated calls do not throw on keys that are
            // already present.
            mWidgetCompoundSQL.WhereConditions = new Dictionary<string, string>();
            mWidgetCompoundSQL.WhereConditions.Add(OrganizationStructureFilter.Identifier, string.Format("M.ORG_STRUCTURE_KEY IN (:{0})", OrganizationStructureFilter.Identifier));
            // There is no nvl here, so rows with a null patient_class_key never satisfy this IN
            // test; they are dropped whenever this predicate is applied.
            mWidgetCompoundSQL.WhereConditions.Add(PatientClassFilter.Identifier, string.Format("M.PATIENT_CLASS_KEY IN (:{0})", PatientClassFilter.Identifier));
            mWidgetCompoundSQL.WhereConditions.Add(ModalityTypeFilter.Identifier, string.Format("M.MODALITY_TYPE_KEY IN(:{0})", ModalityTypeFilter.Identifier));
            mWidgetCompoundSQL.WhereConditions.Add(ModalityFilter.Identifier, string.Format("M.MODALITY_KEY IN (:{0})", ModalityFilter.Identifier));
            // nvl turns a null body part into 0, so binding 0 keeps rows that have none.
            mWidgetCompoundSQL.WhereConditions.Add(BodyPartFilter.Identifier, string.Format("nvl(M.body_part_key,0) IN (:{0})", BodyPartFilter.Identifier));
            // Rows without a priority match when 0 is among the bound values.
            mWidgetCompoundSQL.WhereConditions.Add(OrderPriorityFilter.Identifier, string.Format("nvl(M.PRIORITY_KEY,0) IN(:{0})", OrderPriorityFilter.Identifier));
            // Every distinct patient class key becomes one slice; when the patient class predicate
            // is not applied, rows with null keys form a single slice.
            mWidgetCompoundSQL.GroupByClause = "GROUP BY M.PATIENT_CLASS_KEY";

            // Lists site_worklist_key from the same inner view without grouping, giving the
            // individual rows behind the chart. The column token comes right before
            // s.site_worklist_key and the relation token right before the first join predicate, so
            // a replacement must be empty or end in a comma and in AND respectively. Because
            // string.Format parses this text, literal braces must be doubled.
            mWidgetCompoundSQL.DrillDownSelectAndFromClause = string.Format(@"select site_worklist_key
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
                                                                                :{0} AND
                                                                                :{1}
                                                                            and s.status_key not in
                                                                                (select value
                                                                                    from configuration t
                                                                                    where code in ('DiscontinuedStatusKey'))
                                                                        ) m", FromDateFilter.Identifier, ToDateFilter.Identifier);
            // Same predicates and bind names as WhereConditions, so drill-down rows come from the
            // same filtered view as the percentages.
            mWidgetCompoundSQL.DrillDownWhereConditions = new Dictionary<string, string>();
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrganizationStructureFilter.Identifier, string.Format("M.ORG_STRUCTURE_KEY IN (:{0})", OrganizationStructureFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(PatientClassFilter.Identifier, string.Format("M.PATIENT_CLASS_KEY IN (:{0})", PatientClassFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(ModalityTypeFilter.Identifier, string.Format("M.MODALITY_TYPE_KEY IN(:{0})", ModalityTypeFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(ModalityFilter.Identifier, string.Format("M.MODALITY_KEY IN (:{0})", ModalityFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(BodyPartFilter.Identifier, string.Format("nvl(M.body_part_key,0) IN (:{0})", BodyPartFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderPriorityFilter.Identifier, string.Format("nvl(M.PRIORITY_KEY,0) IN(:{0})", OrderPriorityFilter.Identifier));
        }
        #endregion

        #region Convenience Properties

        /// <see cref="IWidget.Description"/>	
        public override string Description
        {
            get { return "Percentage of studies performed by patient class"; }
        }

        /// <see cref="IWidget.LocationInTree"/>	
        public override string LocationInTree
        {
            // Four dot-separated segments; the first three are shared with the modality type and
            // order priority variants.
            get { return @"Widgets.Productivity.Percentage of studies performed.By Patient Class"; }
        }

        /// <see cref="IWidget.WidgetName"/>	
        public override string WidgetName
        {
            get { return @"ProdPercentOfStudiesPerformedByPatientClass"; }
        }

        #endregion
        /// <summary>
        /// Returns only the filter that is relevant to group by condition
        /// </summary>
        public override string GroupByRelevantFilter
        {
            // Returns the filter whose predicate tests M.PATIENT_CLASS_KEY, the column in
            // GroupByClause.
            get { return PatientClassFilter.Identifier; }
        }
    }
}
