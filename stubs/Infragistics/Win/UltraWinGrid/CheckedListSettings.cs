// Stand-in for the Infragistics WinForms suite: own code, written from what r2Dashboard calls.
using System;

namespace Infragistics.Win.UltraWinGrid
{
    /// <summary>
    /// Makes a combo a checked list: with EditorValueSource CheckedItems and a CheckStateMember
    /// (the column that holds each row's check state), the combo's Value is the list of the
    /// checked rows' values and its Text their display texts joined by ListSeparator.
    /// </summary>
    public class CheckedListSettings
    {
        private EditorWithComboValueSource mEditorValueSource;
        private string mListSeparator = ", ";
        private string mCheckStateMember;

        internal CheckedListSettings()
        {
        }

        internal event EventHandler Changed;

        public HeaderCheckBoxEventFiring HeaderCheckBoxEventFiring { get; set; }

        public ItemCheckArea ItemCheckArea { get; set; }

        public EditorWithComboValueSource EditorValueSource
        {
            get { return mEditorValueSource; }
            set { mEditorValueSource = value; OnChanged(); }
        }

        public string ListSeparator
        {
            get { return mListSeparator; }
            set { mListSeparator = value ?? string.Empty; OnChanged(); }
        }

        public string CheckStateMember
        {
            get { return mCheckStateMember; }
            set { mCheckStateMember = value; OnChanged(); }
        }

        private void OnChanged()
        {
            Changed?.Invoke(this, EventArgs.Empty);
        }
    }
}
