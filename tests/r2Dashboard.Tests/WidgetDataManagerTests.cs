/*
 * xUnit tests that drive WidgetDataManager through widgets built by WidgetFactory. Each test
 * rewrites filter values and then runs the asynchronous load on a Windows Forms synchronization
 * context. The tests check the reported retrieval states, the DataTable left in DataSource, the
 * assembled SQL and the bind parameters. Load is the shared helper that runs a load and gathers
 * its states, and Replace sets one named filter before loading.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Infragistics.Win.UltraWinGrid;
using Velneto.RISr2.Datastore;
using Velneto.RISr2.Lib.Dashboard;
using Velneto.RISr2.r2Dashboard;
using Velneto.RISr2.r2Dashboard.Factory;
using Velneto.RISr2.r2Dashboard.Utils;
using Xunit;

namespace r2Dashboard.Tests
{
    public class WidgetDataManagerTests
    {
        /// <summary>
        /// Records the state from each Started and Ended event in order, then waits for both. If 20
        /// seconds pass first, it returns a shorter array, which fails the caller's assertions.
        /// </summary>
        private static WidgetDataRetrivalState[] Load(IWidget widget)
        {
            List<WidgetDataRetrivalState> states = new List<WidgetDataRetrivalState>();
            SynchronizationContext previous = SynchronizationContext.Current;
            // With a WindowsFormsSynchronizationContext installed, work posted to the current
            // context can run when Application.DoEvents pumps messages in the wait loop below.
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            try
            {
                WidgetDataManager manager = new WidgetDataManager();
                manager.OnDataRetrievalStarted += (s, e) => states.Add(e.RetrivalState);
                manager.OnDataRetrievalEnded += (s, e) => states.Add(e.RetrivalState);
                manager.LoadWidgetData(widget);
                DateTime deadline = DateTime.Now.AddSeconds(20);
                while (states.Count < 2 && DateTime.Now < deadline)
                {
                    Application.DoEvents();
                    Thread.Sleep(10);
                }
            }
            finally
            {
                // Restores the earlier context so later code on this thread does not inherit the
                // Windows Forms one.
                SynchronizationContext.SetSynchronizationContext(previous);
            }
            return states.ToArray();
        }

        private static void Replace(IWidget widget, string identifier, List<object> values, bool includeFilter)
        {
            // Single throws unless exactly one filter has this identifier, so a wrong name fails
            // the test here.
            WidgetFilterData data = widget.FilterData.Single(f => f.Identifier == identifier);
            data.Values = values;
            data.IncludeFilter = includeFilter;
        }

        [Fact]
        public void LoadsTheAssembledQueryIntoTheWidget()
        {
            IWidget widget = WidgetFactory.getWidget("TATArrivedToCompletedByModalityType");
            DateTime from = new DateTime(2026, 12, 1), to = new DateTime(2026, 12, 7);
            Replace(widget, "DateFilter", new List<object> { from, to }, true);
            Replace(widget, "ModalityTypeFilter", new List<object> { "1", "3" }, true);

            Assert.Equal(new[] { WidgetDataRetrivalState.Started, WidgetDataRetrivalState.Finished }, Load(widget));

            // Only the first three rows are checked, by the text of their first column.
            Assert.Equal(new[] { "CT", "MR", "US" }, ((DataTable)widget.DataSource).Rows.Cast<DataRow>().Take(3).Select(r => r[0].ToString()));
            string sql = widget.WidgetSQL;
            // The two modality values become numbered placeholders, ModalityTypeFilter0 and
            // ModalityTypeFilter1, in list order. The organization filter is never set, so it adds
            // neither a clause nor a bind, and no unreplaced "[##" marker may remain.
            Assert.Contains(" WHERE M.MODALITY_TYPE_KEY IN(:ModalityTypeFilter0, :ModalityTypeFilter1) GROUP BY M.MODALITY_TYPE_KEY", sql);
            Assert.DoesNotContain("M.ORG_STRUCTURE_KEY", sql);
            Assert.DoesNotContain("[##", sql);

            Dictionary<string, object> binds = new Dictionary<string, object>();
            // Calling BuildWidgetSQL again on the same compound SQL and filters must give exactly
            // the SQL the load used, and it fills binds as it does so.
            Assert.Equal(sql, WidgetDataManager.BuildWidgetSQL(widget.WidgetCompoundSQL, widget.FilterData, binds));
            Assert.Equal(from, binds["FromDateFilter"]);
            Assert.Equal(to, binds["ToDateFilter"]);
            Assert.Equal("1", binds["ModalityTypeFilter0"]);
            Assert.Equal("3", binds["ModalityTypeFilter1"]);
            Assert.False(binds.ContainsKey("OrganizationStructureFilter0"));
        }

        [Fact]
        public void RelativeDatesAndHourRangeBindAsDatesAndHours()
        {
            IWidget widget = WidgetFactory.getWidget("ModalityUtilizationPerHourByModalityType");
            // Relative conditions given as day offsets from today, here from -7 through 0.
            List<FilterCondition> lastWeek = new List<FilterCondition>
            {
                new FilterCondition(FilterComparisionOperator.GreaterThanOrEqualTo, -7),
                new FilterCondition(FilterComparisionOperator.LessThanOrEqualTo, 0)
            };
            Replace(widget, "DateFilter", new List<object> { lastWeek }, true);
            Replace(widget, "HourRangeFilter", new List<object> { new DateTime(2026, 1, 1, 8, 0, 0), new DateTime(2026, 1, 1, 17, 30, 0) }, true);

            Dictionary<string, object> binds = new Dictionary<string, object>();
            WidgetDataManager.BuildWidgetSQL(widget.WidgetCompoundSQL, widget.FilterData, binds);

            // Trace: the offset of -7 binds midnight seven days ago, and the offset of 0 binds one
            // tick before tomorrow's midnight, which is the end of today.
            Assert.Equal(DateTime.Today.AddDays(-7), binds["FromDateFilter"]);
            Assert.Equal(DateTime.Today.AddDays(1).AddTicks(-1), binds["ToDateFilter"]);
            Assert.Equal(8, binds["FromHourRange"]);
            // Only the hour part is bound, so 17:30 binds 17.
            Assert.Equal(17, binds["ToHourRange"]);
        }

        [Fact]
        public void EndsWithNoDataWhenTheStoreHasNoRows()
        {
            IWidget widget = WidgetFactory.getWidget("TATArrivedToCompletedByPatientClass");

            Assert.Equal(new[] { WidgetDataRetrivalState.Started, WidgetDataRetrivalState.FinishedNoData }, Load(widget));
        }

        [Fact]
        public void EndsWithErrorWhenTheQueryFails()
        {
            IWidget widget = WidgetFactory.getWidget("TATArrivedToCompletedByOrderPriority");
            // CodeBase is a URI, and LocalPath turns it into the file path of the folder that
            // holds the datastore assembly.
            string folder = Path.GetDirectoryName(new Uri(typeof(RISDataStore).Assembly.CodeBase).LocalPath);
            string answer = Path.Combine(folder, "data", "widgets", widget.WidgetName + ".xml");
            // A file for this widget that does not hold a table makes the load end in the Error
            // state.
            File.WriteAllText(answer, "not a table");
            try
            {
                Assert.Equal(new[] { WidgetDataRetrivalState.Started, WidgetDataRetrivalState.Error }, Load(widget));
            }
            finally
            {
                // Deleted in finally, so the malformed file cannot affect later runs.
                File.Delete(answer);
            }
        }
    }
}
