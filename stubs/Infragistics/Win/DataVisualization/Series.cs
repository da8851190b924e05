// Stand-in for the Infragistics WinForms suite: own code, written from what r2Dashboard calls.
using System.Collections.ObjectModel;
using System.Drawing;

namespace Infragistics.Win.DataVisualization
{
    /// <summary>
    /// One data series of a chart. Once added to a chart it gets a colour from the chart's
    /// palette, which ActualBrush returns.
    /// </summary>
    public abstract class Series
    {
        private SolidColorBrush mActualBrush = new SolidColorBrush(Color.Gray);

        public string Title { get; set; }

        public object DataSource { get; set; }

        public bool IsHighlightingEnabled { get; set; }

        public bool ShowDefaultTooltip { get; set; }

        public virtual bool HasMarkers
        {
            get { return false; }
        }

        public Brush ActualBrush
        {
            get { return mActualBrush; }
        }

        public event ChartTooltipContentHandler TooltipContentUpdating;

        internal void SetPaletteBrush(SolidColorBrush brush)
        {
            mActualBrush = brush;
        }

        /// <summary>Where a renderer asks the handlers for the tooltip of a data item.</summary>
        internal object OnTooltipContentUpdating(ChartTooltipContentEventArgs e)
        {
            ChartTooltipContentHandler handler = TooltipContentUpdating;
            return handler == null ? e.CurrentContent : handler(this, e);
        }
    }

    /// <summary>A series with one value per category, read from ValueMemberPath of each item.</summary>
    public abstract class CategorySeries : Series
    {
        public override bool HasMarkers
        {
            get { return true; }
        }

        public MarkerType MarkerType { get; set; }

        public double AreaFillOpacity { get; set; }

        public double Thickness { get; set; }

        public string ValueMemberPath { get; set; }

        public CategoryXAxis XAxis { get; set; }

        public NumericYAxis YAxis { get; set; }
    }

    public class ColumnSeries : CategorySeries
    {
    }

    public class LineSeries : CategorySeries
    {
        public UnknownValuePlotting UnknownValuePlotting { get; set; }
    }

    /// <summary>The series of a chart, in the order added; each added series takes the next palette colour.</summary>
    public class SeriesCollection : Collection<Series>
    {
        private static readonly Color[] Palette =
        {
            Color.FromArgb(31, 119, 180),
            Color.FromArgb(255, 127, 14),
            Color.FromArgb(44, 160, 44),
            Color.FromArgb(214, 39, 40),
            Color.FromArgb(148, 103, 189),
            Color.FromArgb(140, 86, 75),
            Color.FromArgb(227, 119, 194),
            Color.FromArgb(127, 127, 127),
            Color.FromArgb(188, 189, 34),
            Color.FromArgb(23, 190, 207)
        };

        internal SeriesCollection()
        {
        }

        protected override void InsertItem(int index, Series item)
        {
            base.InsertItem(index, item);
            if (item != null)
            {
                item.SetPaletteBrush(new SolidColorBrush(Palette[index % Palette.Length]));
            }
        }
    }
}
