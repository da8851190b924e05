/*
 * Abstract base for dashboard chart widgets built on the Infragistics data chart, adding a set of
 * tunable appearance settings and data helpers. The constructor reads tile colours from the loaded
 * application style, then calls the subclass's CreateFilters, the base CreateProperties and the
 * subclass's CreateWidgetSQL, in that order. Each setting is an object-typed property over the
 * chart, reached by PropertyIdentifier through GetPropertyValue and SetPropertyValue;
 * ApplyAppearanceProperties pushes every stored WidgetProperty value through that setter. The axis
 * settings read Axes[0] as the X axis and Axes[1] as the Y axis, so both axes must exist before
 * any setting is read or applied. Helpers parse date labels, build hover tooltips, fill null cells
 * and group compound rows into per-category point lists.
 */
using Infragistics.Win.DataVisualization;
using Velneto.RISr2.Lib;
using Velneto.RISr2.Lib.Dashboard;
using Velneto.RISr2.r2Common;
using Velneto.RISr2.r2Common.ControlIntercept;
using Velneto.RISr2.r2Common.Utils;
using Velneto.RISr2.r2Dashboard.Settings;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Infragistics.Win.AppStyling;
using Infragistics.Win;

namespace Velneto.RISr2.r2Dashboard.BaseWidgets
{
    /// <summary>
    /// Subclasses supply the metadata, data source, filters and SQL; the base supplies settings,
    /// styling, tooltips and data shaping shared by every chart type.
    /// </summary>
    public abstract class DataChartBase : UltraDataChart, IWidget
    {
        /// <summary>
        /// Exposed through the read-only WidgetCompoundSQL property, so callers share this one
        /// instance rather than replacing it.
        /// </summary>
        protected WidgetCompoundSQL mWidgetCompoundSQL = new WidgetCompoundSQL();
        /// <summary>
        /// Exposed through FilterData, whose setter replaces the whole list reference.
        /// </summary>
        private List<WidgetFilterData> mFiltersData = new List<WidgetFilterData>();
        /// <summary>
        /// Filled by CreateProperties during construction and walked by ApplyAppearanceProperties;
        /// the WidgetProperties setter can swap it for another list.
        /// </summary>
        protected List<WidgetProperty> mWidgetProperties = new List<WidgetProperty>();
        /// <summary>
        /// Loaded only outside the designer, to read the tile's panel background and label text
        /// colours.
        /// </summary>
        private Infragistics.Win.AppStyling.Runtime.ApplicationStyleLibrary styleLibrary = new Infragistics.Win.AppStyling.Runtime.ApplicationStyleLibrary();

        /// <summary>
        /// Read-only descriptive values each subclass must provide; the base class never reads them
        /// itself.
        /// </summary>
        public abstract string Type { get; }
        public abstract string Description { get; }
        public abstract string LocationInTree { get; }
        public abstract int DrillDownDepth { get; }
        public abstract string WidgetName { get; }
        public abstract object DataSource { get; set; }
        public abstract string GroupByRelevantFilter { get; }

        /// <summary>
        /// Called from the base constructor, before the derived constructor body has run, so
        /// overrides can rely only on derived field initializers.
        /// </summary>
        protected abstract void CreateFilters();
        protected abstract void CreateWidgetSQL();

        /// <summary>
        /// The setter parses the value's text, so a boxed int 45 or the string "45" both become
        /// 45.0; text that is not a number throws FormatException.
        /// </summary>
        public object XAxisAngle
        {
            get
            {
                return Axes[0].LabelAngle;
            }
            set
            {
                Axes[0].LabelAngle = double.Parse(value.ToString());
            }
        }

        public object XAxisExtent
        {
            get
            {
                return Axes[0].LabelExtent;
            }
            set
            {
                Axes[0].LabelExtent = double.Parse(value.ToString());
            }
        }

        /// <summary>
        /// Maps only to the top label padding of the X axis; the setter unboxes with (int), so it
        /// accepts a boxed int but throws InvalidCastException for a boxed double or a string.
        /// </summary>
        public object XAxisMargin
        {
            get
            {
                return Axes[0].LabelMargin.Top;
            }
            set
            {
                Axes[0].LabelMargin = new Padding(Axes[0].LabelMargin.Left, (int)value, Axes[0].LabelMargin.Right, Axes[0].LabelMargin.Bottom);
            }
        }

