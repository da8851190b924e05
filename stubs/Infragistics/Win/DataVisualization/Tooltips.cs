// Stand-in for the Infragistics WinForms suite: own code, written from what r2Dashboard calls.
using System;

namespace Infragistics.Win.DataVisualization
{
    /// <summary>The data item under the pointer and the brush it is drawn with.</summary>
    public class DataContext
    {
        public DataContext(object item, SolidColorBrush itemBrush)
        {
            Item = item;
            ItemBrush = itemBrush;
            ActualItemBrush = itemBrush;
        }

        public object Item { get; private set; }

        public Brush ItemBrush { get; private set; }

        public SolidColorBrush ActualItemBrush { get; private set; }
    }

    /// <summary>Asks for a series tooltip; the handler returns the content to show.</summary>
    public delegate object ChartTooltipContentHandler(object sender, ChartTooltipContentEventArgs e);

    public class ChartTooltipContentEventArgs : EventArgs
    {
        public ChartTooltipContentEventArgs(DataContext dataContext, object currentContent)
        {
            DataContext = dataContext;
            CurrentContent = currentContent;
        }

        /// <summary>The content shown last, which the handler may reuse.</summary>
        public object CurrentContent { get; private set; }

        public DataContext DataContext { get; private set; }
    }

    /// <summary>Asks for a pie slice tooltip; the handler sets Content.</summary>
    public delegate void PieChartTooltipContentHandler(object sender, PieChartTooltipContentEventArgs e);

    public class PieChartTooltipContentEventArgs : EventArgs
    {
        public PieChartTooltipContentEventArgs(DataContext dataContext, object content)
        {
            DataContext = dataContext;
            Content = content;
        }

        public object Content { get; set; }

        public DataContext DataContext { get; private set; }
    }
}
