// Stand-in for the Infragistics WinForms suite: own code, written from what r2Dashboard calls.
namespace Infragistics.Win
{
    /// <summary>A boolean that can also be left to the control's default.</summary>
    public enum DefaultableBoolean
    {
        Default,
        True,
        False
    }

    public enum HAlign
    {
        Default,
        Center,
        Right
    }

    public enum VAlign
    {
        Default,
        Bottom
    }

    public enum UIElementBorderStyle
    {
        None,
        Solid
    }

    public enum ImageBackgroundStyle
    {
        Default,
        Centered
    }

    public enum EmbeddableElementDisplayStyle
    {
        Default,
        Office2013
    }

    /// <summary>What a checked-list combo's Value holds.</summary>
    public enum EditorWithComboValueSource
    {
        Default,
        CheckedItems
    }

    /// <summary>Where a click toggles a row's check state in a checked-list combo.</summary>
    public enum ItemCheckArea
    {
        Default,
        Item
    }
}
