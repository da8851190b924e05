// Stand-in for the Infragistics WinForms suite: own code, written from what r2Dashboard calls.
namespace Infragistics.Win.UltraWinGrid
{
    /// <summary>Whether a column header shows a check box that checks or clears the whole column.</summary>
    public enum HeaderCheckBoxVisibility
    {
        Default,
        Always
    }

    /// <summary>When the header check box raises its events.</summary>
    public enum HeaderCheckBoxEventFiring
    {
        Default,
        Always
    }

    /// <summary>How columns fill the width of the grid.</summary>
    public enum AutoFitStyle
    {
        None,
        ExtendLastColumn
    }

    /// <summary>How a filter condition compares a value with its compare value.</summary>
    public enum FilterComparisionOperator
    {
        Equals,
        NotEquals,
        LessThan,
        LessThanOrEqualTo,
        GreaterThan,
        GreaterThanOrEqualTo
    }
}
