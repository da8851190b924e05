// Stand-in for the typed DataSet OrderingOrganization of the RIS data store web service (table ORDERING_ORGANIZATION).
using System.Data;

namespace Velneto.RISr2.Datastore.WebReference
{
    public class OrderingOrganization : DataSet
    {
        public OrderingOrganization()
        {
            DataSetName = "OrderingOrganization";
            Tables.Add(new ORDERING_ORGANIZATIONDataTable());
        }

        public ORDERING_ORGANIZATIONDataTable ORDERING_ORGANIZATION
        {
            get { return (ORDERING_ORGANIZATIONDataTable)Tables["ORDERING_ORGANIZATION"]; }
        }

        /// <summary>
        /// Rows are plain DataRow objects here, whereas a generated typed table makes typed rows
        /// with a NAME property.
        /// </summary>
        public class ORDERING_ORGANIZATIONDataTable : DataTable
        {
            public ORDERING_ORGANIZATIONDataTable()
                : base("ORDERING_ORGANIZATION")
            {
                Columns.Add("ORDERING_ORGANIZATION_KEY", typeof(decimal));
                Columns.Add("NAME", typeof(string));
            }

            protected override DataTable CreateInstance()
            {
                return new ORDERING_ORGANIZATIONDataTable();
            }
        }
    }
}
