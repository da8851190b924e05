// Stand-in for the Infragistics WinForms suite: own code, written from what r2Dashboard calls.
using System.ComponentModel;
using System.Windows.Forms;

namespace Infragistics.Win.Misc
{
    public class UltraGroupBox : GroupBox, ISupportInitialize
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
