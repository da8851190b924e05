/*
 * Builds a settings dialog for one widget, with one editing control per widget property. When the
 * form loads, InitializeForm picks a control by each property's ControlType, stores the
 * WidgetProperty in the control's Tag and records the starting value in PreviousValue. Each change
 * handler reads the property back from Tag, updates its Value and pushes it to the widget straight
 * away, so the widget previews edits live. OK keeps the edits by copying Value into PreviousValue.
 * Cancel writes PreviousValue back to the widget, and Reset to Default writes DefaultValue back.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Infragistics.Win.Misc;
using Infragistics.Win.UltraWinForm;
using Infragistics.Win.UltraWinEditors;
using Velneto.RISr2.r2Common.ControlIntercept;
using Velneto.RISr2.r2Common.Utils;
using Velneto.RISr2.r2Dashboard.Controls;
using Velneto.RISr2.r2Dashboard.Settings;
using Velneto.RISr2.Lib.util;

namespace Velneto.RISr2.r2Dashboard.Forms
{
    public partial class WidgetAppearanceSettingsForm : Form
    {
        /// <summary>
        /// Source and target of every property read and write. Set by the constructor and used by
        /// every handler without a null check.
        /// </summary>
        private IWidget Widget;
        private UltraFormManager ultraFormManager1;
        private UltraFormDockArea _WidgetAppearanceSettingsForm_UltraFormManager_Dock_Area_Left;
        private UltraFormDockArea _WidgetAppearanceSettingsForm_UltraFormManager_Dock_Area_Right;
        private UltraFormDockArea _WidgetAppearanceSettingsForm_UltraFormManager_Dock_Area_Top;
        private UltraFormDockArea _WidgetAppearanceSettingsForm_UltraFormManager_Dock_Area_Bottom;
        private UltraPanel pnlProperties;
        private UltraPanel upBottomButtons;
        private UltraButton ubOK;
        private UltraButton ubCancel;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
        private UltraButton ultraButton1;

        /// <summary>
        /// Constructor.  
        /// </summary>
        /// <param name="aWidget">Reference to the widget that was selected</param>
        public WidgetAppearanceSettingsForm(IWidget aWidget)
        {
            this.Widget = aWidget;

            // The widget is stored before InitializeComponent, so it is already set when the
            // designer wiring attaches the Load handler that reads it.
            InitializeComponent();

            // In design mode the constructor returns here, so it skips the translation calls and
            // any access to Widget.
            if (DesignTime.Check)
            {
                return;
            }

            //set form translation
            ubOK.Text = GUIIntercept.ApplyTranslation(ubOK.Text);
            ubCancel.Text = GUIIntercept.ApplyTranslation(ubCancel.Text);
            ultraButton1.Text = GUIIntercept.ApplyTranslation(ultraButton1.Text);
            this.Text = GUIIntercept.ApplyTranslation(this.Text);

            // The widget name is appended only when it is non-empty, giving a title of the form
            // "<translated title> - <name>"; otherwise the title is just the translated text.
            if (Widget.WidgetName != string.Empty)
            {
                this.Text = string.Format("{0} - {1}", this.Text, Widget.WidgetName);
            }

        }

        /// <summary>
        /// User clicks the 'OK' button.  Save all properties as the new 'previous' values
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ubOK_Click(object sender, EventArgs e)
        {
            // The handlers have already pushed each value to the widget, so OK only needs to make
            // the current values the new baseline for a later Cancel.
            foreach (WidgetProperty prop in Widget.WidgetProperties)
            {
                prop.PreviousValue = prop.Value;
            }

            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// User clicked the 'Cancel' button.  Restore all of the previous values in all of the controls
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ubCancel_Click(object sender, EventArgs e)
        {
            // This undoes live edits by writing back the baseline captured in InitializeForm, or
            // the last OK, to both the property and the widget.
            foreach (WidgetProperty prop in Widget.WidgetProperties)
            {
                prop.Value = prop.PreviousValue;
                Widget.SetPropertyValue(prop.Identifier, prop.Value);
            }

            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void WidgetAppearanceSettingsForm_Load(object sender, EventArgs e)
        {
            InitializeForm();
        }

        /// <summary>
        /// Go through the widget properties and make the appropriate controls for display to the 
        /// user. 
        /// </summary>
        public void InitializeForm()
        {
            // With no widget or no properties, the panel stays empty and no PreviousValue is
            // captured.
            if (Widget == null || Widget.WidgetProperties == null || Widget.WidgetProperties.Count < 1)
            {
                return;
            }

            foreach (WidgetProperty prop in Widget.WidgetProperties)
            {
                string label = GUIIntercept.ApplyTranslation(prop.Name);
                // Control types with no matching branch, and composite properties with any other
                // identifier, get no control.
                if (prop.ControlType == PropertyControlType.Slider)
                {
                    // The TrackBar with need a label

                    UltraTrackBar sliderTemp = new UltraTrackBar()
                    {
                        Value = 0,
                        Dock = DockStyle.Top,
                        Name = prop.Name,
                        Tag = prop,
                        MinValue = prop.MinValue,
                        MaxValue = prop.MaxValue
                    };

                    // The value is parsed from its string form. For example, a stored 42 sets the
                    // slider to 42 and the baseline to 42. A boxed double NaN prints as "NaN",
                    // fails the parse and falls to the next branch.
                    object value = Widget.GetPropertyValue(prop.Identifier);
                    int intValue;
                    if (value != null && Int32.TryParse(value.ToString(), out intValue))
                    {
                        sliderTemp.Value = intValue;
                        prop.PreviousValue = intValue;
                    }
                    else if (value != null && Double.IsNaN((double)value))
                    {
                        // The slider cannot show NaN, so it sits at MinValue while the baseline
                        // keeps NaN, and Cancel restores NaN rather than the minimum.
                        sliderTemp.Value = prop.MinValue;
                        prop.PreviousValue = Double.NaN;
                    }


                    // Registration comes after the initial value is set, so that assignment does
                    // not reach TrackBar_ValueChanged and overwrite prop.Value.
                    EventHelper.RegisterEvent(sliderTemp, "ValueChanged", new EventHandler(TrackBar_ValueChanged));

                    // The label is added before its slider, so the top-down, non-wrapping flow
                    // places it directly above the slider.
                    flowLayoutPanel1.Controls.Add(new UltraLabel() { Text = label, StyleSetName = "DashboardForm", AutoSize = true });
                    flowLayoutPanel1.Controls.Add(sliderTemp);
                }
                else if (prop.ControlType == PropertyControlType.CheckBox)
                {

                    CheckBox chkboxTemp = new CheckBox()
                    {
                        Name = prop.Name,
                        Text = label,
                        Margin = new Padding(10, 5, 5, 5),
                        Tag = prop
                    };

                    // The widget value is cast straight to bool, so this branch expects a boxed
                    // bool.
                    chkboxTemp.Checked = (bool)Widget.GetPropertyValue(prop.Identifier);
                    prop.PreviousValue = chkboxTemp.Checked;

                    EventHelper.RegisterEvent(chkboxTemp, "CheckedChanged", new EventHandler(Chkbox_CheckedChanged));

                    flowLayoutPanel1.Controls.Add(chkboxTemp);
                }
                else if (prop.ControlType == PropertyControlType.Numerical)
                {
                    NumericUpDown nudTemp = new NumericUpDown();

                    nudTemp.Tag = prop;
                    // The range is set before Value, because NumericUpDown rejects a Value outside
                    // Minimum..Maximum.
                    nudTemp.Maximum = (decimal)prop.MaxValue;
                    nudTemp.Minimum = (decimal)prop.MinValue;
                    // The value goes through ToString and then Convert.ToDecimal, so any numeric
                    // type the widget returns ends up as a decimal. The baseline is therefore
                    // stored as decimal.
                    nudTemp.Value = Convert.ToDecimal(Widget.GetPropertyValue(prop.Identifier).ToString());
                    prop.PreviousValue = nudTemp.Value;


                    EventHelper.RegisterEvent(nudTemp, "ValueChanged", new EventHandler(Nud_ValueChanged));

                    flowLayoutPanel1.Controls.Add(new UltraLabel() { Text = label, StyleSetName = "DashboardForm", AutoSize = true });
                    flowLayoutPanel1.Controls.Add(nudTemp);
                }
                else if (prop.ControlType == PropertyControlType.CompositeProperty)
                {
                    //Create a different{Composite} control for each property we have
                    
                    //First scenario - Gauge Composite Property
                    //(MinValue, MaxValue, etc.)
                    if (prop.Identifier == PropertyIdentifier.GaugeCompositeProperty)
                    {
                        // The composite control starts from prop.Value rather than from
                        // Widget.GetPropertyValue, unlike the other branches.
                        GaugeCompositeProperty newProp = new GaugeCompositeProperty(prop.Value);
                        newProp.Tag = prop;
                        prop.PreviousValue = prop.Value;

                        newProp.PropValueChanged += new GaugeCompositeProperty.OnValueChanged(CompositeProp_PropValueChanged);
                        flowLayoutPanel1.Controls.Add(newProp);
                    }
                }

            }
        }

        /// <summary>
        /// The event carries the whole composite value, which replaces prop.Value as a unit before
        /// it is pushed to the widget.
        /// </summary>
        private void CompositeProp_PropValueChanged(object sender, GaugePropEventArgs e)
        {
            //Get the changed property from the control - assign the value to the corresponding fields
            GaugeCompositeProperty gcp = (GaugeCompositeProperty)sender;
            WidgetProperty prop = (WidgetProperty)gcp.Tag;
            prop.Value = e.Value;

            Widget.SetPropertyValue(prop.Identifier, prop.Value);
        }

        /// <summary>
        /// The value is stored as decimal, matching the baseline captured in InitializeForm.
        /// </summary>
        void Nud_ValueChanged(object sender, EventArgs e)
        {
            NumericUpDown nud = (NumericUpDown)sender;
            WidgetProperty prop = (WidgetProperty)nud.Tag;
            prop.Value = nud.Value;

            Widget.SetPropertyValue(prop.Identifier, prop.Value);
        }

        /// <summary>
        /// The value is stored as the slider's int, so a NaN baseline becomes an integer after any
        /// slider move.
        /// </summary>
        void TrackBar_ValueChanged(object sender, EventArgs e)
        {
            UltraTrackBar coll = (UltraTrackBar)sender;
            WidgetProperty prop = (WidgetProperty)coll.Tag;
            prop.Value = coll.Value;

            Widget.SetPropertyValue(prop.Identifier, prop.Value);
        }

        void Chkbox_CheckedChanged(object sender, EventArgs e)
        {
            CheckBox chk = (CheckBox)sender;
            WidgetProperty prop = (WidgetProperty)chk.Tag;
            prop.Value = chk.Checked;

            Widget.SetPropertyValue(prop.Identifier, prop.Value);
        }

        /// <summary>
        /// This runs for every control InitializeForm adds, including labels.
        /// </summary>
        private void flowLayoutPanel1_ControlAdded(object sender, ControlEventArgs e)
        {
            // Only the first control added gets a top margin of 10, which separates the list from
            // the panel edge.
            if (flowLayoutPanel1.Controls.Count == 1)
            {
                e.Control.Margin = new Padding(e.Control.Margin.Left, 10, e.Control.Margin.Right, e.Control.Margin.Bottom);
            }

            if (e.Control is UltraTrackBar || e.Control is CheckBox)
            {
                // Sliders and checkboxes are stretched to the panel width minus 33. With the
                // designer width of 280 that gives 247, which leaves room for the vertical
                // scrollbar.
                e.Control.Width = flowLayoutPanel1.Width - 33;
            }
        }

        /// <summary>
        /// Reset applies each DefaultValue to the widget at once but leaves PreviousValue
        /// untouched.
        /// </summary>
        private void ultraButton1_Click(object sender, EventArgs e)
        {
            foreach (WidgetProperty prop in Widget.WidgetProperties)
            {
                prop.Value = prop.DefaultValue;
                Widget.SetPropertyValue(prop.Identifier, prop.Value);
            }

            // The dialog reports Cancel even though the widget now holds the defaults.
            DialogResult = DialogResult.Cancel;
            Close();
        }
    }
}
