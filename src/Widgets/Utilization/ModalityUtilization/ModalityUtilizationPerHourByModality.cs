/*
 * Builds the SQL for a clustered column chart of an hourly percent_utilization score per modality,
 * derived from the signature string of modality_booking_summary rows. Each booking-summary row
 * whose scheduled_day lies in the date range is paired with the hours 0 to 23, and each pair is
 * scored from its 60-character slice of the signature. Pairs outside the selected hour range are
 * dropped before the outer query averages the scores per modality and hour. CreateFilters lists
 * the dashboard filters, and CreateWidgetSQL stores the select text, conditions and grouping in
 * mWidgetCompoundSQL.
 */
using System.Collections.Generic;
using Velneto.RISr2.Lib.Dashboard;
using Velneto.RISr2.r2Dashboard.Filters;

namespace Velneto.RISr2.r2Dashboard.Widgets.Utilization.ModalityUtilization
{
    public class ModalityUtilizationPerHourByModality : BaseWidgets.ClusteredColumnChartBase
    {
        public ModalityUtilizationPerHourByModality()
        {
        }

        /// <summary>
        /// HourRangeFilter has no entry in WhereConditions. Its bounds enter the query as the
        /// :FromHourRange and :ToHourRange binds written directly into the select text, and both
        /// bounds are inclusive.
        /// </summary>
        protected override void CreateFilters()
        {
            List<string> strFilterList = new List<string> { "DateFilter", HourRangeFilter.Identifier, ModalityTypeFilter.Identifier, ModalityFilter.Identifier, OrganizationStructureFilter.Identifier};
            FilterData.AddRange(DashboardHelper.CreateWidgetDataList(strFilterList));
        }

        protected override void CreateWidgetSQL()
        {
            // Each hour's score takes the 60-character slice of signature starting at character
            // hour * 60. It counts the characters '1' to '9' and 'A' to 'F', weighted 100 to 1500,
            // and divides the total by 60; any other character adds nothing. Example: a slice with
            // 30 '1' characters and 30 others scores 30 × 100 / 60 = 50, and a slice of all 'F'
            // scores 1500. The divisor stays 60 even if the slice is shorter. The outer value is
            // sum over COUNT(0), rounded to one decimal, so scores of 50 and 100 on two days give
            // 75.0.
            mWidgetCompoundSQL.SelectAndFromCaluse = string.Format(
                                                            $@" 
                                                            select m.hour_scheduled, m.descr name, round((sum(percent_utilization)/count(0)),1) modality_utilization
                                                                FROM (SELECT *
                                                                  from (select modality_key, descr, scheduled_day, modality_type_key, org_structure_key, percent_utilization,
                                                                               hour hour_scheduled, 
                                                                               to_char(scheduled_day, 'DD-MON-YYYY') day_scheduled, 
                                                                               to_char(trunc(scheduled_day,'D'), 'DD-MON-YYYY') week_scheduled,
                                                                               to_char(scheduled_day, 'MON-YYYY') month_scheduled,
                                                                               to_char(scheduled_day, 'YYYY') year_scheduled
                                                                          from (select h.hour, b.modality_key, mo.description descr, b.scheduled_day, modality_type_key, mo.org_structure_key,
                                                                                       (((regexp_count(substr(signature, (h.hour*60), (60)),'1')*100)+
                                                                                         (regexp_count(substr(signature, (h.hour*60), (60)),'2')*200)+
                                                                                         (regexp_count(substr(signature, (h.hour*60), (60)),'3')*300)+
                                                                                         (regexp_count(substr(signature, (h.hour*60), (60)),'4')*400)+
                                                                                         (regexp_count(substr(signature, (h.hour*60), (60)),'5')*500)+
                                                                                         (regexp_count(substr(signature, (h.hour*60), (60)),'6')*600)+
                                                                                         (regexp_count(substr(signature, (h.hour*60), (60)),'7')*700)+
                                                                                         (regexp_count(substr(signature, (h.hour*60), (60)),'8')*800)+
                                                                                         (regexp_count(substr(signature, (h.hour*60), (60)),'9')*900)+
                                                                                         (regexp_count(substr(signature, (h.hour*60), (60)),'A')*1000)+
                                                                                         (regexp_count(substr(signature, (h.hour*60), (60)),'B')*1100)+
                                                                                         (regexp_count(substr(signature, (h.hour*60), (60)),'C')*1200)+
                                                                                         (regexp_count(substr(signature, (h.hour*60), (60)),'D')*1300)+
                                                                                         (regexp_count(substr(signature, (h.hour*60), (60)),'E')*1400)+
                                                                                         (regexp_count(substr(signature, (h.hour*60), (60)),'F')*1500))/(60)) percent_utilization
                                                                                    from modality_booking_summary b,
                                                                                         modality mo,
                                                                                         (select rownum-1 hour
                                                                                            from (select * 
                                                                                                    from dual
                                                                                                  connect by level <= 24)) h
                                                                                   where b.modality_key = mo.modality_key
                                                                                     and b.scheduled_day between                                                                                 
                                                                                :{FromDateFilter.Identifier} AND
                                                                                :{ToDateFilter.Identifier} ) n
                                                                              ) n

                                                                 where n.hour_scheduled >= :FromHourRange 
                                                                   and n.hour_scheduled <= :ToHourRange
                                                                   ) m", FromDateFilter.Identifier, ToDateFilter.Identifier);

            // Conditions are keyed by filter identifier and tested against alias M. The dates and
            // hour range are absent here because they are already bound inside the select text.
            // org_structure_key comes from the modality row.
            mWidgetCompoundSQL.WhereConditions = new Dictionary<string, string>();

            mWidgetCompoundSQL.WhereConditions.Add(OrganizationStructureFilter.Identifier, $"M.ORG_STRUCTURE_KEY IN(:{OrganizationStructureFilter.Identifier})");
            mWidgetCompoundSQL.WhereConditions.Add(ModalityTypeFilter.Identifier, $"M.MODALITY_TYPE_KEY IN(:{ModalityTypeFilter.Identifier})");
            mWidgetCompoundSQL.WhereConditions.Add(ModalityFilter.Identifier, $"M.MODALITY_KEY IN(:{ModalityFilter.Identifier})");

            // descr has to be a group column because the select returns m.descr directly.
            // modality_key is grouped too, so two modalities that share a description stay
            // separate.
            mWidgetCompoundSQL.GroupByClause = "group by m.modality_key, m.descr, hour_scheduled";
        }

        public override string Description
        {
            get
            {
                return "Modality utilization per hour, by modality.";
            }
        }
        public override string LocationInTree
        {
            get
            {
                return @"Widgets.Utilization.Modality Utilization.Per Hour.By Modality";
            }
        }
        public override string WidgetName
        {
            get
            {
                return "ModalityUtilizationPerHourByModality";
            }
        }

        /// <summary>
        /// Names the modality filter, the dimension that, together with the hour, defines each bar.
        /// </summary>
        public override string GroupByRelevantFilter
        {
            get
            {
                return ModalityFilter.Identifier;
            }
        }

    }
}
