// Stand-in for the typed DataSet PatientClass of the RIS data store web service (table PATIENT_CLASS).
using System.Data;

namespace Velneto.RISr2.Datastore.WebReference
{
    public class PatientClass : DataSet
    {
        public PatientClass()
        {
            DataSetName = "PatientClass";
            Tables.Add(new PATIENT_CLASSDataTable());
        }

        public PATIENT_CLASSDataTable PATIENT_CLASS
        {
            get { return (PATIENT_CLASSDataTable)Tables["PATIENT_CLASS"]; }
        }

        /// <summary>
        /// Rows are plain DataRow objects here, whereas a generated typed table makes typed rows.
        /// </summary>
        public class PATIENT_CLASSDataTable : DataTable
        {
            public PATIENT_CLASSDataTable()
                : base("PATIENT_CLASS")
            {
                Columns.Add("PATIENT_CLASS_KEY", typeof(decimal));
                Columns.Add("DESCRIPTION", typeof(string));
            }

            protected override DataTable CreateInstance()
            {
                return new PATIENT_CLASSDataTable();
            }
        }
    }
}
