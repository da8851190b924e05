/*
 * Defines an hours count filter: a NumericFilterBase tagged "HourParameter" whose spinner starts
 * at 1 and which inherits all value handling from the base.
 */
using System.Windows.Forms;
using Velneto.RISr2.r2Dashboard.Interfaces;
using System.ComponentModel;
using Velneto.RISr2.Lib.Dashboard;

namespace Velneto.RISr2.r2Dashboard.Filters
{
	class HourParameter : NumericFilterBase, IWidgetFilter
	{
		public const string Identifier = "HourParameter";

        static decimal DefaultValue = 1m;

		public HourParameter()
            : base(Identifier, DefaultValue)
		{
        }

        #region IWidgetFilter Members

        public override string FilterName
		{
			get { return "Hours"; }
		}

		#endregion
	}
}
