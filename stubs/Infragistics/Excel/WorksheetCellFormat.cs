// Stands in for the Excel part of the Infragistics suite (Infragistics.Documents.Excel) with the
// members that DashboardExcelReport calls; the work is handed to ClosedXML.
using System.Drawing;
using ClosedXML.Excel;

namespace Infragistics.Documents.Excel
{
    public enum ExcelDefaultableBoolean
    {
        Default,
        False,
        True
    }

    public enum FontUnderlineStyle
    {
        None,
        Single
    }

    /// <summary>
    /// Only None and Thin exist here, while Infragistics has more border styles. ToLineStyle reads
    /// any other ClosedXML border, such as Medium, as None.
    /// </summary>
    public enum CellBorderLineStyle
    {
        None,
        Thin
    }

    /// <summary>
    /// The format of one cell; it reads and writes that cell's ClosedXML style.
    /// </summary>
    public class WorksheetCellFormat
    {
        private readonly IXLStyle mStyle;

        internal WorksheetCellFormat(IXLStyle style)
        {
            mStyle = style;
        }

        public WorksheetCellFont Font
        {
            get { return new WorksheetCellFont(mStyle.Font); }
        }

        public CellBorderLineStyle TopBorderStyle
        {
            get { return ToLineStyle(mStyle.Border.TopBorder); }
            set { mStyle.Border.TopBorder = ToXLBorder(value); }
        }

        public CellBorderLineStyle BottomBorderStyle
        {
            get { return ToLineStyle(mStyle.Border.BottomBorder); }
            set { mStyle.Border.BottomBorder = ToXLBorder(value); }
        }

        public CellBorderLineStyle LeftBorderStyle
        {
            get { return ToLineStyle(mStyle.Border.LeftBorder); }
            set { mStyle.Border.LeftBorder = ToXLBorder(value); }
        }

        public CellBorderLineStyle RightBorderStyle
        {
            get { return ToLineStyle(mStyle.Border.RightBorder); }
            set { mStyle.Border.RightBorder = ToXLBorder(value); }
        }

        /// <summary>
        /// A solid fill of one color, or null for none.
        /// </summary>
        public CellFill Fill
        {
            get
            {
                XLColor color = mStyle.Fill.BackgroundColor;
                if (mStyle.Fill.PatternType != XLFillPatternValues.Solid || color.ColorType != XLColorType.Color)
                {
                    return null;
                }
                return CellFill.CreateSolidFill(color.Color);
            }
            set
            {
                if (value == null)
                {
                    mStyle.Fill.PatternType = XLFillPatternValues.None;
                    return;
                }
                mStyle.Fill.PatternType = XLFillPatternValues.Solid;
                mStyle.Fill.BackgroundColor = XLColor.FromColor(value.Color);
            }
        }

        private static CellBorderLineStyle ToLineStyle(XLBorderStyleValues border)
        {
            return border == XLBorderStyleValues.Thin ? CellBorderLineStyle.Thin : CellBorderLineStyle.None;
        }

        private static XLBorderStyleValues ToXLBorder(CellBorderLineStyle lineStyle)
        {
            return lineStyle == CellBorderLineStyle.Thin ? XLBorderStyleValues.Thin : XLBorderStyleValues.None;
        }
    }

    public class WorksheetCellFont
    {
        private readonly IXLFont mFont;

        internal WorksheetCellFont(IXLFont font)
        {
            mFont = font;
        }

        /// <summary>
        /// Default is not bold.
        /// </summary>
        public ExcelDefaultableBoolean Bold
        {
            // This reads only True or False and never Default, while in Infragistics a bold that
            // was never set reads Default. Setting Default here clears bold.
            get { return mFont.Bold ? ExcelDefaultableBoolean.True : ExcelDefaultableBoolean.False; }
            set { mFont.Bold = value == ExcelDefaultableBoolean.True; }
        }

        public FontUnderlineStyle UnderlineStyle
        {
            // Any ClosedXML underline other than Single, such as Double, reads as None here.
            get { return mFont.Underline == XLFontUnderlineValues.Single ? FontUnderlineStyle.Single : FontUnderlineStyle.None; }
            set { mFont.Underline = value == FontUnderlineStyle.Single ? XLFontUnderlineValues.Single : XLFontUnderlineValues.None; }
        }
    }

    public class CellFill
    {
        private readonly Color mColor;

        private CellFill(Color color)
        {
            mColor = color;
        }

        internal Color Color
        {
            get { return mColor; }
        }

        public static CellFill CreateSolidFill(Color color)
        {
            return new CellFill(color);
        }
    }
}
