// Stand-in for the typed DataSet Modality of the RIS data store web service (table MODALITY).
using System.Data;

namespace Velneto.RISr2.Datastore.WebReference
{
    public class Modality : DataSet
    {
        public Modality()
        {
            DataSetName = "Modality";
            Tables.Add(new MODALITYDataTable());
        }

        public MODALITYDataTable MODALITY
        {
            get { return (MODALITYDataTable)Tables["MODALITY"]; }
        }

        /// <summary>
        /// Rows are plain DataRow objects here; a generated typed table makes typed rows.
        /// </summary>
        public class MODALITYDataTable : DataTable
        {
            public MODALITYDataTable()
                : base("MODALITY")
            {
                Columns.Add("MODALITY_KEY", typeof(decimal));
                Columns.Add("DESCRIPTION", typeof(string));
            }

            protected override DataTable CreateInstance()
            {
                return new MODALITYDataTable();
            }
        }
    }
}
