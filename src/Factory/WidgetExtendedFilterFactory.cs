/*
 * Resolves string identifiers to IWidgetExtendedFilter objects through one shared BaseFactory
 * instance, built for that interface type when the class is first used. Callers go only through
 * the two static methods.
 */
using System;
using System.Collections.Generic;
using Velneto.RISr2.Lib;
using Velneto.RISr2.r2Dashboard.Interfaces;

namespace Velneto.RISr2.r2Dashboard.Factory
{
    public class WidgetExtendedFilterFactory : BaseFactory
    {
        private static readonly WidgetExtendedFilterFactory mInstance = new WidgetExtendedFilterFactory();

        protected WidgetExtendedFilterFactory()
            : base(typeof(IWidgetExtendedFilter))
        { }

        public static IWidgetExtendedFilter getExtendedWidgetFilter(string wIdentifier)
        {
            try
            {
                // A null from getObject stays null through this cast, but an object of any other
                // type raises InvalidCastException, which the catch rethrows.
                IWidgetExtendedFilter wExtendedFilter = (IWidgetExtendedFilter)mInstance.getObject(wIdentifier);
                return wExtendedFilter;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public static List<string> getExtendedWidgetFilters()
        {
            return mInstance.GetObjectsIds();
        }
    }
}
