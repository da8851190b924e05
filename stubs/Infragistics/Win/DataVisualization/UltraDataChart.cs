// Stand-in for the Infragistics WinForms suite: own code, written from what r2Dashboard calls.
using System.Windows.Forms;
using Infragistics.Portable.Components.UI;

namespace Infragistics.Win.DataVisualization
{
    /// <summary>
    /// A chart of axes and series. The stand-in keeps the chart's object model and paints only its
    /// background; it is not zoomed, so WindowRect stays the whole chart.
    /// </summary>
    public class UltraDataChart : Control
    {
        public UltraDataChart()
        {
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer, true);
            Axes = new AxisCollection();
            Series = new SeriesCollection();
            CrosshairVisibility = Visibility.Collapsed;
            WindowRect = new Rectangle(0, 0, 1, 1);
        }

        public AxisCollection Axes { get; private set; }

        public SeriesCollection Series { get; private set; }

        public Visibility CrosshairVisibility { get; set; }

        public bool IsHorizontalZoomEnabled { get; set; }

        public bool IsVerticalZoomEnabled { get; set; }

        public Rectangle WindowRect { get; private set; }
    }
}
