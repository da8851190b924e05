/*
 * Offers an order priority filter over ComboBoxFilterBase, bound to the order priority lookup with
 * PRIORITY_KEY as the value and DESCRIPTION as the display text, passing true as the last flag.
 */
using Velneto.RISr2.r2Dashboard.Interfaces;
using Velneto.RISr2.Lib.Dashboard;
using Velneto.RISr2.Datastore;
using Velneto.RISr2.Datastore.WebReference;

namespace Velneto.RISr2.r2Dashboard.Filters
{
    public class OrderPriorityFilter : ComboBoxFilterBase, IWidgetFilter
    {
        public static string Identifier = "OrderPriorityFilter";

        public static string ConcreteValueMember = "PRIORITY_KEY";
        public static string ConcreteDisplayMember = "DESCRIPTION";

        /// <summary>
        /// Two OrderPriority instances are created here only to read the table name and the data
        /// set name.
        /// </summary>
        public OrderPriorityFilter()
            : base(ConcreteValueMember, ConcreteDisplayMember, new OrderPriority().ORDER_PRIORITY.TableName, new OrderPriority().DataSetName, true)
        {
            mIdentifier = OrderPriorityFilter.Identifier;
        }

        #region IWidgetFilter Members

        public override string FilterName
        {
            get { return "Order Priority Filter"; }
        }

        #endregion
    }
}
