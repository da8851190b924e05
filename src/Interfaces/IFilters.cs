/*
 * Contracts for filter controls that export and restore their state as WidgetFilterData; the
 * extended form adds a custom column, its parent table and primary key name.
 */
using Velneto.RISr2.Lib.Dashboard;

namespace Velneto.RISr2.r2Dashboard.Interfaces
{
    public interface IWidgetFilter
    {
        string FilterName { get; }
        WidgetFilterType WidgetType { get; }
        bool IsValid { get; }
        WidgetFilterData GetFilterData();
        void SetFilterData(WidgetFilterData filterData);
    }


    public interface IWidgetExtendedFilter : IWidgetFilter
    {
        string CustomColumnParentTable { get; }
        string PrimaryKeyColumnName { get; }
        string CustomColumnName { get; }
    }


}
