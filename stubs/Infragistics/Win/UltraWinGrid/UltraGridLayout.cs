// Stand-in for the Infragistics WinForms suite: own code, written from what r2Dashboard calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Infragistics.Win.UltraWinGrid
{
    /// <summary>
    /// The bands, columns and rows of a grid or combo. There is always a band 0; binding to a
    /// DataTable or DataView gives it one column per data column and one row per data row.
    /// </summary>
    public class UltraGridLayout
    {
        internal UltraGridLayout()
        {
            Bands = new BandsCollection(new UltraGridBand(this));
            Rows = new RowsCollection();
        }

        public BandsCollection Bands { get; private set; }

        /// <summary>The rows of band 0.</summary>
        public RowsCollection Rows { get; private set; }

        public AutoFitStyle AutoFitStyle { get; set; }

        /// <summary>Raised after a cell's value has been set; the sender is the cell.</summary>
        internal event EventHandler CellValueChanged;

        internal void OnCellValueChanged(UltraGridCell cell)
        {
            CellValueChanged?.Invoke(cell, EventArgs.Empty);
        }

        /// <summary>
        /// Rebuilds the bound columns and the rows from a DataTable or DataView (null: none).
        /// Columns added by code (unbound) stay; their values start over.
        /// </summary>
        internal void Bind(object dataSource)
        {
            DataView view = dataSource as DataView;
            DataTable table = dataSource as DataTable;
            if (view == null && table != null)
            {
                view = table.DefaultView;
            }
            if (view == null && dataSource != null)
            {
                throw new NotSupportedException("The stand-in grid binds to a DataTable or a DataView only.");
            }

            UltraGridBand band = Bands[0];
            band.Columns.RemoveBound();
            Rows.Clear();
            if (view == null)
            {
                return;
            }
            foreach (DataColumn dataColumn in view.Table.Columns)
            {
                band.Columns.AddBound(dataColumn);
            }
            foreach (DataRowView rowView in view)
            {
                Rows.Add(new UltraGridRow(band, rowView.Row));
            }
        }
    }

    public class BandsCollection
    {
        private readonly List<UltraGridBand> mBands = new List<UltraGridBand>();

        internal BandsCollection(UltraGridBand band0)
        {
            mBands.Add(band0);
        }

        public UltraGridBand this[int index]
        {
            get { return mBands[index]; }
        }
    }

    /// <summary>One level of the grid's data, with its columns.</summary>
    public class UltraGridBand
    {
        internal UltraGridBand(UltraGridLayout layout)
        {
            Layout = layout;
            Columns = new ColumnsCollection(this);
        }

        public ColumnsCollection Columns { get; private set; }

        internal UltraGridLayout Layout { get; private set; }
    }

    /// <summary>The columns of a band; keys are matched without regard to case.</summary>
    public class ColumnsCollection : IEnumerable<UltraGridColumn>
    {
        private readonly UltraGridBand mBand;
        private readonly List<UltraGridColumn> mColumns = new List<UltraGridColumn>();

        internal ColumnsCollection(UltraGridBand band)
        {
            mBand = band;
        }

        public UltraGridColumn this[string key]
        {
            get
            {
                UltraGridColumn column = Find(key);
                if (column == null)
                {
                    throw new ArgumentException("The band has no column with the key '" + key + "'.", "key");
                }
                return column;
            }
        }

        /// <summary>Adds an unbound column with an empty key.</summary>
        public UltraGridColumn Add()
        {
            return Add(string.Empty);
        }

        /// <summary>Adds an unbound column.</summary>
        public UltraGridColumn Add(string key)
        {
            return AddColumn(new UltraGridColumn(mBand, key, null));
        }

        public IEnumerator<UltraGridColumn> GetEnumerator()
        {
            return mColumns.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        internal UltraGridColumn Find(string key)
        {
            return mColumns.FirstOrDefault(c => string.Equals(c.Key, key, StringComparison.OrdinalIgnoreCase));
        }

        internal void AddBound(DataColumn dataColumn)
        {
            AddColumn(new UltraGridColumn(mBand, dataColumn.ColumnName, dataColumn));
        }

        internal void RemoveBound()
        {
            mColumns.RemoveAll(c => c.BoundColumn != null);
        }

        private UltraGridColumn AddColumn(UltraGridColumn column)
        {
            column.Header.VisiblePosition = mColumns.Count;
            mColumns.Add(column);
            return column;
        }
    }

    /// <summary>
    /// A column: bound to a data column, or unbound (its values live in the rows; a value-type
    /// DataType makes unset cells read as that type's default, e.g. false for bool).
    /// </summary>
    public class UltraGridColumn
    {
        private Type mDataType;

        internal UltraGridColumn(UltraGridBand band, string key, DataColumn boundColumn)
        {
            Band = band;
            Key = key;
            BoundColumn = boundColumn;
            mDataType = boundColumn != null ? boundColumn.DataType : typeof(object);
            Header = new UltraGridColumnHeader(this);
            Width = 100;
        }

        public string Key { get; set; }

        public bool Hidden { get; set; }

        public int Width { get; set; }

        public Type DataType
        {
            get { return mDataType; }
            set { mDataType = value ?? typeof(object); }
        }

        public UltraGridColumnHeader Header { get; private set; }

        internal UltraGridBand Band { get; private set; }

        internal DataColumn BoundColumn { get; private set; }

        /// <summary>Sets this column's cell to the given check state in each of the rows.</summary>
        public void SetHeaderCheckedState(RowsCollection rows, bool isChecked)
        {
            foreach (UltraGridRow row in rows)
            {
                row.SetValue(this, isChecked);
            }
        }
    }

    /// <summary>The header of a column. Until a caption is set, the caption is the column's key.</summary>
    public class UltraGridColumnHeader
    {
        private readonly UltraGridColumn mColumn;
        private string mCaption;

        internal UltraGridColumnHeader(UltraGridColumn column)
        {
            mColumn = column;
        }

        public string Caption
        {
            get { return mCaption ?? mColumn.Key; }
            set { mCaption = value; }
        }

        public HeaderCheckBoxVisibility CheckBoxVisibility { get; set; }

        public int VisiblePosition { get; set; }
    }
}
