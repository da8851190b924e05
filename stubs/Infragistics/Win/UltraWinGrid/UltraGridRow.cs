// Stand-in for the Infragistics WinForms suite: own code, written from what r2Dashboard calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;

namespace Infragistics.Win.UltraWinGrid
{
    public class RowsCollection : IEnumerable<UltraGridRow>
    {
        private readonly List<UltraGridRow> mRows = new List<UltraGridRow>();

        internal RowsCollection()
        {
        }

        public IEnumerator<UltraGridRow> GetEnumerator()
        {
            return mRows.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        internal void Add(UltraGridRow row)
        {
            mRows.Add(row);
        }

        internal void Clear()
        {
            mRows.Clear();
        }
    }

    /// <summary>A row: bound columns read and write its data row, unbound ones keep their values here.</summary>
    public class UltraGridRow
    {
        private readonly UltraGridBand mBand;
        private readonly DataRow mDataRow;
        private readonly Dictionary<UltraGridColumn, object> mUnboundValues = new Dictionary<UltraGridColumn, object>();

        internal UltraGridRow(UltraGridBand band, DataRow dataRow)
        {
            mBand = band;
            mDataRow = dataRow;
            Cells = new CellsCollection(this);
        }

        public CellsCollection Cells { get; private set; }

        internal UltraGridBand Band
        {
            get { return mBand; }
        }

        internal object GetValue(UltraGridColumn column)
        {
            if (column.BoundColumn != null)
            {
                return mDataRow[column.BoundColumn];
            }
            object value;
            if (mUnboundValues.TryGetValue(column, out value))
            {
                return value;
            }
            return column.DataType.IsValueType ? Activator.CreateInstance(column.DataType) : null;
        }

        internal void SetValue(UltraGridColumn column, object value)
        {
            if (column.BoundColumn != null)
            {
                mDataRow[column.BoundColumn] = value ?? DBNull.Value;
            }
            else
            {
                if (value != null && value != DBNull.Value && column.DataType != typeof(object) && !column.DataType.IsInstanceOfType(value))
                {
                    value = Convert.ChangeType(value, column.DataType, CultureInfo.InvariantCulture);
                }
                mUnboundValues[column] = value;
            }
            mBand.Layout.OnCellValueChanged(new UltraGridCell(this, column));
        }
    }

    public class CellsCollection
    {
        private readonly UltraGridRow mRow;

        internal CellsCollection(UltraGridRow row)
        {
            mRow = row;
        }

        /// <summary>The cell of the column with this key (matched without regard to case).</summary>
        public UltraGridCell this[string key]
        {
            get { return new UltraGridCell(mRow, mRow.Band.Columns[key]); }
        }
    }

    public class UltraGridCell
    {
        internal UltraGridCell(UltraGridRow row, UltraGridColumn column)
        {
            Row = row;
            Column = column;
        }

        internal UltraGridRow Row { get; private set; }

        internal UltraGridColumn Column { get; private set; }

        public object Value
        {
            get { return Row.GetValue(Column); }
            set { Row.SetValue(Column, value); }
        }
    }
}
