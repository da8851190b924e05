using System.Windows.Forms;

namespace Velneto.RISr2.r2Common.Controls
{
    /// <summary>
    /// A TreeView whose check boxes ignore the double click, which would otherwise toggle a node's
    /// check box twice while AfterCheck runs once.
    /// </summary>
    public class DoubleClickFixTreeView : TreeView
    {
        private const int WM_LBUTTONDBLCLK = 0x0203;

        protected override void WndProc(ref Message m)
        {
            if (m.Msg == WM_LBUTTONDBLCLK && CheckBoxes)
            {
                m.Result = System.IntPtr.Zero;
                return;
            }
            base.WndProc(ref m);
        }
    }
}
