/*
 * Helpers for driving modal dialogs. WhenShown starts a WinForms timer that polls every 50 ms on
 * the UI thread, so it keeps ticking inside a later ShowDialog's loop, and answers once, using the
 * first visible open form of the type. Find searches depth-first for the first control of a type.
 */
using System;
using System.Linq;
using System.Windows.Forms;

namespace r2Dashboard.Tests
{
    /// <summary>
    /// Answers the next modal dialog of a type once it shows, from inside its own message loop.
    /// </summary>
    internal static class Dialogs
    {
        public static void WhenShown<T>(Action<T> answer) where T : Form
        {
            Timer timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                T form = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible);
                if (form != null)
                {
                    // Disposing before the answer runs stops further ticks, even while the answer
                    // pumps messages or opens other dialogs.
                    timer.Dispose();
                    answer(form);
                }
            };
            timer.Start();
        }

        public static T Find<T>(Control parent) where T : Control
        {
            foreach (Control child in parent.Controls)
            {
                // A child is matched before its own descendants are searched; null comes back when
                // nothing matches.
                T found = child as T ?? Find<T>(child);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
    }
}
