// Stand-in for the Infragistics WinForms suite: own code, written from what r2Dashboard calls.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinEditors
{
    /// <summary>
    /// A picture box that fits its image into its bounds. Image is typed object (designer code
    /// assigns resources.GetObject(...)); anything that is not an image shows nothing.
    /// MouseEnterElement and MouseLeaveElement fire when the pointer enters and leaves it.
    /// </summary>
    public class UltraPictureBox : PictureBox
    {
        private UIElementBorderStyle mBorderStyle;

        public UltraPictureBox()
        {
            SizeMode = PictureBoxSizeMode.Zoom;
        }

        public event UIElementEventHandler MouseEnterElement;

        public event UIElementEventHandler MouseLeaveElement;

        public new object Image
        {
            get { return base.Image; }
            set { base.Image = value as System.Drawing.Image; }
        }

        public new UIElementBorderStyle BorderStyle
        {
            get { return mBorderStyle; }
            set
            {
                mBorderStyle = value;
                base.BorderStyle = value == UIElementBorderStyle.Solid ? System.Windows.Forms.BorderStyle.FixedSingle : System.Windows.Forms.BorderStyle.None;
            }
        }

        public Color BorderShadowColor { get; set; }

        public string StyleSetName { get; set; }

        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
            MouseEnterElement?.Invoke(this, new UIElementEventArgs());
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            MouseLeaveElement?.Invoke(this, new UIElementEventArgs());
        }
    }
}
