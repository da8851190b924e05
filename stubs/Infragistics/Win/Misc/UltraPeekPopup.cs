// Stand-in for the Infragistics WinForms suite: own code, written from what r2Dashboard calls.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Infragistics.Win.Peek;

namespace Infragistics.Win.Misc
{
    /// <summary>
    /// A popup that shows its Content below the mouse pointer until it is closed.
    /// </summary>
    public class UltraPeekPopup : Component, ISupportInitialize
    {
        private ToolStripDropDown mDropDown;
        private ToolStripControlHost mHost;

        public UltraPeekPopup(IContainer container)
        {
            if (container != null)
            {
                container.Add(this);
            }
        }

        public Control Content { get; set; }

        public string Caption { get; set; }

        public void Show(PeekLocation location)
        {
            if (Content == null)
            {
                return;
            }
            if (mHost == null || mHost.Control != Content)
            {
                DisposeDropDown();
                mHost = new ToolStripControlHost(Content) { AutoSize = false, Margin = Padding.Empty, Padding = Padding.Empty };
                // The drop-down takes the content's font, so the content shows in the font it is measured in.
                mDropDown = new ToolStripDropDown { AutoClose = false, Padding = Padding.Empty, Font = Content.Font };
                mDropDown.Items.Add(mHost);
            }
            Size size = Content.GetPreferredSize(Content.MaximumSize);
            if (!Content.MaximumSize.IsEmpty)
            {
                size = new Size(Math.Min(size.Width, Content.MaximumSize.Width), Math.Min(size.Height, Content.MaximumSize.Height));
            }
            mHost.Size = new Size(Math.Max(size.Width, 100), Math.Max(size.Height, 30));
            // The pointer is over the control that asked for the popup, so below it is below the control.
            Point pointer = Cursor.Position;
            mDropDown.Show(new Point(pointer.X, pointer.Y + 16));
            // Mono can leave the hosted content off its host's origin when the popup opens again.
            Content.Bounds = new Rectangle(Point.Empty, mHost.Size);
        }

        public void Close()
        {
            if (mDropDown != null)
            {
                mDropDown.Close();
            }
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                DisposeDropDown();
            }
            base.Dispose(disposing);
        }

        private void DisposeDropDown()
        {
            if (mDropDown == null)
            {
                return;
            }
            // The content belongs to the caller, so it is taken out before the drop-down goes.
            mHost.Control.Parent = null;
            mDropDown.Dispose();
            mDropDown = null;
            mHost = null;
        }
    }
}
