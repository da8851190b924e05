// Stand-in for the Infragistics WinForms suite: own code, written from what r2Dashboard calls.
namespace Infragistics.Portable.Components.UI
{
    public enum Visibility
    {
        Visible,
        Collapsed
    }

    public enum HorizontalAlignment
    {
        Left,
        Center,
        Right
    }
}
