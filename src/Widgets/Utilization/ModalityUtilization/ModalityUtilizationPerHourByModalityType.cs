/*
 * Produces the same hourly signature scores as the per-modality widget, but groups them by
 * modality type and hour. Each bar is therefore the plain average over every (modality, day) row
 * of that type at that hour, with every row weighted equally whichever modality it came from.
 * Dates and the hour range are bound inside the select text. The filters for organisation
 * structure, modality type and modality are applied through WhereConditions on alias M.
 */
using System.Collections.Generic;
using Velneto.RISr2.Lib.Dashboard;
using Velneto.RISr2.r2Dashboard.Filters;

namespace Velneto.RISr2.r2Dashboard.Widgets.Utilization.ModalityUtilization
{
    public class ModalityUtilizationPerHourByModalityType : BaseWidgets.ClusteredColumnChartBase
    {
        public ModalityUtilizationPerHourByModalityType()
        {
        }

        /// <summary>
        /// ModalityFilter is offered even though grouping is by type; selecting modalities narrows
        /// which rows feed each type's average.
        /// </summary>
        protected override void CreateFilters()
        {
            List<string> strFilterList = new List<string> { "DateFilter", HourRangeFilter.Identifier, ModalityTypeFilter.Identifier, ModalityFilter.Identifier, OrganizationStructureFilter.Identifier};
            FilterData.AddRange(DashboardHelper.CreateWidgetDataList(strFilterList));
        }

        protected override void CreateWidgetSQL()
        {
            // Scoring per hour slice is as in the per-modality widget: the characters '1' to 'F'
            // are weighted 100 to 1500 and the total is divided by 60. The bar name comes from a
            // scalar subquery on modality_type_key. Example: two modalities of one type scoring 40
            // and 80 at hour 10 on one day and 60 on another give (40 + 80 + 60) / 3 = 60.0.
            mWidgetCompoundSQL.SelectAndFromCaluse = string.Format(
                                                            $@" 
                                                            select m.hour_scheduled, (select description from modality_type mt where mt.modality_type_key = m.modality_type_key) name, round((sum(percent_utilization)/count(0)),1) modality_utilization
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

            // Keyed by filter identifier; each text tests a column carried up through the nested
            // selects into M.
            mWidgetCompoundSQL.WhereConditions = new Dictionary<string, string>();

            mWidgetCompoundSQL.WhereConditions.Add(OrganizationStructureFilter.Identifier, $"M.ORG_STRUCTURE_KEY IN(:{OrganizationStructureFilter.Identifier})");
            mWidgetCompoundSQL.WhereConditions.Add(ModalityTypeFilter.Identifier, $"M.MODALITY_TYPE_KEY IN(:{ModalityTypeFilter.Identifier})");
            mWidgetCompoundSQL.WhereConditions.Add(ModalityFilter.Identifier, $"M.MODALITY_KEY IN(:{ModalityFilter.Identifier})");

            // Grouping by modality_type_key, rather than by modality, is what merges modalities
            // into one bar per type. The name subquery is valid here because it correlates on that
            // group key.
            mWidgetCompoundSQL.GroupByClause = "group by m.modality_type_key, hour_scheduled";
        }

        public override string Description
        {
            get
            {
                return "Modality utilization per hour, by modality type.";
            }
        }
        public override string LocationInTree
        {
            get
            {
                return @"Widgets.Utilization.Modality Utilization.Per Hour.By Modality Type";
            }
        }
        public override string WidgetName
        {
            get
            {
                return "ModalityUtilizationPerHourByModalityType";
            }
        }
        /// <summary>
        /// Names the modality type filter, matching the grouping key.
        /// </summary>
        public override string GroupByRelevantFilter
        {
            get
            {
                return ModalityTypeFilter.Identifier;
            }
        }

    }
}
