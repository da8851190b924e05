/*
 * Provides a date-range filter with two modes chosen by radio buttons: fixed, with from and to
 * pickers, and relative, with conditions edited in CustomDateFilterForm. The two mode panels sit
 * at the same spot, and each radio handler shows its own panel and brings it to the front.
 * GetFilterData sends two values in fixed mode and one value, the condition list, in relative
 * mode, and SetFilterData tells the modes apart by that count. Picker changes, confirmed condition
 * edits and restored data all raise OnDataChanged.
 */
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;
using Velneto.RISr2.Lib.Dashboard;
using Velneto.RISr2.r2Common.ControlIntercept;
using Velneto.RISr2.r2Common.Forms;
using Velneto.RISr2.r2Common.Utils;
using Velneto.RISr2.r2Dashboard.Interfaces;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace Velneto.RISr2.r2Dashboard.Filters
{
    public class DateFilter : UserControl, IWidgetFilter
    {
        public const string Identifier = "DateFilter";

        private Infragistics.Win.Misc.UltraPanel pnlDates;
        private Infragistics.Win.Misc.UltraButton btnConfigure;
        private Infragistics.Win.Misc.UltraLabel lblTo;
        private Infragistics.Win.Misc.UltraLabel lblFrom;
        private Infragistics.Win.Misc.UltraPanel pnlFixed;
        private Infragistics.Win.Misc.UltraPanel pnlRelative;
        private Velneto.RISr2.r2Common.Controls.SimpleDateTimePicker dtpToDate;
        private Velneto.RISr2.r2Common.Controls.SimpleDateTimePicker dtpFromDate;
        private Infragistics.Win.UltraWinEditors.UltraRadioButton rbRelative;
        private Infragistics.Win.UltraWinEditors.UltraRadioButton rbFixed;

        /// <summary>
        /// btnConfigure_Click and SetFilterData edit this list in place, so the same instance is
        /// kept. It stays null at design time.
        /// </summary>
        private List<FilterCondition> mFilterConditions = null;

        private List<DateTime> mFixedDates = null;

        public delegate void OnDataChangeEventHandler(object sender, EventArgs e);
        public event OnDataChangeEventHandler OnDataChanged;


        /// <summary>
        /// A column taken from a throwaway grid, used only as the column the condition form builds
        /// its conditions for.
        /// </summary>
        private UltraGridColumn mFilteredColumn = null;

        private IContainer components = null;

        public DateFilter()
        {
            InitializeComponent();

            // At design time the constructor stops before translating captions or creating the
            // condition list and helper column.
            if (DesignTime.Check) return;

            btnConfigure.Text = GUIIntercept.ApplyTranslation(btnConfigure.Text);
            rbFixed.Text = GUIIntercept.ApplyTranslation(rbFixed.Text);
            rbRelative.Text = GUIIntercept.ApplyTranslation(rbRelative.Text);
            lblFrom.Text = GUIIntercept.ApplyTranslation(lblFrom.Text);
            lblTo.Text = GUIIntercept.ApplyTranslation(lblTo.Text);


            var grid = new UltraGrid();
            mFilteredColumn = grid.DisplayLayout.Bands[0].Columns.Add("TEMP_COL");
            mFilterConditions = new List<FilterCondition>();
            mFixedDates = new List<DateTime>();
        }

        #region IWidgetFilter Implementation

        public string FilterName
        {
            get { return string.Empty; }
        }

        public bool IsValid
        {
            get
            {
                if (rbFixed.Checked)
                {
                    // Fixed mode requires that from is no later than to, so 01:00 to 00:30 on the
                    // same day is rejected. Both pickers must hold DateTime values for the casts
                    // to work.
                    return (DateTime)dtpFromDate.Value <= (DateTime)dtpToDate.Value;
                }
                else if (rbRelative.Checked)
                {
                    // Relative mode is valid only with exactly two conditions, and the null check
                    // covers the design-time case.
                    return mFilterConditions != null && mFilterConditions.Count == 2;
                }

                // With neither radio button checked nothing restricts the filter, so it counts as
                // valid.
                return true;
            }
        }

        public WidgetFilterType WidgetType
        {
            get { return WidgetFilterType.DateTime; }
        }

        /// <summary>
        /// Only an OK result replaces the conditions, by clearing and refilling the existing list,
        /// and then the change is announced.
        /// </summary>
        private void btnConfigure_Click(object sender, EventArgs e)
        {
            using (CustomDateFilterForm form = new CustomDateFilterForm(mFilteredColumn, mFilterConditions, false) { StartPosition = FormStartPosition.CenterParent })
            {
                if (form.ShowDialog() == DialogResult.OK)
                {
                    mFilterConditions.Clear();
                    mFilterConditions.AddRange(form.FilterConditions);
                    FireOnDataChange(this, EventArgs.Empty);
                }
            }
        }

        private void rbFixed_CheckedChanged(object sender, EventArgs e)
        {
            // Both panels occupy the same location, so z-order as well as visibility decides which
            // one is seen.
            pnlFixed.Visible = rbFixed.Checked;
            if (rbFixed.Checked)
            {
                pnlFixed.BringToFront();
            }
            else
            {
                pnlFixed.SendToBack();
            }
        }

        private void rbRelative_CheckedChanged(object sender, EventArgs e)
        {
            pnlRelative.Visible = rbRelative.Checked;
            if (rbRelative.Checked)
            {
                pnlRelative.BringToFront();
            }
            else
            {
                pnlRelative.SendToBack();
            }
        }

        public WidgetFilterData GetFilterData()
        {
            WidgetFilterData result;
            var dataValues = new List<object>();

            if (rbFixed.Checked)
            {
                dataValues.Add(dtpFromDate.Value);
                dataValues.Add(dtpToDate.Value);
                // Fixed mode yields [from, to] as two values, and the include flag is always true
                // for this filter.
                result = new WidgetFilterData(Identifier, WidgetType, dataValues, true, null);
            }
            else
            {
                // Relative mode passes the condition list itself, not a copy, as the single value.
                dataValues.Add(mFilterConditions);
                result = new WidgetFilterData(Identifier, WidgetType, dataValues, true, null);
            }

            return result;
        }

        public void SetFilterData(WidgetFilterData filterData)
        {
            // One value means relative conditions and two values mean fixed dates, mirroring
            // GetFilterData; any other shape is ignored.
            if (filterData != null && filterData.Values != null && filterData.Values.Count == 1)
            {
                rbRelative.Checked = true;
                rbFixed.Checked = false;

                // The copy has to come first: if Values[0] is this same list, as GetFilterData
                // produces, clearing mFilterConditions before reading it would leave it empty.
                var conditions = new List<FilterCondition>((List<FilterCondition>)filterData.Values[0]);
                mFilterConditions.Clear();
                mFilterConditions.AddRange(conditions);
                FireOnDataChange(this, EventArgs.Empty);
            }
            else if (filterData != null && filterData.Values != null && filterData.Values.Count == 2)
            {
                rbFixed.Checked = true;
                rbRelative.Checked = false;

                dtpFromDate.Value = filterData.Values[0];
                dtpToDate.Value = filterData.Values[1];
                FireOnDataChange(this, EventArgs.Empty);
            }
        }
        #endregion

        private void dtpFromDate_ValueChanged(object sender, EventArgs e)
        {
            FireOnDataChange(sender, e);
        }

        private void dtpToDate_ValueChanged(object sender, EventArgs e)
        {
            FireOnDataChange(sender, e);
        }

        /// <summary>
        /// Always raises the event with this control as sender and empty args, whatever was passed
        /// in.
        /// </summary>
        private void FireOnDataChange(object sender, EventArgs e)
        {
            OnDataChanged?.Invoke(this, EventArgs.Empty);
        }

        private void DateFilter_Layout(object sender, LayoutEventArgs e)
        {
            if (this.Parent != null)
            {
                this.Width = this.Parent.Width - 18;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Fixed is checked and the relative panel is hidden at start, so the control opens in
        /// fixed mode.
        /// </summary>
        private void InitializeComponent()
        {
            Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance2 = new Infragistics.Win.Appearance();
            this.pnlDates = new Infragistics.Win.Misc.UltraPanel();
            this.rbRelative = new Infragistics.Win.UltraWinEditors.UltraRadioButton();
            this.rbFixed = new Infragistics.Win.UltraWinEditors.UltraRadioButton();
            this.pnlRelative = new Infragistics.Win.Misc.UltraPanel();
            this.btnConfigure = new Infragistics.Win.Misc.UltraButton();
            this.pnlFixed = new Infragistics.Win.Misc.UltraPanel();
            this.dtpToDate = new Velneto.RISr2.r2Common.Controls.SimpleDateTimePicker();
            this.dtpFromDate = new Velneto.RISr2.r2Common.Controls.SimpleDateTimePicker();
            this.lblFrom = new Infragistics.Win.Misc.UltraLabel();
            this.lblTo = new Infragistics.Win.Misc.UltraLabel();
            this.pnlDates.ClientArea.SuspendLayout();
            this.pnlDates.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.rbRelative)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbFixed)).BeginInit();
            this.pnlRelative.ClientArea.SuspendLayout();
            this.pnlRelative.SuspendLayout();
            this.pnlFixed.ClientArea.SuspendLayout();
            this.pnlFixed.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dtpToDate)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dtpFromDate)).BeginInit();
            this.SuspendLayout();
            // 
            // pnlDates
            // 
            this.pnlDates.ClientArea.Controls.Add(this.rbRelative);
            this.pnlDates.ClientArea.Controls.Add(this.rbFixed);
            this.pnlDates.ClientArea.Controls.Add(this.pnlRelative);
            this.pnlDates.ClientArea.Controls.Add(this.pnlFixed);
            this.pnlDates.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlDates.Location = new System.Drawing.Point(0, 0);
            this.pnlDates.Name = "pnlDates";
            this.pnlDates.Size = new System.Drawing.Size(338, 57);
            this.pnlDates.StyleSetName = "DashboardDateFilter";
            this.pnlDates.TabIndex = 0;
            // 
            // rbRelative
            // 
            this.rbRelative.AutoSize = true;
            this.rbRelative.Location = new System.Drawing.Point(71, 0);
            this.rbRelative.Name = "rbRelative";
            this.rbRelative.Size = new System.Drawing.Size(62, 17);
            this.rbRelative.StyleSetName = "DashboardForm";
            this.rbRelative.TabIndex = 10;
            this.rbRelative.TabStop = false;
            this.rbRelative.Text = "Relative";
            this.rbRelative.CheckedChanged += new System.EventHandler(this.rbRelative_CheckedChanged);
            // 
            // rbFixed
            // 
            this.rbFixed.AutoSize = true;
            this.rbFixed.Checked = true;
            this.rbFixed.Location = new System.Drawing.Point(6, 0);
            this.rbFixed.Name = "rbFixed";
            this.rbFixed.Size = new System.Drawing.Size(49, 17);
            this.rbFixed.StyleSetName = "DashboardForm";
            this.rbFixed.TabIndex = 9;
            this.rbFixed.Text = "Fixed";
            this.rbFixed.CheckedChanged += new System.EventHandler(this.rbFixed_CheckedChanged);
            // 
            // pnlRelative
            // 
            appearance1.BackColor = System.Drawing.Color.Transparent;
            this.pnlRelative.Appearance = appearance1;
            this.pnlRelative.ClientArea.Controls.Add(this.btnConfigure);
            this.pnlRelative.Location = new System.Drawing.Point(3, 19);
            this.pnlRelative.Name = "pnlRelative";
            this.pnlRelative.Size = new System.Drawing.Size(332, 33);
            this.pnlRelative.StyleSetName = "DashboardDateFilter";
            this.pnlRelative.TabIndex = 8;
            this.pnlRelative.UseAppStyling = false;
            this.pnlRelative.Visible = false;
            // 
            // btnConfigure
            // 
            this.btnConfigure.Location = new System.Drawing.Point(3, 4);
            this.btnConfigure.Name = "btnConfigure";
            this.btnConfigure.Size = new System.Drawing.Size(191, 23);
            this.btnConfigure.StyleSetName = "Dashboard";
            this.btnConfigure.TabIndex = 4;
            this.btnConfigure.Text = "Configure";
            this.btnConfigure.Click += new System.EventHandler(this.btnConfigure_Click);
            // 
            // pnlFixed
            // 
            appearance2.BackColor = System.Drawing.Color.Transparent;
            this.pnlFixed.Appearance = appearance2;
            this.pnlFixed.ClientArea.Controls.Add(this.dtpToDate);
            this.pnlFixed.ClientArea.Controls.Add(this.dtpFromDate);
            this.pnlFixed.ClientArea.Controls.Add(this.lblFrom);
            this.pnlFixed.ClientArea.Controls.Add(this.lblTo);
            this.pnlFixed.Location = new System.Drawing.Point(3, 19);
            this.pnlFixed.Name = "pnlFixed";
            this.pnlFixed.Size = new System.Drawing.Size(334, 33);
            this.pnlFixed.StyleSetName = "DashboardDateFilter";
            this.pnlFixed.TabIndex = 7;
            this.pnlFixed.UseAppStyling = false;
            // 
            // dtpToDate
            // 
            this.dtpToDate.DisplayStyle = Infragistics.Win.EmbeddableElementDisplayStyle.Office2013;
            this.dtpToDate.Location = new System.Drawing.Point(196, 5);
            this.dtpToDate.MaskInput = "{date} {longtime}";
            this.dtpToDate.Name = "dtpToDate";
            this.dtpToDate.Size = new System.Drawing.Size(137, 21);
            this.dtpToDate.TabIndex = 5;
            this.dtpToDate.ValueChanged += new System.EventHandler(this.dtpToDate_ValueChanged);
            // 
            // dtpFromDate
            // 
            this.dtpFromDate.DisplayStyle = Infragistics.Win.EmbeddableElementDisplayStyle.Office2013;
            this.dtpFromDate.Location = new System.Drawing.Point(34, 6);
            this.dtpFromDate.MaskInput = "{date} {longtime}";
            this.dtpFromDate.Name = "dtpFromDate";
            this.dtpFromDate.Size = new System.Drawing.Size(137, 21);
            this.dtpFromDate.TabIndex = 4;
            this.dtpFromDate.ValueChanged += new System.EventHandler(this.dtpFromDate_ValueChanged);
            // 
            // lblFrom
            // 
            this.lblFrom.AutoSize = true;
            this.lblFrom.Location = new System.Drawing.Point(-1, 9);
            this.lblFrom.Name = "lblFrom";
            this.lblFrom.Size = new System.Drawing.Size(34, 14);
            this.lblFrom.StyleSetName = "DashboardForm";
            this.lblFrom.TabIndex = 2;
            this.lblFrom.Text = "From:";
            // 
            // lblTo
            // 
            this.lblTo.AutoSize = true;
            this.lblTo.Location = new System.Drawing.Point(175, 9);
            this.lblTo.Name = "lblTo";
            this.lblTo.Size = new System.Drawing.Size(21, 14);
            this.lblTo.StyleSetName = "DashboardForm";
            this.lblTo.TabIndex = 3;
            this.lblTo.Text = "To:";
            // 
            // DateFilter
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.pnlDates);
            this.Name = "DateFilter";
            this.Size = new System.Drawing.Size(338, 57);
            this.pnlDates.ClientArea.ResumeLayout(false);
            this.pnlDates.ClientArea.PerformLayout();
            this.pnlDates.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.rbRelative)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbFixed)).EndInit();
            this.pnlRelative.ClientArea.ResumeLayout(false);
            this.pnlRelative.ResumeLayout(false);
            this.pnlFixed.ClientArea.ResumeLayout(false);
            this.pnlFixed.ClientArea.PerformLayout();
            this.pnlFixed.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dtpToDate)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dtpFromDate)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
