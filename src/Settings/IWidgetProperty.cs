/*
 * PropertyControlType says how a widget property is edited, and PropertyIdentifier names the
 * property in GetPropertyValue and SetPropertyValue. Members take implicit values by position, so
 * inserting one renumbers those after it.
 */
namespace Velneto.RISr2.r2Dashboard.Settings
{
    public enum PropertyControlType 
    { 
        Slider,
        CheckBox,
        Numerical,
        CompositeProperty
    }
    public enum PropertyIdentifier
    {
        XAxisAngle,
        XAxisExtent,
        XAxisMargin,
        XAxisFontSize,
        YAxisAngle,
        YAxisExtent,
        YAxisMargin,
        YAxisFontSize,
        ShowCrosshair,
        ShowMarkers,
        PieLabelExtent,
        PieLabelSize,
        PieOthersThreshold,
        YellowThresholdStart,
        RedThresholdStart,
        MinimumValue,
        MaximumValue,
        GaugeCompositeProperty,
        YAxisStartsFromZero,
    }


}
