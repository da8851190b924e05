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
        [InlineData("ORA-12541: TNS:no listener", true)]
        [InlineData("", false)]
        public void InfoIconShowsOnlyWithAdditionalInfoAndOkCloses(string additionalInfo, bool iconShown)
        {
            bool? shown = null, closedByOk = null;
            bool closing = false;
            using (DashboardMessageBox box = new DashboardMessageBox("Error retrieving data", "Dashboard", additionalInfo))
            {
                Dialogs.WhenShown<DashboardMessageBox>(form =>
                {
                    shown = Dialogs.Find<UltraPictureBox>(form).Visible;
                    Dialogs.Find<UltraButton>(form).PerformClick();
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
        }
    }
}
