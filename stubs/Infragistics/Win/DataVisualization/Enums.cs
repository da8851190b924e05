// Stand-in for the Infragistics WinForms suite: own code, written from what r2Dashboard calls.
namespace Infragistics.Win.DataVisualization
{
    public enum MarkerType
    {
        Automatic,
        None
    }

    /// <summary>How a line series bridges points without a value.</summary>
    public enum UnknownValuePlotting
    {
        DontPlot,
        LinearInterpolate
    }

    public enum AxisLabelsLocation
    {
        Auto,
        OutsideBottom
    }

    public enum SliceSelectionMode
    {
        Single,
        Multiple
    }

    public enum LabelsPosition
    {
        Center,
        OutsideEnd
    }

    public enum RadialGaugeNeedleShape
    {
        None,
        Needle
    }

    public enum RadialGaugePivotShape
    {
        None,
        CircleOverlay,
        CircleUnderlay
    }
}
