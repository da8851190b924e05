// Stand-in for the Infragistics WinForms suite: own code, written from what r2Dashboard calls.
namespace Infragistics.Win.Peek
{
    /// <summary>Where a peek popup opens.</summary>
    public enum PeekLocation
    {
        BelowControl
    }
}
