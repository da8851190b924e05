/*
 * Gives the dashboard a checked drop-down filter over the body part lookup table, keyed by
 * BODY_PART_KEY and showing DESCRIPTION, while ComboBoxFilterBase builds the list.
 */
using Velneto.RISr2.Datastore.WebReference;

namespace Velneto.RISr2.r2Dashboard.Filters
{
    public class BodyPartFilter : ComboBoxFilterBase, Interfaces.IWidgetFilter
    {
        public static string Identifier = "BodyPartFilter";
        public static string ConcreteValueMember = "BODY_PART_KEY";
        public static string ConcreteDisplayMember = "DESCRIPTION";


        public BodyPartFilter()
          : base(ConcreteValueMember, ConcreteDisplayMember, new BodyPart().BODY_PART.TableName, new BodyPart().DataSetName, true)
        {
            mIdentifier = Identifier;
        }

        public override string FilterName
        {
            get { return "Body Part Filter"; }
        }
    }
}
