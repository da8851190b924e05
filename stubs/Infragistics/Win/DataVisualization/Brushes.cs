// Stand-in for the Infragistics WinForms suite: own code, written from what r2Dashboard calls.
using System.Drawing;

namespace Infragistics.Win.DataVisualization
{
    /// <summary>How a chart or gauge part is filled. A System.Drawing.Color converts to a solid brush.</summary>
    public abstract class Brush
    {
        public static implicit operator Brush(Color color)
        {
            return new SolidColorBrush(color);
        }
    }

    public class SolidColorBrush : Brush
    {
        public SolidColorBrush(Color color)
        {
            Color = color;
        }

        public Color Color { get; set; }
    }

    /// <summary>
    /// Turns a brush colour into a System.Drawing.Color. The stand-in's brush colours already are
    /// System.Drawing.Color values, so this hands the colour back as it is.
    /// </summary>
    public static class ColorExtensions
    {
        public static Color ToColor(this Color color)
        {
            return color;
        }
    }
}
