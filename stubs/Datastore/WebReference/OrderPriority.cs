// Stand-in for the typed DataSet OrderPriority of the RIS data store web service (table ORDER_PRIORITY).
using System.Data;

namespace Velneto.RISr2.Datastore.WebReference
{
    public class OrderPriority : DataSet
    {
        public OrderPriority()
        {
            DataSetName = "OrderPriority";
            Tables.Add(new ORDER_PRIORITYDataTable());
        }

        public ORDER_PRIORITYDataTable ORDER_PRIORITY
        {
            get { return (ORDER_PRIORITYDataTable)Tables["ORDER_PRIORITY"]; }
        }

        /// <summary>
        /// Rows are plain DataRow objects here, whereas a generated typed table makes typed rows.
        /// </summary>
        public class ORDER_PRIORITYDataTable : DataTable
        {
            public ORDER_PRIORITYDataTable()
                : base("ORDER_PRIORITY")
            {
                Columns.Add("PRIORITY_KEY", typeof(decimal));
                Columns.Add("DESCRIPTION", typeof(string));
            }

            protected override DataTable CreateInstance()
            {
                return new ORDER_PRIORITYDataTable();
            }
        }
    }
}
