using System;
using System.Windows.Forms;

namespace DashboardHost
{
    /// <summary>
    /// The start: opens the dashboard window, as the host application does.
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Form dashboard = new Form
            {
                Text = "Dashboard",
                Width = 1280,
                Height = 800,
                StartPosition = FormStartPosition.CenterScreen
            };
            Application.Run(dashboard);
        }
    }
}
