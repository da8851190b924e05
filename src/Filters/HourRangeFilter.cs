/*
 * Provides a time-of-day range filter from the two hour pickers laid out by the designer, which
 * default to 7:00 and 19:00. The constructor translates the labels and picks a 12- or 24-hour
 * display. GetFilterData reports both picker values, and SetFilterData restores them from text.
 */
using System;
using System.Windows.Forms;
using Velneto.RISr2.r2Dashboard.Interfaces;
using Velneto.RISr2.Lib.Dashboard;
using System.Collections.Generic;
using System.Globalization;
using Velneto.RISr2.r2Common.ControlIntercept;

namespace Velneto.RISr2.r2Dashboard.Filters
{
	public partial class HourRangeFilter : UserControl, IWidgetFilter
	{
		public static string Identifier = "HourRangeFilter";

		public HourRangeFilter()
		{
			InitializeComponent();
			lblFrom.Text = GUIIntercept.ApplyTranslation(lblFrom.Text);
			lblTo.Text = GUIIntercept.ApplyTranslation(lblTo.Text);

            string patternTime = CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern;
            // For example, a short time pattern of "h:mm tt" gives "hh tt" (07 AM), while "HH:mm"
            // has no tt and gives "HH" (07).
            dtpFromHour.CustomFormat = dtpToHour.CustomFormat = patternTime.Contains("tt") ? "hh tt" : "HH";
		}

		#region IWidgetFilter Members

		public string FilterName
		{
			get { return "Time of Day Range"; }
		}

		public WidgetFilterType WidgetType
		{
			get { return WidgetFilterType.Date; }
		}

		public bool IsValid
		{
			// Compares the full DateTime, so equal times, or a From later than To, count as
			// invalid.
			get { return dtpFromHour.Value < dtpToHour.Value; }
		}
		#endregion

        #region IWidgetFilter Members

        public WidgetFilterData GetFilterData()
        {
            List<Object> values = new List<object>();
            values.Add(this.dtpFromHour.Value);
            values.Add(this.dtpToHour.Value);

            Dictionary<Object, string> aInfo = new Dictionary<Object, string>();
            aInfo.Add(this.dtpFromHour.Value, this.dtpFromHour.Value.ToString());
            aInfo.Add(this.dtpToHour.Value, this.dtpToHour.Value.ToString());

            WidgetFilterData wfd = new WidgetFilterData(Identifier, this.WidgetType, values, true, aInfo);
            return wfd;
        }

        public void SetFilterData(WidgetFilterData filterData)
        {
            if(filterData.Values.Count == 2)
            {
                // Any count other than two is ignored, and each value goes through its text form
                // and DateTime.Parse under the current culture.
                dtpFromHour.Value = DateTime.Parse(filterData.Values[0].ToString());
                dtpToHour.Value = DateTime.Parse(filterData.Values[1].ToString());
            }
        }

        #endregion
    }
}
