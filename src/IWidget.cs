/*
 * Defines the contract a dashboard widget implements: descriptive identity and tree location, a
 * DataSource for data in and out, compound SQL and filter data for querying, and a property list
 * read and written by PropertyIdentifier.
 */
using Velneto.RISr2.Lib.Dashboard;
using Velneto.RISr2.r2Dashboard.Settings;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Velneto.RISr2.r2Dashboard
{
    public interface IWidget
    {
        string Type { get; }
        object DataSource { get; set; }
        string Description { get;}
        Image Emblem { get;}
        string WidgetName { get; }
        string LocationInTree { get; }
        WidgetCompoundSQL WidgetCompoundSQL { get; }
        string WidgetSQL { get; set; }
        List<WidgetFilterData> FilterData { get; set; }
        List<WidgetProperty> WidgetProperties { get; set; }
        int DrillDownDepth { get; }
        string GroupByRelevantFilter { get; }

        object GetPropertyValue(PropertyIdentifier propertyIdentifier);
        void SetPropertyValue(PropertyIdentifier propertyIdentifier, object newValue);
    }

    /// <summary>
    /// Stages of fetching a widget's data, separating an empty result from an error.
    /// </summary>
    public enum WidgetDataRetrivalState
    {
        Started,
        Finished,
        FinishedNoData,
        Error
    }
}
