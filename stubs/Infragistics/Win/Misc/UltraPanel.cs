// Stand-in for the Infragistics WinForms suite: own code, written from what r2Dashboard calls.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Infragistics.Win.Misc
{
    /// <summary>
    /// A panel whose children go into ClientArea, an inner panel that fills it.
    /// </summary>
    public class UltraPanel : Panel
    {
        private readonly AppearanceHolder mAppearance;
        private UIElementBorderStyle mBorderStyle;

        public UltraPanel()
        {
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            ClientArea = new Panel { Dock = DockStyle.Fill, Name = "ClientArea" };
            Controls.Add(ClientArea);
            mAppearance = new AppearanceHolder(this, ImageLayout.Stretch);
        }

        /// <summary>
        /// The client area takes the panel's new size at once, also while layout is suspended, so
        /// that designer code placing children after setting the panel's size places them in it.
        /// </summary>
        protected override void OnClientSizeChanged(System.EventArgs e)
        {
            base.OnClientSizeChanged(e);
            ClientArea.Size = ClientSize;
        }

        /// <summary>
        /// An auto-sized panel prefers what its client area's content needs: each child's own
        /// preferred size within the room the proposed size (or MaximumSize) leaves, so a docked
        /// label wraps its text to that width.
        /// </summary>
        public override Size GetPreferredSize(Size proposedSize)
        {
            if (!AutoSize)
            {
                return base.GetPreferredSize(proposedSize);
            }
            Size frame = Size - ClientSize + Padding.Size;
            int width = proposedSize.Width > 0 ? proposedSize.Width : MaximumSize.Width > 0 ? MaximumSize.Width : int.MaxValue;
            Size room = new Size(Math.Max(width - frame.Width, 1), 0);
            Size content = Size.Empty;
            foreach (Control child in ClientArea.Controls)
            {
                Size wanted = child.GetPreferredSize(room);
                content = new Size(Math.Max(content.Width, wanted.Width), Math.Max(content.Height, wanted.Height));
            }
            return content + frame;
        }

        /// <summary>The inner panel that holds the panel's content.</summary>
        public Panel ClientArea { get; private set; }

        public Appearance Appearance
        {
            get { return mAppearance.Appearance; }
            set { mAppearance.Appearance = value; }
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

        /// <summary>Scrolling is done by the client area, which holds the content.</summary>
        public override bool AutoScroll
        {
            get { return ClientArea != null && ClientArea.AutoScroll; }
            set
            {
                if (ClientArea != null)
                {
                    ClientArea.AutoScroll = value;
                }
            }
        }

        public string StyleSetName { get; set; }

        public bool UseAppStyling { get; set; }
    }
}
