/*
 * Shows the dashboard message box modally, once with long additional info and once with none, and
 * checks three things from inside its modal loop: whether the info icon is visible, how big the
 * peek popup's content is when it opens, and whether the OK button closes the box.
 * Dialogs.WhenShown must be set up before ShowDialog, because ShowDialog blocks until the form
 * closes and the polling timer only ticks inside that loop. A FormClosing handler records whether
 * closing started. If OK did not close the box, the callback aborts it, so the test reaches its
 * assertions instead of hanging.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Infragistics.Win.Misc;
using Infragistics.Win.UltraWinEditors;
using Velneto.RISr2.r2Dashboard.Forms;
using Xunit;

namespace r2Dashboard.Tests
{
    public class DashboardMessageBoxTests
    {
        [Theory]
        [InlineData("ORA-00942: table or view does not exist, raised while saving the widget tile layout of the current user to the dashboard tables", true)]
        [InlineData("", false)]
        public void InfoIconShowsOnlyWithAdditionalInfoAndItsPopupFitsTheDetailsAndOkCloses(string additionalInfo, bool iconShown)
        {
            // These stay null if the callback never runs, and then the Equal and True checks below
            // fail instead of passing on a default value.
            bool? shown = null, closedByOk = null;
            Size popup = Size.Empty;
            bool closing = false;
            using (DashboardMessageBox box = new DashboardMessageBox("Error retrieving data", "Dashboard", additionalInfo))
            {
                Dialogs.WhenShown<DashboardMessageBox>(form =>
                {
                    UltraPictureBox icon = Dialogs.Find<UltraPictureBox>(form);
                    shown = icon.Visible;
                    if (icon.Visible)
                    {
                        // The pointer moves onto the icon; the popup's content takes the size it opens with.
                        Control content = ((UltraPeekPopup)typeof(DashboardMessageBox).GetField("ultraPeekPopup1", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form)).Content;
                        // The pointer is placed at the centre of the icon. For a 32 by 32 icon
                        // that is (16, 16) in icon coordinates, converted to screen coordinates.
                        Cursor.Position = icon.PointToScreen(new Point(icon.Width / 2, icon.Height / 2));
                        // Pumps messages so that the hover can open the popup, and stops once the
                        // content's parent is visible or after 5 seconds. On timeout, the
                        // content's current size is still recorded and the range checks decide.
                        for (DateTime end = DateTime.Now.AddSeconds(5); (content.Parent == null || !content.Parent.Visible) && DateTime.Now < end;)
                        {
                            Application.DoEvents();
                        }
                        popup = content.Size;
                    }
                    // Find returns the first UltraButton in depth-first order, which this test
                    // takes to be OK.
                    Dialogs.Find<UltraButton>(form).PerformClick();
                    // Closing is read straight after the click, so OK counts as closing the box
                    // only if FormClosing was raised during the click.
                    closedByOk = closing;
                    if (!closing)
                    {
                        // Ends the loop that OK failed to end.
                        form.DialogResult = DialogResult.Abort;
                    }
                });
                box.FormClosing += (s, e) => closing = true;
                box.ShowDialog();
            }
            Assert.Equal(iconShown, shown);
            Assert.True(closedByOk);
            if (iconShown)
            {
                // The popup must be wider than 100 and taller than 30, yet no larger than 300 by
                // 200, so it fits the long details text without growing unbounded.
                Assert.InRange(popup.Width, 101, 300);
                Assert.InRange(popup.Height, 31, 200);
            }
        }
    }
}
