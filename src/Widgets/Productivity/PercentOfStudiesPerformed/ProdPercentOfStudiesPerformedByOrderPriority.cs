/*
 * Builds a pie-chart widget that splits distinct pps_key values among order priorities, for work
 * scheduled within a chosen date range. CreateFilters registers seven filter identifiers with the
 * inherited FilterData. CreateWidgetSQL writes an aggregate query, a drill-down query and matching
 * predicate dictionaries into mWidgetCompoundSQL, all built on one inner view and keyed by those
 * identifiers. The constructor hands the static DisplayMember and ValueMember names to
 * PieChartBase, and GroupByRelevantFilter names the order priority filter, whose predicate tests
 * the grouped key.
 */
using System.Collections.Generic;
using Velneto.RISr2.Lib.Dashboard;
using Velneto.RISr2.r2Dashboard;
using Velneto.RISr2.r2Dashboard.BaseWidgets;
using Velneto.RISr2.r2Dashboard.Filters;

namespace Velneto.RISr2.r2Dashboard.Widgets.Productivity.PercentOfStudiesPerformed
{
    /// <summary>
    /// Percent Of Studies Performed By Order Priority widget.  Displays
    /// the percentage of studies per order priority with specified
    /// time range
    /// </summary>
    public class ProdPercentOfStudiesPerformedByOrderPriority : PieChartBase
    {
        #region Public Methods
        /// <summary>
        /// The static names declared at the end of the class are already initialized when this base
        /// call reads them.
        /// </summary>
        public ProdPercentOfStudiesPerformedByOrderPriority() : base(DisplayMember, ValueMember)
        {
        }

        #endregion;

        #region Protected Methods
        /// <summary>
        /// The identifiers cover the date range plus the six dimensions that have predicates in
        /// CreateWidgetSQL; the date range has no dictionary entry because the inner query binds it
        /// directly.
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

            // AddRange appends the helper's entries to whatever FilterData already holds.
            FilterData.AddRange(DashboardHelper.CreateWidgetDataList(filterIdentifierList));
        }

        /// <summary>
        /// The shared inner view m joins the pps alias to modality, sps, orders, visit and
        /// site_worklist. It keeps rows whose s.scheduled_date falls between the two date binds and
        /// whose s.status_key is not a configuration value coded DiscontinuedStatusKey. Its
        /// technologist column is one resource_id_key, chosen by rownum = 1, among references whose
        /// type has the role configured as TechnologistRoleKey.
        /// </summary>
        protected override void CreateWidgetSQL()
        {
            // Per priority group, ratio_to_report over () gives the group's distinct pps_key count
            // divided by the total of all groups' counts, which is then scaled to a percentage
            // with one decimal. For example, counts 1 and 3 give 25.0 and 75.0. Rows with no
            // priority form one group whose label lookup on op.priority_key finds nothing and
            // returns null. Only the second literal goes through string.Format, so :{0} and :{1}
            // become bind names built from the date filter identifiers.
            mWidgetCompoundSQL.SelectAndFromCaluse = @"SELECT
                                                            (select description from order_priority op where op.priority_key = m.priority_key) Description, round( (ratio_to_report( count( distinct pps_key ) ) over () )*100 ,1) ""Performed Percent""" +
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


            // The fresh dictionary makes the following Add calls start from empty, since
            // Dictionary.Add throws when a key is already present.
            mWidgetCompoundSQL.WhereConditions = new Dictionary<string, string>();
            mWidgetCompoundSQL.WhereConditions.Add(OrganizationStructureFilter.Identifier, string.Format("M.ORG_STRUCTURE_KEY IN (:{0})", OrganizationStructureFilter.Identifier));
            mWidgetCompoundSQL.WhereConditions.Add(PatientClassFilter.Identifier, string.Format("M.PATIENT_CLASS_KEY IN (:{0})", PatientClassFilter.Identifier));
            mWidgetCompoundSQL.WhereConditions.Add(ModalityTypeFilter.Identifier, string.Format("M.MODALITY_TYPE_KEY IN(:{0})", ModalityTypeFilter.Identifier));
            mWidgetCompoundSQL.WhereConditions.Add(ModalityFilter.Identifier, string.Format("M.MODALITY_KEY IN (:{0})", ModalityFilter.Identifier));
            // nvl maps a null body part to 0, so a bound value of 0 admits rows that have no body
            // part.
            mWidgetCompoundSQL.WhereConditions.Add(BodyPartFilter.Identifier, string.Format("nvl(M.body_part_key,0) IN (:{0})", BodyPartFilter.Identifier));
            // Through nvl, rows without a priority pass when 0 is bound; they then land in the
            // null-labelled slice, because GROUP BY uses the raw, null key.
            mWidgetCompoundSQL.WhereConditions.Add(OrderPriorityFilter.Identifier, string.Format("nvl(M.PRIORITY_KEY,0) IN(:{0})", OrderPriorityFilter.Identifier));
            // One slice per distinct priority key, with all null keys grouped together.
            mWidgetCompoundSQL.GroupByClause = "GROUP BY M.PRIORITY_KEY";

            // Selects only site_worklist_key from the same inner view, without grouping, yielding
            // the individual worklist rows behind the chart. The column token precedes
            // s.site_worklist_key and the relation token precedes the first join, so a replacement
            // must be empty or end in a comma and in AND respectively. Literal braces in this
            // string must be doubled for string.Format.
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
            // Same six predicates and bind names as the aggregate dictionary, so both queries
            // filter the inner view identically.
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
            get { return "Percentage of studies performed by order priority"; }
        }

        /// <see cref="IWidget.LocationInTree"/>	
        public override string LocationInTree
        {
            // Tree path with four dot-separated segments; only the last differs from the sibling
            // widgets.
            get { return @"Widgets.Productivity.Percentage of studies performed.By Order Priority"; }
        }

        /// <see cref="IWidget.WidgetName"/>	
        public override string WidgetName
        {
            get { return @"ProdPercentOfStudiesPerformedByOrderPriority"; }
        }

        #endregion
        /// <summary>
        /// Returns only the filter that is relevant to group by condition
        /// </summary>
        public override string GroupByRelevantFilter
        {
            // Returns the filter whose predicate, nvl(M.PRIORITY_KEY,0) IN (...), tests the same
            // key named in GroupByClause.
            get { return OrderPriorityFilter.Identifier; }
        }


        /// <summary>
        /// Label column name read by the constructor; it matches the Description alias of the
        /// aggregate SELECT. The field is static and writable, so all instances share it.
        /// </summary>
        private static string DisplayMember = "description";
        /// <summary>
        /// Value column name read by the constructor, paired with the quoted "Performed Percent"
        /// alias.
        /// </summary>
        private static string ValueMember = "performed Percent";

    }
}
