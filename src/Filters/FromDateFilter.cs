/*
 * Supplies a start-date filter as a DateTimePicker that keeps a saved value apart from what the
 * user is editing. The saved value starts as the picker's initial Value and is replaced by
 * SaveValue or the ValueChanged handler. Whenever visibility changes, the picker is reset to it,
 * and GetFilterData reports it rather than the live Value.
 */
using System;
using System.Windows.Forms;
using Velneto.RISr2.r2Dashboard.Interfaces;
using Velneto.RISr2.Lib.Dashboard;
using System.Collections.Generic;

namespace Velneto.RISr2.r2Dashboard.Filters
{
	public class FromDateFilter : DateTimePicker, IWidgetFilter
	{
		public const string Identifier = "FromDateFilter";

		object mValue = null;

		#region [C'tor]
		public FromDateFilter()
		{
			mValue = Value;
			this.VisibleChanged += new EventHandler(FromDateFilter_VisibleChanged);
		}
		#endregion

		#region [EventHandlers]
		void FromDateFilter_VisibleChanged(object sender, EventArgs e)
		{
			// Runs on both show and hide, so an edit not kept by SaveValue is dropped each time
			// visibility flips.
			this.Value = (DateTime)mValue;
		}

		void FromDateFilter_ValueChanged(object sender, EventArgs e)
		{
			mValue = Value;
		}
		#endregion

		#region [Properties]
		public string FilterName
		{
			get { return "From Date"; }
		}

		public object FilterValue
		{
			get { return mValue; }
		}
		#endregion

		#region [Public Methods]
		public void SaveValue()
		{
			mValue = Value;
		}
		#endregion

		#region IWidgetFilter Members

		public WidgetFilterType WidgetType
		{
			get { return WidgetFilterType.Date; }
		}

		public bool IsValid
		{
			get { return true; }
		}

		#endregion

		public bool IncludeFilter { get { return true; } }

        #region IWidgetFilter Members

        public WidgetFilterData GetFilterData()
        {
            List<Object> values = new List<object>();
            // Reports the saved value, so edits made after the last SaveValue are left out.
            values.Add(mValue);

            Dictionary<Object, string> aInfo = new Dictionary<object, string>();
            aInfo.Add(mValue, mValue.ToString());

            WidgetFilterData wfd = new WidgetFilterData(Identifier, this.WidgetType, values, true, aInfo);
            return wfd;
        }

        public void DiscardValues()
        {            
        }

        #endregion

        public void SetFilterData(Lib.Dashboard.WidgetFilterData filterData)
        {
            
        }
    }
}
