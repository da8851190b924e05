// Stand-in for the Infragistics WinForms suite: own code, written from what r2Dashboard calls.
namespace Infragistics.Win.UltraWinGrid
{
    /// <summary>
    /// One condition of a column filter: a comparison operator and the value compared with, e.g.
    /// GreaterThanOrEqualTo and a date. The compare value is kept as given, so whoever builds the
    /// condition decides what it holds (a fixed date, or something a date is worked out from).
    /// </summary>
    public class FilterCondition
    {
        public FilterCondition(FilterComparisionOperator comparisionOperator, object compareValue)
        {
            ComparisionOperator = comparisionOperator;
            CompareValue = compareValue;
        }

        public FilterComparisionOperator ComparisionOperator { get; set; }

        public object CompareValue { get; set; }

        public override string ToString()
        {
            return ComparisionOperator + " " + CompareValue;
        }
    }
}
