/*
 * Holds one configurable widget setting: its control type, identifier, name, integer bounds, and
 * its default, current and previous values.
 */
namespace Velneto.RISr2.r2Dashboard.Settings
{
    public class WidgetProperty
    {
        public PropertyControlType ControlType;
        public PropertyIdentifier Identifier;
        public string Name;
        public int MinValue;
        public int MaxValue;
        public object DefaultValue;
        public object Value;
        public object PreviousValue;
    }
}
