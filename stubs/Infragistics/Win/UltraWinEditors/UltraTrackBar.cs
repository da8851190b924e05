// Stand-in for the Infragistics WinForms suite: own code, written from what r2Dashboard calls.
using System;
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinEditors
{
    /// <summary>
    /// A slider; Value, MinValue and MaxValue are ints and ValueChanged fires when Value changes.
    /// Setting MinValue above MaxValue (or MaxValue below MinValue) moves the other bound along.
    /// </summary>
    public class UltraTrackBar : TrackBar
    {
        public UltraTrackBar()
        {
            TickStyle = TickStyle.None;
        }

        public int MinValue
        {
            get { return Minimum; }
            set { SetRange(value, Math.Max(value, Maximum)); }
        }

        public int MaxValue
        {
            get { return Maximum; }
            set { SetRange(Math.Min(value, Minimum), value); }
        }
    }
}
