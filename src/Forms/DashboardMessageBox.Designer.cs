namespace Velneto.RISr2.r2Dashboard.Forms
{
    partial class DashboardMessageBox
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance2 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance3 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance4 = new Infragistics.Win.Appearance();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DashboardMessageBox));
            this.ultraFormManager1 = new Infragistics.Win.UltraWinForm.UltraFormManager(this.components);
            this.DashboardMessageBox_Fill_Panel = new Infragistics.Win.Misc.UltraPanel();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.ubOK = new Infragistics.Win.Misc.UltraButton();
            this.lblMessageBody = new Infragistics.Win.Misc.UltraLabel();
            this.pcbAdditionalInfo = new Infragistics.Win.UltraWinEditors.UltraPictureBox();
            this._DashboardMessageBox_UltraFormManager_Dock_Area_Left = new Infragistics.Win.UltraWinForm.UltraFormDockArea();
            this._DashboardMessageBox_UltraFormManager_Dock_Area_Right = new Infragistics.Win.UltraWinForm.UltraFormDockArea();
            this._DashboardMessageBox_UltraFormManager_Dock_Area_Top = new Infragistics.Win.UltraWinForm.UltraFormDockArea();
            this._DashboardMessageBox_UltraFormManager_Dock_Area_Bottom = new Infragistics.Win.UltraWinForm.UltraFormDockArea();
            this.ultraPeekPopup1 = new Infragistics.Win.Misc.UltraPeekPopup(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.ultraFormManager1)).BeginInit();
            this.DashboardMessageBox_Fill_Panel.ClientArea.SuspendLayout();
            this.DashboardMessageBox_Fill_Panel.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ultraPeekPopup1)).BeginInit();
            this.SuspendLayout();
            // 
            // ultraFormManager1
            // 
            this.ultraFormManager1.Form = this;
            appearance1.BackColor = System.Drawing.Color.FromArgb(13, 88, 119);
            appearance1.BackColor2 = System.Drawing.Color.FromArgb(13, 88, 119);
            appearance1.FontData.SizeInPoints = 12F;
            appearance1.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.ultraFormManager1.FormStyleSettings.CaptionAreaActiveAppearance = appearance1;
            appearance2.BackColor = System.Drawing.Color.FromArgb(13, 88, 119);
            appearance2.BackColor2 = System.Drawing.Color.FromArgb(13, 88, 119);
            appearance2.FontData.SizeInPoints = 12F;
            appearance2.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.ultraFormManager1.FormStyleSettings.CaptionAreaAppearance = appearance2;
            this.ultraFormManager1.FormStyleSettings.Style = Infragistics.Win.UltraWinForm.UltraFormStyle.Office2016;
            this.ultraFormManager1.StyleSetName = "DashboardForm";
            // 
            // DashboardMessageBox_Fill_Panel
            // 
            appearance3.BackColor = System.Drawing.Color.White;
            this.DashboardMessageBox_Fill_Panel.Appearance = appearance3;
            // 
            // DashboardMessageBox_Fill_Panel.ClientArea
            // 
            this.DashboardMessageBox_Fill_Panel.ClientArea.Controls.Add(this.tableLayoutPanel1);
            this.DashboardMessageBox_Fill_Panel.Cursor = System.Windows.Forms.Cursors.Default;
            this.DashboardMessageBox_Fill_Panel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.DashboardMessageBox_Fill_Panel.Location = new System.Drawing.Point(1, 30);
            this.DashboardMessageBox_Fill_Panel.Name = "DashboardMessageBox_Fill_Panel";
            this.DashboardMessageBox_Fill_Panel.Size = new System.Drawing.Size(515, 170);
            this.DashboardMessageBox_Fill_Panel.StyleSetName = "DashboardForm";
            this.DashboardMessageBox_Fill_Panel.TabIndex = 0;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.BackColor = System.Drawing.Color.Transparent;
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.ubOK, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.lblMessageBody, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.pcbAdditionalInfo, 0, 0);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 3;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 25F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 75.5814F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 24.4186F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(515, 170);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // ubOK
            // 
            this.ubOK.Anchor = System.Windows.Forms.AnchorStyles.None;
            appearance4.BackColor = System.Drawing.Color.FromArgb(13, 88, 119);
            appearance4.ForeColor = System.Drawing.Color.White;
            this.ubOK.Appearance = appearance4;
            this.ubOK.Location = new System.Drawing.Point(220, 140);
            this.ubOK.Name = "ubOK";
            this.ubOK.ShowFocusRect = false;
            this.ubOK.ShowOutline = false;
            this.ubOK.Size = new System.Drawing.Size(75, 23);
            this.ubOK.StyleSetName = "DashboardForm";
            this.ubOK.TabIndex = 2;
            this.ubOK.Text = "OK";
            this.ubOK.UseFlatMode = Infragistics.Win.DefaultableBoolean.True;
            this.ubOK.UseOsThemes = Infragistics.Win.DefaultableBoolean.False;
            this.ubOK.Click += new System.EventHandler(this.ubOK_Click);
            // 
            // lblMessageBody
            // 
            this.lblMessageBody.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.lblMessageBody.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(177)));
            this.lblMessageBody.Location = new System.Drawing.Point(55, 48);
            this.lblMessageBody.Name = "lblMessageBody";
            this.lblMessageBody.Size = new System.Drawing.Size(405, 62);
            this.lblMessageBody.StyleSetName = "DashboardForm";
            this.lblMessageBody.TabIndex = 0;
            this.lblMessageBody.Text = "ultraLabel1";
            // 
            // pcbAdditionalInfo
            // 
            this.pcbAdditionalInfo.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.pcbAdditionalInfo.BorderShadowColor = System.Drawing.Color.Empty;
            this.pcbAdditionalInfo.BorderStyle = Infragistics.Win.UIElementBorderStyle.None;
            this.pcbAdditionalInfo.Image = resources.GetObject("pcbAdditionalInfo.Image");
            this.pcbAdditionalInfo.Location = new System.Drawing.Point(493, 6);
            this.pcbAdditionalInfo.Margin = new System.Windows.Forms.Padding(3, 3, 6, 3);
            this.pcbAdditionalInfo.Name = "pcbAdditionalInfo";
            this.pcbAdditionalInfo.Size = new System.Drawing.Size(16, 16);
            this.pcbAdditionalInfo.TabIndex = 3;
            this.pcbAdditionalInfo.Visible = false;
            // 
            // _DashboardMessageBox_UltraFormManager_Dock_Area_Left
            // 
            this._DashboardMessageBox_UltraFormManager_Dock_Area_Left.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this._DashboardMessageBox_UltraFormManager_Dock_Area_Left.BackColor = System.Drawing.Color.FromArgb(13, 88, 119);
            this._DashboardMessageBox_UltraFormManager_Dock_Area_Left.DockedPosition = Infragistics.Win.UltraWinForm.DockedPosition.Left;
            this._DashboardMessageBox_UltraFormManager_Dock_Area_Left.ForeColor = System.Drawing.SystemColors.ControlText;
            this._DashboardMessageBox_UltraFormManager_Dock_Area_Left.FormManager = this.ultraFormManager1;
            this._DashboardMessageBox_UltraFormManager_Dock_Area_Left.InitialResizeAreaExtent = 1;
            this._DashboardMessageBox_UltraFormManager_Dock_Area_Left.Location = new System.Drawing.Point(0, 30);
            this._DashboardMessageBox_UltraFormManager_Dock_Area_Left.Name = "_DashboardMessageBox_UltraFormManager_Dock_Area_Left";
            this._DashboardMessageBox_UltraFormManager_Dock_Area_Left.Size = new System.Drawing.Size(1, 170);
            this._DashboardMessageBox_UltraFormManager_Dock_Area_Left.StyleSetName = "DashboardForm";
            // 
            // _DashboardMessageBox_UltraFormManager_Dock_Area_Right
            // 
            this._DashboardMessageBox_UltraFormManager_Dock_Area_Right.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this._DashboardMessageBox_UltraFormManager_Dock_Area_Right.BackColor = System.Drawing.Color.FromArgb(13, 88, 119);
            this._DashboardMessageBox_UltraFormManager_Dock_Area_Right.DockedPosition = Infragistics.Win.UltraWinForm.DockedPosition.Right;
            this._DashboardMessageBox_UltraFormManager_Dock_Area_Right.ForeColor = System.Drawing.SystemColors.ControlText;
            this._DashboardMessageBox_UltraFormManager_Dock_Area_Right.FormManager = this.ultraFormManager1;
            this._DashboardMessageBox_UltraFormManager_Dock_Area_Right.InitialResizeAreaExtent = 1;
            this._DashboardMessageBox_UltraFormManager_Dock_Area_Right.Location = new System.Drawing.Point(516, 30);
            this._DashboardMessageBox_UltraFormManager_Dock_Area_Right.Name = "_DashboardMessageBox_UltraFormManager_Dock_Area_Right";
            this._DashboardMessageBox_UltraFormManager_Dock_Area_Right.Size = new System.Drawing.Size(1, 170);
            this._DashboardMessageBox_UltraFormManager_Dock_Area_Right.StyleSetName = "DashboardForm";
            // 
            // _DashboardMessageBox_UltraFormManager_Dock_Area_Top
            // 
            this._DashboardMessageBox_UltraFormManager_Dock_Area_Top.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this._DashboardMessageBox_UltraFormManager_Dock_Area_Top.BackColor = System.Drawing.Color.FromArgb(13, 88, 119);
            this._DashboardMessageBox_UltraFormManager_Dock_Area_Top.DockedPosition = Infragistics.Win.UltraWinForm.DockedPosition.Top;
            this._DashboardMessageBox_UltraFormManager_Dock_Area_Top.ForeColor = System.Drawing.SystemColors.ControlText;
            this._DashboardMessageBox_UltraFormManager_Dock_Area_Top.FormManager = this.ultraFormManager1;
            this._DashboardMessageBox_UltraFormManager_Dock_Area_Top.Location = new System.Drawing.Point(0, 0);
            this._DashboardMessageBox_UltraFormManager_Dock_Area_Top.Name = "_DashboardMessageBox_UltraFormManager_Dock_Area_Top";
            this._DashboardMessageBox_UltraFormManager_Dock_Area_Top.Size = new System.Drawing.Size(517, 30);
            this._DashboardMessageBox_UltraFormManager_Dock_Area_Top.StyleSetName = "DashboardForm";
            // 
            // _DashboardMessageBox_UltraFormManager_Dock_Area_Bottom
            // 
            this._DashboardMessageBox_UltraFormManager_Dock_Area_Bottom.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this._DashboardMessageBox_UltraFormManager_Dock_Area_Bottom.BackColor = System.Drawing.Color.FromArgb(13, 88, 119);
            this._DashboardMessageBox_UltraFormManager_Dock_Area_Bottom.DockedPosition = Infragistics.Win.UltraWinForm.DockedPosition.Bottom;
            this._DashboardMessageBox_UltraFormManager_Dock_Area_Bottom.ForeColor = System.Drawing.SystemColors.ControlText;
            this._DashboardMessageBox_UltraFormManager_Dock_Area_Bottom.FormManager = this.ultraFormManager1;
            this._DashboardMessageBox_UltraFormManager_Dock_Area_Bottom.InitialResizeAreaExtent = 1;
            this._DashboardMessageBox_UltraFormManager_Dock_Area_Bottom.Location = new System.Drawing.Point(0, 200);
            this._DashboardMessageBox_UltraFormManager_Dock_Area_Bottom.Name = "_DashboardMessageBox_UltraFormManager_Dock_Area_Bottom";
            this._DashboardMessageBox_UltraFormManager_Dock_Area_Bottom.Size = new System.Drawing.Size(517, 1);
            this._DashboardMessageBox_UltraFormManager_Dock_Area_Bottom.StyleSetName = "DashboardForm";
            // 
            // ultraPeekPopup1
            // 
            this.ultraPeekPopup1.Caption = null;
            // 
            // DashboardMessageBox
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(517, 201);
            this.ControlBox = false;
            this.Controls.Add(this.DashboardMessageBox_Fill_Panel);
            this.Controls.Add(this._DashboardMessageBox_UltraFormManager_Dock_Area_Left);
            this.Controls.Add(this._DashboardMessageBox_UltraFormManager_Dock_Area_Right);
            this.Controls.Add(this._DashboardMessageBox_UltraFormManager_Dock_Area_Top);
            this.Controls.Add(this._DashboardMessageBox_UltraFormManager_Dock_Area_Bottom);
            this.DoubleBuffered = true;
            this.Name = "DashboardMessageBox";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Caption";
            ((System.ComponentModel.ISupportInitialize)(this.ultraFormManager1)).EndInit();
            this.DashboardMessageBox_Fill_Panel.ClientArea.ResumeLayout(false);
            this.DashboardMessageBox_Fill_Panel.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ultraPeekPopup1)).EndInit();
            this.ResumeLayout(false);
        }

        private Infragistics.Win.UltraWinForm.UltraFormManager ultraFormManager1;
        private Infragistics.Win.Misc.UltraPanel DashboardMessageBox_Fill_Panel;
        private Infragistics.Win.UltraWinForm.UltraFormDockArea _DashboardMessageBox_UltraFormManager_Dock_Area_Left;
        private Infragistics.Win.UltraWinForm.UltraFormDockArea _DashboardMessageBox_UltraFormManager_Dock_Area_Right;
        private Infragistics.Win.UltraWinForm.UltraFormDockArea _DashboardMessageBox_UltraFormManager_Dock_Area_Top;
        private Infragistics.Win.UltraWinForm.UltraFormDockArea _DashboardMessageBox_UltraFormManager_Dock_Area_Bottom;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private Infragistics.Win.Misc.UltraLabel lblMessageBody;
        private Infragistics.Win.Misc.UltraButton ubOK;
        private Infragistics.Win.UltraWinEditors.UltraPictureBox pcbAdditionalInfo;
        private Infragistics.Win.Misc.UltraPeekPopup ultraPeekPopup1;
    }
}
