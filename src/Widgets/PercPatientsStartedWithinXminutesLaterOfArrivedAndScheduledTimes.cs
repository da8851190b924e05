/*
 * Builds the SQL for a radial gauge that shows the percentage of worklist items started within a
 * chosen number of minutes of their reference time, which is the later of patient arrival and
 * scheduled start. CreateFilters registers the filter names the widget offers. CreateWidgetSQL
 * fills mWidgetCompoundSQL with an aggregate select and a map of filter-keyed predicates, then
 * with a drill-down select and its own map, which list the matching site_worklist keys. Both
 * queries bind :MinuteParameter, :FromDateFilter and :ToDateFilter by name and leave the [##...##]
 * tokens in the text for later substitution.
 */
using System;
using System.Collections.Generic;

using Velneto.RISr2.r2Dashboard.BaseWidgets;
using Velneto.RISr2.r2Dashboard.Filters;

namespace Velneto.RISr2.r2Dashboard.Widgets
{
    using Lib.Dashboard;

    /// <summary>
    /// Percentage of Patients Started Within X Minutes of the later of Arrived and Scheduled Times
    /// </summary>
    public class PercPatientsStartedWithinXminutesLaterOfArrivedAndScheduledTimes : RadialGaugeWithValue
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public PercPatientsStartedWithinXminutesLaterOfArrivedAndScheduledTimes()
        {
        }


        /// <summary>
        /// Setup the used Filters
        /// </summary>
        protected override void CreateFilters()
        {
            // MinuteParameter shares its name with the :MinuteParameter bind in both queries,
            // while the queries bind :FromDateFilter and :ToDateFilter rather than DateFilter
            // itself.
            var filterGroup = new List<string>() {
                                                    "DateFilter",
                                                    "MinuteParameter",
                                                    PatientClassFilter.Identifier,
                                                    OrderPriorityFilter.Identifier,
                                                    ModalityTypeFilter.Identifier,
                                                    OrganizationStructureFilter.Identifier
                                                 };
            // AddRange appends, so any entries already in FilterData stay ahead of these.
            FilterData.AddRange(DashboardHelper.CreateWidgetDataList(filterGroup));
        }

