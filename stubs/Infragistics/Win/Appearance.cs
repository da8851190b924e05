// Stand-in for the Infragistics WinForms suite: own code, written from what r2Dashboard calls.
using System;
using System.Drawing;

namespace Infragistics.Win
{
    /// <summary>
    /// A bag of look settings that a control applies to itself. The owning control listens to
    /// Changed, so a setting made through the control's getter (btn.Appearance.X = ...) shows too.
    /// Color.Empty and null mean "not set".
    /// </summary>
    public class Appearance
    {
        private Color mBackColor = Color.Empty;
        private Color mBackColor2 = Color.Empty;
        private Color mForeColor = Color.Empty;
        private Image mImageBackground;
        private ImageBackgroundStyle mImageBackgroundStyle;
        private HAlign mImageHAlign;
        private VAlign mImageVAlign;

        public Appearance()
        {
            FontData = new FontData(this);
        }

        internal event EventHandler Changed;

        public Color BackColor
        {
            get { return mBackColor; }
            set { mBackColor = value; OnChanged(); }
        }

        public Color BackColor2
        {
            get { return mBackColor2; }
            set { mBackColor2 = value; OnChanged(); }
        }

        public Color ForeColor
        {
            get { return mForeColor; }
            set { mForeColor = value; OnChanged(); }
        }

        public Image ImageBackground
        {
            get { return mImageBackground; }
            set { mImageBackground = value; OnChanged(); }
        }

        public ImageBackgroundStyle ImageBackgroundStyle
        {
            get { return mImageBackgroundStyle; }
            set { mImageBackgroundStyle = value; OnChanged(); }
        }

        public HAlign ImageHAlign
        {
            get { return mImageHAlign; }
            set { mImageHAlign = value; OnChanged(); }
        }

        public VAlign ImageVAlign
        {
            get { return mImageVAlign; }
            set { mImageVAlign = value; OnChanged(); }
        }

        public FontData FontData { get; private set; }

        internal void OnChanged()
        {
            Changed?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Font settings of an Appearance; 0 means "not set".
    /// </summary>
    public class FontData
    {
        private readonly Appearance mOwner;
        private float mSizeInPoints;

        internal FontData(Appearance owner)
        {
            mOwner = owner;
        }

        public float SizeInPoints
        {
            get { return mSizeInPoints; }
            set { mSizeInPoints = value; mOwner.OnChanged(); }
        }
    }
}
