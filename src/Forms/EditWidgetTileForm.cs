/*
 * Hosts a WidgetSettingsControl filled from the given widget, and passes the name, filter-lock and
 * auto-refresh properties straight through to it. Cancel closes through its DialogResult. OK has
 * no DialogResult and runs btnOK_Click instead, which closes only when SaveValues reports success,
 * so a failed save leaves the dialog open for correction.
 */
using System;
using System.Windows.Forms;
using Velneto.RISr2.r2Common.ControlIntercept;
using Velneto.RISr2.r2Dashboard.Controls;

namespace Velneto.RISr2.r2Dashboard.Forms
{
    /// <summary>
    /// Dialog that edits a tile's settings and filters in a WidgetSettingsControl. OK closes it
    /// only once the settings control has saved valid filters into the widget.
    /// </summary>
    public class EditWidgetTileForm : Form
    {
        private WidgetSettingsControl widgetSettingsControl;
        private Button btnOK;
        private Button btnCancel;
        private FlowLayoutPanel pnlButtons;

        public EditWidgetTileForm(IWidget widget)
        {
            InitializeComponent();
            btnOK.Text = GUIIntercept.ApplyTranslation(btnOK.Text);
            btnCancel.Text = GUIIntercept.ApplyTranslation(btnCancel.Text);
            Text = GUIIntercept.ApplyTranslation(Text);
            widgetSettingsControl.InitWithWidgetData(widget);
        }

        public string WidgetName
        {
            get { return widgetSettingsControl.WidgetName; }
            set { widgetSettingsControl.WidgetName = value; }
        }

        public bool IsFilterLocked
        {
            get { return widgetSettingsControl.IsFilterLocked; }
            set { widgetSettingsControl.IsFilterLocked = value; }
        }

        public bool IsAutoRefresh
        {
            get { return widgetSettingsControl.IsAutoRefresh; }
            set { widgetSettingsControl.IsAutoRefresh = value; }
        }

        /// <summary>
        /// Enter also ends up here because btnOK is the AcceptButton. When SaveValues returns
        /// false, nothing is set and the form stays open.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            if (widgetSettingsControl.SaveValues())
            {
                // Setting DialogResult on a modal form already ends ShowDialog, and Close also
                // ends a form shown non-modally.
                DialogResult = DialogResult.OK;
                Close();
            }
        }

        private void InitializeComponent()
        {
            this.widgetSettingsControl = new WidgetSettingsControl();
            this.btnOK = new Button();
            this.btnCancel = new Button();
            this.pnlButtons = new FlowLayoutPanel();
            this.pnlButtons.SuspendLayout();
            this.SuspendLayout();
            // 
            // widgetSettingsControl
            // 
            this.widgetSettingsControl.Dock = DockStyle.Fill;
            this.widgetSettingsControl.Name = "widgetSettingsControl";
            // 
            // btnOK
            // 
            this.btnOK.Name = "btnOK";
            this.btnOK.Text = "OK";
            this.btnOK.Click += new EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Text = "Cancel";
            // 
            // pnlButtons
            // 
            this.pnlButtons.Controls.Add(this.btnCancel);
            this.pnlButtons.Controls.Add(this.btnOK);
            this.pnlButtons.Dock = DockStyle.Bottom;
            this.pnlButtons.FlowDirection = FlowDirection.RightToLeft;
            this.pnlButtons.Height = 35;
            // 
            // EditWidgetTileForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(389, 634);
            this.Controls.Add(this.widgetSettingsControl);
            this.Controls.Add(this.pnlButtons);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "EditWidgetTileForm";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Filters";
            this.pnlButtons.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
