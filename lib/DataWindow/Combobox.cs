using System.Windows.Forms;

namespace Velneto.RISr2.DataWindow.DataWindowBase.CustomControls
{
    /// <summary>
    /// The data windows' combo box.
    /// </summary>
    public class Combobox : ComboBox
    {
        /// <summary>
        /// Whether a default value may name an item that is no longer active. The lookups bound
        /// here carry no active flag, so every item is offered either way.
        /// </summary>
        public bool AllowDefaultsToAddInactiveItems { get; set; }
    }
}
