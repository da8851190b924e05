// Stand-in for the Infragistics WinForms suite: own code, written from what r2Dashboard calls.
using System.Windows.Forms;

namespace Infragistics.Win.Misc
{
    public class UltraLabel : Label
    {
        public string StyleSetName { get; set; }

        public DefaultableBoolean UseHotTracking { get; set; }
    }
}
