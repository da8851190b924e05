/*
 * Copies the first worksheet's cell values into a DataTable and binds it to a read-only grid,
 * appending the sheet name to the translated title. ReadCells widens the table one column at a
 * time as rows run wider, naming each column with GetColumnName. A workbook with no worksheets
 * leaves the grid empty.
 */
using System;
using System.Data;
using System.Windows.Forms;
using Infragistics.Documents.Excel;
using Velneto.RISr2.r2Common.ControlIntercept;
using Velneto.RISr2.r2Common.Utils;

namespace Velneto.RISr2.r2Dashboard.Forms
{
    /// <summary>
    /// Shows the cell values of a workbook's first worksheet in a read-only grid, with one grid
    /// column per sheet column (A, B, ...). Cell formats and pictures are not shown.
    /// </summary>
    public class SpreadSheetViewer : Form
    {
        public SpreadSheetViewer(Workbook workbook)
        {
            InitializeComponent();

            // In the designer the constructor stops after layout, so the workbook is not touched.
            if (DesignTime.Check)
                return;

            this.Text = GUIIntercept.ApplyTranslation(this.Text);
            if (workbook.Worksheets.Count > 0)
            {
                Worksheet worksheet = workbook.Worksheets[0];
                this.Text = this.Text + " - " + worksheet.Name;
                dgvCells.DataSource = ReadCells(worksheet);
            }
        }

        private static DataTable ReadCells(Worksheet worksheet)
        {
            var table = new DataTable(worksheet.Name);
            foreach (WorksheetRow row in worksheet.Rows)
            {
                DataRow dataRow = table.NewRow();
                int columnIndex = 0;
                foreach (WorksheetCell cell in row.Cells)
                {
                    // A column is added only when a row has more cells than any row before it.
                    // Cells a shorter row lacks keep their DBNull default.
                    if (columnIndex == table.Columns.Count)
                    {
                        table.Columns.Add(GetColumnName(columnIndex), typeof(object));
                    }
                    dataRow[columnIndex] = cell.Value ?? DBNull.Value;
                    columnIndex++;
                }
                table.Rows.Add(dataRow);
            }
            return table;
        }

        /// <summary>
        /// The sheet's name for a 0-based column index: A to Z, then AA, AB and so on.
        /// </summary>
        private static string GetColumnName(int columnIndex)
        {
            string name = "";
            // This is base 26 without a zero digit. For index 27, number is 28 and (28-1)%26 = 1
            // gives 'B'. Then (28-1)/26 = 1 gives 'A', and 0 ends the loop, so the result is "AB".
            for (int number = columnIndex + 1; number > 0; number = (number - 1) / 26)
            {
                name = (char)('A' + (number - 1) % 26) + name;
            }
            return name;
        }

        private void InitializeComponent()
        {
            this.dgvCells = new System.Windows.Forms.DataGridView();
            ((System.ComponentModel.ISupportInitialize)(this.dgvCells)).BeginInit();
            this.SuspendLayout();
            // 
            // dgvCells
            // 
            this.dgvCells.AllowUserToAddRows = false;
            this.dgvCells.AllowUserToDeleteRows = false;
            this.dgvCells.BackgroundColor = System.Drawing.Color.White;
            this.dgvCells.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvCells.Location = new System.Drawing.Point(0, 0);
            this.dgvCells.Name = "dgvCells";
            this.dgvCells.ReadOnly = true;
            this.dgvCells.Size = new System.Drawing.Size(800, 450);
            this.dgvCells.TabIndex = 0;
            // 
            // SpreadSheetViewer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(800, 450);
            this.Controls.Add(this.dgvCells);
            this.Name = "SpreadSheetViewer";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Dashboard Report";
            ((System.ComponentModel.ISupportInitialize)(this.dgvCells)).EndInit();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.DataGridView dgvCells;
    }
}
