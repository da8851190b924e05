// Stands in for the Excel part of the Infragistics suite (Infragistics.Documents.Excel) with the
// members that DashboardExcelReport calls; the work is handed to ClosedXML.
using System.Collections.Generic;
using ClosedXML.Excel;

namespace Infragistics.Documents.Excel
{
    public enum WorkbookFormat
    {
        /// <summary>Office Open XML (.xlsx), the one format ClosedXML writes.</summary>
        Excel2007
    }

    public class Workbook
    {
        private readonly XLWorkbook mWorkbook = new XLWorkbook();
        private readonly WorksheetCollection mWorksheets;

        public Workbook(WorkbookFormat format)
        {
            mWorksheets = new WorksheetCollection(this);
        }

        public WorksheetCollection Worksheets
        {
            get { return mWorksheets; }
        }

        internal XLWorkbook XLWorkbook
        {
            get { return mWorkbook; }
        }

        /// <summary>
        /// Writes the workbook as .xlsx to the path. No save options are supported; pass null.
        /// </summary>
        public void Save(string fileName, object saveOptions)
        {
            mWorkbook.SaveAs(fileName);
        }
    }

    public class WorksheetCollection
    {
        private readonly Workbook mWorkbook;
        private readonly List<Worksheet> mWorksheets = new List<Worksheet>();

        internal WorksheetCollection(Workbook workbook)
        {
            mWorkbook = workbook;
        }

        public int Count
        {
            get { return mWorksheets.Count; }
        }

        public Worksheet this[int index]
        {
            get { return mWorksheets[index]; }
        }

        public Worksheet Add(string name)
        {
            var worksheet = new Worksheet(mWorkbook, mWorkbook.XLWorkbook.AddWorksheet(name));
            mWorksheets.Add(worksheet);
            return worksheet;
        }
    }
}
