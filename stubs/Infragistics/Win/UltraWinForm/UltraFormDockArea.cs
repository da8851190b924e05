// Stand-in for the Infragistics WinForms suite: own code, written from what r2Dashboard calls.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinForm
{
    public enum DockedPosition
    {
        Left,
        Right,
        Top,
        Bottom
    }

    /// <summary>
    /// One edge of a managed form's frame: it docks to its edge, and the top one shows the form's
    /// caption in the manager's caption appearance.
    /// </summary>
    public class UltraFormDockArea : Control
    {
        private DockedPosition mDockedPosition;
        private Control mCaptionSource;

        public UltraFormDockArea()
        {
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer, true);
            DockedPosition = DockedPosition.Left;
        }

        public DockedPosition DockedPosition
        {
            get { return mDockedPosition; }
            set
            {
                mDockedPosition = value;
                switch (value)
                {
                    case DockedPosition.Left:
                        Dock = DockStyle.Left;
                        break;
                    case DockedPosition.Right:
                        Dock = DockStyle.Right;
                        break;
                    case DockedPosition.Top:
                        Dock = DockStyle.Top;
                        break;
                    default:
                        Dock = DockStyle.Bottom;
                        break;
                }
                Invalidate();
            }
        }

        public UltraFormManager FormManager { get; set; }

        public int InitialResizeAreaExtent { get; set; }

        public string StyleSetName { get; set; }

        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);
            if (mCaptionSource != null)
            {
                mCaptionSource.TextChanged -= Parent_TextChanged;
            }
            mCaptionSource = Parent;
            if (mCaptionSource != null)
            {
                mCaptionSource.TextChanged += Parent_TextChanged;
            }
        }

        /// <summary>
        /// This stub paints only the caption text, and only in the top area; the real dock area
        /// also draws the form's border and the caption's minimize, maximize and close buttons.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (mDockedPosition != DockedPosition.Top || Parent == null)
            {
                return;
            }
            Color foreColor = ForeColor;
            Font font = Font;
            // Only CaptionAreaAppearance is read here; the real form manager uses
            // CaptionAreaActiveAppearance while the form is active, which this stub never does.
            Appearance caption = FormManager == null ? null : FormManager.FormStyleSettings.CaptionAreaAppearance;
            if (caption != null && caption.ForeColor != Color.Empty)
            {
                foreColor = caption.ForeColor;
            }
            bool ownFont = caption != null && caption.FontData.SizeInPoints > 0;
            if (ownFont)
            {
                font = new Font(Font.FontFamily, caption.FontData.SizeInPoints);
            }
            try
            {
                Rectangle bounds = new Rectangle(6, 0, Math.Max(0, ClientSize.Width - 12), ClientSize.Height);
                TextRenderer.DrawText(e.Graphics, Parent.Text, font, bounds, foreColor,
                    TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
            }
            finally
            {
                if (ownFont)
                {
                    font.Dispose();
                }
            }
        }

        private void Parent_TextChanged(object sender, EventArgs e)
        {
            Invalidate();
        }
    }
}
