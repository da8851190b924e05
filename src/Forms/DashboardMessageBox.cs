/*
 * Shows a dialog with a title, a message and an OK button that closes it. When extra text is
 * supplied, it places that text in a peek popup and shows the info icon, which is hidden by
 * default. The popup opens while the pointer is over the icon and closes when the pointer leaves
 * it.
 */
using Infragistics.Win;
using Infragistics.Win.Misc;
using Infragistics.Win.UltraWinForm;
using Infragistics.Win.UltraWinGrid;
using Velneto.RISr2.Lib.util;
using Velneto.RISr2.r2Common.ControlIntercept;
using Velneto.RISr2.r2Common.Utils;
using System;
using System.Data.SqlClient;
using System.Drawing;
using System.Windows.Forms;

namespace Velneto.RISr2.r2Dashboard.Forms
{
    public partial class DashboardMessageBox : System.Windows.Forms.Form
    {
        public DashboardMessageBox(string aMessage, string aTitle, string aAdditionalInfo)
        {
            InitializeComponent();

            // When DesignTime.Check is true, the constructor stops after the designer layout, so
            // the texts, translation and popup are not set up.
            if (DesignTime.Check)
                return;

            this.Text = aTitle;
            lblMessageBody.Text = aMessage;

            ubOK.Text = GUIIntercept.ApplyTranslation(ubOK.Text);

            // If the extra text is null or empty, the icon stays hidden and no hover handlers are
            // registered.
            if (!string.IsNullOrEmpty(aAdditionalInfo))
            {
                UltraPanel panel = new UltraPanel();
                panel.StyleSetName = "DashboardForm";
                panel.AutoSize = true;
                // The panel auto-sizes to fit the text but never grows past 300 by 200 pixels.
                panel.MaximumSize = new Size(300, 200);
                panel.Dock = DockStyle.Fill;
                UltraLabel label = new UltraLabel();
                label.StyleSetName = "DashboardForm";
                label.AutoSize = false;
                label.Text = aAdditionalInfo;
                label.Dock = DockStyle.Fill;
                panel.ClientArea.Controls.Add(label);
                ultraPeekPopup1.Content = panel;
                pcbAdditionalInfo.Visible = true;
                // The two handlers are attached by event name, and each one undoes the other.
                EventHelper.RegisterEvent(pcbAdditionalInfo, "MouseEnterElement", new UIElementEventHandler(PcbAdditionalInfo_MouseEnterElement));
                EventHelper.RegisterEvent(pcbAdditionalInfo, "MouseLeaveElement", new UIElementEventHandler(PcbAdditionalInfo_MouseLeaveElement));
            }
        }

        private void PcbAdditionalInfo_MouseLeaveElement(object sender, UIElementEventArgs e)
        {
            ultraPeekPopup1.Close();
        }

        private void PcbAdditionalInfo_MouseEnterElement(object sender, UIElementEventArgs e)
        {
            ultraPeekPopup1.Show(Infragistics.Win.Peek.PeekLocation.BelowControl);
        }

        private void ubOK_Click(object sender, EventArgs e)
        {
            Close();
        }

    }
}