        /// <summary>
        /// Reports true only when the Y axis is numeric and its minimum is exactly 0; a NaN minimum
        /// compares unequal to 0 and reads as false.
        /// </summary>
        public object YAxisStartsFromZero
        {
            get
            {
                if (Axes[1] is NumericYAxis)
                {
                    NumericYAxis yAxis = Axes[1] as NumericYAxis;
                    return yAxis.MinimumValue == 0;
                }
                return false;
            }
            set
            {
                // On a non-numeric Y axis the setter does nothing, and the (bool) unboxing is
                // skipped as well.
                if (Axes[1] is NumericYAxis)
                {
                    NumericYAxis yAxis = Axes[1] as NumericYAxis;
                    // False clears the fixed minimum by writing NaN instead of leaving the
                    // previous value in place.
                    yAxis.MinimumValue = ((bool)value) ? 0.0 : double.NaN;
                }
            }
        }

        public object XAxisFontSize
        {
            get
            {
                return Axes[0].LabelFontSize;
            }
            set
            {
                Axes[0].LabelFontSize = double.Parse(value.ToString());
            }
        }

        public object YAxisAngle
        {
            get
            {
                return Axes[1].LabelAngle;
            }
            set
            {
                Axes[1].LabelAngle = double.Parse(value.ToString());
            }
        }

        public object YAxisExtent
        {
            get
            {
                return Axes[1].LabelExtent;
            }
            set
            {
                Axes[1].LabelExtent = double.Parse(value.ToString());
            }
        }

        /// <summary>
        /// Maps only to the right label padding of the Y axis, with the same int unboxing rule as
        /// XAxisMargin.
        /// </summary>
        public object YAxisMargin
        {
            get
            {
                return Axes[1].LabelMargin.Right;
            }
            set
            {
                Axes[1].LabelMargin = new Padding(Axes[1].LabelMargin.Left, Axes[1].LabelMargin.Top,
                    (int)value, Axes[1].LabelMargin.Bottom);
            }
        }

        public object YAxisFontSize
        {
            get
            {
                return Axes[1].LabelFontSize;
            }

            set
            {
                Axes[1].LabelFontSize = double.Parse(value.ToString());
            }

        }

