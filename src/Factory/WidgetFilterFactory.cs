using System;
using Velneto.RISr2.Lib;
using Velneto.RISr2.r2Dashboard.Interfaces;

namespace Velneto.RISr2.r2Dashboard.Factory
{
    /// <summary>
    /// One shared factory instance that resolves widget filters by identifier.
    /// </summary>
    public class WidgetFilterFactory : BaseFactory
    {
        private static readonly WidgetFilterFactory mInstance = new WidgetFilterFactory();

        protected WidgetFilterFactory()
            : base(typeof(IWidgetFilter))
        { }

        public static IWidgetFilter getWidgetFilter(string wIdentifier)
        {
            try
            {
                // Throws InvalidCastException if the object registered under the identifier does
                // not implement IWidgetFilter.
                IWidgetFilter wFilter = (IWidgetFilter)mInstance.getObject(wIdentifier);
                return wFilter;
            }
            catch (Exception e)
            {
                throw e;
            }
        }
    }
}
