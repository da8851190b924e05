// Stand-in for the Infragistics WinForms suite: own code, written from what r2Dashboard calls.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Infragistics.Win
{
    /// <summary>
    /// Keeps a control's Appearance property: hands out a non-null Appearance, and shows its
    /// colours and background image on the control whenever it is replaced or changed.
    /// </summary>
    internal sealed class AppearanceHolder
    {
        private readonly Control mControl;
        private readonly ImageLayout mImageLayout;
        private Appearance mAppearance;

        public AppearanceHolder(Control control, ImageLayout imageLayout)
        {
            mControl = control;
            mImageLayout = imageLayout;
            Appearance = new Appearance();
        }

        public Appearance Appearance
        {
            get { return mAppearance; }
            set
            {
                if (mAppearance != null)
                {
                    mAppearance.Changed -= Appearance_Changed;
                }
                mAppearance = value ?? new Appearance();
                mAppearance.Changed += Appearance_Changed;
                Apply();
            }
        }

        private void Appearance_Changed(object sender, EventArgs e)
        {
            Apply();
        }

        private void Apply()
        {
            if (mAppearance.BackColor != Color.Empty)
            {
                mControl.BackColor = mAppearance.BackColor;
            }
            if (mAppearance.ForeColor != Color.Empty)
            {
                mControl.ForeColor = mAppearance.ForeColor;
            }
            if (mAppearance.ImageBackground != null)
            {
                mControl.BackgroundImage = mAppearance.ImageBackground;
                mControl.BackgroundImageLayout = mAppearance.ImageBackgroundStyle == ImageBackgroundStyle.Centered
                    ? ImageLayout.Center
                    : mImageLayout;
            }
        }
    }
}
