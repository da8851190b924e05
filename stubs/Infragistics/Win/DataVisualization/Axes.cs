// Stand-in for the Infragistics WinForms suite: own code, written from what r2Dashboard calls.
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Forms;

namespace Infragistics.Win.DataVisualization
{
    /// <summary>A chart axis and the look of its labels. LabelExtent NaN means "fit the labels".</summary>
    public abstract class Axis
    {
        protected Axis()
        {
            LabelExtent = double.NaN;
            LabelFontSize = 12;
            LabelTextColor = Color.Black;
        }

        public double LabelAngle { get; set; }

        public double LabelExtent { get; set; }

        public double LabelFontSize { get; set; }

        public Padding LabelMargin { get; set; }

        public Color LabelTextColor { get; set; }

        public AxisLabelsLocation LabelLocation { get; set; }

        public Infragistics.Portable.Components.UI.HorizontalAlignment LabelHorizontalAlignment { get; set; }
    }

    /// <summary>An axis with one category per item of its DataSource.</summary>
    public class CategoryXAxis : Axis
    {
        public string Label { get; set; }

        public object DataSource { get; set; }

        public bool UseClusteringMode { get; set; }
    }

    /// <summary>A value axis; MinimumValue NaN lets the axis choose its own minimum.</summary>
    public class NumericYAxis : Axis
    {
        public NumericYAxis()
        {
            MinimumValue = double.NaN;
        }

        public double MinimumValue { get; set; }
    }

    /// <summary>The axes of a chart, in the order they were added.</summary>
    public class AxisCollection : Collection<Axis>
    {
        internal AxisCollection()
        {
        }
    }
}
