/*
 * Opens the dashboard window with one fixed-size tile for each widget identifier. The identifiers
 * come from the command line, or from the built-in list when no arguments are given. Each tile
 * holds a TileWidget with auto refresh switched on. No widget loads while the tiles are being
 * built: the first load of all tiles waits until the window is shown. Application.Run then keeps
 * the message loop going until the window closes.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Infragistics.Win.Misc;
using Velneto.RISr2.r2Dashboard;
using Velneto.RISr2.r2Dashboard.Controls;
using Velneto.RISr2.r2Dashboard.Factory;

namespace DashboardHost
{
    /// <summary>
    /// The start, doing the host application's part: opens the dashboard window with one tile per
    /// widget, each loaded at once and then refreshed on the interval that App.config sets.
    /// </summary>
    internal static class Program
    {
        // One widget of each family; the command line may name others.
        private static readonly string[] DefaultWidgets =
        {
            "TATArrivedToCompletedByModalityType",
            "NumberOfStudiesInXStatusByModalityType",
            "ProdNumberOfStudiesPerformedByModalityTypeByDay",
            "ProdNumberOfStudiesReadByModalityTypeByDay",
            "NumberOfReportsWithAddendumByModalityTypeByDay",
            "ModalityUtilizationPerHourByModalityType",
            "ProdPercentOfStudiesPerformedByModalityType",
            "PercOfReportsWithAddendums"
        };

        [STAThread]
        private static void Main(string[] args)
        {
            // Both calls must come before any window is created; SetCompatibleTextRenderingDefault
            // throws once a window exists.
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Form dashboard = new Form
            {
                Text = "Dashboard",
                Width = 1320,
                Height = 760,
                StartPosition = FormStartPosition.CenterScreen
            };
            FlowLayoutPanel tiles = new FlowLayoutPanel { Dock = DockStyle.Fill, AutoScroll = true };
            dashboard.Controls.Add(tiles);

            // Any argument replaces the whole default list rather than adding to it.
            foreach (string widgetId in args.Length > 0 ? args : DefaultWidgets)
            {
                IWidget widget = WidgetFactory.getWidget(widgetId);
                UltraTile tile = new UltraTile { Caption = widget.Description, Size = new Size(420, 340), BorderStyle = BorderStyle.FixedSingle };
                tile.Controls.Add(new TileWidget(widget) { IsAutoRefreshEnabled = true });
                tiles.Controls.Add(tile);
            }
            // Shown fires once, after the form is first displayed, so every tile exists on screen
            // before its first load.
            dashboard.Shown += (sender, e) =>
            {
                // Each tile was given exactly one control, the TileWidget, so index 0 is always
                // that widget and the cast holds.
                foreach (TileWidget tileWidget in tiles.Controls.Cast<Control>().Select(tile => tile.Controls[0]))
                {
                    tileWidget.RefreshWidget();
                }
            };
            Application.Run(dashboard);
        }
    }
}
