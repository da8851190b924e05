/*
 * Offers a patient class filter over ComboBoxFilterBase, bound to the patient class lookup with
 * PATIENT_CLASS_KEY as the value and DESCRIPTION as the display text, passing false as the last
 * flag.
 */
using Velneto.RISr2.r2Dashboard.Interfaces;
using Velneto.RISr2.Lib.Dashboard;
using Velneto.RISr2.Datastore;

namespace Velneto.RISr2.r2Dashboard.Filters
{
	public class PatientClassFilter : ComboBoxFilterBase, IWidgetFilter
	{
		public static string Identifier = "PatientClassFilter";

		public static string ConcreteValueMember = "PATIENT_CLASS_KEY";
		public static string ConcreteDisplayMember = "DESCRIPTION";

        public PatientClassFilter()
            : base(ConcreteValueMember, ConcreteDisplayMember, DSDetails.PatientClass.PATIENT_CLASS.TableName, DSDetails.PatientClass.DataSetName, false)
		{
			// Assigned only after the base constructor has run.
			mIdentifier = PatientClassFilter.Identifier;
		}

        #region IWidgetFilter Members

        public override string FilterName
        {
            get { return "Patient Class"; }
        }

        #endregion
    }
}
