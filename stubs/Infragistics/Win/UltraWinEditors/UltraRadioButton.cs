// Stand-in for the Infragistics WinForms suite: own code, written from what r2Dashboard calls.
using System.ComponentModel;
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinEditors
{
    /// <summary>A radio button; those in the same container check each other off.</summary>
    public class UltraRadioButton : RadioButton, ISupportInitialize
    {
        public string StyleSetName { get; set; }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }
}
