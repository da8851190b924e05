using System.Drawing;

namespace Velneto.RISr2.r2Dashboard.Controls
{
    /// <summary>
    /// One entry of a chart's legend: the series title and its colour.
    /// </summary>
    public class ChartLegendItem
    {
        public ChartLegendItem(string seriesTitle, Color color)
        {
            SeriesTitle = seriesTitle;
            Color = color;
        }

        public string SeriesTitle { get; private set; }
        public Color Color { get; private set; }
    }
}
