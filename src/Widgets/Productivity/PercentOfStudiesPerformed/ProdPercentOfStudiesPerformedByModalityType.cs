/*
 * Builds a pie-chart widget that shows what share of distinct pps_key values falls under each
 * modality type, for work scheduled within a chosen date range. CreateFilters registers the filter
 * identifiers the widget accepts. CreateWidgetSQL fills the inherited mWidgetCompoundSQL with an
 * aggregate query, a drill-down query listing site_worklist_key values, and two parallel predicate
 * dictionaries keyed by those same identifiers. The static DisplayMember and ValueMember strings
 * reach PieChartBase through the constructor and name the label and value columns.
 * GroupByRelevantFilter points at the filter whose predicate tests the grouped column.
 */
using System.Collections.Generic;
using Velneto.RISr2.Lib.Dashboard;
using Velneto.RISr2.r2Dashboard;
using Velneto.RISr2.r2Dashboard.BaseWidgets;
using Velneto.RISr2.r2Dashboard.Filters;


namespace Velneto.RISr2.r2Dashboard.Widgets.Productivity.PercentOfStudiesPerformed
{
    /// <summary>
    /// Percent of Studies Performed by Modality Type widget. 
    ///     Dispays the percentage of studies by modality type 
    ///     within specified time range
    /// </summary>
    public class ProdPercentOfStudiesPerformedByModalityType : PieChartBase
    {
        #region Public Methods
        /// <summary>
        /// Static field initializers run before any instance is built, so PieChartBase receives
        /// "description" and "performed Percent" here rather than null.
        /// </summary>
        public ProdPercentOfStudiesPerformedByModalityType() : base(DisplayMember, ValueMember)
        {
        }

        #endregion

        #region Protected Methods
        /// <summary>
        /// Registers seven filters: date range, patient class, order priority, body part, modality
        /// type, modality and organization structure. Six of them get a matching predicate in
        /// CreateWidgetSQL, while the date range is bound inside the inner query itself.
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

            // The filter entries built from the identifiers are appended to the inherited
            // FilterData through AddRange.
            FilterData.AddRange(DashboardHelper.CreateWidgetDataList(filterIdentifierList));
        }

