using System.Configuration;
using System.Globalization;

namespace Velneto.RISr2.Configuration
{
    /// <summary>
    /// Client GUI settings, read from the host's App.config.
    /// </summary>
    public class GUIConfiguration
    {
        private static readonly GUIConfiguration mInstance = new GUIConfiguration();

        public static GUIConfiguration getInstance()
        {
            return mInstance;
        }

        /// <summary>
        /// Minutes between two automatic refreshes of a KPI tile (appSettings key KpiAutoRefreshInterval, 5 when unset).
        /// </summary>
        public double KpiAutoRefreshInterval
        {
            get
            {
                double minutes;
                string setting = ConfigurationManager.AppSettings["KpiAutoRefreshInterval"];
                return double.TryParse(setting, NumberStyles.Float, CultureInfo.InvariantCulture, out minutes) && minutes > 0 ? minutes : 5;
            }
        }
    }
}
