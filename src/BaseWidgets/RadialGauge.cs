/*
 * Shows one number, the first cell of a DataTable, on a radial gauge whose scale is split into
 * green, yellow and red ranges. Two slider properties, defaulting to 40 and 80 on a 0–100 range,
 * hold the boundaries between adjacent ranges. The constructor lays out the gauge and then colors
 * it from the "DashboardTileWidget" style set, falling back to white and black. Outside design
 * time it also runs the subclass hooks for filters and SQL. Each DataSource assignment updates the
 * needle value and pushes every stored property value back onto the ranges through
 * SetPropertyValue.
 */
using System.Collections.Generic;
using Infragistics.Win.DataVisualization;
using Velneto.RISr2.Lib.Dashboard;
using Velneto.RISr2.r2Common.Utils;
using Velneto.RISr2.r2Dashboard.Settings;
using System;
using System.Data;
using System.Drawing;
using Infragistics.Win.AppStyling;
using Infragistics.Win.AppStyling.Runtime;
using Color = System.Drawing.Color;

namespace Velneto.RISr2.r2Dashboard.BaseWidgets
{
    public abstract class RadialGauge : UltraRadialGauge, IWidget
    {
        Image _emblem;
        protected WidgetCompoundSQL mWidgetCompoundSQL = new WidgetCompoundSQL();
        protected List<WidgetProperty> mWidgetProperties = new List<WidgetProperty>();
        private ApplicationStyleLibrary styleLibrary = new ApplicationStyleLibrary();

        Color mLabelColor, mBackgroundColor;

        public RadialGauge()
        {
            InitializeComponent();
            _emblem = Properties.Resources.Guage;

            // Loads the styles before the check below reads the style sets.
            styleLibrary.LoadFromStyleManager();


            if (styleLibrary.StyleSets.Exists("DashboardTileWidget"))
            {
                this.mBackgroundColor = styleLibrary.StyleSets["DashboardTileWidget"].RoleStyles["UltraPanel"].States[RoleState.Active].Appearance.BackColor;
                mLabelColor = styleLibrary.StyleSets["DashboardTileWidget"].RoleStyles["UltraLabel"].States[RoleState.Active].Appearance.ForeColor;
            }
            else
            {
                mBackgroundColor = System.Drawing.Color.White;
                mLabelColor = Color.Black;
            }


            // Runs after InitializeComponent, so these style colors replace the white backing and
            // grey needle set there.
            BackColor = mBackgroundColor;
            this.BackingOutline = mBackgroundColor;
            this.BackingBrush = mBackgroundColor;

            this.FontBrush = mLabelColor;
            this.NeedlePivotBrush = mLabelColor;
            this.NeedleBrush = mLabelColor;

            // The abstract hooks run only when DesignTime.Check is false. They run inside this
            // base constructor, before any subclass constructor body has executed.
            if (!DesignTime.Check)
            {
                CreateFilters();
                CreateProperties();
                CreateWidgetSQL();
            }
            
        }

        private void CreateProperties()
        {
            // The default of 40 matches the green/yellow boundary set in InitializeComponent.
            WidgetProperty yellowRedRange = new WidgetProperty()
            {
                ControlType = PropertyControlType.Slider,
                Name = "Yellow Threshold Start Value",
                Identifier = PropertyIdentifier.YellowThresholdStart,
                MinValue = 0,
                MaxValue = 100,
                Value = 40,
                DefaultValue = 40
            };

            this.mWidgetProperties.Add(yellowRedRange);

            // The default of 80 matches the yellow/red boundary set in InitializeComponent.
            WidgetProperty ResponseTimeGood = new WidgetProperty()
            {
                ControlType = PropertyControlType.Slider,
                Name = "Red Threshold Start Value",
                Identifier = PropertyIdentifier.RedThresholdStart,
                MinValue = 0,
                MaxValue = 100,
                Value = 80,
                DefaultValue = 80
            };

            this.mWidgetProperties.Add(ResponseTimeGood);
        }

        public object DataSource
        {
            // Reading always gives null; the table passed to the setter is not kept.
            get => null;
            set
            {
                DataTable result = (DataTable)value;

                // A null table, or one with no columns or no rows, leaves the needle value and the
                // ranges as they were.
                if (result != null && result.Columns.Count > 0 &&
                    result.Rows.Count > 0)
                {
                    if (result.Rows[0][0] == DBNull.Value)
                        Value = 0;
                    else
                        Value = Convert.ToDouble(result.Rows[0][0]);
                    // Reapplies each WidgetProperties value, restoring the range boundaries from
                    // the stored property values.
                    this.ApplyAppearanceProperties();
                }
            }
        }

