namespace Velneto.RISr2.r2Dashboard.Forms
{
    partial class WidgetAppearanceSettingsForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance2 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance3 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance4 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance5 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance6 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance7 = new Infragistics.Win.Appearance();
            this.ultraFormManager1 = new Infragistics.Win.UltraWinForm.UltraFormManager(this.components);
            this._WidgetAppearanceSettingsForm_UltraFormManager_Dock_Area_Left = new Infragistics.Win.UltraWinForm.UltraFormDockArea();
            this._WidgetAppearanceSettingsForm_UltraFormManager_Dock_Area_Right = new Infragistics.Win.UltraWinForm.UltraFormDockArea();
            this._WidgetAppearanceSettingsForm_UltraFormManager_Dock_Area_Top = new Infragistics.Win.UltraWinForm.UltraFormDockArea();
            this._WidgetAppearanceSettingsForm_UltraFormManager_Dock_Area_Bottom = new Infragistics.Win.UltraWinForm.UltraFormDockArea();
            this.pnlProperties = new Infragistics.Win.Misc.UltraPanel();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.upBottomButtons = new Infragistics.Win.Misc.UltraPanel();
            this.ultraButton1 = new Infragistics.Win.Misc.UltraButton();
            this.ubOK = new Infragistics.Win.Misc.UltraButton();
            this.ubCancel = new Infragistics.Win.Misc.UltraButton();
            ((System.ComponentModel.ISupportInitialize)(this.ultraFormManager1)).BeginInit();
            this.pnlProperties.ClientArea.SuspendLayout();
            this.pnlProperties.SuspendLayout();
            this.upBottomButtons.ClientArea.SuspendLayout();
            this.upBottomButtons.SuspendLayout();
            this.SuspendLayout();
            // 
            // ultraFormManager1
            // 
            this.ultraFormManager1.Form = this;
            appearance1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(13)))), ((int)(((byte)(88)))), ((int)(((byte)(119)))));
            appearance1.BackColor2 = System.Drawing.Color.FromArgb(((int)(((byte)(13)))), ((int)(((byte)(88)))), ((int)(((byte)(119)))));
            appearance1.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.ultraFormManager1.FormStyleSettings.CaptionAreaActiveAppearance = appearance1;
            appearance2.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(13)))), ((int)(((byte)(88)))), ((int)(((byte)(119)))));
            appearance2.BackColor2 = System.Drawing.Color.FromArgb(((int)(((byte)(13)))), ((int)(((byte)(88)))), ((int)(((byte)(119)))));
            appearance2.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.ultraFormManager1.FormStyleSettings.CaptionAreaAppearance = appearance2;
            this.ultraFormManager1.FormStyleSettings.Style = Infragistics.Win.UltraWinForm.UltraFormStyle.Flat;
            this.ultraFormManager1.StyleSetName = "DashboardForm";
            this.ultraFormManager1.UseOsThemes = Infragistics.Win.DefaultableBoolean.False;
            // 
            // _WidgetAppearanceSettingsForm_UltraFormManager_Dock_Area_Left
            // 
            this._WidgetAppearanceSettingsForm_UltraFormManager_Dock_Area_Left.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this._WidgetAppearanceSettingsForm_UltraFormManager_Dock_Area_Left.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(13)))), ((int)(((byte)(88)))), ((int)(((byte)(119)))));
            this._WidgetAppearanceSettingsForm_UltraFormManager_Dock_Area_Left.DockedPosition = Infragistics.Win.UltraWinForm.DockedPosition.Left;
            this._WidgetAppearanceSettingsForm_UltraFormManager_Dock_Area_Left.ForeColor = System.Drawing.SystemColors.ControlText;
            this._WidgetAppearanceSettingsForm_UltraFormManager_Dock_Area_Left.FormManager = this.ultraFormManager1;
            this._WidgetAppearanceSettingsForm_UltraFormManager_Dock_Area_Left.InitialResizeAreaExtent = 1;
            this._WidgetAppearanceSettingsForm_UltraFormManager_Dock_Area_Left.Location = new System.Drawing.Point(0, 30);
            this._WidgetAppearanceSettingsForm_UltraFormManager_Dock_Area_Left.Name = "_WidgetAppearanceSettingsForm_UltraFormManager_Dock_Area_Left";
            this._WidgetAppearanceSettingsForm_UltraFormManager_Dock_Area_Left.Size = new System.Drawing.Size(1, 572);
            this._WidgetAppearanceSettingsForm_UltraFormManager_Dock_Area_Left.StyleSetName = "DashboardForm";
            // 
            // _WidgetAppearanceSettingsForm_UltraFormManager_Dock_Area_Right
            // 
            this._WidgetAppearanceSettingsForm_UltraFormManager_Dock_Area_Right.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this._WidgetAppearanceSettingsForm_UltraFormManager_Dock_Area_Right.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(13)))), ((int)(((byte)(88)))), ((int)(((byte)(119)))));
            this._WidgetAppearanceSettingsForm_UltraFormManager_Dock_Area_Right.DockedPosition = Infragistics.Win.UltraWinForm.DockedPosition.Right;
            this._WidgetAppearanceSettingsForm_UltraFormManager_Dock_Area_Right.ForeColor = System.Drawing.SystemColors.ControlText;
            this._WidgetAppearanceSettingsForm_UltraFormManager_Dock_Area_Right.FormManager = this.ultraFormManager1;
            this._WidgetAppearanceSettingsForm_UltraFormManager_Dock_Area_Right.InitialResizeAreaExtent = 1;
            this._WidgetAppearanceSettingsForm_UltraFormManager_Dock_Area_Right.Location = new System.Drawing.Point(281, 30);
            this._WidgetAppearanceSettingsForm_UltraFormManager_Dock_Area_Right.Name = "_WidgetAppearanceSettingsForm_UltraFormManager_Dock_Area_Right";
            this._WidgetAppearanceSettingsForm_UltraFormManager_Dock_Area_Right.Size = new System.Drawing.Size(1, 572);
            this._WidgetAppearanceSettingsForm_UltraFormManager_Dock_Area_Right.StyleSetName = "DashboardForm";
            // 
            // _WidgetAppearanceSettingsForm_UltraFormManager_Dock_Area_Top
            // 
            this._WidgetAppearanceSettingsForm_UltraFormManager_Dock_Area_Top.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this._WidgetAppearanceSettingsForm_UltraFormManager_Dock_Area_Top.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(13)))), ((int)(((byte)(88)))), ((int)(((byte)(119)))));
            this._WidgetAppearanceSettingsForm_UltraFormManager_Dock_Area_Top.DockedPosition = Infragistics.Win.UltraWinForm.DockedPosition.Top;
            this._WidgetAppearanceSettingsForm_UltraFormManager_Dock_Area_Top.ForeColor = System.Drawing.SystemColors.ControlText;
            this._WidgetAppearanceSettingsForm_UltraFormManager_Dock_Area_Top.FormManager = this.ultraFormManager1;
            this._WidgetAppearanceSettingsForm_UltraFormManager_Dock_Area_Top.Location = new System.Drawing.Point(0, 0);
            this._WidgetAppearanceSettingsForm_UltraFormManager_Dock_Area_Top.Name = "_WidgetAppearanceSettingsForm_UltraFormManager_Dock_Area_Top";
            this._WidgetAppearanceSettingsForm_UltraFormManager_Dock_Area_Top.Size = new System.Drawing.Size(282, 30);
            this._WidgetAppearanceSettingsForm_UltraFormManager_Dock_Area_Top.StyleSetName = "DashboardForm";
            // 
            // _WidgetAppearanceSettingsForm_UltraFormManager_Dock_Area_Bottom
            // 
            this._WidgetAppearanceSettingsForm_UltraFormManager_Dock_Area_Bottom.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this._WidgetAppearanceSettingsForm_UltraFormManager_Dock_Area_Bottom.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(13)))), ((int)(((byte)(88)))), ((int)(((byte)(119)))));
            this._WidgetAppearanceSettingsForm_UltraFormManager_Dock_Area_Bottom.DockedPosition = Infragistics.Win.UltraWinForm.DockedPosition.Bottom;
            this._WidgetAppearanceSettingsForm_UltraFormManager_Dock_Area_Bottom.ForeColor = System.Drawing.SystemColors.ControlText;
            this._WidgetAppearanceSettingsForm_UltraFormManager_Dock_Area_Bottom.FormManager = this.ultraFormManager1;
            this._WidgetAppearanceSettingsForm_UltraFormManager_Dock_Area_Bottom.InitialResizeAreaExtent = 1;
            this._WidgetAppearanceSettingsForm_UltraFormManager_Dock_Area_Bottom.Location = new System.Drawing.Point(0, 602);
            this._WidgetAppearanceSettingsForm_UltraFormManager_Dock_Area_Bottom.Name = "_WidgetAppearanceSettingsForm_UltraFormManager_Dock_Area_Bottom";
            this._WidgetAppearanceSettingsForm_UltraFormManager_Dock_Area_Bottom.Size = new System.Drawing.Size(282, 1);
            this._WidgetAppearanceSettingsForm_UltraFormManager_Dock_Area_Bottom.StyleSetName = "DashboardForm";
            // 
            // pnlProperties
            // 
            appearance3.BackColor = System.Drawing.Color.White;
            this.pnlProperties.Appearance = appearance3;
            this.pnlProperties.AutoScroll = true;
            // 
            // pnlProperties.ClientArea
            // 
            this.pnlProperties.ClientArea.Controls.Add(this.flowLayoutPanel1);
            this.pnlProperties.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlProperties.Location = new System.Drawing.Point(1, 30);
            this.pnlProperties.Name = "pnlProperties";
            this.pnlProperties.Size = new System.Drawing.Size(280, 538);
            this.pnlProperties.StyleSetName = "DashboardForm";
            this.pnlProperties.TabIndex = 1;
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.AutoScroll = true;
            this.flowLayoutPanel1.BackColor = System.Drawing.Color.Transparent;
            this.flowLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.flowLayoutPanel1.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.flowLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new System.Drawing.Size(280, 538);
            this.flowLayoutPanel1.TabIndex = 0;
            this.flowLayoutPanel1.WrapContents = false;
            this.flowLayoutPanel1.ControlAdded += new System.Windows.Forms.ControlEventHandler(this.flowLayoutPanel1_ControlAdded);
            // 
            // upBottomButtons
            // 
            appearance4.BackColor = System.Drawing.Color.White;
            this.upBottomButtons.Appearance = appearance4;
            this.upBottomButtons.BorderStyle = Infragistics.Win.UIElementBorderStyle.Solid;
            // 
            // upBottomButtons.ClientArea
            // 
            this.upBottomButtons.ClientArea.Controls.Add(this.ultraButton1);
            this.upBottomButtons.ClientArea.Controls.Add(this.ubOK);
            this.upBottomButtons.ClientArea.Controls.Add(this.ubCancel);
            this.upBottomButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.upBottomButtons.Location = new System.Drawing.Point(1, 568);
            this.upBottomButtons.Name = "upBottomButtons";
            this.upBottomButtons.Size = new System.Drawing.Size(280, 34);
            this.upBottomButtons.StyleSetName = "DashboardForm";
            this.upBottomButtons.TabIndex = 0;
            // 
            // ultraButton1
            // 
            this.ultraButton1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            appearance5.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(13)))), ((int)(((byte)(88)))), ((int)(((byte)(119)))));
            appearance5.ForeColor = System.Drawing.Color.White;
            this.ultraButton1.Appearance = appearance5;
            this.ultraButton1.Location = new System.Drawing.Point(164, 5);
            this.ultraButton1.Name = "ultraButton1";
            this.ultraButton1.ShowFocusRect = false;
            this.ultraButton1.ShowOutline = false;
            this.ultraButton1.Size = new System.Drawing.Size(112, 23);
            this.ultraButton1.StyleSetName = "DashboardForm";
            this.ultraButton1.TabIndex = 2;
            this.ultraButton1.Text = "Reset to Default";
            this.ultraButton1.UseFlatMode = Infragistics.Win.DefaultableBoolean.True;
            this.ultraButton1.UseOsThemes = Infragistics.Win.DefaultableBoolean.False;
            this.ultraButton1.Click += new System.EventHandler(this.ultraButton1_Click);
            // 
            // ubOK
            // 
            this.ubOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            appearance6.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(13)))), ((int)(((byte)(88)))), ((int)(((byte)(119)))));
            appearance6.ForeColor = System.Drawing.Color.White;
            this.ubOK.Appearance = appearance6;
            this.ubOK.Location = new System.Drawing.Point(2, 5);
            this.ubOK.Name = "ubOK";
            this.ubOK.ShowFocusRect = false;
            this.ubOK.ShowOutline = false;
            this.ubOK.Size = new System.Drawing.Size(75, 23);
            this.ubOK.StyleSetName = "DashboardForm";
            this.ubOK.TabIndex = 1;
            this.ubOK.Text = "OK";
            this.ubOK.UseFlatMode = Infragistics.Win.DefaultableBoolean.True;
            this.ubOK.UseOsThemes = Infragistics.Win.DefaultableBoolean.False;
            this.ubOK.Click += new System.EventHandler(this.ubOK_Click);
            // 
            // ubCancel
            // 
            this.ubCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            appearance7.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(13)))), ((int)(((byte)(88)))), ((int)(((byte)(119)))));
            appearance7.ForeColor = System.Drawing.Color.White;
            this.ubCancel.Appearance = appearance7;
            this.ubCancel.Location = new System.Drawing.Point(83, 5);
            this.ubCancel.Name = "ubCancel";
            this.ubCancel.ShowFocusRect = false;
            this.ubCancel.ShowOutline = false;
            this.ubCancel.Size = new System.Drawing.Size(75, 23);
            this.ubCancel.StyleSetName = "DashboardForm";
            this.ubCancel.TabIndex = 0;
            this.ubCancel.Text = "Cancel";
            this.ubCancel.UseFlatMode = Infragistics.Win.DefaultableBoolean.True;
            this.ubCancel.UseOsThemes = Infragistics.Win.DefaultableBoolean.False;
            this.ubCancel.Click += new System.EventHandler(this.ubCancel_Click);
            // 
            // WidgetAppearanceSettingsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(282, 603);
            this.ControlBox = false;
            this.Controls.Add(this.pnlProperties);
            this.Controls.Add(this.upBottomButtons);
            this.Controls.Add(this._WidgetAppearanceSettingsForm_UltraFormManager_Dock_Area_Left);
            this.Controls.Add(this._WidgetAppearanceSettingsForm_UltraFormManager_Dock_Area_Right);
            this.Controls.Add(this._WidgetAppearanceSettingsForm_UltraFormManager_Dock_Area_Top);
            this.Controls.Add(this._WidgetAppearanceSettingsForm_UltraFormManager_Dock_Area_Bottom);
            this.Name = "WidgetAppearanceSettingsForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Appearance Customization";
            this.Load += new System.EventHandler(this.WidgetAppearanceSettingsForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.ultraFormManager1)).EndInit();
            this.pnlProperties.ClientArea.ResumeLayout(false);
            this.pnlProperties.ResumeLayout(false);
            this.upBottomButtons.ClientArea.ResumeLayout(false);
            this.upBottomButtons.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        
        #endregion
    }
}
