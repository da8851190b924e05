/*
 * Builds a single-sheet Excel 2007 workbook top to bottom, using a row cursor shared by every
 * writer method. WriteLine, InsertImage and InsertTable each write at the current row and then
 * move the cursor past what they wrote, so output appears in call order. The finished workbook can
 * be saved to a temp .xlsx file or shown in a modal viewer form.
 */
using System;
using System.Data;
using System.Drawing;
using Infragistics.Documents.Excel;
using Velneto.RISr2.r2Dashboard.Forms;

namespace Velneto.RISr2.r2Dashboard
{
    internal class DashboardExcelReport
    {
        private Worksheet mCurrentWorksheet;
        /// <summary>
        /// Zero-based row where the next write lands; only moves forward.
        /// </summary>
        int mCurrentRowIndex = 0;

        public DashboardExcelReport(string WorksheetName)
        {
            var Workbook = new Workbook(WorkbookFormat.Excel2007);
            // Excel caps sheet names at 31 characters, so longer names are cut rather than
            // rejected by Add.
            var sheetName = WorksheetName.Length > 31 ? WorksheetName.Substring(0, 31) : WorksheetName;
            mCurrentWorksheet = Workbook.Worksheets.Add(sheetName);
            mCurrentRowIndex = 0;
        }

        /// <summary>
        /// Writes to column 0 only and formats that cell after the value is set; always consumes
        /// exactly one row.
        /// </summary>
        public void WriteLine(object Value, bool isBold = false, bool isUnderlined = false)
        {
            WriteToCell(mCurrentRowIndex, 0, Value);
            if (isBold)
            {
                mCurrentWorksheet.Rows[mCurrentRowIndex].Cells[0].CellFormat.Font.Bold = ExcelDefaultableBoolean.True;
            }
            if (isUnderlined)
            {
                mCurrentWorksheet.Rows[mCurrentRowIndex].Cells[0].CellFormat.Font.UnderlineStyle = FontUnderlineStyle.Single;
            }
            AdvanceByNLines(1);
        }

        public void AdvanceByNLines(int numRowsToAdvance)
        {
            // Zero or negative counts leave the cursor unchanged.
            if (numRowsToAdvance > 0)
            {
                mCurrentRowIndex += numRowsToAdvance; 
            }
        }

        public void InsertImage(System.Drawing.Image chartImage)
        {
            // The Graphics object is used only to read the image's horizontal DPI for the
            // pixel-to-twip conversion.
            Graphics graphics = Graphics.FromImage(chartImage);
            var chartImageToInsert = new WorksheetImage(chartImage);
            var cell = mCurrentWorksheet.Rows[mCurrentRowIndex].Cells[0];
            var cellBounds = cell.GetBoundsInTwips();

            // Anchors the image at the sheet's left edge and at the top of the current row, sized
            // from its pixel dimensions.
            chartImageToInsert.SetBoundsInTwips(mCurrentWorksheet, new Rectangle((int)(PixelsToTwips(0, graphics)), cellBounds.Y, (int)(PixelsToTwips(chartImage.Width, graphics)), (int)(PixelsToTwips(chartImage.Height, graphics))));
            mCurrentWorksheet.Shapes.Add(chartImageToInsert);

            // Simplifies to the image's bottom row plus 2, leaving one blank row; e.g. an image
            // ending on row 12 moves the cursor to 14.
            mCurrentRowIndex = mCurrentRowIndex + (chartImageToInsert.BottomRightCornerCell.RowIndex - mCurrentRowIndex) + 2;
        }

        /// <summary>
        /// A 72 DPI image, displayed without further scaling, uses 20 twips to a pixel. 
        /// </summary>
        private static double PixelsToTwips(int pixels, Graphics gfx)
        {
            var ptsPerInch = 72;  // Points per Inch
            var standardDPI = gfx.DpiX;
            // For example, 96 pixels at 96 DPI gives 72 points, which becomes 1440 twips.
            var points = pixels * ptsPerInch / standardDPI;
            double twips = points * 20;
            return twips;
        }

        public void InsertTable(DataTable dataTable)
        {
            // Header row: upper-cased column captions, bold, thin borders on all sides and yellow
            // fill.
            for (int colIndex = 0; colIndex < dataTable.Columns.Count; colIndex++)
            {
                WriteToCell(mCurrentRowIndex, colIndex, dataTable.Columns[colIndex].Caption.ToUpper());
                mCurrentWorksheet.Rows[mCurrentRowIndex].Cells[colIndex].CellFormat.Font.Bold = ExcelDefaultableBoolean.True;
                ApplyBorderToCell(mCurrentWorksheet.Rows[mCurrentRowIndex].Cells[colIndex]);
                ApplyFillColorToCell(mCurrentWorksheet.Rows[mCurrentRowIndex].Cells[colIndex], Color.Yellow);
            }
            // Advances even when the table has no columns, leaving an empty row.
            AdvanceByNLines(1);

            // Data cells are written unformatted; the cursor ends one row below the last data row.
            for (int rowIndex = 0; rowIndex < dataTable.Rows.Count; rowIndex++)
            {
                for (int colIndex = 0; colIndex < dataTable.Columns.Count; colIndex++)
                {
                    WriteToCell(mCurrentRowIndex, colIndex, dataTable.Rows[rowIndex][colIndex]);
                }
                AdvanceByNLines(1);
            }
        }

        private void ApplyBorderToCell(WorksheetCell cell)
        {
            cell.CellFormat.BottomBorderStyle = CellBorderLineStyle.Thin;
            cell.CellFormat.RightBorderStyle = CellBorderLineStyle.Thin;
            cell.CellFormat.LeftBorderStyle = CellBorderLineStyle.Thin;
            cell.CellFormat.TopBorderStyle = CellBorderLineStyle.Thin;

        }

        private void ApplyFillColorToCell(WorksheetCell cell, Color fillColor)
        {
            cell.CellFormat.Fill = CellFill.CreateSolidFill(fillColor);
        }

        public string SaveWorkbook()
        {
            // A new GUID per call gives a distinct path each time; the caller receives the path
            // and owns the file.
            var tempFileName = System.IO.Path.GetTempPath() + Guid.NewGuid().ToString() + ".xlsx";
            mCurrentWorksheet.Workbook.Save(tempFileName, null);
            return tempFileName;
        }

        public void OpenWorkbookInExcelEngine()
        {
            // Blocks until the maximized viewer closes; the using block disposes the form
            // afterwards.
            using (var form = new SpreadSheetViewer(mCurrentWorksheet.Workbook))
            {
                form.WindowState = System.Windows.Forms.FormWindowState.Maximized;
                form.ShowDialog();
            }
        }

        /// <summary>
        /// Does not move the row cursor; callers advance it themselves.
        /// </summary>
        private void WriteToCell(int RowIndex, int ColIndex, object value)
        {
            mCurrentWorksheet.Rows[RowIndex].Cells[ColIndex].Value = value;

        }

    }
}
