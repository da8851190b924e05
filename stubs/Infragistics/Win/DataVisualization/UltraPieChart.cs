// Stand-in for the Infragistics WinForms suite: own code, written from what r2Dashboard calls.
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Forms;
using Infragistics.Portable.Components.UI;

namespace Infragistics.Win.DataVisualization
{
    /// <summary>
    /// A pie chart of the rows of DataSource: LabelMemberPath names the label column and
    /// ValueMemberPath the value column; slices below OthersCategoryThreshold (percent) would go
    /// into one "Other" slice. The stand-in keeps this model and paints only its background.
    /// </summary>
    public class UltraPieChart : Control
    {
        private object mDataSource;

        public UltraPieChart()
        {
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer, true);
            SelectedSlices = new Collection<object>();
            LabelInnerColor = Color.Black;
            LabelOuterColor = Color.Black;
            FontSize = 12;
            LabelExtent = 10;
        }

        public string LabelMemberPath { get; set; }

        public string ValueMemberPath { get; set; }

        public object DataSource
        {
            get { return mDataSource; }
            set
            {
                mDataSource = value;
                SelectedSlices.Clear();
                Invalidate();
            }
        }

        public double OthersCategoryThreshold { get; set; }

        public double FontSize { get; set; }

        public double LabelExtent { get; set; }

        public Color LabelInnerColor { get; set; }

        public Color LabelOuterColor { get; set; }

        public LabelsPosition LabelsPosition { get; set; }

        public Visibility LeaderLineVisibility { get; set; }

        public SliceSelectionMode SelectionMode { get; set; }

        public bool AllowSliceSelection { get; set; }

        public bool ShowDefaultTooltip { get; set; }

        public Collection<object> SelectedSlices { get; private set; }

        public event PieChartTooltipContentHandler TooltipContentUpdating;

        /// <summary>Where a renderer asks the handlers for the tooltip of a slice.</summary>
        internal void OnTooltipContentUpdating(PieChartTooltipContentEventArgs e)
        {
            TooltipContentUpdating?.Invoke(this, e);
        }
    }
}
