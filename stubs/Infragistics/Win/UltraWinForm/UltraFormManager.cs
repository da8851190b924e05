// Stand-in for the Infragistics WinForms suite: own code, written from what r2Dashboard calls.
using System.ComponentModel;
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinForm
{
    public enum UltraFormStyle
    {
        Default,
        Office2016,
        Flat
    }

    /// <summary>Look settings of the caption area of a managed form.</summary>
    public class FormStyleSettings
    {
        public Appearance CaptionAreaActiveAppearance { get; set; }

        public Appearance CaptionAreaAppearance { get; set; }

        public UltraFormStyle Style { get; set; }
    }

    /// <summary>
    /// Gives a form a styled caption and border. The stand-in leaves the window frame alone: the
    /// form's UltraFormDockArea controls dock to its edges and the top one shows the caption.
    /// </summary>
    public class UltraFormManager : Component, ISupportInitialize
    {
        public UltraFormManager(IContainer container)
        {
            FormStyleSettings = new FormStyleSettings();
            if (container != null)
            {
                container.Add(this);
            }
        }

        public Form Form { get; set; }

        public FormStyleSettings FormStyleSettings { get; private set; }

        public string StyleSetName { get; set; }

        public DefaultableBoolean UseOsThemes { get; set; }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }
}
