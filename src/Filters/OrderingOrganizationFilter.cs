/*
 * Offers a multi-select ordering organization filter. MultiSelectFilterBase reads the ordering
 * organization lookup, with ORDERING_ORGANIZATION_KEY as the value and NAME as the display text,
 * while this class sets the identifier and the button icon.
 */
using Velneto.RISr2.Lib.Dashboard;
using Velneto.RISr2.r2Dashboard.Interfaces;
using Velneto.RISr2.Datastore;

namespace Velneto.RISr2.r2Dashboard.Filters
{
	public class OrderingOrganizationFilter : MultiSelectFilterBase, IWidgetFilter
	{
		public static string Identifier = "OrderingOrganizationFilter";

		public static string ConcreteValueMember = "ORDERING_ORGANIZATION_KEY";
		public static string ConcreteDisplayMember = "NAME";

        public OrderingOrganizationFilter()
			: base(ConcreteValueMember, ConcreteDisplayMember, DSDetails.OrderingOrganization.ORDERING_ORGANIZATION.TableName,
			DSDetails.OrderingOrganization.DataSetName)
		{
            mIdentifier = OrderingOrganizationFilter.Identifier;
            // Overrides the image that the base's init set.
            this.Image = Properties.Resources.ReferringDoc4_32;
        }

        #region IWidgetFilter Members

        override public string FilterName
		{
			get { return "Ordering Organization Filter"; }
		}

        #endregion
    }
}
