// Stands in for the Excel part of the Infragistics suite (Infragistics.Documents.Excel) with the
// members that DashboardExcelReport calls; the work is handed to ClosedXML.
using System;
using System.Collections;
using System.Collections.Generic;
using ClosedXML.Excel;

namespace Infragistics.Documents.Excel
{
    /// <summary>
    /// One sheet. Rows and cells are 0-based here and 1-based in ClosedXML. Positions are in twips
    /// (1/20 point); at the 96 DPI that ClosedXML assumes for pictures a pixel is 15 twips.
    /// </summary>
    public class Worksheet
    {
        internal const int TwipsPerPixel = 15;
        private const int TwipsPerPoint = 20;
        // Width in pixels of a digit in the default font (Calibri 11); column widths count digits.
        private const int DigitWidthInPixels = 7;

        private readonly Workbook mWorkbook;
        private readonly IXLWorksheet mSheet;
        private readonly WorksheetRowCollection mRows;
        private readonly WorksheetShapeCollection mShapes;

        internal Worksheet(Workbook workbook, IXLWorksheet sheet)
        {
            mWorkbook = workbook;
            mSheet = sheet;
            mRows = new WorksheetRowCollection(this);
            mShapes = new WorksheetShapeCollection(this);
        }

        public string Name
        {
            get { return mSheet.Name; }
        }

        public Workbook Workbook
        {
            get { return mWorkbook; }
        }

        public WorksheetRowCollection Rows
        {
            get { return mRows; }
        }

        public WorksheetShapeCollection Shapes
        {
            get { return mShapes; }
        }

        internal IXLWorksheet XLWorksheet
        {
            get { return mSheet; }
        }

        internal int GetRowHeightInTwips(int rowIndex)
        {
            return (int)Math.Round(mSheet.Row(rowIndex + 1).Height * TwipsPerPoint);
        }

        /// <summary>
        /// Nothing here sets column widths, so every column has the sheet's default width. (Asking
        /// ClosedXML for one column's width would add that column to the saved file.)
        /// </summary>
        internal int GetColumnWidthInTwips(int columnIndex)
        {
            // Excel's rule for the pixel width of a column width w, which counts digits and
            // includes the padding.
            double width = mSheet.ColumnWidth;
            int pixels = (int)((256 * width + 128 / DigitWidthInPixels) / 256 * DigitWidthInPixels);
            return pixels * TwipsPerPixel;
        }

        /// <summary>
        /// Finds the row or column (by its size function) that holds the given distance from the
        /// sheet's top or left edge; offset is the distance from that row's or column's own edge.
        /// </summary>
        internal static int GetIndexAt(int twips, Func<int, int> sizeInTwips, out int offset)
        {
            int index = 0;
            int start = 0;
            while (start + sizeInTwips(index) <= twips)
            {
                start += sizeInTwips(index);
                index++;
            }
            offset = twips - start;
            return index;
        }

        internal static int GetStartOf(int index, Func<int, int> sizeInTwips)
        {
            int start = 0;
            for (int i = 0; i < index; i++)
            {
                start += sizeInTwips(i);
            }
            return start;
        }
    }

    /// <summary>
    /// Any row by its index; enumerating gives the rows from the first down to the last one that
    /// holds a value.
    /// </summary>
    public class WorksheetRowCollection : IEnumerable<WorksheetRow>
    {
        private readonly Worksheet mWorksheet;

        internal WorksheetRowCollection(Worksheet worksheet)
        {
            mWorksheet = worksheet;
        }

        public WorksheetRow this[int index]
        {
            get { return new WorksheetRow(mWorksheet, index); }
        }

        public IEnumerator<WorksheetRow> GetEnumerator()
        {
            IXLRow lastRow = mWorksheet.XLWorksheet.LastRowUsed();
            int count = lastRow == null ? 0 : lastRow.RowNumber();
            for (int index = 0; index < count; index++)
            {
                yield return this[index];
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class WorksheetRow
    {
        private readonly WorksheetCellCollection mCells;

        internal WorksheetRow(Worksheet worksheet, int index)
        {
            mCells = new WorksheetCellCollection(worksheet, index);
        }

        public WorksheetCellCollection Cells
        {
            get { return mCells; }
        }
    }

    /// <summary>
    /// Any cell of a row by its column index; enumerating gives the cells from column A to the
    /// last one of the row that holds a value.
    /// </summary>
    public class WorksheetCellCollection : IEnumerable<WorksheetCell>
    {
        private readonly Worksheet mWorksheet;
        private readonly int mRowIndex;

        internal WorksheetCellCollection(Worksheet worksheet, int rowIndex)
        {
            mWorksheet = worksheet;
            mRowIndex = rowIndex;
        }

        public WorksheetCell this[int columnIndex]
        {
            get { return new WorksheetCell(mWorksheet, mRowIndex, columnIndex); }
        }

        public IEnumerator<WorksheetCell> GetEnumerator()
        {
            IXLCell lastCell = mWorksheet.XLWorksheet.Row(mRowIndex + 1).LastCellUsed();
            int count = lastCell == null ? 0 : lastCell.Address.ColumnNumber;
            for (int columnIndex = 0; columnIndex < count; columnIndex++)
            {
                yield return this[columnIndex];
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class WorksheetShapeCollection
    {
        private readonly Worksheet mWorksheet;

        internal WorksheetShapeCollection(Worksheet worksheet)
        {
            mWorksheet = worksheet;
        }

        /// <summary>
        /// Puts the image on the sheet at the bounds it was given.
        /// </summary>
        public void Add(WorksheetImage image)
        {
            image.AddTo(mWorksheet);
        }
    }
}
