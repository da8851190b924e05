/*
 * Shows an exception as a modal error box with an OK button, using its message as text and its
 * type name (e.g. ArgumentException) as title.
 */
using System;
using System.Windows.Forms;

namespace Velneto.RISr2.r2Common.Controls
{
    /// <summary>
    /// The program's message boxes.
    /// </summary>
    public static class MessageBoxCS
    {
        public static void ShowException(Exception ex)
        {
            MessageBox.Show(ex.Message, ex.GetType().Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}