        #region IWidget interface
        public Image Emblem { get { return _emblem; } }
        protected abstract void CreateFilters();
        List<WidgetFilterData> mFiltersData = new List<WidgetFilterData>();
        public List<WidgetFilterData> FilterData
        {
            get
            {
                return mFiltersData;
            }
            set
            {
                mFiltersData = value;
            }
        }

        public abstract string Description { get; }
        public string Type { get { return "Gauge"; } }
        public abstract string LocationInTree { get; }
        public abstract string WidgetName { get; }
        public WidgetCompoundSQL WidgetCompoundSQL { get { return mWidgetCompoundSQL; } }
        protected abstract void CreateWidgetSQL();
        public abstract string GroupByRelevantFilter { get; }
        public string WidgetSQL { get; set; }
        public List<WidgetProperty> WidgetProperties
        {
            get
            {
                return mWidgetProperties;
            }
            set
            {
                mWidgetProperties = value;
            }
        }

        #endregion

        /// <summary>
        /// Ranges are green, yellow and red at indexes 0, 1 and 2, in the order InitializeComponent
        /// adds them. Moving one boundary updates both neighbours so no gap opens. For example,
        /// "55" sets green's end and yellow's start to 55. A null value throws when ToString is
        /// called.
        /// </summary>
        public object YellowThresholdStart
        {
            get
            {
                return this.Ranges[1].StartValue;
            }

            set
            {
                double thresholdStartValue = double.Parse(value.ToString());
                this.Ranges[0].EndValue = thresholdStartValue;
                this.Ranges[1].StartValue = thresholdStartValue;
            }
        }

        /// <summary>
        /// Same pattern one range higher: sets yellow's end and red's start to the parsed value.
        /// </summary>
        public object RedThresholdStart
        {
            get
            {
                return this.Ranges[2].StartValue;
            }
            set
            {
                double thresholdStartValue = double.Parse(value.ToString());
                this.Ranges[1].EndValue = thresholdStartValue;
                this.Ranges[2].StartValue = thresholdStartValue;
            }
        }
        public int DrillDownDepth => 0;
        /// <summary>
        /// Any identifier other than the two thresholds returns null.
        /// </summary>
        public object GetPropertyValue(PropertyIdentifier propertyIdentifier)
        {
            switch (propertyIdentifier)
            {
                case PropertyIdentifier.YellowThresholdStart:
                    return YellowThresholdStart;
                case PropertyIdentifier.RedThresholdStart:
                    return RedThresholdStart;
            }

            return null;
        }

        /// <summary>
        /// Identifiers other than the two thresholds are ignored.
        /// </summary>
        public void SetPropertyValue(PropertyIdentifier propertyIdentifier, object newValue)
        {
            switch (propertyIdentifier)
            {
                case PropertyIdentifier.YellowThresholdStart:
                    YellowThresholdStart = newValue;
                    break;
                case PropertyIdentifier.RedThresholdStart:
                    RedThresholdStart = newValue;
                    break;
            }
        }

        /// <summary>
        /// Applies properties in list order: yellow, then red, as CreateProperties adds them.
        /// </summary>
        private void ApplyAppearanceProperties()
        {
            foreach (WidgetProperty widgetProperty in WidgetProperties)
            {
                this.SetPropertyValue(widgetProperty.Identifier, widgetProperty.Value);
            }
        }

