/*
 * Offers a multi-select modality filter. MultiSelectFilterBase reads the modality lookup table,
 * using MODALITY_KEY as the value and DESCRIPTION as the display text, and this class names the
 * filter and sets the button icon.
 */
using Velneto.RISr2.Lib.Dashboard;
using Velneto.RISr2.r2Dashboard.Interfaces;
using Velneto.RISr2.Datastore;

namespace Velneto.RISr2.r2Dashboard.Filters
{
	public class ModalityFilter : MultiSelectFilterBase
	{
		public static string Identifier = "ModalityFilter";

		public static string ConcreteValueMember = "MODALITY_KEY";
		public static string ConcreteDisplayMember = "DESCRIPTION";

        public ModalityFilter():base(ConcreteValueMember, ConcreteDisplayMember, DSDetails.Modality.MODALITY.TableName,
			DSDetails.Modality.DataSetName)
		{
            mIdentifier = ModalityFilter.Identifier;
            // Replaces the default image that the base's init set.
            this.Image = Properties.Resources.Modality_32;
        }

        #region IWidgetFilter Members

        override public string FilterName
		{
			get { return "Modality Filter"; }
		}

        #endregion
    }
}
