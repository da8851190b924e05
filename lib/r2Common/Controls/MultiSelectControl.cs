/*
 * Shows the rows of a DataTable as a checked list that is narrowed by a case-insensitive search
 * text. The selection is kept in a set of rows apart from the list, so rows hidden by the search
 * keep their check state. FillList rebuilds the list from that set whenever the table, the search
 * text or the selection changes. The ItemCheck handler writes user clicks back into the set.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace Velneto.RISr2.r2Common.Controls
{
    /// <summary>
    /// Lists the rows of a table with a check box each, narrowed by a search text; the checked rows
    /// are the selection.
    /// </summary>
    public class MultiSelectControl : UserControl
    {
        private TextBox txtSearch;
        private CheckedListBox clbRows;
        /// <summary>
        /// This is the selection itself; the list's check marks are only redrawn from it.
        /// </summary>
        private readonly HashSet<DataRow> mSelectedRows = new HashSet<DataRow>();
        private DataTable mDataSource;
        /// <summary>
        /// Set during FillList, because Items.Add with a check state raises ItemCheck, and those
        /// events must not count as user changes.
        /// </summary>
        private bool mFilling;

        public MultiSelectControl()
        {
            InitializeComponent();
        }

        public string ValueMember { get; set; }
        public string DisplayMember { get; set; }

        public DataTable DataSource
        {
            get { return mDataSource; }
            set
            {
                mDataSource = value;
                // A new table starts with nothing selected.
                mSelectedRows.Clear();
                FillList();
            }
        }

        /// <summary>
        /// The checked rows, in the table's order.
        /// </summary>
        public List<DataRow> SelectedRows
        {
            // Filtering the table's rows through the set gives table order, which the HashSet
            // alone does not keep.
            get { return mDataSource == null ? new List<DataRow>() : mDataSource.Rows.Cast<DataRow>().Where(mSelectedRows.Contains).ToList(); }
        }

        /// <summary>
        /// Clears the search text, so that every row is listed again.
        /// </summary>
        public void ClearValues()
        {
            // Setting the text raises TextChanged, which reruns FillList; the selection is kept.
            txtSearch.Text = string.Empty;
        }

        public void ClearSelection()
        {
            mSelectedRows.Clear();
            FillList();
        }

        /// <summary>
        /// Each row's key column is compared with ToString against the keys, exactly and
        /// case-sensitively, e.g. key "12" matches a decimal 12 in the column. DataSource must be
        /// set first.
        /// </summary>
        public void AddSelectedRowsByKey(string[] keys, string keyColumnName)
        {
            foreach (DataRow row in mDataSource.Rows)
            {
                if (keys.Contains(row[keyColumnName].ToString()))
                {
                    mSelectedRows.Add(row);
                }
            }
            FillList();
        }

        private void FillList()
        {
            mFilling = true;
            clbRows.Items.Clear();
            if (mDataSource != null)
            {
                foreach (DataRow row in mDataSource.Rows)
                {
                    // With no DisplayMember, the first column supplies the text.
                    string text = DisplayMember == null ? row[0].ToString() : row[DisplayMember].ToString();
                    // An empty search lists every row, since IndexOf of an empty string returns 0.
                    if (text.IndexOf(txtSearch.Text, StringComparison.CurrentCultureIgnoreCase) >= 0)
                    {
                        clbRows.Items.Add(new ListItem { Row = row, Text = text }, mSelectedRows.Contains(row));
                    }
                }
            }
            mFilling = false;
        }

        private void clbRows_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            if (mFilling)
            {
                return;
            }
            // ItemCheck fires before the check state changes, so NewValue, not the item's current
            // state, gives the result.
            DataRow row = ((ListItem)clbRows.Items[e.Index]).Row;
            if (e.NewValue == CheckState.Checked)
            {
                mSelectedRows.Add(row);
            }
            else
            {
                mSelectedRows.Remove(row);
            }
        }

        private void InitializeComponent()
        {
            this.txtSearch = new TextBox();
            this.clbRows = new CheckedListBox();
            this.SuspendLayout();
            this.txtSearch.Dock = DockStyle.Top;
            this.txtSearch.Name = "txtSearch";
            this.txtSearch.TextChanged += (s, e) => FillList();
            this.clbRows.Dock = DockStyle.Fill;
            this.clbRows.CheckOnClick = true;
            this.clbRows.IntegralHeight = false;
            this.clbRows.Name = "clbRows";
            this.clbRows.ItemCheck += new ItemCheckEventHandler(this.clbRows_ItemCheck);
            this.Controls.Add(this.clbRows);
            this.Controls.Add(this.txtSearch);
            this.Name = "MultiSelectControl";
            this.Size = new System.Drawing.Size(300, 320);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private class ListItem
        {
            public DataRow Row;
            public string Text;

            public override string ToString()
            {
                return Text;
            }
        }
    }
}
