/*
 * Displays one numeric value on an Infragistics radial gauge with green, yellow and red bands,
 * plus a large colored number label under the needle. Data arrives through the DataSource setter
 * as a table whose first cell becomes RealValue. The needle shows that value clamped to the scale,
 * while the label shows it unclamped and colored by the band the clamped value falls in. Scale
 * bounds and band thresholds are kept as one composite widget property in the order minimum,
 * yellow start, red start, maximum, and are reapplied after every data load. Derived classes
 * supply filters, SQL and descriptive names through the abstract members.
 */
using Infragistics.Win.DataVisualization;
using Velneto.RISr2.Lib.Dashboard;
using Velneto.RISr2.r2Common.ControlIntercept;
using Velneto.RISr2.r2Dashboard.Settings;
using Velneto.RISr2.r2Dashboard.Properties;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace Velneto.RISr2.r2Dashboard.BaseWidgets
{
    public abstract partial class RadialGaugeWithValue : UserControl, IWidget
    {
        private List<WidgetFilterData> mFiltersData = new List<WidgetFilterData>();
        protected WidgetCompoundSQL mWidgetCompoundSQL = new WidgetCompoundSQL();
        /// <summary>
        /// Exposed through WidgetProperties; the constructor adds the gauge composite entry, and
        /// ApplyAppearanceProperties replays every entry after each data load.
        /// </summary>
        protected List<WidgetProperty> mWidgetProperties = new List<WidgetProperty>();
        private Image _emblem;
        /// <summary>
        /// Read only in the constructor, where the style-set colors or the white/black fallback are
        /// copied onto the gauge brushes.
        /// </summary>
        private Color mLabelColor;
        private Color mBackgroundColor;

        protected abstract void CreateFilters();
        protected abstract void CreateWidgetSQL();

        private Infragistics.Win.AppStyling.Runtime.ApplicationStyleLibrary styleLibrary = new Infragistics.Win.AppStyling.Runtime.ApplicationStyleLibrary();

        public RadialGaugeWithValue()
        {
            InitializeComponent();
            _emblem = Properties.Resources.Guage;
            styleLibrary.LoadFromStyleManager();
            // Colors come from the DashboardTileWidget style set when the loaded style library has
            // one; otherwise the background is white and labels are black.
            if (styleLibrary.StyleSets.Exists("DashboardTileWidget"))
            {
                mBackgroundColor = styleLibrary.StyleSets["DashboardTileWidget"].RoleStyles["UltraPanel"].States[Infragistics.Win.AppStyling.RoleState.Normal].Appearance.BackColor;
                mLabelColor = styleLibrary.StyleSets["DashboardTileWidget"].RoleStyles["UltraLabel"].States[Infragistics.Win.AppStyling.RoleState.Normal].Appearance.ForeColor;
            }
            else
            {
                mBackgroundColor = Color.White;
                mLabelColor = Color.Black;
            }
            ultraRadialGauge1.BackColor = mBackgroundColor;
            ultraRadialGauge1.BackingOutline = mBackgroundColor;
            ultraRadialGauge1.BackingBrush = mBackgroundColor;
            ultraRadialGauge1.FontBrush = mLabelColor;
            ultraRadialGauge1.NeedlePivotBrush = mLabelColor;
            ultraRadialGauge1.NeedleBrush = mLabelColor;
            // Skipped at design time. These abstract calls reach the derived overrides before any
            // derived constructor body has run, so those overrides can rely only on field
            // initializers.
            if (!r2Common.Utils.DesignTime.Check)
            {
                CreateFilters();
                CreateProperties();
                CreateWidgetSQL();
            }
        }
        private void CreateProperties()
        {
            // Values follow the order SetPropertyValue reads: minimum, yellow start, red start,
            // maximum, matching the designer's 0–40–80–100 bands.
            WidgetProperty properties = new WidgetProperty
            {
                ControlType = PropertyControlType.CompositeProperty,
                Name = "Properties",
                Identifier = PropertyIdentifier.GaugeCompositeProperty,
                Value = new List<object>() { 0, 40, 80, 100 },
                DefaultValue = new List<object>() { 0, 40, 80, 100 }
            };
            mWidgetProperties.Add(properties);
        }

        public object RealValue { get; set; }
        /// <summary>
        /// Clamps RealValue to the gauge scale: with a 0–100 scale, 130 gives 100 and -5 gives 0,
        /// and in-range values are returned unchanged. Assignments are ignored.
        /// </summary>
        public object DisplayValue { get => (Convert.ToDouble(RealValue) > ultraRadialGauge1.MaximumValue) ? ultraRadialGauge1.MaximumValue : (Convert.ToDouble(RealValue) < ultraRadialGauge1.MinimumValue) ? ultraRadialGauge1.MinimumValue : RealValue; set { return; } }

        public object DataSource
        {
            get
            {
                // The getter builds a one-row table for display: a caption cell and the raw
                // RealValue under a translated column name.
                string ValueString = GUIIntercept.ApplyTranslation("Gauge Value:");
                string ValueStringTranslated = GUIIntercept.ApplyTranslation("Value");

                var dt = new DataTable();
                dt.Columns.Add(" ", typeof(string));
                dt.Columns.Add(ValueStringTranslated, typeof(double));
                dt.Rows.Add(ValueString, RealValue);
                return dt;
            }
            set
            {
                // Only the first cell of the first row is read. A null or empty table leaves
                // everything unchanged, and a value that is not a DataTable throws on the cast.
                DataTable dt = (DataTable)value;
                if (dt != null && dt.Columns.Count > 0 && dt.Rows.Count > 0)
                {
                    // A database null is shown as 0.
                    if ((dt.Rows[0][0] == DBNull.Value))
                    {
                        RealValue = 0;
                        ultraRadialGauge1.Value = Convert.ToDouble(DisplayValue);
                        SetValueLabel(Convert.ToDouble(RealValue));
                    }
                    else
                    {
                        // The cell is converted to double, so any numeric type is read.
                        RealValue = Convert.ToDouble(dt.Rows[0][0]);
                        // The needle gets the clamped value, while the label gets the unclamped
                        // RealValue.
                        ultraRadialGauge1.Value = Convert.ToDouble(DisplayValue);
                        SetValueLabel(Convert.ToDouble(RealValue));
                    }
                    // Replays the stored properties, which resets the scale and thresholds and
                    // recolors the label through SetPropertyValue.
                    ApplyAppearanceProperties();
                }
            }
        }

        private void SetValueLabel(double valueToSet)
        {
            // Re-enters itself on the UI thread when called from another thread, because the label
            // may only be changed there.
            if (InvokeRequired)
            {
                Invoke(new Action(() => SetValueLabel(valueToSet)));
                return;
            }

            Color foreColor = Color.Black;
            // The band is chosen by strict comparison on the clamped value, reading ranges by
            // index in designer order: 0 green, 1 yellow, 2 red. With thresholds 40 and 80, a
            // value of 80 is yellow and 80.1 is red.
            if (Convert.ToDouble(DisplayValue) > ultraRadialGauge1.Ranges[2].StartValue)
            {
                SolidColorBrush redBrush = (SolidColorBrush)ultraRadialGauge1.Ranges[2].Brush;
                foreColor = redBrush.Color;
            }
            else if (Convert.ToDouble(DisplayValue) > ultraRadialGauge1.Ranges[1].StartValue)
            {
                SolidColorBrush yellowBrush = (SolidColorBrush)ultraRadialGauge1.Ranges[1].Brush;
                foreColor = yellowBrush.Color;
            }
            else
            {
                SolidColorBrush greenBrush = (SolidColorBrush)ultraRadialGauge1.Ranges[0].Brush;
                foreColor = greenBrush.Color;
            }

            // N1 gives one decimal with group separators in the current culture, so 1234.56 shows
            // as 1,234.6 under en-US.
            lblValue.Text = valueToSet.ToString("N1");
            lblValue.ForeColor = foreColor;
            
        }

        public object YellowThresholdStart
        {
            get => ultraRadialGauge1.Ranges[1].StartValue;

            set
            {
                // Parsed from the value's string form in the current culture. The green end moves
                // with the yellow start so the two bands stay adjacent.
                double newValue = double.Parse(value.ToString());
                ultraRadialGauge1.Ranges[0].EndValue = newValue;
                ultraRadialGauge1.Ranges[1].StartValue = newValue;

            }
        }
        /// <summary>
        /// Handlers are attached to the gauge's MouseUp event, so they fire when a mouse button is
        /// released over the gauge.
        /// </summary>
        public event MouseEventHandler WidgetMouseDown
        {
            add { ultraRadialGauge1.MouseUp += value; }
            remove { ultraRadialGauge1.MouseUp -= value; }
        }
        public object RedThresholdStart
        {
            get => ultraRadialGauge1.Ranges[2].StartValue;

            set
            {
                // Moves the yellow end together with the red start, keeping those two bands
                // adjacent.
                double newValue = double.Parse(value.ToString());
                ultraRadialGauge1.Ranges[1].EndValue = newValue;
                ultraRadialGauge1.Ranges[2].StartValue = newValue;
               
            }
        }
        public object MaxValue
        {
            get => ultraRadialGauge1.MaximumValue;

            set
            {
                ultraRadialGauge1.MaximumValue = Convert.ToDouble(value);
                // Gives ten label steps across the scale: 0 to 200 yields an interval of 20.
                ultraRadialGauge1.LabelInterval = (ultraRadialGauge1.MaximumValue - ultraRadialGauge1.MinimumValue) / 10;
                // Re-clamps the needle against the new bounds.
                ultraRadialGauge1.Value = Convert.ToDouble(DisplayValue);
                // Bands are found by the names set in the designer.
                var greenRange = ultraRadialGauge1.Ranges.Where(x => x.Name == "GreenRange").FirstOrDefault();
                var yellowRange = ultraRadialGauge1.Ranges.Where(x => x.Name == "YellowRange").FirstOrDefault();
                var redRange = ultraRadialGauge1.Ranges.Where(x => x.Name == "RedRange").FirstOrDefault();
                greenRange.StartValue = ultraRadialGauge1.MinimumValue;
                redRange.EndValue = ultraRadialGauge1.MaximumValue;
                // Thresholds above the new maximum are pulled down to it through the threshold
                // setters, which also move the adjoining band edges. For example, a maximum of 50
                // with red start 80 and yellow start 40 sets the red start and yellow end to 50
                // and leaves yellow starting at 40.
                if (redRange.StartValue > ultraRadialGauge1.MaximumValue)
                {
                    RedThresholdStart = ultraRadialGauge1.MaximumValue;
                }
                if (yellowRange.StartValue > ultraRadialGauge1.MaximumValue)
                {
                    YellowThresholdStart = ultraRadialGauge1.MaximumValue;
                }
            }
        }
        public object MinValue
        {
            get => ultraRadialGauge1.MinimumValue;

            set
            {
                // Mirrors MaxValue: it recomputes the label interval, re-clamps the needle,
                // stretches the outer bands to the bounds, and raises any threshold below the new
                // minimum up to it.
                ultraRadialGauge1.MinimumValue = Convert.ToDouble(value);
                ultraRadialGauge1.LabelInterval = (ultraRadialGauge1.MaximumValue - ultraRadialGauge1.MinimumValue )/ 10;
                ultraRadialGauge1.Value =  Convert.ToDouble(DisplayValue);

                var greenRange = ultraRadialGauge1.Ranges.Where(x => x.Name == "GreenRange").FirstOrDefault();
                var yellowRange = ultraRadialGauge1.Ranges.Where(x => x.Name == "YellowRange").FirstOrDefault();
                var redRange = ultraRadialGauge1.Ranges.Where(x => x.Name == "RedRange").FirstOrDefault();
                greenRange.StartValue = ultraRadialGauge1.MinimumValue;
                redRange.EndValue = ultraRadialGauge1.MaximumValue;
                if (redRange.StartValue < ultraRadialGauge1.MinimumValue)
                { RedThresholdStart = ultraRadialGauge1.MinimumValue; }
                if (yellowRange.StartValue < ultraRadialGauge1.MinimumValue)
                { YellowThresholdStart = ultraRadialGauge1.MinimumValue; }
            }
        }

        public Image Emblem { get { return _emblem; } }

        public List<WidgetFilterData> FilterData
        {
            get { return mFiltersData; }
            set { mFiltersData = value; }
        }

        /// <summary>
        /// Every gauge widget reports the same type name and a drill-down depth of zero.
        /// </summary>
        public string Type => "Gauge";

        public WidgetCompoundSQL WidgetCompoundSQL => mWidgetCompoundSQL;
        public abstract string Description { get; }
        public string WidgetSQL { get; set; }
        public List<WidgetProperty> WidgetProperties
        {
            get { return mWidgetProperties; }
            set { mWidgetProperties = value; }
        }
        public abstract string LocationInTree { get; }
        public abstract string WidgetName { get; }
        public int DrillDownDepth => 0;
        public abstract string GroupByRelevantFilter { get; }

        /// <summary>
        /// Scale and threshold values come back as the gauge's doubles; identifiers not listed here
        /// return null.
        /// </summary>
        public object GetPropertyValue(PropertyIdentifier propertyIdentifier)
        {
            switch (propertyIdentifier)
            {
                case PropertyIdentifier.YellowThresholdStart:
                    return YellowThresholdStart;
                case PropertyIdentifier.RedThresholdStart:
                    return RedThresholdStart;
                case PropertyIdentifier.MaximumValue:
                    return MaxValue;
                case PropertyIdentifier.MinimumValue:
                    return MinValue;
                case PropertyIdentifier.GaugeCompositeProperty:
                    // Same order as the composite property: minimum, yellow start, red start,
                    // maximum.
                    return new List<object>() { MinValue, YellowThresholdStart , RedThresholdStart , MaxValue };
            }
            return null;
        }

        public void SetPropertyValue(PropertyIdentifier propertyIdentifier, object newValue)
        {
            // Only the composite identifier is acted on; all others are ignored.
            switch (propertyIdentifier)
            {
                case PropertyIdentifier.GaugeCompositeProperty:
                    {
                        // The list needs at least four entries. Minimum is set first and maximum
                        // last, and each bound setter clamps thresholds against the bounds in
                        // effect at that moment, so this order shapes the result.
                        MinValue = ((List<object>)newValue)[0];
                        YellowThresholdStart = ((List<object>)newValue)[1];
                        RedThresholdStart = ((List<object>)newValue)[2];
                        MaxValue = ((List<object>)newValue)[3];
                        // Recolors the label against the new thresholds.
                        SetValueLabel(Convert.ToDouble(RealValue));
                    }
                    break;
            }
        }

        private void ApplyAppearanceProperties()
        {
            // Enumerates the live list, so SetPropertyValue must not add to or remove from
            // WidgetProperties during the loop.
            foreach (WidgetProperty propertyItem in WidgetProperties)
            {
                SetPropertyValue(propertyItem.Identifier, propertyItem.Value);
            }
        }

        private void UltraRadialGauge1_SizeChanged(object sender, EventArgs e)
        {
            if (InvokeRequired)
            {
                Invoke(new Action(() => UltraRadialGauge1_SizeChanged(sender, e)));
                return;
            }
            // Integer division happens before the float conversion, so a 284-pixel-high gauge
            // gives 35, not 35.5. Heights below 8 give 0 and leave the font unchanged, since a
            // font size must be positive.
            float fontSize = ultraRadialGauge1.Size.Height / 8;
            if (fontSize > 0)
                lblValue.Font = new Font(lblValue.Font.FontFamily, fontSize, lblValue.Font.Style);
            // The label sits three quarters of the way down the gauge (a height of 284 gives y =
            // 213) and is centered horizontally using its current width.
            int y = ultraRadialGauge1.Size.Height - (ultraRadialGauge1.Size.Height / 4);
            int x = ultraRadialGauge1.Size.Width / 2;
            x -= (lblValue.Size.Width / 2);
            lblValue.Location = new Point(x, y);
        }

        /// <summary>
        /// Writes the gauge's rendering to the stream in the given image format.
        /// </summary>
        public void SaveTo(Stream stream, ImageFormat format)
        {
            ultraRadialGauge1.SaveTo(stream, format);
        }
    }
}
