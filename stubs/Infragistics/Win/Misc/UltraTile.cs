// Stand-in for the Infragistics WinForms suite: own code, written from what r2Dashboard calls.
using System.Drawing;
using System.Windows.Forms;

namespace Infragistics.Win.Misc
{
    /// <summary>
    /// A tile: a caption bar over the hosted control. The hosted control is the tile's direct
    /// child (tile.Controls.Add(control)); docked to fill, it takes the area below the caption.
    /// </summary>
    public class UltraTile : Panel
    {
        private string mCaption = string.Empty;

        public UltraTile()
        {
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer, true);
            UpdateCaptionArea();
        }

        public string Caption
        {
            get { return mCaption; }
            set
            {
                mCaption = value ?? string.Empty;
                Invalidate();
            }
        }

        protected override void OnFontChanged(System.EventArgs e)
        {
            base.OnFontChanged(e);
            UpdateCaptionArea();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Rectangle captionBounds = new Rectangle(0, 0, ClientSize.Width, Padding.Top);
            TextRenderer.DrawText(e.Graphics, mCaption, Font, captionBounds, ForeColor,
                TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
        }

        private void UpdateCaptionArea()
        {
            Padding = new Padding(0, Font.Height + 6, 0, 0);
        }
    }
}
