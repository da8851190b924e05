/*
 * Turns a two-column data table into a styled pie chart widget, and leaves filter and SQL setup to
 * subclasses. The constructor reads colors from the application style library and registers three
 * slider settings. Each assignment to DataSource fills null labels, sorts rows by value in
 * descending order, and then pushes the stored settings onto the chart. Settings are read and
 * written by PropertyIdentifier through GetPropertyValue and SetPropertyValue, which parse each
 * value to a double. A tooltip handler builds a two-label panel for the hovered slice and sums the
 * grouped rows when that slice is the Others category.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

using Infragistics.Win;
using Infragistics.Win.DataVisualization;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.AppStyling;
using Infragistics.Win.AppStyling.Runtime;
using Infragistics.Win.Misc;

using Velneto.RISr2.Lib.Dashboard;
using Velneto.RISr2.r2Common.Utils;
using Velneto.RISr2.r2Common.ControlIntercept;

using Velneto.RISr2.r2Dashboard.Settings;

namespace Velneto.RISr2.r2Dashboard.BaseWidgets
{
    public abstract class PieChartBase : Infragistics.Win.DataVisualization.UltraPieChart, IWidget
    {

        # region Private Variables

        private Image _emblem;
        /// <summary>
        /// Both abstract methods are called from the base constructor, so an override runs before
        /// the derived constructor body and must not depend on state that body sets.
        /// </summary>
        protected abstract void CreateFilters();
        protected abstract void CreateWidgetSQL();       

        private List<WidgetFilterData> mFiltersData = new List<WidgetFilterData>();
        protected WidgetCompoundSQL mWidgetCompoundSQL = new WidgetCompoundSQL();
        /// <summary>
        /// ApplyAppearanceProperties pushes each entry's Value onto the chart every time new data
        /// is assigned, so changes stored here take effect on the next data load.
        /// </summary>
        protected List<WidgetProperty> mWidgetProperties = new List<WidgetProperty>();

        private Infragistics.Win.AppStyling.Runtime.ApplicationStyleLibrary styleLibrary = new ApplicationStyleLibrary();

        /// <summary>
        /// Resolved once in the constructor, from the style library or from the white and black
        /// fallback.
        /// </summary>
        protected Color mLabelColor;
        protected Color mBackgroundColor;

        #endregion

        public abstract string Description { get; }

        public abstract string LocationInTree { get; }

        public abstract string WidgetName { get; }
        public abstract string GroupByRelevantFilter { get;  }

        public PieChartBase(string DisplayMember, string ValueMember)
        {
            InitializeComponent();
            this.LabelMemberPath = DisplayMember;
            // Upper-cased to match the DataSource setter, which upper-cases the name of column 1,
            // so a member "Count" and a column "count" both become "COUNT".
            this.ValueMemberPath = ValueMember.ToUpper();
            _emblem = Properties.Resources.PieChart;

            // Style library setup for colors.
            styleLibrary.LoadFromStyleManager();
            // With the "DashboardTileWidget" style set, the background comes from its UltraPanel
            // role and the label color from its UltraLabel role, both in the Normal state.
            if (styleLibrary.StyleSets.Exists("DashboardTileWidget"))
            {
                mBackgroundColor = styleLibrary.StyleSets["DashboardTileWidget"].RoleStyles["UltraPanel"].States[RoleState.Normal].Appearance.BackColor;
                mLabelColor = styleLibrary.StyleSets["DashboardTileWidget"].RoleStyles["UltraLabel"].States[RoleState.Normal].Appearance.ForeColor;
            }
            else
            {
                mBackgroundColor = System.Drawing.Color.White;
                mLabelColor = System.Drawing.Color.Black;
            }

            this.LabelInnerColor = mLabelColor;
            this.LabelOuterColor = mLabelColor;
            this.BackColor = mBackgroundColor;


            // The subclass hooks are skipped while the control is hosted in the designer; at run
            // time properties are created after the filters and before the SQL.
            if (!DesignTime.Check)
            {
                CreateFilters(); 
                CreateProperties();
                CreateWidgetSQL();
            }
        }

        private void CreateProperties()
        {
            WidgetProperty mPieLabelExtent = new WidgetProperty();
            mPieLabelExtent.ControlType = PropertyControlType.Slider;
            mPieLabelExtent.Name = "Label Extent";
            mPieLabelExtent.Identifier = PropertyIdentifier.PieLabelExtent;
            // Label extent slider ranges from 1 to 90 and starts at 10.
            mPieLabelExtent.MinValue = 1;
            mPieLabelExtent.MaxValue = 90;
            mPieLabelExtent.Value = 10;
            mPieLabelExtent.DefaultValue = 10;
            mWidgetProperties.Add(mPieLabelExtent);

            WidgetProperty mPieLabelSize = new WidgetProperty();
            mPieLabelSize.ControlType = PropertyControlType.Slider;
            mPieLabelSize.Name = "Label Text Size";
            mPieLabelSize.Identifier = PropertyIdentifier.PieLabelSize;
            // Label text size ranges from 9 to 20 and starts at 14.
            mPieLabelSize.MinValue = 9;
            mPieLabelSize.MaxValue = 20;
            mPieLabelSize.Value = 14;
            mPieLabelSize.DefaultValue = 14;
            mWidgetProperties.Add(mPieLabelSize);


            WidgetProperty mPieOthersThreshold = new WidgetProperty();
            mPieOthersThreshold.ControlType = PropertyControlType.Slider;
            mPieOthersThreshold.Name = "Other Category Threshold";
            mPieOthersThreshold.Identifier = PropertyIdentifier.PieOthersThreshold;
            // Others threshold ranges from 0 to 10 and starts at 0, the same value
            // InitializeComponent sets on the chart.
            mPieOthersThreshold.MinValue = 0;
            mPieOthersThreshold.MaxValue = 10;
            mPieOthersThreshold.Value = 0;
            mPieOthersThreshold.DefaultValue = 0;
            mWidgetProperties.Add(mPieOthersThreshold);
        }

            #region Public Properties

        public object DataSource
        {
            get { return base.DataSource; }
            set
            {
                DataTable table = value as DataTable;
                // The value cast to DataTable must have its value column at index 1; upper-casing
                // its name keeps the sort expression below and ValueMemberPath aligned.
                table.Columns[1].ColumnName = table.Columns[1].ColumnName.ToUpper();
                this.ReplaceNullValuesWithString(table, this.LabelMemberPath);
                // With ValueMemberPath "COUNT" the sort is "COUNT DESC"; ToTable copies the sorted
                // view into a new table, so the chart receives the rows already in that order.
                table.DefaultView.Sort = string.Format("{0} DESC", ValueMemberPath);
                base.DataSource = table.DefaultView.ToTable();
                // Run after binding, so the three settings are applied again to the chart for the
                // new data.
                ApplyAppearanceProperties();
            }
        }
        public object PieOthersThreshold
        {
            get { return base.OthersCategoryThreshold; }
            // Any value whose string form parses is accepted, so an int 3 becomes "3" and then
            // 3.0; parsing follows the current culture.
            set { base.OthersCategoryThreshold = double.Parse(value.ToString()); }
        }
        public object PieLabelSize
        {
            get { return base.FontSize; }
            set { base.FontSize = double.Parse(value.ToString()); }
        }
        public object PieLabelExtent
        {
            get { return base.LabelExtent; }
            set { base.LabelExtent = double.Parse(value.ToString()); }
        }
        public Image Emblem
        {
            get { return _emblem; }
        }
        public List<WidgetFilterData> FilterData
        {
            get { return mFiltersData; }
            set { mFiltersData = value; }
        }
        public string Type 
        {
            get { return "Pie Chart"; } 
        }
        public WidgetCompoundSQL WidgetCompoundSQL
        {
            get { return mWidgetCompoundSQL; }
        }
        public string WidgetSQL { get; set; }
        public List<WidgetProperty> WidgetProperties
        {
            get { return mWidgetProperties; }
            set { mWidgetProperties = value; }
        }
        /// <summary>
        /// Pie widgets report a fixed drill-down depth of 1.
        /// </summary>
        public int DrillDownDepth
        {
            get { return 1; }
        }
        #endregion

        #region IWidget Methods

        /// <summary>
        /// Only the three pie settings are known here; any other identifier yields null.
        /// </summary>
        public object GetPropertyValue(PropertyIdentifier propertyIdentifier)
        {
            switch (propertyIdentifier)
            {
                case PropertyIdentifier.PieOthersThreshold:
                    return this.PieOthersThreshold;
                case PropertyIdentifier.PieLabelSize:
                    return this.PieLabelSize;
                case PropertyIdentifier.PieLabelExtent:
                    return this.PieLabelExtent;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Identifiers other than the three pie settings are ignored without error.
        /// </summary>
        public void SetPropertyValue(PropertyIdentifier propertyIdentifier, object newValue)
        {
            switch (propertyIdentifier)
            {
                case PropertyIdentifier.PieOthersThreshold:
                    this.PieOthersThreshold = newValue;
                    break;
                case PropertyIdentifier.PieLabelSize:
                    this.PieLabelSize = newValue;
                    break;
                case PropertyIdentifier.PieLabelExtent:
                    this.PieLabelExtent = newValue;
                    break;
                default:
                    break;
            }
        }
        #endregion

        private void ApplyAppearanceProperties()
        {
            foreach (WidgetProperty item in WidgetProperties)
            {
                SetPropertyValue(item.Identifier, item.Value);
            }
        }


        public void InitializeComponent()
        {
            // 
            // ultraPieChart1
            // 
            this.BackColor = System.Drawing.Color.White;
            this.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Location = new System.Drawing.Point(0, 0);
            this.Name = "UltraPieChart";
            this.SelectionMode = SliceSelectionMode.Multiple;
            this.Size = new System.Drawing.Size(492, 362);
            this.TabIndex = 0;
            this.Text = "ultraPieChart1";
            this.LabelsPosition = LabelsPosition.OutsideEnd;
            this.LeaderLineVisibility = Infragistics.Portable.Components.UI.Visibility.Visible;
            this.MouseDown +=new MouseEventHandler(PieChartBase_MouseDown);
            this.OthersCategoryThreshold = 0;
            this.AllowSliceSelection = true;
            this.ShowDefaultTooltip = true;
            this.TooltipContentUpdating += new Infragistics.Win.DataVisualization.PieChartTooltipContentHandler(PieChartBase_TooltipContentUpdating);
        }

        /// <summary>
        /// Every mouse press clears the current slice selection.
        /// </summary>
        private void PieChartBase_MouseDown(object sender, MouseEventArgs e)
        {
            SelectedSlices.Clear();
        }

        protected void PieChartBase_TooltipContentUpdating(object sender, Infragistics.Win.DataVisualization.PieChartTooltipContentEventArgs e)
        {

            Panel panel = e.Content as Panel;
            // A panel is reused only when its Tag holds the same data item as the hovered slice;
            // otherwise a new panel is built for that item.
            if (panel == null || (panel != null && !panel.Tag.Equals(e.DataContext.Item)))
            {
                panel = new Panel();
                panel.Tag = e.DataContext.Item;
                panel.Size = new Size(10, 10);
                panel.AutoSize = true;
                panel.AutoSizeMode = AutoSizeMode.GrowAndShrink;

                // The first label takes its color from the slice's brush, cast to SolidColorBrush.
                var randomColor = ((SolidColorBrush)e.DataContext.ItemBrush).Color;

                var label1 = new Label() { AutoSize = true };
                label1.Location = new Point(2, 2);

                var label2 = new Label() { AutoSize = true };
                label2.Location = new Point(2, 17);

                label1.ForeColor = randomColor;
                label1.Font = new Font(label1.Font, FontStyle.Bold);
                label2.ForeColor = System.Drawing.Color.Black;
                // Built from label1's font after label1 was made bold, so both labels share the
                // same bold font.
                label2.Font = new Font(label1.Font, FontStyle.Bold);


                // The Others slice carries a List<object> of DataRowView rows; column 1 of each is
                // summed, so grouped rows with values 3 and 2 show "Other" and "Value: 5".
                if (e.DataContext.Item is List<object>)
                {
                    List<object> tmpList = (List<object>)e.DataContext.Item;

                    double otherTotalValue = 0;

                    foreach (object listItem in tmpList)
                    {
                        DataRowView drv = (DataRowView)listItem;
                        // The value is converted to double, so any numeric type in that column
                        // can be summed.
                        otherTotalValue += Convert.ToDouble(drv.Row.ItemArray[1]);
                    }
                    label2.Text = string.Format("{0}: {1}", "Value", otherTotalValue.ToString());
                    label1.Text = "Other";

                }
                else
                {
                    // An ordinary slice is one DataRowView, with column 0 used as the title and
                    // column 1 as the value.
                    DataRowView drv = (DataRowView)e.DataContext.Item;
                    label2.Text = string.Format("{0}: {1}", "Value", drv.Row.ItemArray[1].ToString());
                    label1.Text = drv.Row.ItemArray[0].ToString();

                }
                panel.Controls.AddRange(new Control[] { label1, label2 });
            }

            e.Content = panel;
        }

        /// <summary>
        /// The "(Blanks)" text is translated once, before the loop, and then written into every
        /// DBNull cell of the named label column, so those rows get a readable slice label.
        /// </summary>
        private void ReplaceNullValuesWithString(DataTable dataTable, string ColumnNameContainingNulls)
        {
            string blanks = GUIIntercept.ApplyTranslation("(Blanks)");
            foreach (DataRow dataRow in dataTable.Rows)
            {
                if (dataRow[ColumnNameContainingNulls] == System.DBNull.Value)
                {
                    dataRow[ColumnNameContainingNulls] = blanks;
                }
            }
        }

    }
}
