// Stand-in for the typed DataSet BodyPart of the RIS data store web service (table BODY_PART).
using System.Data;

namespace Velneto.RISr2.Datastore.WebReference
{
    public class BodyPart : DataSet
    {
        public BodyPart()
        {
            DataSetName = "BodyPart";
            Tables.Add(new BODY_PARTDataTable());
        }

        public BODY_PARTDataTable BODY_PART
        {
            get { return (BODY_PARTDataTable)Tables["BODY_PART"]; }
        }

        /// <summary>
        /// Rows are plain DataRow objects here; a generated typed table makes typed rows.
        /// </summary>
        public class BODY_PARTDataTable : DataTable
        {
            public BODY_PARTDataTable()
                : base("BODY_PART")
            {
                Columns.Add("BODY_PART_KEY", typeof(decimal));
                Columns.Add("DESCRIPTION", typeof(string));
            }

            protected override DataTable CreateInstance()
            {
                return new BODY_PARTDataTable();
            }
        }
    }
}
