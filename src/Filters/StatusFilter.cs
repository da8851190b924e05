/*
 * Offers a status filter over ComboBoxFilterBase, bound to the status lookup with STATUS_KEY as
 * the value and NAME as the display text, passing false as the last flag.
 */
using Velneto.RISr2.r2Dashboard.Interfaces;
using Velneto.RISr2.Lib.Dashboard;
using Velneto.RISr2.Datastore;
using Velneto.RISr2.Datastore.WebReference;


namespace Velneto.RISr2.r2Dashboard.Filters
{
    public class StatusFilter : ComboBoxFilterBase, IWidgetFilter
    {
        public static string Identifier = "StatusFilter";

        public static string ConcreteValueMember = "STATUS_KEY";
        public static string ConcreteDisplayMember = "NAME";

        /// <summary>
        /// Two Status instances are created only to read the table name and the data set name.
        /// </summary>
        public StatusFilter()
            : base(ConcreteValueMember, ConcreteDisplayMember, new Status().STATUS.TableName, new Status().DataSetName, false)
        {
            mIdentifier = StatusFilter.Identifier;
        }

        #region IWidgetFilter Members

        public override string FilterName
        {
            get { return "Status Filter"; }
        }

        #endregion
    }
}
