using System.ComponentModel;

namespace Velneto.RISr2.r2Common.Utils
{
    /// <summary>
    /// True while a control is made by the forms designer rather than by the running program.
    /// </summary>
    public static class DesignTime
    {
        public static bool Check
        {
            get { return LicenseManager.UsageMode == LicenseUsageMode.Designtime; }
        }
    }
}
