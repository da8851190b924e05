/*
 * Builds two operator boxes and two day editors, and fills them from the first two given
 * conditions or from a last-7-days default. FilterConditions reads them back as two new
 * conditions. An operator is chosen by its position in mOperators, whose order is the order of the
 * combo box items, so the array and the boxes must stay in step. The caller applies the OK result
 * itself; combineWithOr only changes the label text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Infragistics.Win.UltraWinGrid;
using Velneto.RISr2.r2Common.ControlIntercept;

namespace Velneto.RISr2.r2Common.Forms
{
    /// <summary>
    /// Sets two relative conditions on a date column, e.g. on or after today - 7 days and on or
    /// before today. Each condition's compare value is its number of days from today.
    /// </summary>
    public class CustomDateFilterForm : Form
    {
        /// <summary>
        /// The index in this array is the combo box index, both when the boxes are filled and when
        /// they are read back.
        /// </summary>
        private static readonly FilterComparisionOperator[] mOperators =
        {
            FilterComparisionOperator.GreaterThanOrEqualTo,
            FilterComparisionOperator.GreaterThan,
            FilterComparisionOperator.LessThanOrEqualTo,
            FilterComparisionOperator.LessThan,
            FilterComparisionOperator.Equals
        };

        private readonly ComboBox[] mOperatorBoxes = new ComboBox[2];
        private readonly NumericUpDown[] mDayEditors = new NumericUpDown[2];
        private Label lblColumn;
        private Button btnOK;
        private Button btnCancel;

        /// <param name="column">the column the conditions are on</param>
        /// <param name="conditions">the current conditions; with fewer than two the form offers the last 7 days</param>
        /// <param name="combineWithOr">whether a row meeting either condition passes, rather than both</param>
        public CustomDateFilterForm(UltraGridColumn column, List<FilterCondition> conditions, bool combineWithOr)
        {
            InitializeComponent();
            Text = GUIIntercept.ApplyTranslation(Text);
            btnOK.Text = GUIIntercept.ApplyTranslation(btnOK.Text);
            btnCancel.Text = GUIIntercept.ApplyTranslation(btnCancel.Text);
            lblColumn.Text = string.Format(GUIIntercept.ApplyTranslation(combineWithOr ? "Show rows where {0} meets any condition, in days from today:" : "Show rows where {0} meets both conditions, in days from today:"), column.Header.Caption);

            // With more than two conditions, only the first two are shown and returned.
            if (conditions == null || conditions.Count < 2)
            {
                // Default range: from 7 days before today (-7) through today (0).
                conditions = new List<FilterCondition>
                {
                    new FilterCondition(FilterComparisionOperator.GreaterThanOrEqualTo, -7),
                    new FilterCondition(FilterComparisionOperator.LessThanOrEqualTo, 0)
                };
            }
            for (int i = 0; i < 2; i++)
            {
                // The combo box position is found from the operator's place in mOperators.
                mOperatorBoxes[i].SelectedIndex = Array.IndexOf(mOperators, conditions[i].ComparisionOperator);
                // The compare value must lie within the editor's range of -36500 to 36500 days, or
                // setting Value throws ArgumentOutOfRangeException.
                mDayEditors[i].Value = Convert.ToDecimal(conditions[i].CompareValue);
            }
        }

        public IEnumerable<FilterCondition> FilterConditions
        {
            get
            {
                // For example, GreaterThanOrEqualTo with -7 and LessThanOrEqualTo with 0 come back
                // as two fresh conditions; the day values are cast to int.
                return Enumerable.Range(0, 2).Select(i => new FilterCondition(mOperators[mOperatorBoxes[i].SelectedIndex], (int)mDayEditors[i].Value)).ToList();
            }
        }

        private void InitializeComponent()
        {
            this.lblColumn = new Label();
            this.btnOK = new Button();
            this.btnCancel = new Button();
            this.SuspendLayout();
            this.lblColumn.Location = new System.Drawing.Point(10, 10);
            this.lblColumn.Size = new System.Drawing.Size(300, 32);
            this.lblColumn.Name = "lblColumn";
            this.Controls.Add(this.lblColumn);
            for (int i = 0; i < 2; i++)
            {
                this.mOperatorBoxes[i] = new ComboBox
                {
                    DropDownStyle = ComboBoxStyle.DropDownList,
                    Location = new System.Drawing.Point(10, 50 + 30 * i),
                    Width = 170
                };
                this.mOperatorBoxes[i].Items.AddRange(mOperators.Select(o => (object)o.ToString()).ToArray());
                this.mDayEditors[i] = new NumericUpDown
                {
                    Minimum = -36500,
                    Maximum = 36500,
                    Location = new System.Drawing.Point(190, 50 + 30 * i),
                    Width = 80
                };
                this.Controls.Add(this.mOperatorBoxes[i]);
                this.Controls.Add(this.mDayEditors[i]);
            }
            this.btnOK.DialogResult = DialogResult.OK;
            this.btnOK.Location = new System.Drawing.Point(154, 120);
            this.btnOK.Name = "btnOK";
            this.btnOK.Text = "OK";
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(235, 120);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Text = "Cancel";
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(320, 155);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CustomDateFilterForm";
            this.ShowInTaskbar = false;
            this.Text = "Custom Date Filter";
            this.ResumeLayout(false);
        }
    }
}
