/*
 * Resolves string identifiers to IWidget objects through one shared BaseFactory instance, built
 * for that interface when the class is first used, and lists the identifiers that instance knows.
 */
using System;
using System.Collections.Generic;
using Velneto.RISr2.Lib;
using Velneto.RISr2.r2Dashboard.Interfaces;

namespace Velneto.RISr2.r2Dashboard.Factory
{
    public class WidgetFactory : BaseFactory
    {
        private static readonly WidgetFactory mInstance = new WidgetFactory();

        protected WidgetFactory()
            : base(typeof(IWidget))
        { }

        public static IWidget getWidget(string wIdentifier)
        {
            try
            {
                // An object that does not implement IWidget makes this cast throw
                // InvalidCastException, while null passes through.
                IWidget wFilter = (IWidget)mInstance.getObject(wIdentifier);
                return wFilter;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public static List<string> getWidgets()
        {
            return mInstance.GetObjectsIds();
        }
    }


}
