/*
 * Carries a widget and its data retrieval state for an event; both are set once in the constructor
 * and exposed through read-only properties.
 */
using System;

namespace Velneto.RISr2.r2Dashboard
{
    public class WidgetEventArgs : EventArgs
    {
        IWidget mWidget;
        WidgetDataRetrivalState mRetrivalState;

        public IWidget widget { get { return mWidget; } }
        public WidgetDataRetrivalState RetrivalState { get { return mRetrivalState; } }

        public WidgetEventArgs(IWidget widget, WidgetDataRetrivalState retrivalState)
        {
            mWidget = widget;
            mRetrivalState = retrivalState;
        }
       
    }
}
