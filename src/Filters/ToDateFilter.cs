/*
 * Supplies an end-date filter as a DateTimePicker that keeps a saved value apart from the live
 * picker value. The saved value is set at construction and by SaveValue. Any visibility change
 * resets the picker to it, and GetFilterData reports it. SetFilterData and DiscardValues do
 * nothing, and IsValid is always true.
 */
using System;
using System.Windows.Forms;
using Velneto.RISr2.r2Dashboard.Interfaces;
using Velneto.RISr2.Lib.Dashboard;
using System.Collections.Generic;

namespace Velneto.RISr2.r2Dashboard.Filters
{
	public class ToDateFilter : DateTimePicker, IWidgetFilter
	{
		public const string Identifier = "ToDateFilter";
		
		object mValue = null;

		#region [C'tor]
		public ToDateFilter()
		{
			mValue = Value;
			this.VisibleChanged += new EventHandler(ToDateFilter_VisibleChanged);
		}
		#endregion

		#region [EventHandlers]
		void ToDateFilter_VisibleChanged(object sender, EventArgs e)
		{
			// Runs on both show and hide, dropping any edit not kept by SaveValue.
			this.Value = (DateTime)mValue;
		}
		#endregion

		#region [Public Methods]
		public void SaveValue()
		{
			mValue = Value;
		}
		#endregion

		#region [Properties]
		public string FilterName
		{
			get { return "To Date"; }
		}

		public object FilterValue
		{
			get { return mValue; }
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
            values.Add(mValue);

            Dictionary<Object, string> aInfo = new Dictionary<object, string>();
            // mValue is never null here, because it starts as the picker's Value and is only ever
            // replaced by it.
            aInfo.Add(mValue, mValue.ToString());

            WidgetFilterData wfd = new WidgetFilterData(Identifier, this.WidgetType, values, true, aInfo);
            return wfd;
        }

        public void DiscardValues()
        {
        }

        #endregion

        #region IWidgetFilter Members


        public void SetFilterData(Lib.Dashboard.WidgetFilterData filterData)
        {
        }

        #endregion
    }
}
