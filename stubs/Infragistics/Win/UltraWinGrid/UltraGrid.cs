// Stand-in for the Infragistics WinForms suite: own code, written from what r2Dashboard calls.
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinGrid
{
    /// <summary>A grid; the stand-in keeps its layout (bands and columns) and draws no cells.</summary>
    public class UltraGrid : Control
    {
        public UltraGrid()
        {
            DisplayLayout = new UltraGridLayout();
        }

        public UltraGridLayout DisplayLayout { get; private set; }
    }
}
