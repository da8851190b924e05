/*
 * Base for single-number filters built on NumericUpDown, holding an identifier and a default value
 * given by the subclass. GetFilterData wraps the current Value as a decimal, and SetFilterData
 * puts one back.
 */
using System;
using System.Windows.Forms;
using Velneto.RISr2.r2Dashboard.Interfaces;
using System.Globalization;
using Velneto.RISr2.Lib.Dashboard;
using Velneto.RISr2.r2Common.Utils;
using System.Collections.Generic;

namespace Velneto.RISr2.r2Dashboard.Filters
{
	public abstract class NumericFilterBase : NumericUpDown, IWidgetFilter
	{
        protected string mIdentifier = String.Empty;
        protected decimal mDefaultValue = 1;
        public NumericFilterBase(string aIdentifier, decimal aDefaultValue)
        {
            mIdentifier = aIdentifier;
            mDefaultValue = aDefaultValue;

            // Skipped when DesignTime.Check is true, which leaves the control's own range and
            // value.
            if(!DesignTime.Check)
            {
                StyleControl();
            }
        }

        #region Style
        private void StyleControl()
        {
            // Minimum and Maximum are set before Value, so a default above the control's built-in
            // maximum of 100 is accepted rather than throwing.
            this.Minimum = 1;
            this.Maximum = decimal.MaxValue;
            this.Anchor = AnchorStyles.Left | AnchorStyles.Top;
            this.Value = mDefaultValue;
        }
        #endregion

        #region IWidgetFilter Members
        public abstract string FilterName { get; }

        public bool IsValid
		{
                        get { return (this.Value > 0); }
		}

		public WidgetFilterType WidgetType
		{
			get { return WidgetFilterType.List; }
		}

        public WidgetFilterData GetFilterData()
        {
            List<Object> values = new List<object>();
            values.Add(this.Value);
            
            Dictionary<Object, string> aInfo = new Dictionary<object, string>();
            aInfo.Add(this.Value, this.Value.ToString(CultureInfo.CurrentCulture));

            WidgetFilterData wfd = new WidgetFilterData(mIdentifier, this.WidgetType, values, true, aInfo);
            return wfd;
        }

        public void SetFilterData(WidgetFilterData filterData)
        {
            if(filterData != null && filterData.Values.Count > 0)
            {
                // Needs a boxed decimal, as GetFilterData stores. Any other type throws
                // InvalidCastException, and a value below 1 throws ArgumentOutOfRangeException.
                this.Value = (decimal)filterData.Values[0];
            }
            
        }

        #endregion
    }
}
