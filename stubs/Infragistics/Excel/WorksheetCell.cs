// Stands in for the Excel part of the Infragistics suite (Infragistics.Documents.Excel) with the
// members that DashboardExcelReport calls; the work is handed to ClosedXML.
using System;
using System.Drawing;
using ClosedXML.Excel;

namespace Infragistics.Documents.Excel
{
    public class WorksheetCell
    {
        private readonly Worksheet mWorksheet;
        private readonly int mRowIndex;
        private readonly int mColumnIndex;

        internal WorksheetCell(Worksheet worksheet, int rowIndex, int columnIndex)
        {
            mWorksheet = worksheet;
            mRowIndex = rowIndex;
            mColumnIndex = columnIndex;
        }

        public int RowIndex
        {
            get { return mRowIndex; }
        }

        /// <summary>
        /// Text, bool, numbers (read back as double), DateTime and TimeSpan are kept as such; null
        /// and DBNull leave the cell empty (read back as null); any other object is written as its
        /// text.
        /// </summary>
        public object Value
        {
            get
            {
                XLCellValue value = XLCell.Value;
                switch (value.Type)
                {
                    case XLDataType.Blank:
                        return null;
                    case XLDataType.Boolean:
                        return value.GetBoolean();
                    case XLDataType.Number:
                        return value.GetNumber();
                    case XLDataType.DateTime:
                        return value.GetDateTime();
                    case XLDataType.TimeSpan:
                        return value.GetTimeSpan();
                    default:
                        return value.ToString();
                }
            }
            set
            {
                XLCell.Value = value == null || value is DBNull ? Blank.Value : XLCellValue.FromObject(value, null);
            }
        }

        public WorksheetCellFormat CellFormat
        {
            get { return new WorksheetCellFormat(XLCell.Style); }
        }

        /// <summary>
        /// The cell's place on the sheet in twips, from the sheet's top left corner.
        /// </summary>
        public Rectangle GetBoundsInTwips()
        {
            Func<int, int> rowHeight = mWorksheet.GetRowHeightInTwips;
            Func<int, int> columnWidth = mWorksheet.GetColumnWidthInTwips;
            return new Rectangle(Worksheet.GetStartOf(mColumnIndex, columnWidth), Worksheet.GetStartOf(mRowIndex, rowHeight),
                columnWidth(mColumnIndex), rowHeight(mRowIndex));
        }

        private IXLCell XLCell
        {
            get { return mWorksheet.XLWorksheet.Cell(mRowIndex + 1, mColumnIndex + 1); }
        }
    }
}
