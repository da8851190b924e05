using Velneto.RISr2.r2Dashboard.Interfaces;
using Velneto.RISr2.Datastore.WebReference;

namespace Velneto.RISr2.r2Dashboard.Filters
{
    /// <summary>
    /// Extended filter over the custom column ORDERS.REFERRAL_SOURCE_KEY, keyed by
    /// REFERRAL_SOURCE_KEY and shown by DESCRIPTION. ORDERS joins site_worklist by ORDER_KEY.
    /// </summary>
    public class ReferralSourceFilter : ComboBoxFilterBase, IWidgetExtendedFilter
    {
        public static string Identifier = "ReferralSourceFilter";

        public static string ConcreteValueMember = "REFERRAL_SOURCE_KEY";
        public static string ConcreteDisplayMember = "DESCRIPTION";

        public ReferralSourceFilter()
            : base(ConcreteValueMember, ConcreteDisplayMember, new ReferralSource().REFERRAL_SOURCE.TableName, new ReferralSource().DataSetName, false)
        {
            mIdentifier = ReferralSourceFilter.Identifier;
            // Written into the filter data, where they fill the widget SQL's placeholders.
            mCustomColumnParentTable = "ORDERS";
            mPrimaryKeyColumnName = "ORDER_KEY";
            mCustomColumnName = ConcreteValueMember;
        }

        #region IWidgetExtendedFilter Members

        public override string FilterName
        {
            get { return "Referral Source Filter"; }
        }

        public string CustomColumnParentTable
        {
            get { return mCustomColumnParentTable; }
        }

        public string PrimaryKeyColumnName
        {
            get { return mPrimaryKeyColumnName; }
        }

        public string CustomColumnName
        {
            get { return mCustomColumnName; }
        }

        #endregion
    }
}
