// Stand-in for the typed DataSet ModalityType of the RIS data store web service (table MODALITY_TYPE).
using System.Data;

namespace Velneto.RISr2.Datastore.WebReference
{
    public class ModalityType : DataSet
    {
        public ModalityType()
        {
            DataSetName = "ModalityType";
            Tables.Add(new MODALITY_TYPEDataTable());
        }

        public MODALITY_TYPEDataTable MODALITY_TYPE
        {
            get { return (MODALITY_TYPEDataTable)Tables["MODALITY_TYPE"]; }
        }

        /// <summary>
        /// Rows are plain DataRow objects here, whereas a generated typed table makes typed rows.
        /// </summary>
        public class MODALITY_TYPEDataTable : DataTable
        {
            public MODALITY_TYPEDataTable()
                : base("MODALITY_TYPE")
            {
                Columns.Add("MODALITY_TYPE_KEY", typeof(decimal));
                Columns.Add("DESCRIPTION", typeof(string));
            }

            protected override DataTable CreateInstance()
            {
                return new MODALITY_TYPEDataTable();
            }
        }
    }
}
