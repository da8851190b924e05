// Stand-in for the Infragistics WinForms suite: own code, written from what r2Dashboard calls.
using System;

namespace Infragistics.Win
{
    /// <summary>Arguments of the MouseEnterElement / MouseLeaveElement events.</summary>
    public class UIElementEventArgs : EventArgs
    {
    }

    public delegate void UIElementEventHandler(object sender, UIElementEventArgs e);
}
