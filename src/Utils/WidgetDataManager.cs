/*
 * LoadWidgetData raises OnDataRetrievalStarted, builds the SQL and its bind values on the calling
 * thread and stores the SQL on the widget. It then runs the data store query on a thread-pool
 * thread and posts the result or exception back to the caller's SynchronizationContext. There
 * EndRetrieval sets DataSource only for a non-empty table, and it raises OnDataRetrievalEnded with
 * Finished, FinishedNoData or Error. A failure while building the SQL ends the load at once with
 * Error. BuildWidgetSQL fills the extended-filter placeholders, adds conditions for included
 * filters and expands list binds into numbered ones.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using Infragistics.Win.UltraWinGrid;
using log4net;
using Velneto.RISr2.Datastore;
using Velneto.RISr2.Lib;
using Velneto.RISr2.Lib.Dashboard;
using Velneto.RISr2.r2Dashboard.Filters;

namespace Velneto.RISr2.r2Dashboard.Utils
{
    /// <summary>
    /// Loads a widget's data: assembles its SQL from the WidgetCompoundSQL parts and the filter
    /// data, runs the query off the UI thread through the data store, then hands the rows to the
    /// widget on the thread that asked for the load.
    /// </summary>
    public class WidgetDataManager
    {
        public static readonly ILog Logger = LogWriter.LogManager.GetCachedLogger("r2ui.Dashboard");

        public delegate void DataRetrievalHandler(object sender, WidgetEventArgs e);

        public event DataRetrievalHandler OnDataRetrievalStarted;
        public event DataRetrievalHandler OnDataRetrievalEnded;

        private const string ColumnPlaceHolder = "[##ColumnPlaceHolder##]";
        private const string ColumnPlaceHolderOnlyName = "[##ColumnPlaceHolderOnlyName##]";
        private const string TablePlaceHolder = "[##TablePlaceHolder##]";
        private const string RelationPlaceHolder = "[##RelationPlaceHolder##]";

        public void LoadWidgetData(IWidget widget)
        {
            // The context is captured before queuing. Without a UI context, the plain
            // SynchronizationContext posts to the thread pool, so EndRetrieval then runs on a pool
            // thread.
            SynchronizationContext callerContext = SynchronizationContext.Current ?? new SynchronizationContext();
            OnDataRetrievalStarted?.Invoke(this, new WidgetEventArgs(widget, WidgetDataRetrivalState.Started));

            string widgetName = widget.WidgetName;
            Dictionary<string, object> bindValues = new Dictionary<string, object>();
            string sql;
            try
            {
                sql = BuildWidgetSQL(widget.WidgetCompoundSQL, widget.FilterData, bindValues);
                widget.WidgetSQL = sql;
            }
            catch (Exception e)
            {
                Logger.Error(e);
                OnDataRetrievalEnded?.Invoke(this, new WidgetEventArgs(widget, WidgetDataRetrivalState.Error));
                return;
            }

            ThreadPool.QueueUserWorkItem(state =>
            {
                DataTable result = null;
                Exception error = null;
                try
                {
                    result = RISDataStore.getInstance().getWidgetData(widgetName, sql, bindValues);
                }
                catch (Exception e)
                {
                    error = e;
                }
                // The exception is carried as a value because an unhandled one on a pool thread
                // would end the process. EndRetrieval rethrows it on the caller's context.
                callerContext.Post(s => EndRetrieval(widget, result, error), null);
            });
        }

        private void EndRetrieval(IWidget widget, DataTable result, Exception error)
        {
            WidgetDataRetrivalState retrivalState = WidgetDataRetrivalState.Error;
            try
            {
                if (error != null)
                {
                    // The rethrow only routes the error into the shared catch, which logs it.
                    // retrivalState stays Error.
                    throw error;
                }
                if (result.Rows.Count == 0)
                {
                    // An empty table is not handed on: the line and clustered charts can't build from one.
                    retrivalState = WidgetDataRetrivalState.FinishedNoData;
                }
                else
                {
                    widget.DataSource = result;
                    retrivalState = WidgetDataRetrivalState.Finished;
                }
            }
            catch (Exception e)
            {
                Logger.Error(e);
            }
            OnDataRetrievalEnded?.Invoke(this, new WidgetEventArgs(widget, retrivalState));
        }

        /// <summary>
        /// select and from (placeholders filled by the extended filters) + WHERE with the condition of
        /// each filter that restricts + group by; fills bindValues with the named binds the text uses.
        /// </summary>
        internal static string BuildWidgetSQL(WidgetCompoundSQL compoundSQL, List<WidgetFilterData> filterData, Dictionary<string, object> bindValues)
        {
            // A filter counts as extended only when all three column fields are set. Each extended
            // filter gets the alias EXT0, EXT1, ... in list order.
            List<WidgetFilterData> extendedFilters = filterData.Where(f => f.CustomColumnName != null && f.CustomColumnParentTable != null && f.PrimaryKeyColumnName != null).ToList();
            string columns = string.Empty, columnNames = string.Empty, tables = string.Empty, relations = string.Empty;
            for (int i = 0; i < extendedFilters.Count; i++)
            {
                WidgetFilterData f = extendedFilters[i];
                string alias = "EXT" + i;
                // For a filter at index 0 with column REFERRAL_SOURCE_KEY, table ORDERS and key
                // ORDER_KEY, this yields "EXT0.REFERRAL_SOURCE_KEY REFERRAL_SOURCE_KEY, ", "ORDERS
                // EXT0, " and "EXT0.ORDER_KEY = s.ORDER_KEY AND ". With no extended filters, every
                // placeholder becomes empty.
                columns += string.Format("{0}.{1} {1}, ", alias, f.CustomColumnName);
                columnNames += f.CustomColumnName + ", ";
                tables += string.Format("{0} {1}, ", f.CustomColumnParentTable, alias);
                relations += string.Format("{0}.{1} = s.{1} AND ", alias, f.PrimaryKeyColumnName);
            }
            string sql = compoundSQL.SelectAndFromCaluse
                .Replace(ColumnPlaceHolderOnlyName, columnNames)
                .Replace(ColumnPlaceHolder, columns)
                .Replace(TablePlaceHolder, tables)
                .Replace(RelationPlaceHolder, relations);

            List<string> conditions = new List<string>();
            // Only included filters add conditions. A condition found in WhereConditions wins. An
            // extended filter without one gets "M.<column> IN (:<Identifier>)", and its bind is
            // expanded below. Any other filter adds nothing.
            foreach (WidgetFilterData f in filterData.Where(f => f.IncludeFilter))
            {
                string condition;
                if (compoundSQL.WhereConditions.TryGetValue(f.Identifier, out condition))
                {
                    conditions.Add(condition);
                }
                else if (extendedFilters.Contains(f))
                {
                    conditions.Add(string.Format("M.{0} IN (:{1})", f.CustomColumnName, f.Identifier));
                }
            }
            if (conditions.Count > 0)
            {
                sql += " WHERE " + string.Join(" AND ", conditions);
            }
            sql += " " + compoundSQL.GroupByClause;

            // Binds are collected for every filter, whether included or not. The list case runs
            // only when the SQL text names ":Identifier".
            foreach (WidgetFilterData f in filterData)
            {
                if (f.Identifier == DateFilter.Identifier)
                {
                    DateTime fromDate, toDate;
                    GetDateRange(f, out fromDate, out toDate);
                    bindValues[FromDateFilter.Identifier] = fromDate;
                    bindValues[ToDateFilter.Identifier] = toDate;
                }
                else if (f.Identifier == HourRangeFilter.Identifier)
                {
                    // Only the hour is bound, so a range of 08:45 to 17:10 binds 8 and 17.
                    bindValues["FromHourRange"] = ((DateTime)f.Values[0]).Hour;
                    bindValues["ToHourRange"] = ((DateTime)f.Values[1]).Hour;
                }
                else if (f.Identifier == HourParameter.Identifier || f.Identifier == MinuteParameter.Identifier)
                {
                    bindValues[f.Identifier] = f.Values[0];
                }
                else if (sql.Contains(":" + f.Identifier))
                {
                    // Oracle binds one value per name, so a list becomes :X0, :X1, ... inside its IN ( ).
                    List<string> names = new List<string>();
                    for (int i = 0; i < f.Values.Count; i++)
                    {
                        names.Add(":" + f.Identifier + i);
                        bindValues[f.Identifier + i] = f.Values[i];
                    }
                    // For Identifier X with values 3 and 7, this binds X0=3 and X1=7 and rewrites
                    // ":X" as ":X0, :X1".
                    sql = sql.Replace(":" + f.Identifier, string.Join(", ", names));
                }
            }
            return sql;
        }

        private static void GetDateRange(WidgetFilterData dateFilterData, out DateTime fromDate, out DateTime toDate)
        {
            // Two values form an absolute from/to pair. Otherwise Values[0] is read as a list of
            // FilterCondition.
            if (dateFilterData.Values.Count == 2)
            {
                fromDate = (DateTime)dateFilterData.Values[0];
                toDate = (DateTime)dateFilterData.Values[1];
                return;
            }
            // Relative: two conditions on the date, each a number of days from today.
            fromDate = DateTime.MinValue;
            toDate = DateTime.MaxValue;
            foreach (FilterCondition condition in (IEnumerable)dateFilterData.Values[0])
            {
                // CompareValue -7 with >= sets fromDate to midnight seven days ago. CompareValue 0
                // with any other operator sets toDate to today at 23:59:59.9999999. A side with no
                // condition stays at MinValue or MaxValue.
                DateTime date = DateTime.Today.AddDays(Convert.ToDouble(condition.CompareValue));
                if (condition.ComparisionOperator == FilterComparisionOperator.GreaterThanOrEqualTo || condition.ComparisionOperator == FilterComparisionOperator.GreaterThan)
                {
                    fromDate = date;
                }
                else
                {
                    toDate = date.AddDays(1).AddTicks(-1);
                }
            }
        }
    }
}