        /// <summary>
        /// Lays out the scale from 150 to 30 degrees and adds three ranges, 0–40, 40–80 and 80–100,
        /// whose order the threshold properties rely on.
        /// </summary>
        private void InitializeComponent()
        {
            Infragistics.Win.DataVisualization.RadialGaugeRange radialGaugeRange = new Infragistics.Win.DataVisualization.RadialGaugeRange();
            Infragistics.Win.DataVisualization.RadialGaugeRange radialGaugeRange2 = new Infragistics.Win.DataVisualization.RadialGaugeRange();
            Infragistics.Win.DataVisualization.RadialGaugeRange radialGaugeRange3 = new Infragistics.Win.DataVisualization.RadialGaugeRange();

            // 
            // gauge
            // 
            this.BackColor = System.Drawing.Color.White;
            this.BackingBrush = new Infragistics.Win.DataVisualization.SolidColorBrush(System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255))))));
            this.BackingOutline = new Infragistics.Win.DataVisualization.SolidColorBrush(System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))))); ;
            this.BackingStrokeThickness = 5D;
            this.Dock = System.Windows.Forms.DockStyle.Fill;
            this.LabelExtent = 0.6D;
            this.LabelInterval = 10D;
            this.Location = new System.Drawing.Point(0, 0);
            this.MinorTickEndExtent = 0.68D;
            this.MinorTickStartExtent = 0.65D;
            this.MinorTickStrokeThickness = 1D;
            this.MinorTickCount = 4D;
            this.NeedleOutline = new Infragistics.Win.DataVisualization.SolidColorBrush(System.Drawing.Color.FromArgb(((int)(((byte)(74)))), ((int)(((byte)(74)))), ((int)(((byte)(74))))));
            this.NeedleBrush = new Infragistics.Win.DataVisualization.SolidColorBrush(System.Drawing.Color.FromArgb(((int)(((byte)(74)))), ((int)(((byte)(74)))), ((int)(((byte)(74))))));
            this.NeedlePivotBrush = new Infragistics.Win.DataVisualization.SolidColorBrush(System.Drawing.Color.FromArgb(((int)(((byte)(74)))), ((int)(((byte)(74)))), ((int)(((byte)(74))))));
            this.NeedlePivotOutline = new Infragistics.Win.DataVisualization.SolidColorBrush(System.Drawing.Color.FromArgb(((int)(((byte)(74)))), ((int)(((byte)(74)))), ((int)(((byte)(74))))));
            this.NeedlePivotShape = Infragistics.Win.DataVisualization.RadialGaugePivotShape.CircleOverlay;
            this.NeedleEndExtent = 0.55D;
            this.NeedleShape = Infragistics.Win.DataVisualization.RadialGaugeNeedleShape.Needle;
            this.NeedleStartWidthRatio = 0.09D;
            this.FontStyle = System.Drawing.FontStyle.Bold;
            this.FontFamily = "Arial";
            this.FontSize = 12D;

            radialGaugeRange.Brush = new Infragistics.Win.DataVisualization.SolidColorBrush(System.Drawing.Color.FromArgb(((int)(((byte)(164)))), ((int)(((byte)(197)))), ((int)(((byte)(126))))));
            radialGaugeRange.EndValue = 40D;
            radialGaugeRange.Name = "GreenRange";
            radialGaugeRange.StartValue = 0D;
            radialGaugeRange2.Brush = new Infragistics.Win.DataVisualization.SolidColorBrush(System.Drawing.Color.FromArgb(((int)(((byte)(242)))), ((int)(((byte)(191)))), ((int)(((byte)(117))))));
            radialGaugeRange2.EndValue = 80D;
            radialGaugeRange2.Name = "YellowRange";
            radialGaugeRange2.StartValue = 40D;
            radialGaugeRange3.Brush = new Infragistics.Win.DataVisualization.SolidColorBrush(System.Drawing.Color.FromArgb(((int)(((byte)(243)))), ((int)(((byte)(117)))), ((int)(((byte)(118))))));
            radialGaugeRange3.EndValue = 100D;
            radialGaugeRange3.Name = "RedRange";
            radialGaugeRange3.StartValue = 80D;

            
            this.Ranges.Add(radialGaugeRange);
            this.Ranges.Add(radialGaugeRange2);
            this.Ranges.Add(radialGaugeRange3);
            this.ScaleEndAngle = 30D;
            this.ScaleEndExtent = 0.9D;
            this.ScaleOversweep = 2.4D;
            this.ScaleStartAngle = 150D;
            this.ScaleStartExtent = 0.74D;
            this.Size = new System.Drawing.Size(355, 284);
            this.TabIndex = 0;
            this.TickBrush = new Infragistics.Win.DataVisualization.SolidColorBrush(System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0))))));
            this.TickEndExtent = 0.69D;
            this.TickStartExtent = 0.67D;
            this.TickStrokeThickness = 1D;            
            this.Name = "RadialGauge";
            
        }
    }
}
