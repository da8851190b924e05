/*
 * Puts a given MultiSelectControl into a sizable tool window with OK and Cancel buttons. The
 * buttons set DialogResult, and Enter and Escape trigger them. The caller keeps its reference to
 * the control and reads the selection from it after ShowDialog returns OK.
 */
using System.Windows.Forms;
using Velneto.RISr2.r2Common.ControlIntercept;

namespace Velneto.RISr2.r2Common.Controls
{
    /// <summary>
    /// Dialog that hosts a MultiSelectControl; OK accepts its selection.
    /// </summary>
    public class MultiSelectForm : Form
    {
        private Button btnOK;
        private Button btnCancel;
        private FlowLayoutPanel pnlButtons;

        public MultiSelectForm(MultiSelectControl multiSelectControl)
        {
            InitializeComponent();
            multiSelectControl.Dock = DockStyle.Fill;
            this.Controls.Add(multiSelectControl);
            // Docking runs from back to front, so the fill control is moved to the front. It then
            // takes only the space that the bottom button panel leaves, instead of lying under it.
            multiSelectControl.BringToFront();
            btnOK.Text = GUIIntercept.ApplyTranslation(btnOK.Text);
            btnCancel.Text = GUIIntercept.ApplyTranslation(btnCancel.Text);
        }

        private void InitializeComponent()
        {
            this.btnOK = new Button();
            this.btnCancel = new Button();
            this.pnlButtons = new FlowLayoutPanel();
            this.pnlButtons.SuspendLayout();
            this.SuspendLayout();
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
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(320, 380);
            this.Controls.Add(this.pnlButtons);
            this.FormBorderStyle = FormBorderStyle.SizableToolWindow;
            this.Name = "MultiSelectForm";
            this.ShowInTaskbar = false;
            this.pnlButtons.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