        /// <summary>
        /// Both queries share the inner view m. It joins the pps alias, whose table comes from the
        /// table token, to its modality, sps, order, visit and site_worklist row. A row is kept
        /// only when s.scheduled_date lies between the two bound dates and s.status_key is not
        /// among the configuration values coded DiscontinuedStatusKey. The technologist column
        /// takes a single resource_id_key, picked by rownum = 1, whose reference type carries the
        /// role configured under TechnologistRoleKey.
        /// </summary>
        protected override void CreateWidgetSQL()
        {
            // For each group, ratio_to_report over an empty window divides that group's count of
            // distinct pps_key values by the sum of every group's count; the result is multiplied
            // by 100 and rounded to one place. Counts 30, 50 and 20 give 30.0, 50.0 and 20.0,
            // while three groups of 1 give 33.3 each, totalling 99.9. The label is a scalar lookup
            // on the grouped key, so a null or unmatched modality_type_key yields a null
            // Description.
            mWidgetCompoundSQL.SelectAndFromCaluse = @"SELECT
                                                            (select description from modality_type mt where mt.modality_type_key = m.modality_type_key) Description, round( (ratio_to_report( count( distinct pps_key ) ) over () )*100 ,1) ""Performed Percent""" +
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
            // Assigning a new dictionary before the Add calls means a repeated call to this method
            // starts empty instead of throwing on duplicate keys. Each entry is a predicate on
            // view m that binds a parameter named after its own filter identifier.
            mWidgetCompoundSQL.WhereConditions = new Dictionary<string, string>();
            mWidgetCompoundSQL.WhereConditions.Add(OrganizationStructureFilter.Identifier, string.Format("M.ORG_STRUCTURE_KEY IN (:{0})", OrganizationStructureFilter.Identifier));
            mWidgetCompoundSQL.WhereConditions.Add(PatientClassFilter.Identifier, string.Format("M.PATIENT_CLASS_KEY IN (:{0})", PatientClassFilter.Identifier));
            mWidgetCompoundSQL.WhereConditions.Add(ModalityTypeFilter.Identifier, string.Format("M.MODALITY_TYPE_KEY IN(:{0})", ModalityTypeFilter.Identifier));
            mWidgetCompoundSQL.WhereConditions.Add(ModalityFilter.Identifier, string.Format("M.MODALITY_KEY IN (:{0})", ModalityFilter.Identifier));
            // nvl turns a missing body part into 0, so binding 0 and 5 keeps rows with body part 5
            // and also rows with none.
            mWidgetCompoundSQL.WhereConditions.Add(BodyPartFilter.Identifier, string.Format("nvl(M.body_part_key,0) IN (:{0})", BodyPartFilter.Identifier));
            // Applies the same null-to-0 mapping as the body part predicate, here to the order
            // priority key.
            mWidgetCompoundSQL.WhereConditions.Add(OrderPriorityFilter.Identifier, string.Format("nvl(M.PRIORITY_KEY,0) IN(:{0})", OrderPriorityFilter.Identifier));
            // Grouping on the raw key lets the outer SELECT look up m.modality_type_key for its
            // label. Each distinct key, null included, becomes one slice.
            mWidgetCompoundSQL.GroupByClause = "GROUP BY M.modality_type_key";

            // Repeats the inner view with s.site_worklist_key added and selects only that column
            // with no grouping, so it returns one row per joined worklist row instead of
            // percentages. The column token sits before the first column and the relation token
            // before the first join predicate, so their replacements must be empty or end in a
            // comma and in AND respectively. The braces here are read by string.Format, so any
            // literal brace must be doubled.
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
            // Mirrors WhereConditions exactly, so under the same bound values the drill-down lists
            // the same worklist rows whose pps_key values were counted.
            mWidgetCompoundSQL.DrillDownWhereConditions = new Dictionary<string, string>();
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrganizationStructureFilter.Identifier, string.Format("M.ORG_STRUCTURE_KEY IN (:{0})", OrganizationStructureFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(PatientClassFilter.Identifier, string.Format("M.PATIENT_CLASS_KEY IN (:{0})", PatientClassFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(ModalityTypeFilter.Identifier, string.Format("M.MODALITY_TYPE_KEY IN(:{0})", ModalityTypeFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(ModalityFilter.Identifier, string.Format("M.MODALITY_KEY IN (:{0})", ModalityFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(BodyPartFilter.Identifier, string.Format("nvl(M.body_part_key,0) IN (:{0})", BodyPartFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderPriorityFilter.Identifier, string.Format("nvl(M.PRIORITY_KEY,0) IN(:{0})", OrderPriorityFilter.Identifier));
        }

        #endregion

        /// <summary>
        /// Label column name passed to PieChartBase; the aggregate SELECT aliases its lookup as
        /// Description. The field is static and not readonly, so all instances share it.
        /// </summary>
        private static string DisplayMember = "description";
        /// <summary>
        /// Value column name passed to PieChartBase, pairing with the quoted "Performed Percent"
        /// alias.
        /// </summary>
        private static string ValueMember = "performed Percent";

        #region Convenience Properties

        /// <see cref="IWidget.Description"/>	
        public override string Description
        {
            get { return "Percentage of studies performed by modality type"; }
        }

        /// <see cref="IWidget.LocationInTree"/>	
        public override string LocationInTree
        {
            // Dot-separated path whose first three segments match the order priority and patient
            // class variants.
            get { return @"Widgets.Productivity.Percentage of studies performed.By Modality Type"; }
        }

        /// <see cref="IWidget.WidgetName"/>	
        public override string WidgetName
        {
            get { return @"ProdPercentOfStudiesPerformedByModalityType"; }
        }

        /// <summary>
        /// Returns only the filter that is relevant to group by condition
        /// </summary>
        public override string GroupByRelevantFilter
        {
            // Returns the filter whose predicate tests M.MODALITY_TYPE_KEY, the same column named
            // in GroupByClause.
            get { return ModalityTypeFilter.Identifier; }
        }

        #endregion
    }
}
