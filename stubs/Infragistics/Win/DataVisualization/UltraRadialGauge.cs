// Stand-in for the Infragistics WinForms suite: own code, written from what r2Dashboard calls.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;

namespace Infragistics.Win.DataVisualization
{
    /// <summary>A coloured band of a gauge's scale, from StartValue to EndValue.</summary>
    public class RadialGaugeRange
    {
        public string Name { get; set; }

        public double StartValue { get; set; }

        public double EndValue { get; set; }

        public Brush Brush { get; set; }
    }

    /// <summary>The ranges of a gauge, in the order they were added.</summary>
    public class RadialGaugeRangeCollection : Collection<RadialGaugeRange>
    {
        internal RadialGaugeRangeCollection()
        {
        }
    }

    /// <summary>
    /// A dial gauge: a needle at Value on a scale from MinimumValue to MaximumValue, with coloured
    /// ranges. The stand-in keeps the gauge's model and paints only its background.
    /// </summary>
    public class UltraRadialGauge : Control, ISupportInitialize
    {
        public UltraRadialGauge()
        {
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer, true);
            Ranges = new RadialGaugeRangeCollection();
            MaximumValue = 100;
            LabelInterval = 10;
            FontFamily = "Arial";
            FontSize = 12;
        }

        public double Value { get; set; }

        public double MinimumValue { get; set; }

        public double MaximumValue { get; set; }

        public double LabelInterval { get; set; }

        public double LabelExtent { get; set; }

        public RadialGaugeRangeCollection Ranges { get; private set; }

        public Brush BackingBrush { get; set; }

        public Brush BackingOutline { get; set; }

        public double BackingStrokeThickness { get; set; }

        public Brush NeedleBrush { get; set; }

        public Brush NeedleOutline { get; set; }

        public Brush NeedlePivotBrush { get; set; }

        public Brush NeedlePivotOutline { get; set; }

        public RadialGaugePivotShape NeedlePivotShape { get; set; }

        public RadialGaugeNeedleShape NeedleShape { get; set; }

        public double NeedleEndExtent { get; set; }

        public double NeedleStartWidthRatio { get; set; }

        public Brush TickBrush { get; set; }

        public double TickStartExtent { get; set; }

        public double TickEndExtent { get; set; }

        public double TickStrokeThickness { get; set; }

        public double MinorTickCount { get; set; }

        public double MinorTickStartExtent { get; set; }

        public double MinorTickEndExtent { get; set; }

        public double MinorTickStrokeThickness { get; set; }

        public double ScaleStartAngle { get; set; }

        public double ScaleEndAngle { get; set; }

        public double ScaleStartExtent { get; set; }

        public double ScaleEndExtent { get; set; }

        public double ScaleOversweep { get; set; }

        public Brush FontBrush { get; set; }

        public string FontFamily { get; set; }

        public double FontSize { get; set; }

        public FontStyle FontStyle { get; set; }

        /// <summary>Writes the gauge as it is painted, at its current size, as an image.</summary>
        public void SaveTo(Stream stream, ImageFormat format)
        {
            using (Bitmap bitmap = new Bitmap(Math.Max(1, Width), Math.Max(1, Height)))
            {
                using (Graphics graphics = Graphics.FromImage(bitmap))
                {
                    graphics.Clear(BackColor.A == 0 ? Color.White : BackColor);
                    OnPaint(new PaintEventArgs(graphics, new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height)));
                }
                bitmap.Save(stream, format);
            }
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }
}
