/*
 * The first test builds a DashboardExcelReport with a bold line, an 80 by 50 bitmap and a
 * two-column table that has one null cell. It saves the report, reopens the file with ClosedXML,
 * checks positions, styles and values, and always deletes the file. The second test builds an
 * Infragistics workbook in memory and checks that SpreadSheetViewer shows it in a DataGridView
 * bound to a DataTable, where unset cells are DBNull and numbers are doubles.
 */
using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ClosedXML.Excel;
using Infragistics.Documents.Excel;
using Velneto.RISr2.r2Dashboard;
using Velneto.RISr2.r2Dashboard.Forms;
using Xunit;

namespace r2Dashboard.Tests
{
    public class ExcelReportTests
    {
        [Fact]
        public void ReportSavesLineImageAndTable()
        {
            var table = new DataTable();
            table.Columns.Add("Modality", typeof(string));
            table.Columns.Add("Count", typeof(int));
            table.Rows.Add("CT", 12);
            // A null Modality checks that an empty cell is written; it shows up in A8.
            table.Rows.Add(DBNull.Value, 3);

            // The title given here becomes the worksheet name looked up after reopening.
            var report = new DashboardExcelReport("Studies performed");
            report.WriteLine("Studies per modality", true);
            string path;
            using (var chart = new Bitmap(80, 50))
            {
                report.InsertImage(chart);
                report.InsertTable(table);
                // The save happens inside the using block, while the bitmap is still alive, and
                // returns the path of the written file.
                path = report.SaveWorkbook();
            }

            try
            {
                using (var workbook = new XLWorkbook(path))
                {
                    IXLWorksheet sheet = workbook.Worksheet("Studies performed");
                    Assert.Equal("Studies per modality", sheet.Cell("A1").GetText());
                    Assert.True(sheet.Cell("A1").Style.Font.Bold);

                    // The 50 px image starts at the top of row 2 (20 px rows) and ends in row 4;
                    // one blank row later the table starts in row 6.
                    var picture = sheet.Pictures.Single();
                    Assert.Equal("A2", picture.TopLeftCell.Address.ToString());
                    Assert.Equal(80, picture.Width);
                    Assert.Equal(50, picture.Height);

                    foreach (string address in new[] { "A6", "B6" })
                    {
                        IXLStyle style = sheet.Cell(address).Style;
                        Assert.True(style.Font.Bold);
                        Assert.Equal(XLColor.Yellow, style.Fill.BackgroundColor);
                        Assert.Equal(XLBorderStyleValues.Thin, style.Border.TopBorder);
                        Assert.Equal(XLBorderStyleValues.Thin, style.Border.BottomBorder);
                        Assert.Equal(XLBorderStyleValues.Thin, style.Border.LeftBorder);
                        Assert.Equal(XLBorderStyleValues.Thin, style.Border.RightBorder);
                    }
                    // Headers come out as the upper-cased column names.
                    Assert.Equal("MODALITY", sheet.Cell("A6").GetText());
                    Assert.Equal("COUNT", sheet.Cell("B6").GetText());
                    Assert.Equal("CT", sheet.Cell("A7").GetText());
                    // Numbers are read back as doubles, because Excel stores every number as a
                    // double.
                    Assert.Equal(12, sheet.Cell("B7").GetDouble());
                    Assert.True(sheet.Cell("A8").IsEmpty());
                    Assert.Equal(3, sheet.Cell("B8").GetDouble());
                    // Only the header row is bold, not the data rows.
                    Assert.False(sheet.Cell("B8").Style.Font.Bold);
                    // Row 8 is the last used row: the header in row 6 plus two data rows, with
                    // nothing below.
                    Assert.Equal(8, sheet.LastRowUsed().RowNumber());
                }
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void ViewerShowsTheCells()
        {
            var workbook = new Workbook(WorkbookFormat.Excel2007);
            Worksheet worksheet = workbook.Worksheets.Add("Report");
            worksheet.Rows[0].Cells[0].Value = "Title";
            // Rows and cells are zero-based, so this is B3. Row 2 and cell A3 stay empty.
            worksheet.Rows[2].Cells[1].Value = 5;

            using (var viewer = new SpreadSheetViewer(workbook))
            {
                DataGridView grid = viewer.Controls.OfType<DataGridView>().Single();
                Assert.Equal("Title", grid.Rows[0].Cells[0].Value);
                var cells = (DataTable)grid.DataSource;
                Assert.Equal(new object[] { "Title", DBNull.Value }, cells.Rows[0].ItemArray);
                // The blank second row still shows up as a row of DBNull, so the viewer keeps gaps
                // between used rows.
                Assert.Equal(new object[] { DBNull.Value, DBNull.Value }, cells.Rows[1].ItemArray);
                // The int 5 written to the workbook comes back as the double 5.0.
                Assert.Equal(new object[] { DBNull.Value, 5.0 }, cells.Rows[2].ItemArray);
                // Columns are named by their Excel letters.
                Assert.Equal("B", cells.Columns[1].ColumnName);
            }
        }
    }
}
