// Stand-in for the Infragistics WinForms suite: own code, written from what r2Dashboard calls.
namespace Infragistics.Win.DataVisualization
{
    /// <summary>
    /// A rectangle in relative units. A chart's WindowRect is the part of the chart in view: the
    /// whole chart is (0, 0, 1, 1); a zoomed chart has a width or height below 1.
    /// </summary>
    public struct Rectangle
    {
        public Rectangle(double x, double y, double width, double height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public double X { get; private set; }

        public double Y { get; private set; }

        public double Width { get; private set; }

        public double Height { get; private set; }
    }
}
