/*
 * Builds a multi-select drop-down filter from a named lookup table. The constructor loads and
 * sorts the rows, binds them, adds a checkbox column and checks every row. Subclasses supply the
 * column, table and data set names and a FilterName. The checked values then form the editor's
 * Value, which GetFilterData packs into a WidgetFilterData with display texts and SetFilterData
 * restores.
 */
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;
using Velneto.RISr2.Datastore;
using Velneto.RISr2.Lib.Dashboard;
using Velneto.RISr2.r2Common.ControlIntercept;
using Velneto.RISr2.r2Common.Utils;
using Velneto.RISr2.r2Dashboard.Interfaces;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Velneto.RISr2.r2Dashboard.Filters
{
    public abstract class ComboBoxFilterBase : UltraCombo, IWidgetFilter
    {
        #region Member Variables
        /// <summary>
        /// The three custom-column values reach GetFilterData's result only when all three are
        /// non-null, and this class never sets them.
        /// </summary>
        protected string mCustomColumnParentTable { get; set; }
        protected string mPrimaryKeyColumnName { get; set; }
        protected string mCustomColumnName { get; set; }
        protected string mIdentifier = string.Empty;
        protected string mValueMember = string.Empty;
        protected string mDisplayMember = string.Empty;
        protected string mTableName = string.Empty;
        protected string mDataSetName = string.Empty;
        /// <summary>
        /// After PopulateComboBox this holds the bound two-column table, including the blanks row
        /// when it is enabled, and its row count is the "everything selected" figure in
        /// GetFilterData.
        /// </summary>
        protected DataTable mDataSource = new DataTable();
        protected bool mIncludeBlanksOptions = false;

        #endregion Member Variables

        public abstract string FilterName { get; }

        public ComboBoxFilterBase(string valueMember, string displayMember, string tableName, string dataSetName, bool IncludeBlanksOptions = false)
        {
            mValueMember = valueMember;
            mDisplayMember = displayMember;
            mTableName = tableName;
            mDataSetName = dataSetName;
            mDataSource = new DataTable();
            mIncludeBlanksOptions = IncludeBlanksOptions;

            // At design time the constructor stops here, so no lookup data is read and no handlers
            // are attached.
            if (DesignTime.Check) return;

            CheckedListSettings.HeaderCheckBoxEventFiring = HeaderCheckBoxEventFiring.Always;
            // PopulateComboBox has to run before CheckAllNodes, because it creates the "Selected"
            // column that CheckAllNodes checks.
            PopulateComboBox();
            StyleControl();
            this.SizeChanged += PatientClassFilter_SizeChanged;
            this.Layout += ComboBoxFilterBase_Layout;

            CheckAllNodes();
        }

        /// <summary>
        /// Keeps the combo 40 pixels narrower than its parent on each layout pass, and that width
        /// change then reaches the SizeChanged handler.
        /// </summary>
        private void ComboBoxFilterBase_Layout(object sender, LayoutEventArgs e)
        {
            if (this.Parent != null)
            {
                this.Width = this.Parent.Width - 40;
            }
        }

        /// <summary>
        /// Matches the drop-down width to the control and fixes its height at 200. It is subscribed
        /// after StyleControl, so the initial 215 width does not trigger it.
        /// </summary>
        void PatientClassFilter_SizeChanged(object sender, EventArgs e)
        {
            this.PreferredDropDownSize = new Size(this.Width, 200);
        }

        private void StyleControl()
        {
            Width = 215;
            Anchor = AnchorStyles.Top | AnchorStyles.Left;
        }

        public object FilterValue
        {
            get { return this.Value; }
        }

        /// <summary>
        /// Counts the filter as usable only when the editor shows some text, and here that text
        /// comes from the checked items joined by ", ".
        /// </summary>
        public bool IsValid
        {
            get { return Text != string.Empty; }
        }

        public virtual WidgetFilterType WidgetType
        {
            get { return WidgetFilterType.ComboBox; }
        }

        public WidgetFilterData GetFilterData()
        {
            // Filtering is needed only when not every row is checked: with 12 rows and 12 checked
            // values includeFilter is false, and with 3 checked it is true. Value must be the
            // List<object> of checked values, or the cast throws.
            var includeFilter = mDataSource.Rows.Count != ((List<object>)Value).Count;
            Dictionary<object, string> displayTexts = new Dictionary<object, string>();
            var selectedRows = Rows.Where(row => (bool)row.Cells["Selected"].Value).ToArray();
            foreach (var row in selectedRows)
            {
                // Keys are the hidden value cells, so two rows sharing a value would make
                // Dictionary.Add throw.
                displayTexts.Add(row.Cells[mValueMember].Value, row.Cells[mDisplayMember].Value.ToString());
            }
            var wfd = new WidgetFilterData(mIdentifier, WidgetType, (List<object>)Value, includeFilter, displayTexts);
            if (mCustomColumnParentTable != null && mCustomColumnName != null && mPrimaryKeyColumnName != null)
            {
                wfd.CustomColumnName = mCustomColumnName;
                wfd.PrimaryKeyColumnName = mPrimaryKeyColumnName;
                wfd.CustomColumnParentTable = mCustomColumnParentTable;
            }
            return wfd;
        }

        private void CheckAllNodes()
        {
            DisplayLayout.Bands[0].Columns["Selected"].SetHeaderCheckedState(DisplayLayout.Rows, true);
        }

        private void PopulateComboBox()
        {
            // Load the value and display members.
            DataSet ds = RISDataStore.getInstance().getLookupTable(mDataSetName);
            mDataSource = ds.Tables[mTableName];

            DataTable dt = new DataTable();
            dt.Columns.Add(mValueMember, typeof(string));
            dt.Columns.Add(mDisplayMember, typeof(string));

            // re-sort and convert back to datatable
            mDataSource.DefaultView.Sort = String.Format("{0} ASC", mDisplayMember);
            // Sorting through DefaultView and then calling ToTable gives a new table already
            // ordered by display text.
            mDataSource = mDataSource.DefaultView.ToTable();

            if (mIncludeBlanksOptions)
            {
                var blanks = GUIIntercept.ApplyTranslation("(Blanks)");
                // The blanks row is added before the copied rows so that it stays first, and its 0
                // goes into a string-typed value column.
                dt.Rows.Add(new object[] { 0, blanks });
            }

            foreach (DataRow row in mDataSource.Rows)
            {
                dt.Rows.Add(new object[] { row[mValueMember], row[mDisplayMember] });
            }
            mDataSource = dt;
            this.ValueMember = mValueMember;
            this.DisplayMember = mDisplayMember;
            DataSource = mDataSource;
            DisplayLayout.Bands[0].Columns[mValueMember].Hidden = true;

            foreach (UltraGridColumn column in DisplayLayout.Bands[0].Columns)
            {
                if (column.Header.Caption != mDisplayMember)
                {
                    column.Hidden = true;
                }
            }
            // add a "Selected" column.
            var col = DisplayLayout.Bands[0].Columns.Add();
            col.Key = "Selected";
            col.Header.Caption = string.Empty;
            col.Header.CheckBoxVisibility = HeaderCheckBoxVisibility.Always;
            col.DataType = typeof(bool);
            col.Header.VisiblePosition = 0;
            col.Width = 20;
            DisplayLayout.AutoFitStyle = AutoFitStyle.ExtendLastColumn;

            // These settings make Value the list of checked value-member entries and tie the check
            // state to the "Selected" column, so a click anywhere on an item toggles it.
            CheckedListSettings.EditorValueSource = EditorWithComboValueSource.CheckedItems;
            CheckedListSettings.ListSeparator = ", ";
            CheckedListSettings.ItemCheckArea = ItemCheckArea.Item;
            CheckedListSettings.CheckStateMember = "Selected";
        }

        public void SetFilterData(WidgetFilterData filterData)
        {
            // A null filter or null Values leaves the current checks as they are; otherwise Values
            // must cast to List<object>.
            if (filterData != null && filterData.Values != null)
            {
                Value = (List<object>)filterData.Values;
            }
        }
    }
}
