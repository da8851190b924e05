// Stand-in for the typed DataSet Status of the RIS data store web service (table STATUS).
using System.Data;

namespace Velneto.RISr2.Datastore.WebReference
{
    public class Status : DataSet
    {
        public Status()
        {
            DataSetName = "Status";
            Tables.Add(new STATUSDataTable());
        }

        public STATUSDataTable STATUS
        {
            get { return (STATUSDataTable)Tables["STATUS"]; }
        }

        /// <summary>
        /// Rows are plain DataRow objects here; a generated typed table makes typed rows.
        /// </summary>
        public class STATUSDataTable : DataTable
        {
            public STATUSDataTable()
                : base("STATUS")
            {
                Columns.Add("STATUS_KEY", typeof(decimal));
                Columns.Add("NAME", typeof(string));
            }

            protected override DataTable CreateInstance()
            {
                return new STATUSDataTable();
            }
        }
    }
}
