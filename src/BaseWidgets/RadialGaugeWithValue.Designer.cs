namespace Velneto.RISr2.r2Dashboard.BaseWidgets
{
    partial class RadialGaugeWithValue
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            Infragistics.Win.DataVisualization.RadialGaugeRange radialGaugeRange1 = new Infragistics.Win.DataVisualization.RadialGaugeRange();
            Infragistics.Win.DataVisualization.RadialGaugeRange radialGaugeRange2 = new Infragistics.Win.DataVisualization.RadialGaugeRange();
            Infragistics.Win.DataVisualization.RadialGaugeRange radialGaugeRange3 = new Infragistics.Win.DataVisualization.RadialGaugeRange();
            this.ultraRadialGauge1 = new Infragistics.Win.DataVisualization.UltraRadialGauge();
            this.lblValue = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.ultraRadialGauge1)).BeginInit();
            this.SuspendLayout();
            // 
            // ultraRadialGauge1
            // 
            this.ultraRadialGauge1.BackColor = System.Drawing.Color.White;
            this.ultraRadialGauge1.BackingBrush = new Infragistics.Win.DataVisualization.SolidColorBrush(System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255))))));
            this.ultraRadialGauge1.BackingOutline = new Infragistics.Win.DataVisualization.SolidColorBrush(System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255))))));
            this.ultraRadialGauge1.BackingStrokeThickness = 5D;
            this.ultraRadialGauge1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ultraRadialGauge1.LabelExtent = 0.6D;
            this.ultraRadialGauge1.LabelInterval = 10D;
            this.ultraRadialGauge1.Location = new System.Drawing.Point(0, 0);
            this.ultraRadialGauge1.MinorTickEndExtent = 0.68D;
            this.ultraRadialGauge1.MinorTickStartExtent = 0.65D;
            this.ultraRadialGauge1.MinorTickStrokeThickness = 1D;
            this.ultraRadialGauge1.MinorTickCount = 4D;
            this.ultraRadialGauge1.NeedleOutline = new Infragistics.Win.DataVisualization.SolidColorBrush(System.Drawing.Color.FromArgb(((int)(((byte)(74)))), ((int)(((byte)(74)))), ((int)(((byte)(74))))));
            this.ultraRadialGauge1.NeedleBrush = new Infragistics.Win.DataVisualization.SolidColorBrush(System.Drawing.Color.FromArgb(((int)(((byte)(74)))), ((int)(((byte)(74)))), ((int)(((byte)(74))))));
            this.ultraRadialGauge1.NeedlePivotBrush = new Infragistics.Win.DataVisualization.SolidColorBrush(System.Drawing.Color.FromArgb(((int)(((byte)(74)))), ((int)(((byte)(74)))), ((int)(((byte)(74))))));
            this.ultraRadialGauge1.NeedlePivotOutline = new Infragistics.Win.DataVisualization.SolidColorBrush(System.Drawing.Color.FromArgb(((int)(((byte)(74)))), ((int)(((byte)(74)))), ((int)(((byte)(74))))));
            this.ultraRadialGauge1.NeedlePivotShape = Infragistics.Win.DataVisualization.RadialGaugePivotShape.CircleUnderlay;
            this.ultraRadialGauge1.NeedleEndExtent = 0.55D;
            this.ultraRadialGauge1.NeedleShape = Infragistics.Win.DataVisualization.RadialGaugeNeedleShape.Needle;
            this.ultraRadialGauge1.NeedleStartWidthRatio = 0.09D;
            this.ultraRadialGauge1.FontStyle = System.Drawing.FontStyle.Bold;
            this.ultraRadialGauge1.FontFamily = "Arial";
            this.ultraRadialGauge1.FontSize = 12D;
            radialGaugeRange1.Brush = new Infragistics.Win.DataVisualization.SolidColorBrush(System.Drawing.Color.FromArgb(((int)(((byte)(164)))), ((int)(((byte)(197)))), ((int)(((byte)(126))))));
            radialGaugeRange1.EndValue = 40D;
            radialGaugeRange1.Name = "GreenRange";
            radialGaugeRange1.StartValue = 0D;
            radialGaugeRange2.Brush = new Infragistics.Win.DataVisualization.SolidColorBrush(System.Drawing.Color.FromArgb(((int)(((byte)(242)))), ((int)(((byte)(191)))), ((int)(((byte)(117))))));
            radialGaugeRange2.EndValue = 80D;
            radialGaugeRange2.Name = "YellowRange";
            radialGaugeRange2.StartValue = 40D;
            radialGaugeRange3.Brush = new Infragistics.Win.DataVisualization.SolidColorBrush(System.Drawing.Color.FromArgb(((int)(((byte)(243)))), ((int)(((byte)(117)))), ((int)(((byte)(118))))));
            radialGaugeRange3.EndValue = 100D;
            radialGaugeRange3.Name = "RedRange";
            radialGaugeRange3.StartValue = 80D;
            this.ultraRadialGauge1.Ranges.Add(radialGaugeRange1);
            this.ultraRadialGauge1.Ranges.Add(radialGaugeRange2);
            this.ultraRadialGauge1.Ranges.Add(radialGaugeRange3);
            this.ultraRadialGauge1.ScaleEndAngle = 30D;
            this.ultraRadialGauge1.ScaleEndExtent = 0.9D;
            this.ultraRadialGauge1.ScaleOversweep = 2.4D;
            this.ultraRadialGauge1.ScaleStartAngle = 150D;
            this.ultraRadialGauge1.ScaleStartExtent = 0.74D;
            this.ultraRadialGauge1.Size = new System.Drawing.Size(355, 284);
            this.ultraRadialGauge1.TabIndex = 0;
            this.ultraRadialGauge1.TickBrush = new Infragistics.Win.DataVisualization.SolidColorBrush(System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0))))));
            this.ultraRadialGauge1.TickEndExtent = 0.69D;
            this.ultraRadialGauge1.TickStartExtent = 0.67D;
            this.ultraRadialGauge1.TickStrokeThickness = 1D;
            this.ultraRadialGauge1.Name = "RadialGauge";
            this.ultraRadialGauge1.SizeChanged += new System.EventHandler(this.UltraRadialGauge1_SizeChanged);
            this.ultraRadialGauge1.MaximumValue = 100D;
            // 
            // lblValue
            // 
            this.lblValue.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.lblValue.BackColor = System.Drawing.Color.Transparent;
            this.lblValue.Font = new System.Drawing.Font("Microsoft Sans Serif", 35F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(177)));
            this.lblValue.AutoSize = true;
            this.lblValue.Location = new System.Drawing.Point(250, 165);
            this.lblValue.Name = "lblValue";
            this.lblValue.Size = new System.Drawing.Size(27, 13);
            this.lblValue.TabIndex = 1;
            this.lblValue.Text = "0.0";
            // 
            // RadialGaugeWithValue
            // 
            this.Controls.Add(this.lblValue);
            this.Controls.Add(this.ultraRadialGauge1);
            this.Name = "RadialGaugeWithValue";
            this.Size = new System.Drawing.Size(271, 236);
            this.DoubleBuffered = true;
            this.Dock = System.Windows.Forms.DockStyle.Fill;
            ((System.ComponentModel.ISupportInitialize)(this.ultraRadialGauge1)).EndInit();
            this.ResumeLayout(false);
        }

        private Infragistics.Win.DataVisualization.UltraRadialGauge ultraRadialGauge1;
        private System.Windows.Forms.Label lblValue;
    }
}
