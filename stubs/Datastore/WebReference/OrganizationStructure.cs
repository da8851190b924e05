// Stand-in for the typed DataSet OrganizationStructure of the RIS data store web service (table
// ORG_STRUCTURE, a tree by PARENT_ORG_STRUCTURE_KEY).
using System;
using System.Data;

namespace Velneto.RISr2.Datastore.WebReference
{
    public class OrganizationStructure : DataSet
    {
        public OrganizationStructure()
        {
            DataSetName = "OrganizationStructure";
            Tables.Add(new ORG_STRUCTUREDataTable());
        }

        public ORG_STRUCTUREDataTable ORG_STRUCTURE
        {
            get { return (ORG_STRUCTUREDataTable)Tables["ORG_STRUCTURE"]; }
        }

        public class ORG_STRUCTUREDataTable : DataTable
        {
            public ORG_STRUCTUREDataTable()
                : base("ORG_STRUCTURE")
            {
                DataColumn key = Columns.Add("ORG_STRUCTURE_KEY", typeof(decimal));
                key.AllowDBNull = false;
                Columns.Add("PARENT_ORG_STRUCTURE_KEY", typeof(decimal));
                Columns.Add("CODE", typeof(string));
                Columns.Add("DESCRIPTION", typeof(string));
                PrimaryKey = new DataColumn[] { key };
            }

            public DataColumn PARENT_ORG_STRUCTURE_KEYColumn
            {
                get { return Columns["PARENT_ORG_STRUCTURE_KEY"]; }
            }

            public ORG_STRUCTURERow FindByORG_STRUCTURE_KEY(decimal ORG_STRUCTURE_KEY)
            {
                return (ORG_STRUCTURERow)Rows.Find(new object[] { ORG_STRUCTURE_KEY });
            }

            protected override DataTable CreateInstance()
            {
                return new ORG_STRUCTUREDataTable();
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new ORG_STRUCTURERow(builder);
            }

            /// <summary>
            /// NewRowArray is not virtual in .NET Framework: for a derived table it makes its arrays
            /// of this type, so (ORG_STRUCTURERow[])Select(...) works.
            /// </summary>
            protected override Type GetRowType()
            {
                return typeof(ORG_STRUCTURERow);
            }
        }

        /// <summary>
        /// This row gives only read-only getters for the key, CODE and DESCRIPTION. It has no
        /// PARENT_ORG_STRUCTURE_KEY getter and no Is...Null checks, as a generated typed row would.
        /// </summary>
        public class ORG_STRUCTURERow : DataRow
        {
            internal ORG_STRUCTURERow(DataRowBuilder builder)
                : base(builder)
            {
            }

            public decimal ORG_STRUCTURE_KEY
            {
                get { return (decimal)this["ORG_STRUCTURE_KEY"]; }
            }

            public string CODE
            {
                // A DBNull CODE throws InvalidCastException in this stub, whereas a generated
                // typed row throws StrongTypingException.
                get { return (string)this["CODE"]; }
            }

            public string DESCRIPTION
            {
                get { return (string)this["DESCRIPTION"]; }
            }
        }
    }
}
