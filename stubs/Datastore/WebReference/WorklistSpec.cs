// Stand-in for the typed DataSet WorklistSpec of the RIS data store web service (table
// WORKLIST_SPEC; a row with no SQL_WHERE_CLAUSE can be a drill-down target).
using System.Data;

namespace Velneto.RISr2.Datastore.WebReference
{
    public class WorklistSpec : DataSet
    {
        public WorklistSpec()
        {
            DataSetName = "WorklistSpec";
            Tables.Add(new WORKLIST_SPECDataTable());
        }

        public WORKLIST_SPECDataTable WORKLIST_SPEC
        {
            get { return (WORKLIST_SPECDataTable)Tables["WORKLIST_SPEC"]; }
        }

        /// <summary>
        /// Rows are plain DataRow objects here, whereas a generated typed table makes typed rows
        /// with properties for WORKLIST_NAME and SQL_WHERE_CLAUSE.
        /// </summary>
        public class WORKLIST_SPECDataTable : DataTable
        {
            public WORKLIST_SPECDataTable()
                : base("WORKLIST_SPEC")
            {
                Columns.Add("WORKLIST_SPEC_KEY", typeof(decimal));
                Columns.Add("WORKLIST_NAME", typeof(string));
                Columns.Add("SQL_WHERE_CLAUSE", typeof(string));
            }

            public DataColumn WORKLIST_SPEC_KEYColumn
            {
                get { return Columns["WORKLIST_SPEC_KEY"]; }
            }

            public DataColumn WORKLIST_NAMEColumn
            {
                get { return Columns["WORKLIST_NAME"]; }
            }

            public DataColumn SQL_WHERE_CLAUSEColumn
            {
                get { return Columns["SQL_WHERE_CLAUSE"]; }
            }

            protected override DataTable CreateInstance()
            {
                return new WORKLIST_SPECDataTable();
            }
        }
    }
}
