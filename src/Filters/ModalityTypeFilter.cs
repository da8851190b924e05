/*
 * Offers a modality type filter over ComboBoxFilterBase, bound to the modality type lookup with
 * MODALITY_TYPE_KEY as the value and DESCRIPTION as the display text, passing false as the last
 * flag.
 */
using System;
using Velneto.RISr2.r2Dashboard.Interfaces;
using Velneto.RISr2.Lib.Dashboard;
using Velneto.RISr2.Datastore;

namespace Velneto.RISr2.r2Dashboard.Filters
{
    public class ModalityTypeFilter : ComboBoxFilterBase, IWidgetFilter
    {
        public static string Identifier = "ModalityTypeFilter";

        public static string ConcreteValueMember = "MODALITY_TYPE_KEY";
        public static string ConcreteDisplayMember = "DESCRIPTION";

        public ModalityTypeFilter()
            : base(ConcreteValueMember, ConcreteDisplayMember, DSDetails.ModalityType.MODALITY_TYPE.TableName, DSDetails.ModalityType.DataSetName, false)
        {
            // Assigned after the base constructor runs, so the identifier is not yet set while the
            // base is being constructed.
            mIdentifier = ModalityTypeFilter.Identifier;
        }

        #region IWidgetFilter Members

        public override string FilterName
        {
            get { return "Modality Type Filter"; }
        }

        #endregion
    }
}
