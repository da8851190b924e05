// Stand-in for the Infragistics WinForms suite: own code, written from what r2Dashboard calls.
using System.Windows.Forms;

namespace Infragistics.Win.Misc
{
    /// <summary>A button with an Appearance; flat mode and outline map to the WinForms flat style.</summary>
    public class UltraButton : Button
    {
        private readonly AppearanceHolder mAppearance;
        private DefaultableBoolean mUseFlatMode;
        private bool mShowOutline = true;

        public UltraButton()
        {
            mAppearance = new AppearanceHolder(this, ImageLayout.Zoom);
        }

        public Appearance Appearance
        {
            get { return mAppearance.Appearance; }
            set { mAppearance.Appearance = value; }
        }

        public bool ShowFocusRect { get; set; }

        public bool ShowOutline
        {
            get { return mShowOutline; }
            set { mShowOutline = value; ApplyFlatStyle(); }
        }

        /// <summary>
        /// This stub only stores StyleSetName, unlike the Infragistics button, which takes its look
        /// from the named style set of the application's style library.
        /// </summary>
        public string StyleSetName { get; set; }

        public DefaultableBoolean UseFlatMode
        {
            get { return mUseFlatMode; }
            set { mUseFlatMode = value; ApplyFlatStyle(); }
        }

        public DefaultableBoolean UseOsThemes { get; set; }

        protected override bool ShowFocusCues
        {
            get { return ShowFocusRect && base.ShowFocusCues; }
        }

        private void ApplyFlatStyle()
        {
            FlatStyle = mUseFlatMode == DefaultableBoolean.True ? FlatStyle.Flat : FlatStyle.Standard;
            FlatAppearance.BorderSize = mShowOutline ? 1 : 0;
        }
    }
}
