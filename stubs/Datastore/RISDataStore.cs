// Stand-in for Velneto.RISr2.Datastore.RISDataStore, the client-side cache of the RIS application
// server: lookup tables and widget rows come from the XML files in data/, not from the server.
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace Velneto.RISr2.Datastore
{
    /// <summary>
    /// Answers lookup tables from data/&lt;DataSetName&gt;.xml and widget queries from
    /// data/widgets/&lt;WidgetName&gt;.xml. The widget SQL is Oracle SQL, which nothing here can run:
    /// it is only written to the trace log.
    /// </summary>
    public class RISDataStore
    {
        private const string TraceCategory = "RISDataStore";

        private static readonly RISDataStore mInstance = new RISDataStore();

        private readonly object mLock = new object();
        private readonly Dictionary<string, DataSet> mLookupTables = new Dictionary<string, DataSet>();
        private readonly string mDataFolder = FindDataFolder();

        private RISDataStore()
        {
        }

        public static RISDataStore getInstance()
        {
            return mInstance;
        }

        /// <summary>
        /// The filled lookup DataSet of that name, as an instance of the typed DataSet class of the
        /// same name (WebReference). It is read once and then shared by all callers.
        /// </summary>
        public DataSet getLookupTable(string dataSetName)
        {
            lock (mLock)
            {
                DataSet dataSet;
                if (!mLookupTables.TryGetValue(dataSetName, out dataSet))
                {
                    Type type = typeof(RISDataStore).Assembly.GetType(typeof(RISDataStore).Namespace + ".WebReference." + dataSetName);
                    if (type == null || !typeof(DataSet).IsAssignableFrom(type))
                    {
                        throw new ArgumentException("No lookup DataSet named " + dataSetName, "dataSetName");
                    }
                    dataSet = (DataSet)Activator.CreateInstance(type);
                    loadLookupTable(dataSet);
                    mLookupTables.Add(dataSetName, dataSet);
                }
                return dataSet;
            }
        }

        /// <summary>
        /// Fills the passed typed DataSet in place from data/&lt;DataSetName&gt;.xml. The typed
        /// tables keep their column types; elements they have no column for are ignored.
        /// </summary>
        public void loadLookupTable(DataSet dataSet)
        {
            string path = Path.Combine(mDataFolder, dataSet.DataSetName + ".xml");
            if (!File.Exists(path))
            {
                throw new FileNotFoundException("No lookup data for " + dataSet.DataSetName, path);
            }
            dataSet.Clear();
            dataSet.ReadXml(path, XmlReadMode.IgnoreSchema);
            dataSet.AcceptChanges();
        }

        /// <summary>
        /// Logs the widget's name, SQL and bind values, and answers with a new table holding the
        /// rows of data/widgets/&lt;widgetName&gt;.xml (written with its schema), or an empty table
        /// where there is no such file.
        /// </summary>
        public DataTable getWidgetData(string widgetName, string sql, Dictionary<string, object> bindValues)
        {
            Trace.WriteLine(DescribeQuery(widgetName, sql, bindValues), TraceCategory);

            DataTable table = new DataTable(widgetName);
            string path = Path.Combine(Path.Combine(mDataFolder, "widgets"), widgetName + ".xml");
            if (File.Exists(path))
            {
                table.ReadXml(path);
                table.AcceptChanges();
            }
            return table;
        }

        private static string DescribeQuery(string widgetName, string sql, Dictionary<string, object> bindValues)
        {
            StringBuilder text = new StringBuilder();
            text.AppendLine("Widget query: " + widgetName);
            text.AppendLine(sql);
            if (bindValues != null)
            {
                foreach (KeyValuePair<string, object> bind in bindValues)
                {
                    text.AppendLine(string.Format(CultureInfo.InvariantCulture, "  :{0} = {1}", bind.Key, DescribeValue(bind.Value)));
                }
            }
            return text.ToString();
        }

        private static string DescribeValue(object value)
        {
            if (value == null || value == DBNull.Value)
            {
                return "NULL";
            }
            System.Collections.IEnumerable list = value as System.Collections.IEnumerable;
            if (list != null && !(value is string))
            {
                return "[" + string.Join(", ", list.Cast<object>().Select(DescribeValue)) + "]";
            }
            if (value is DateTime)
            {
                return ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + " (DateTime)";
            }
            return string.Format(CultureInfo.InvariantCulture, "{0} ({1})", value, value.GetType().Name);
        }

        /// <summary>
        /// data/ next to this assembly. CodeBase is tried first because it names the original
        /// folder even when a test runner shadow-copies the assembly.
        /// </summary>
        private static string FindDataFolder()
        {
            List<string> folders = new List<string>();
            try
            {
                folders.Add(Path.GetDirectoryName(new Uri(typeof(RISDataStore).Assembly.CodeBase).LocalPath));
            }
            catch (Exception)
            {
                // CodeBase may be missing or not a file URI; the other folders are tried.
            }
            folders.Add(Path.GetDirectoryName(typeof(RISDataStore).Assembly.Location));
            folders.Add(AppDomain.CurrentDomain.BaseDirectory);

            foreach (string folder in folders)
            {
                if (!string.IsNullOrEmpty(folder) && Directory.Exists(Path.Combine(folder, "data")))
                {
                    return Path.Combine(folder, "data");
                }
            }
            return Path.Combine(folders[folders.Count - 1], "data");
        }
    }
}
