// Stand-in for the Infragistics WinForms suite: own code, written from what r2Dashboard calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinGrid
{
    /// <summary>
    /// A drop-down list over the rows of its DataSource (a DataTable or DataView). The box shows
    /// Text; the arrow opens the list. Set up as a checked list (see CheckedListSettings), every row
    /// keeps a check state in the CheckStateMember column, Value is the List&lt;object&gt; of the
    /// ValueMember values of the checked rows, and Text their DisplayMember texts.
    /// </summary>
    public class UltraCombo : Control
    {
        // Set before the base constructor runs, which may already read Text.
        private readonly UltraGridLayout mDisplayLayout = new UltraGridLayout();
        private readonly CheckedListSettings mCheckedListSettings = new CheckedListSettings();
        private readonly TextBox mTextBox;
        private readonly Button mDropDownButton;
        private ToolStripDropDown mDropDown;
        private ToolStripControlHost mDropDownHost;
        private CheckedListBox mList;
        private CheckBox mHeaderCheckBox;
        private readonly List<UltraGridRow> mListRows = new List<UltraGridRow>();
        private bool mFillingList;
        private object mDataSource;
        private object mValue;
        private string mShownText = string.Empty;

        public UltraCombo()
        {
            mDisplayLayout.CellValueChanged += DisplayLayout_CellValueChanged;
            mCheckedListSettings.Changed += CheckedListSettings_Changed;

            mTextBox = new TextBox { ReadOnly = true, Dock = DockStyle.Fill, BackColor = SystemColors.Window, TabStop = false };
            mTextBox.Click += DropDownButton_Click;
            mDropDownButton = new Button { Dock = DockStyle.Right, Width = 20, TabStop = false, FlatStyle = FlatStyle.Flat };
            mDropDownButton.FlatAppearance.BorderSize = 0;
            mDropDownButton.Click += DropDownButton_Click;
            mDropDownButton.Paint += DropDownButton_Paint;
            Controls.Add(mTextBox);
            Controls.Add(mDropDownButton);
            Size = new Size(150, mTextBox.PreferredHeight);
        }

        public CheckedListSettings CheckedListSettings
        {
            get { return mCheckedListSettings; }
        }

        public UltraGridLayout DisplayLayout
        {
            get { return mDisplayLayout; }
        }

        /// <summary>The rows of the list, one per row of the data source.</summary>
        public RowsCollection Rows
        {
            get { return DisplayLayout.Rows; }
        }

        public string ValueMember { get; set; }

        public string DisplayMember { get; set; }

        public Size PreferredDropDownSize { get; set; }

        public object DataSource
        {
            get { return mDataSource; }
            set
            {
                mDataSource = value;
                // This stub's binding accepts only a DataTable or a DataView and throws
                // NotSupportedException for anything else, whereas the real combo also binds to
                // other lists such as a BindingSource or an IList.
                DisplayLayout.Bind(value);
                RefreshText();
            }
        }

        /// <summary>
        /// A checked list: the values of the checked rows (setting it checks exactly the rows whose
        /// value is in the given list). Otherwise: the value last set.
        /// </summary>
        public object Value
        {
            get
            {
                UltraGridColumn checkColumn = CheckStateColumn;
                if (checkColumn == null)
                {
                    return mValue;
                }
                return Rows.Where(r => IsChecked(r, checkColumn)).Select(GetRowValue).ToList();
            }
            set
            {
                UltraGridColumn checkColumn = CheckStateColumn;
                if (checkColumn == null)
                {
                    mValue = value;
                    UltraGridRow row = Rows.FirstOrDefault(r => SameValue(GetRowValue(r), value));
                    base.Text = row == null ? string.Empty : GetRowText(row);
                    RefreshText();
                    return;
                }
                List<object> values = new List<object>();
                if (value is IEnumerable && !(value is string))
                {
                    values.AddRange(((IEnumerable)value).Cast<object>());
                }
                else if (value != null)
                {
                    values.Add(value);
                }
                foreach (UltraGridRow row in Rows)
                {
                    object rowValue = GetRowValue(row);
                    row.SetValue(checkColumn, values.Any(v => SameValue(v, rowValue)));
                }
            }
        }

        /// <summary>A checked list: the texts of the checked rows joined by the list separator.</summary>
        public override string Text
        {
            get
            {
                UltraGridColumn checkColumn = CheckStateColumn;
                if (checkColumn == null)
                {
                    return base.Text;
                }
                return string.Join(CheckedListSettings.ListSeparator, Rows.Where(r => IsChecked(r, checkColumn)).Select(GetRowText));
            }
            set
            {
                base.Text = value;
                RefreshText();
            }
        }

        /// <summary>The column that holds the check states, when the combo is a checked list.</summary>
        private UltraGridColumn CheckStateColumn
        {
            get
            {
                if (CheckedListSettings.EditorValueSource != EditorWithComboValueSource.CheckedItems
                    || string.IsNullOrEmpty(CheckedListSettings.CheckStateMember))
                {
                    return null;
                }
                return DisplayLayout.Bands[0].Columns.Find(CheckedListSettings.CheckStateMember);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && mDropDown != null)
            {
                mDropDown.Dispose();
                mDropDown = null;
            }
            base.Dispose(disposing);
        }

        private static bool IsChecked(UltraGridRow row, UltraGridColumn checkColumn)
        {
            object state = row.GetValue(checkColumn);
            return state is bool && (bool)state;
        }

        private static bool SameValue(object a, object b)
        {
            if (Equals(a, b))
            {
                return true;
            }
            return a != null && b != null && a.ToString() == b.ToString();
        }

        private object GetRowValue(UltraGridRow row)
        {
            UltraGridColumn column = string.IsNullOrEmpty(ValueMember) ? null : DisplayLayout.Bands[0].Columns.Find(ValueMember);
            return column == null ? GetRowText(row) : row.GetValue(column);
        }

        private string GetRowText(UltraGridRow row)
        {
            UltraGridColumn column = string.IsNullOrEmpty(DisplayMember) ? null : DisplayLayout.Bands[0].Columns.Find(DisplayMember);
            if (column == null)
            {
                column = DisplayLayout.Bands[0].Columns.FirstOrDefault(c => !c.Hidden);
            }
            object text = column == null ? null : row.GetValue(column);
            return text == null || text == DBNull.Value ? string.Empty : text.ToString();
        }

        private void RefreshText()
        {
            string text = Text;
            if (mTextBox == null || text == mShownText)
            {
                return;
            }
            mShownText = text;
            mTextBox.Text = text;
            if (CheckStateColumn != null)
            {
                // In a checked list Text follows the check states, so its change is raised here.
                OnTextChanged(EventArgs.Empty);
            }
        }

        private void DisplayLayout_CellValueChanged(object sender, EventArgs e)
        {
            RefreshText();
            if (!mFillingList && mHeaderCheckBox != null && mDropDown.Visible)
            {
                FillList();
            }
        }

        private void CheckedListSettings_Changed(object sender, EventArgs e)
        {
            RefreshText();
        }

        private void DropDownButton_Click(object sender, EventArgs e)
        {
            if (mDropDown != null && mDropDown.Visible)
            {
                mDropDown.Close();
                return;
            }
            if (mDropDown == null)
            {
                CreateDropDown();
            }
            FillList();
            int width = PreferredDropDownSize.Width > 0 ? PreferredDropDownSize.Width : Width;
            int height = PreferredDropDownSize.Height > 0 ? PreferredDropDownSize.Height : 200;
            mDropDownHost.Size = new Size(width, height);
            mDropDown.Show(this, new Point(0, Height));
            // Mono can leave the hosted panel off its host's origin when the drop-down opens again.
            mDropDownHost.Control.Bounds = new System.Drawing.Rectangle(Point.Empty, mDropDownHost.Size);
        }

        private void DropDownButton_Paint(object sender, PaintEventArgs e)
        {
            int x = mDropDownButton.Width / 2;
            int y = mDropDownButton.Height / 2;
            Point[] arrow = { new Point(x - 4, y - 2), new Point(x + 4, y - 2), new Point(x, y + 2) };
            using (SolidBrush brush = new SolidBrush(Enabled ? SystemColors.ControlText : SystemColors.GrayText))
            {
                e.Graphics.FillPolygon(brush, arrow);
            }
        }

        private void CreateDropDown()
        {
            // This drop-down is a CheckedListBox with one text per row, taken from the
            // DisplayMember column or else the first visible column, unlike the real combo, which
            // drops down a grid with a column for each visible field.
            mList = new CheckedListBox { Dock = DockStyle.Fill, IntegralHeight = false, BorderStyle = BorderStyle.None };
            mList.ItemCheck += List_ItemCheck;
            mList.SelectedIndexChanged += List_SelectedIndexChanged;
            mHeaderCheckBox = new CheckBox { Dock = DockStyle.Top, Padding = new Padding(2, 0, 0, 0) };
            mHeaderCheckBox.CheckedChanged += HeaderCheckBox_CheckedChanged;
            Panel panel = new Panel { BackColor = SystemColors.Window, BorderStyle = BorderStyle.FixedSingle };
            panel.Controls.Add(mList);
            panel.Controls.Add(mHeaderCheckBox);
            mDropDownHost = new ToolStripControlHost(panel) { AutoSize = false, Margin = Padding.Empty, Padding = Padding.Empty };
            mDropDown = new ToolStripDropDown { Padding = Padding.Empty };
            mDropDown.Items.Add(mDropDownHost);
        }

        /// <summary>Shows the rows, their check states and the header check box in the drop-down.</summary>
        private void FillList()
        {
            UltraGridColumn checkColumn = CheckStateColumn;
            mFillingList = true;
            try
            {
                mList.BeginUpdate();
                mList.Items.Clear();
                mListRows.Clear();
                mList.CheckOnClick = checkColumn != null;
                foreach (UltraGridRow row in Rows)
                {
                    mListRows.Add(row);
                    mList.Items.Add(GetRowText(row), checkColumn != null && IsChecked(row, checkColumn));
                }
                mList.EndUpdate();

                // In the real combo, the header check box sits in the check column's header inside
                // the drop-down grid; this stub shows it as a single box above the list, captioned
                // with the display column's header.
                mHeaderCheckBox.Visible = checkColumn != null && checkColumn.Header.CheckBoxVisibility == HeaderCheckBoxVisibility.Always;
                UltraGridColumn displayColumn = string.IsNullOrEmpty(DisplayMember) ? null : DisplayLayout.Bands[0].Columns.Find(DisplayMember);
                mHeaderCheckBox.Text = displayColumn == null ? string.Empty : displayColumn.Header.Caption;
                mHeaderCheckBox.Checked = checkColumn != null && mListRows.Count > 0 && mListRows.All(r => IsChecked(r, checkColumn));
            }
            finally
            {
                mFillingList = false;
            }
        }

        private void List_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            UltraGridColumn checkColumn = CheckStateColumn;
            if (mFillingList || checkColumn == null)
            {
                return;
            }
            mFillingList = true;
            try
            {
                mListRows[e.Index].SetValue(checkColumn, e.NewValue == CheckState.Checked);
                mHeaderCheckBox.Checked = mListRows.Where((r, i) => i != e.Index).All(r => IsChecked(r, checkColumn))
                    && e.NewValue == CheckState.Checked;
            }
            finally
            {
                mFillingList = false;
            }
        }

        private void List_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Without a check state column the list picks one value and closes.
            if (mFillingList || CheckStateColumn != null || mList.SelectedIndex < 0)
            {
                return;
            }
            Value = GetRowValue(mListRows[mList.SelectedIndex]);
            mDropDown.Close();
        }

        private void HeaderCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            UltraGridColumn checkColumn = CheckStateColumn;
            if (mFillingList || checkColumn == null)
            {
                return;
            }
            mFillingList = true;
            try
            {
                checkColumn.SetHeaderCheckedState(Rows, mHeaderCheckBox.Checked);
            }
            finally
            {
                mFillingList = false;
            }
            FillList();
        }
    }
}
