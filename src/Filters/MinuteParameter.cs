/*
 * Defines a minutes count filter: a NumericFilterBase tagged "MinuteParameter" whose spinner
 * starts at 10, with all value handling left to the base.
 */
using System.Windows.Forms;
using Velneto.RISr2.r2Dashboard.Interfaces;
using System.ComponentModel;
using Velneto.RISr2.Lib.Dashboard;

namespace Velneto.RISr2.r2Dashboard.Filters
{
	class MinuteParameter : NumericFilterBase, IWidgetFilter
	{
		public const string Identifier = "MinuteParameter";
        static decimal DefaultValue = 10;
		public MinuteParameter()
			: base(Identifier, DefaultValue)
		{
        }

        #region IWidgetFilter Members

        public override string FilterName
		{
			get { return "Minutes"; }
		}

		#endregion
	}
}
