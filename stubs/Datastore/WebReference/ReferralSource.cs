// Stand-in for a typed DataSet ReferralSource of the RIS data store web service (table
// REFERRAL_SOURCE): the lookup of a custom column of ORDERS.
using System.Data;

namespace Velneto.RISr2.Datastore.WebReference
{
    public class ReferralSource : DataSet
    {
        public ReferralSource()
        {
            DataSetName = "ReferralSource";
            Tables.Add(new REFERRAL_SOURCEDataTable());
        }

        public REFERRAL_SOURCEDataTable REFERRAL_SOURCE
        {
            get { return (REFERRAL_SOURCEDataTable)Tables["REFERRAL_SOURCE"]; }
        }

        public class REFERRAL_SOURCEDataTable : DataTable
        {
            public REFERRAL_SOURCEDataTable()
                : base("REFERRAL_SOURCE")
            {
                Columns.Add("REFERRAL_SOURCE_KEY", typeof(decimal));
                Columns.Add("DESCRIPTION", typeof(string));
            }

            protected override DataTable CreateInstance()
            {
                return new REFERRAL_SOURCEDataTable();
            }
        }
    }
}