        /// <summary>
        /// The setter unboxes with (bool); false maps to Collapsed rather than hiding while keeping
        /// layout space.
        /// </summary>
        public object ShowCrosshair
        {
            get
            {
                return CrosshairVisibility == Infragistics.Portable.Components.UI.Visibility.Visible;
            }
            set
            {
                if ((bool)value)
                {
                    CrosshairVisibility = Infragistics.Portable.Components.UI.Visibility.Visible;
                }
                else
                {
                    CrosshairVisibility = Infragistics.Portable.Components.UI.Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// The getter looks only at the first series and returns false when there are no series,
        /// the first has no markers, or it is neither a line nor a column series.
        /// </summary>
        public object ShowMarkers
        {
            get
            {
                if (Series.Count > 0 && Series[0] != null && Series[0].HasMarkers)
                {
                    if (Series[0] is LineSeries)
                        return (Series[0] as LineSeries).MarkerType == MarkerType.Automatic;
                    if (Series[0] is ColumnSeries)
                        return (Series[0] as ColumnSeries).MarkerType == MarkerType.Automatic;
                }
                return false;
            }
            set
            {
                if (Series.Count > 0 && Series[0] != null && Series[0].HasMarkers)
                {
                    MarkerType markerType = ((bool)value) ? MarkerType.Automatic : MarkerType.None;
                    // The first series' type picks the loop, and the typed foreach casts each
                    // series, so every series must share that type or an InvalidCastException is
                    // thrown.
                    if (Series[0] is LineSeries)
                        foreach (LineSeries lSeries in Series)
                            lSeries.MarkerType = markerType;
                    if (Series[0] is ColumnSeries)
                        foreach (ColumnSeries cSeries in Series)
                            cSeries.MarkerType = markerType;
                }
            }
        }

        /// <summary>
        /// Set in the constructor from the "DashboardTileWidget" style set, or to black text on
        /// white when that set is missing.
        /// </summary>
        protected Color mLabelColor;
        protected Color mBackgroundColor;

        /// <summary>
        /// Starts as an empty table so subclasses never see a null source before data arrives.
        /// </summary>
        protected DataTable mDataSource = new DataTable();

        protected Image _emblem;

        /// <summary>
        /// Outside the designer this loads styles and builds filters, settings and SQL; in the
        /// designer only the docking and zoom defaults are applied.
        /// </summary>
        public DataChartBase()
        {
            InitializeComponents();
            if (!DesignTime.Check)
            {
                styleLibrary.LoadFromStyleManager();
                // Both colour lookups assume the style set defines UltraPanel and UltraLabel roles
                // with a Normal state.
                if (styleLibrary.StyleSets.Exists("DashboardTileWidget"))
                {
                    mBackgroundColor = styleLibrary.StyleSets["DashboardTileWidget"].RoleStyles["UltraPanel"].States[RoleState.Normal].Appearance.BackColor;
                    mLabelColor = styleLibrary.StyleSets["DashboardTileWidget"].RoleStyles["UltraLabel"].States[RoleState.Normal].Appearance.ForeColor;
                }
                else
                {
                    mBackgroundColor = Color.White;
                    mLabelColor = Color.Black;
                }
                // Order matters: filters come first, then the base settings list, then the SQL,
                // which runs last so it can draw on what the earlier steps produced.
                CreateFilters();
                CreateProperties();
                CreateWidgetSQL();
            }
        }

        /// <summary>
        /// Fills the parent container and allows zooming along both axes.
        /// </summary>
        private void InitializeComponents()
        {
            Dock = DockStyle.Fill;
            IsHorizontalZoomEnabled = true;
            IsVerticalZoomEnabled = true;
        }

        /// <summary>
        /// Appends eight settings: six sliders for label angle, extent and text size on each axis,
        /// and two checkboxes; calling it again appends duplicates. Margin and zero-based Y axis
        /// have no entry here, so they are only reachable by calling SetPropertyValue directly.
        /// </summary>
        public void CreateProperties()
        {
            // Slider range 0–90 degrees, while the Y axis angle below also allows negative angles
            // down to -90.
            WidgetProperty xAxisLabelAngle = new WidgetProperty()
            {
                ControlType = PropertyControlType.Slider,
                Name = "X Axis Label Angle",
                Identifier = PropertyIdentifier.XAxisAngle,
                MinValue = 0,
                MaxValue = 90,
                Value = 0,
                DefaultValue = 0
            };
            mWidgetProperties.Add(xAxisLabelAngle);

            WidgetProperty xAxisLabelExtent = new WidgetProperty()
            {
                ControlType = PropertyControlType.Slider,
                Name = "X Axis Label Extent",
                Identifier = PropertyIdentifier.XAxisExtent,
                MinValue = 30,
                MaxValue = 100,
                Value = 30,
                DefaultValue = 30
            };
            mWidgetProperties.Add(xAxisLabelExtent);

            WidgetProperty xAxisTextSize = new WidgetProperty()
            {
                ControlType = PropertyControlType.Slider,
                Name = "X Axis Text Size",
                Identifier = PropertyIdentifier.XAxisFontSize,
                MinValue = 5,
                MaxValue = 20,
                Value = 12,
                DefaultValue = 12
            };
            mWidgetProperties.Add(xAxisTextSize);

            WidgetProperty yAxisLabelAngle = new WidgetProperty()
            {
                ControlType = PropertyControlType.Slider,
                Name = "Y Axis Label Angle",
                Identifier = PropertyIdentifier.YAxisAngle,
                MinValue = -90,
                MaxValue = 90,
                Value = 0,
                DefaultValue = 0
            };

            mWidgetProperties.Add(yAxisLabelAngle);

            // The NaN default is handed straight to the axis when settings are applied, so the
            // extent starts unset rather than at the slider minimum of 0.
            WidgetProperty yAxisLabelExtent = new WidgetProperty()
            {
                ControlType = PropertyControlType.Slider,
                Name = "Y Axis Label Extent",
                Identifier = PropertyIdentifier.YAxisExtent,
                MinValue = 0,
                MaxValue = 200,
                Value = double.NaN,
                DefaultValue = double.NaN
            };
            mWidgetProperties.Add(yAxisLabelExtent);

            WidgetProperty yAxisTextSize = new WidgetProperty()
            {
                ControlType = PropertyControlType.Slider,
                Name = "Y Axis Text Size",
                Identifier = PropertyIdentifier.YAxisFontSize,
                MinValue = 5,
                MaxValue = 20,
                Value = 12,
                DefaultValue = 12
            };
            mWidgetProperties.Add(yAxisTextSize);

            // Checkbox values are bools, which matches the (bool) unboxing in the ShowCrosshair
            // and ShowMarkers setters.
            WidgetProperty showCrossHairs = new WidgetProperty()
            {
                ControlType = PropertyControlType.CheckBox,
                Name = "Show Crosshair",
                Identifier = PropertyIdentifier.ShowCrosshair,
                Value = false,
                DefaultValue = false
            };
            mWidgetProperties.Add(showCrossHairs);

            WidgetProperty showMarkers = new WidgetProperty()
            {
                ControlType = PropertyControlType.CheckBox,
                Name = "Show Markers",
                Identifier = PropertyIdentifier.ShowMarkers,
                Value = true,
                DefaultValue = true
            };
            mWidgetProperties.Add(showMarkers);
        }

        public string WidgetSQL { get; set; }

        /// <summary>
        /// Goes through the public WidgetProperties, so a replaced list is what gets applied, in
        /// list order; it needs the axes and series in place. For example, the default X label
        /// angle Value 0 becomes "0" and then 0.0 on Axes[0].
        /// </summary>
        protected void ApplyAppearanceProperties()
        {
            foreach (WidgetProperty property in WidgetProperties)
            {
                // Every entry from CreateProperties has a matching case in SetPropertyValue, so
                // none of them is silently dropped.
                SetPropertyValue(property.Identifier, property.Value);
            }
        }

        public Image Emblem
        {
            get { return _emblem; }
        }

        public List<WidgetFilterData> FilterData { get { return mFiltersData; } set { mFiltersData = value; } }
        public WidgetCompoundSQL WidgetCompoundSQL { get { return mWidgetCompoundSQL; } }
        public List<WidgetProperty> WidgetProperties { get { return mWidgetProperties; } set { mWidgetProperties = value; } }

        /// <summary>
        /// If TryParse fails, text longer than two characters is read as a year and shorter text as
        /// an hour, e.g. "14" becomes 14:00 on 1 January of year 1. Non-numeric text throws
        /// FormatException, an hour outside 0–23 or a year outside 1–9999 throws
        /// ArgumentOutOfRangeException, and a null string reaches the Length check and throws.
        /// </summary>
        protected DateTime GenerateDateFromString(String dateString)
        {
            DateTime rtnDate;

            //if look like actual date, parse it
            if (DateTime.TryParse(dateString, out rtnDate))
            {
                return rtnDate;
            }
            else
            {
                //otherwise check if just year or just hour
                if (dateString.Length > 2)
                {
                    //year
                    string yearString = dateString;
                    int year = Int32.Parse(yearString);
                    rtnDate = new DateTime(year, 1, 1);
                }
                else
                {
                    //hour
                    string hourString = dateString;
                    int hour = Int32.Parse(hourString);
                    rtnDate = new DateTime(1, 1, 1, hour, 0, 0);
                }

                return rtnDate;
            }
        }

        /// <summary>
        /// Keeps the existing panel while the pointer stays on the same data item, detected by
        /// comparing the panel's Tag with the item, and only rebuilds when the item changes.
        /// </summary>
        protected Control NewSeries_TooltipContentUpdating(object sender, ChartTooltipContentEventArgs e)
        {
            Panel result = e.CurrentContent as Panel;
            if (result == null ||
                (result != null && !result.Tag.Equals(e.DataContext.Item)))
            {
                result = new Panel();
                result.Tag = e.DataContext.Item;
                result.Size = new Size(10, 10);
                result.AutoSize = true;
                result.AutoSizeMode = AutoSizeMode.GrowAndShrink;


                // The category line takes the series' brush colour so the tooltip matches the
                // hovered series.
                Color color = e.DataContext.ActualItemBrush.Color.ToColor();

                Label categoryText = new Label() { AutoSize = true };
                // Labels stack at fixed 15-pixel steps (2, 17, 32) from the top-left of the
                // auto-sized panel.
                categoryText.Location = new Point(2, 2);

                Label dataPointValue = new Label() { AutoSize = true };
                dataPointValue.Location = new Point(2, 17);

                categoryText.ForeColor = color;
                categoryText.Font = new Font(categoryText.Font, FontStyle.Bold);

                dataPointValue.ForeColor = Color.Black;
                // Built from the category label's font, which is already bold at this point.
                dataPointValue.Font = new Font(categoryText.Font, FontStyle.Bold);

                // Column charts bind DataRowView items with the category in column 0 and the value
                // in column 1; any other subclass gets an empty panel.
                if (this is ColumnDataChartBase)
                {
                    DataRowView item = (DataRowView)e.DataContext.Item;

                    dataPointValue.Text = (string.Format("{0}: {1}", "Value", item.Row.ItemArray[1].ToString()));
                    categoryText.Text = item.Row.ItemArray[0].ToString();

                    result.Controls.AddRange(new Control[] { categoryText, dataPointValue });
                }
                else if (this is LineDataChartBase || this is ClusteredColumnChartBase)
                {
                    // Line and clustered column charts bind CompoundDataPoint items, which add a
                    // third line for the date label.
                    CompoundDataPoint item = (CompoundDataPoint)e.DataContext.Item;

                    categoryText.Text = item.Category;
                    dataPointValue.Text = string.Format("{0}: {1}", "Value", item.Value.ToString());

                    Label dateLabel = new Label() { Text = item.Date, AutoSize = true };
                    dateLabel.Location = new Point(2, 32);
                    dateLabel.ForeColor = Color.Black;
                    dateLabel.Font = new Font(categoryText.Font, FontStyle.Bold);

                    result.Controls.AddRange(new Control[] { categoryText, dataPointValue, dateLabel });
                }
            }

            return result;
        }


        /// <summary>
        /// Replaces only DBNull cells with the translated "(Blanks)" text, so empty groups still
        /// get a readable category; the column must accept string values.
        /// </summary>
        protected void ReplaceNullValuesWithString(DataTable dataTable, string ColumnNameContainingNulls)
        {
            var translatedBlankString = GUIIntercept.ApplyTranslation("(Blanks)");
            foreach (DataRow row in dataTable.Rows)
            {

                if (row[ColumnNameContainingNulls] == DBNull.Value)
                {
                    row[ColumnNameContainingNulls] = translatedBlankString;
                }
            }
        }

        /// <summary>
        /// Returns the live chart value boxed as object, and null for identifiers this class does
        /// not handle.
        /// </summary>
        public object GetPropertyValue(PropertyIdentifier propertyIdentifier)
        {
            switch (propertyIdentifier)
            {
                case PropertyIdentifier.XAxisAngle: return XAxisAngle;
                case PropertyIdentifier.XAxisExtent: return XAxisExtent;
                case PropertyIdentifier.XAxisMargin: return XAxisMargin;
                case PropertyIdentifier.XAxisFontSize: return XAxisFontSize;
                case PropertyIdentifier.YAxisAngle: return YAxisAngle;
                case PropertyIdentifier.YAxisExtent: return YAxisExtent;
                case PropertyIdentifier.YAxisMargin: return YAxisMargin;
                case PropertyIdentifier.YAxisFontSize: return YAxisFontSize;
                case PropertyIdentifier.ShowCrosshair: return ShowCrosshair;
                case PropertyIdentifier.ShowMarkers: return ShowMarkers;
                case PropertyIdentifier.YAxisStartsFromZero: return YAxisStartsFromZero;
                default: return null;
            }
        }

        /// <summary>
        /// Identifiers this class does not handle are ignored; each case hands newValue to a
        /// property setter with its own type rules.
        /// </summary>
        public void SetPropertyValue(PropertyIdentifier propertyIdentifier, object newValue)
        {
            switch (propertyIdentifier)
            {
                case PropertyIdentifier.XAxisAngle:
                    XAxisAngle = newValue;
                    break;
                case PropertyIdentifier.XAxisExtent:
                    XAxisExtent = newValue;
                    break;
                case PropertyIdentifier.XAxisMargin:
                    XAxisMargin = newValue;
                    break;
                case PropertyIdentifier.XAxisFontSize:
                    XAxisFontSize = newValue;
                    break;
                case PropertyIdentifier.YAxisAngle:
                    YAxisAngle = newValue;
                    break;
                case PropertyIdentifier.YAxisExtent:
                    YAxisExtent = newValue;
                    break;
                case PropertyIdentifier.YAxisMargin:
                    YAxisMargin = newValue;
                    break;
                case PropertyIdentifier.YAxisFontSize:
                    YAxisFontSize = newValue;
                    break;
                case PropertyIdentifier.ShowCrosshair:
                    ShowCrosshair = newValue;
                    break;
                case PropertyIdentifier.ShowMarkers:
                    ShowMarkers = newValue;
                    break;
                case PropertyIdentifier.YAxisStartsFromZero:
                    YAxisStartsFromZero = newValue;
                    break;
            }
        }

        /// <summary>
        /// One chart point: the date label text, the category it belongs to and its numeric value;
        /// the tooltip reads all three.
        /// </summary>
        public class CompoundDataPoint
        {
            public string Date { get; set; }
            public string Category { get; set; }
            public double Value { get; set; }

            public CompoundDataPoint(string sDateLabel, string sCategory, double dValue)
            {
                Date = sDateLabel;
                Category = sCategory;
                Value = dValue;
            }
        }

        /// <summary>
        /// Groups a three-column table (date label, category, value) into one point list per
        /// category, keyed by the category text.
        /// </summary>
        protected class CompoundChartData
        {
            public Dictionary<string, List<CompoundDataPoint>> Data { get; set; }

            /// <summary>
            /// Expects data to be formatted as time, compound, value
            /// </summary>
            public CompoundChartData(DataTable dataTableToParse)
            {
                Data = new Dictionary<string, List<CompoundDataPoint>>();

                // Categories are kept in the order they first appear and compared by their string
                // form.
                List<string> CompoundList = new List<string>();

                //create list of all compound categories
                foreach (DataRow row in dataTableToParse.Rows)
                {
                    if (!CompoundList.Contains(row[1].ToString()))
                    {
                        CompoundList.Add(row[1].ToString());
                    }
                }

                //create a key for each compound category and populate with a list for each date/time/hour
                //that contains the original source data for that point.
                foreach (string compoundKey in CompoundList)
                {
                    // Single quotes are doubled for the Select expression, so a category O'Brien
                    // becomes the filter 'O''Brien'.
                    DataRow[] resultRows = dataTableToParse.Select(String.Format("{0} = '{1}'", dataTableToParse.Columns[1].ColumnName, compoundKey.Replace("'", "''")));

                    if (resultRows != null && resultRows.Length > 0)
                    {
                        foreach (DataRow resultRow in resultRows)
                        {
                            // Column 0's text becomes the date label and column 2's text is parsed
                            // as a double, so a non-numeric or null value throws FormatException.
                            CompoundDataPoint dtPoint = new CompoundDataPoint(resultRow[0].ToString(), compoundKey, Double.Parse(resultRow[2].ToString()));
                            // For rows (2020, A, 1), (2020, B, 2), (2021, A, 3) the result is
                            // Data["A"] with the values 1 and 3 and Data["B"] with the value 2;
                            // the first point of each key creates its list.
                            if (Data.ContainsKey(compoundKey))
                            {
                                Data[compoundKey].Add(dtPoint);
                            }
                            else
                            {
                                Data.Add(compoundKey, new List<CompoundDataPoint>());
                                Data[compoundKey].Add(dtPoint);
                            }
                        }
                    }
                }
            }
        }
    }
}
