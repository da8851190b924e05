// Stands in for the Excel part of the Infragistics suite (Infragistics.Documents.Excel) with the
// members that DashboardExcelReport calls; the work is handed to ClosedXML.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using ClosedXML.Excel.Drawings;

namespace Infragistics.Documents.Excel
{
    /// <summary>
    /// A picture to put on a sheet: give it its bounds, then add it to the sheet's Shapes. It is
    /// stored as PNG.
    /// </summary>
    public class WorksheetImage
    {
        private readonly Image mImage;
        private Worksheet mWorksheet;
        private Rectangle mBoundsInTwips;

        public WorksheetImage(Image image)
        {
            mImage = image;
        }

        public void SetBoundsInTwips(Worksheet worksheet, Rectangle boundsInTwips)
        {
            mWorksheet = worksheet;
            mBoundsInTwips = boundsInTwips;
        }

        /// <summary>
        /// The cell that holds the picture's bottom right corner.
        /// </summary>
        public WorksheetCell BottomRightCornerCell
        {
            get
            {
                int offset;
                int rowIndex = Worksheet.GetIndexAt(mBoundsInTwips.Bottom, mWorksheet.GetRowHeightInTwips, out offset);
                int columnIndex = Worksheet.GetIndexAt(mBoundsInTwips.Right, mWorksheet.GetColumnWidthInTwips, out offset);
                return mWorksheet.Rows[rowIndex].Cells[columnIndex];
            }
        }

        internal void AddTo(Worksheet worksheet)
        {
            if (mWorksheet != worksheet)
            {
                throw new InvalidOperationException("Set the image's bounds on the worksheet it is added to.");
            }
            int leftOffset;
            int topOffset;
            int columnIndex = Worksheet.GetIndexAt(mBoundsInTwips.Left, worksheet.GetColumnWidthInTwips, out leftOffset);
            int rowIndex = Worksheet.GetIndexAt(mBoundsInTwips.Top, worksheet.GetRowHeightInTwips, out topOffset);
            using (var stream = new MemoryStream())
            {
                mImage.Save(stream, ImageFormat.Png);
                stream.Position = 0;
                worksheet.XLWorksheet.AddPicture(stream, XLPictureFormat.Png)
                    .MoveTo(worksheet.XLWorksheet.Cell(rowIndex + 1, columnIndex + 1), leftOffset / Worksheet.TwipsPerPixel, topOffset / Worksheet.TwipsPerPixel)
                    .WithSize(mBoundsInTwips.Width / Worksheet.TwipsPerPixel, mBoundsInTwips.Height / Worksheet.TwipsPerPixel);
            }
        }
    }
}
