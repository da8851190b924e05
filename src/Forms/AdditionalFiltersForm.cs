/*
 * Offers each extended filter name from WidgetExtendedFilterFactory as a checkbox, checked when
 * the caller's list holds that name. OK and Cancel close the dialog through their DialogResult
 * settings. Afterwards the caller reads CheckedExtendedFilters and UncheckedExtendedFilters, which
 * split the listed names between them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Velneto.RISr2.r2Common.ControlIntercept;
using Velneto.RISr2.r2Dashboard.Factory;

namespace Velneto.RISr2.r2Dashboard.Forms
{
    /// <summary>
    /// Lists the extended filters that WidgetExtendedFilterFactory offers, checked where the widget
    /// already shows them.
    /// </summary>
    public class AdditionalFiltersForm : Form
    {
        private CheckedListBox clbExtendedFilters;
        private Button btnOK;
        private Button btnCancel;
        private FlowLayoutPanel pnlButtons;

        public AdditionalFiltersForm(List<string> currentExtendedFilters)
        {
            InitializeComponent();
            btnOK.Text = GUIIntercept.ApplyTranslation(btnOK.Text);
            btnCancel.Text = GUIIntercept.ApplyTranslation(btnCancel.Text);
            Text = GUIIntercept.ApplyTranslation(Text);

            foreach (string filterName in WidgetExtendedFilterFactory.getExtendedWidgetFilters())
            {
                // The match ignores case, so a current entry "abc" checks the offered name "ABC".
                // A current name the factory does not offer adds no item.
                clbExtendedFilters.Items.Add(filterName, currentExtendedFilters.Contains(filterName, StringComparer.InvariantCultureIgnoreCase));
            }
        }

        public IEnumerable<string> CheckedExtendedFilters
        {
            get { return clbExtendedFilters.CheckedItems.Cast<string>().ToList(); }
        }

        public IEnumerable<string> UncheckedExtendedFilters
        {
            // Except uses default, case-sensitive string equality and returns distinct names, so a
            // name listed twice appears here at most once.
            get { return clbExtendedFilters.Items.Cast<string>().Except(CheckedExtendedFilters).ToList(); }
        }

        private void InitializeComponent()
        {
            this.clbExtendedFilters = new CheckedListBox();
            this.btnOK = new Button();
            this.btnCancel = new Button();
            this.pnlButtons = new FlowLayoutPanel();
            this.pnlButtons.SuspendLayout();
            this.SuspendLayout();
            // 
            // clbExtendedFilters
            // 
            this.clbExtendedFilters.CheckOnClick = true;
            this.clbExtendedFilters.Dock = DockStyle.Fill;
            this.clbExtendedFilters.IntegralHeight = false;
            this.clbExtendedFilters.Name = "clbExtendedFilters";
            // 
            // buttons
            // 
            this.btnOK.DialogResult = DialogResult.OK;
            this.btnOK.Name = "btnOK";
            this.btnOK.Text = "OK";
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Text = "Cancel";
            this.pnlButtons.Controls.Add(this.btnCancel);
            this.pnlButtons.Controls.Add(this.btnOK);
            this.pnlButtons.Dock = DockStyle.Bottom;
            this.pnlButtons.FlowDirection = FlowDirection.RightToLeft;
            this.pnlButtons.Height = 35;
            // 
            // AdditionalFiltersForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(300, 320);
            this.Controls.Add(this.clbExtendedFilters);
            this.Controls.Add(this.pnlButtons);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AdditionalFiltersForm";
            this.ShowInTaskbar = false;
            this.Text = "Additional Filters";
            this.pnlButtons.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
