/*
 * Shows one decimal editor per caption and loads them, in caption order, from the List of object
 * it is given. The editors are listed in mEditors, which is the only link between a position and
 * its meaning. Any editor change raises PropValueChanged with all four current values, not just
 * the one that changed.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Velneto.RISr2.r2Common.ControlIntercept;

namespace Velneto.RISr2.r2Dashboard.Controls
{
    /// <summary>
    /// Edits the gauge's four values: minimum, yellow start, red start and maximum. Each change
    /// raises PropValueChanged with all four as a List of object.
    /// </summary>
    public class GaugeCompositeProperty : UserControl
    {
        public delegate void OnValueChanged(object sender, GaugePropEventArgs e);
        public event OnValueChanged PropValueChanged;

        private static readonly string[] mCaptions = { "Minimum Value", "Yellow Start", "Red Start", "Maximum Value" };
        private readonly List<NumericUpDown> mEditors = new List<NumericUpDown>();

        public GaugeCompositeProperty(object value)
        {
            InitializeComponent();

            // The value must be a List of object with at least four numeric entries, in caption
            // order.
            List<object> values = (List<object>)value;
            for (int i = 0; i < mEditors.Count; i++)
            {
                mEditors[i].Value = Convert.ToDecimal(values[i]);
                // Hooked only after the value is set, so loading does not raise PropValueChanged.
                mEditors[i].ValueChanged += Editor_ValueChanged;
            }
        }

        private void InitializeComponent()
        {
            TableLayoutPanel layout = new TableLayoutPanel
            {
                ColumnCount = 2,
                RowCount = mCaptions.Length,
                Dock = DockStyle.Fill
            };
            for (int i = 0; i < mCaptions.Length; i++)
            {
                NumericUpDown editor = new NumericUpDown
                {
                    Minimum = decimal.MinValue,
                    Maximum = decimal.MaxValue,
                    DecimalPlaces = 1,
                    Width = 90
                };
                mEditors.Add(editor);
                layout.Controls.Add(new Label { Text = GUIIntercept.ApplyTranslation(mCaptions[i]), AutoSize = true, Anchor = AnchorStyles.Left }, 0, i);
                layout.Controls.Add(editor, 1, i);
            }
            this.Controls.Add(layout);
            this.Size = new System.Drawing.Size(247, 30 * mCaptions.Length);
        }

        private List<object> Values
        {
            // Boxed decimals, in caption order.
            get { return mEditors.ConvertAll(e => (object)e.Value); }
        }

        private void Editor_ValueChanged(object sender, EventArgs e)
        {
            PropValueChanged?.Invoke(this, new GaugePropEventArgs(Values));
        }
    }

    public class GaugePropEventArgs : EventArgs
    {
        public GaugePropEventArgs(object value)
        {
            Value = value;
        }

        public object Value { get; private set; }
    }
}