        /// <summary>
        /// Both selects join each site_worklist row to its sps, pps, modality, order and visit
        /// rows, and keep rows whose trunc(scheduled_date) lies between the two bounds, both ends
        /// included. In each string.Format call the {n} items become bind names such as
        /// :MinuteParameter, so any literal brace added to the SQL must be doubled or Format throws
        /// a FormatException.
        /// </summary>
        protected override void CreateWidgetSQL()
        {
            // time_minutes is the date difference in days times 24*60. It runs from arrived_date
            // to pps.start_datetime, or else to the earliest history time whose status key equals
            // the InProgressStatusKey configuration value. arrived_date takes sps.start_datetime
            // when patient arrival is null, and is null when sps.start_datetime is null. A null
            // time_minutes counts in the denominator but never in the numerator. Example: X = 15
            // with 10, 15, 20 and null gives 2/4*100 = 50.0; 2 of 3 gives 66.666..., rounded to
            // 66.7.
            mWidgetCompoundSQL.SelectAndFromCaluse =
                        string.Format(@"select round(((sum(case when time_minutes <= :{0} then 1 else 0 end) / count(0))*100),1) study_ontime_percent
                                                              from (select [##ColumnPlaceHolderOnlyName##] org_structure_key, ordering_organization_key, patient_class_key, modality_type_key, priority_key, duration,
                                                                           arrived_date,
                                                                           nvl(start_datetime, start_status_time) start_date,
                                                                           ( ( nvl(start_datetime, start_status_time) - arrived_date )*24*60) time_minutes
                                                                      from (select [##ColumnPlaceHolder##] s.org_structure_key, s.ordering_organization_key, v.patient_class_key, mo.modality_type_key, o.priority_key, sps.duration,
                                                                                   pps.start_datetime, 
                                                                                   case when sps.patient_arrived_date > sps.start_datetime then sps.patient_arrived_date else sps.start_datetime end arrived_date,
                                                                                   (select min(status_time) status_time
                                                                                      from worklist_status_history h,
                                                                                           configuration c
                                                                                     where h.site_worklist_key = s.site_worklist_key
                                                                                       and h.status_key = c.value
                                                                                       and code = 'InProgressStatusKey'          -- In Progress (Started)
                                                                                      group by h.site_worklist_key) start_status_time
                                                                              from [##TablePlaceHolder##] modality mo,
                                                                                   sps,
                                                                                   pps,
                                                                                   orders o,
                                                                                   visit v,
                                                                                   site_worklist s
                                                                             where [##RelationPlaceHolder##] sps.sps_id = s.sps_id
                                                                               and pps.pps_key = s.pps_key
                                                                               and pps.modality_key = mo.modality_key
                                                                               and o.order_key = s.order_key
                                                                               and v.visit_key = s.visit_key
                                                                               and trunc(s.scheduled_date) between 
                                                                                    :{1} AND
                                                                                    :{2}
                                                                            )
                                                                           ) m", "MinuteParameter", "FromDateFilter", "ToDateFilter");


            // Keys are filter identifiers and values are predicates on the outer alias M, which
            // Oracle matches to the lowercase m because unquoted names ignore case. Dictionary.Add
            // throws on a duplicate key, so each filter appears once.
            mWidgetCompoundSQL.WhereConditions = new Dictionary<string, string>();
            // Each predicate binds a parameter named after the same identifier it is keyed by, so
            // the key and the bind name stay in step.
            mWidgetCompoundSQL.WhereConditions.Add(OrganizationStructureFilter.Identifier, string.Format("M.ORG_STRUCTURE_KEY IN(:{0})", OrganizationStructureFilter.Identifier));
            mWidgetCompoundSQL.WhereConditions.Add(PatientClassFilter.Identifier, string.Format("M.PATIENT_CLASS_KEY IN (:{0})", PatientClassFilter.Identifier));
            mWidgetCompoundSQL.WhereConditions.Add(ModalityTypeFilter.Identifier, string.Format("M.MODALITY_TYPE_KEY IN(:{0})", ModalityTypeFilter.Identifier));
            // nvl turns a null priority into 0, so orders with no priority match only when 0 is
            // among the selected values.
            mWidgetCompoundSQL.WhereConditions.Add(OrderPriorityFilter.Identifier, string.Format("nvl(M.PRIORITY_KEY,0) IN(:{0})", OrderPriorityFilter.Identifier));
            // With no GROUP BY, the sum-and-count select returns a single row, which is the one
            // value the gauge shows.
            this.WidgetCompoundSQL.GroupByClause = "";

            // The drill-down lists only the on-time rows (time_minutes <= X), which means it shows
            // the numerator of the gauge and not the full set. It compares trunc(scheduled_date),
            // as the gauge does, so both include the whole end day when the To bound carries no
            // time part.
            mWidgetCompoundSQL.DrillDownSelectAndFromClause =
                        string.Format(@"select site_worklist_key
                                                                        FROM ( SELECT * 
                                                                          from (select [##ColumnPlaceHolderOnlyName##] site_worklist_key, org_structure_key, ordering_organization_key, patient_class_key, modality_type_key, priority_key, duration,
                                                                                       arrived_date,
                                                                                       nvl(start_datetime, start_status_time) start_date,
                                                                                       ( ( nvl(start_datetime, start_status_time) - arrived_date )*24*60) time_minutes
                                                                                  from (select [##ColumnPlaceHolder##] s.site_worklist_key,
                                                                                               s.org_structure_key, s.ordering_organization_key, v.patient_class_key, mo.modality_type_key, o.priority_key, sps.duration,
                                                                                               pps.start_datetime, 
                                                                                               case when sps.patient_arrived_date > sps.start_datetime then sps.patient_arrived_date else sps.start_datetime end arrived_date,
                                                                                               (select min(status_time) status_time
                                                                                                  from worklist_status_history h,
                                                                                                       configuration c
                                                                                                 where h.site_worklist_key = s.site_worklist_key
                                                                                                   and h.status_key = c.value
                                                                                                   and code = 'InProgressStatusKey'          -- In Progress (Started)
                                                                                                  group by h.site_worklist_key) start_status_time
                                                                                          from [##TablePlaceHolder##] modality mo,
                                                                                               sps,
                                                                                               pps,
                                                                                               orders o,
                                                                                               visit v,
                                                                                               site_worklist s
                                                                                         where [##RelationPlaceHolder##] sps.sps_id = s.sps_id
                                                                                           and pps.pps_key = s.pps_key
                                                                                           and pps.modality_key = mo.modality_key
                                                                                           and o.order_key = s.order_key
                                                                                           and v.visit_key = s.visit_key
                                                                                           and trunc(s.scheduled_date) between 
                                                                                            :{0} AND
                                                                                            :{1}
                                                                                        )
                                                                                ) n where n.time_minutes <= :{2} ) m", "FromDateFilter", "ToDateFilter", "MinuteParameter");

            // The drill-down format arguments run From, To, Minute, unlike the gauge's Minute,
            // From, To, so {0} to {2} must be matched to this list when the text is edited. These
            // predicates name columns of the outer m, which wraps only the on-time rows.
            mWidgetCompoundSQL.DrillDownWhereConditions = new Dictionary<string, string>();
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrganizationStructureFilter.Identifier, string.Format("M.ORG_STRUCTURE_KEY IN(:{0})", OrganizationStructureFilter.Identifier));
            // ordering_organization_key is carried up through both inner selects, so this
            // predicate resolves against m.
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderingOrganizationFilter.Identifier, string.Format("M.ORDERING_ORGANIZATION_KEY IN(:{0})", OrderingOrganizationFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(PatientClassFilter.Identifier, string.Format("M.PATIENT_CLASS_KEY IN (:{0})", PatientClassFilter.Identifier));
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(ModalityTypeFilter.Identifier, string.Format("M.MODALITY_TYPE_KEY IN(:{0})", ModalityTypeFilter.Identifier));
            // The same nvl mapping as the gauge applies, so null priorities match only when 0 is
            // selected.
            mWidgetCompoundSQL.DrillDownWhereConditions.Add(OrderPriorityFilter.Identifier, string.Format("nvl(M.PRIORITY_KEY,0) IN(:{0})", OrderPriorityFilter.Identifier));
        }

        /// <summary>
        /// Description of the widget
        /// </summary>
        public override string Description { get { return "Percentage of patients started within X minutes of the later of arrived and scheduled times"; } }
        /// <summary>
        /// Name of the widget
        /// </summary>
        public override string WidgetName { get { return nameof(PercPatientsStartedWithinXminutesLaterOfArrivedAndScheduledTimes); } }
        /// <summary>
        /// Tree Location of the widget
        /// </summary>
        public override string LocationInTree { get { return "Widgets.Quality.Gauges.% of patients started within X minutes of the later of arrived and scheduled times"; } }


        /// <summary>
        /// Empty, in line with the empty group-by clause; the grouped charts return the identifier
        /// of the filter whose key they group by.
        /// </summary>
        public override string GroupByRelevantFilter => string.Empty;
    }
}
