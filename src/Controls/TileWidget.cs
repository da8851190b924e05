/*
 * Hosts one IWidget control inside a dashboard tile and loads its data through a
 * WidgetDataManager. The manager's start and end events switch the tile between a loading overlay,
 * the widget itself, and a no-data or error panel. A timer, with its interval read from
 * configuration in minutes, can reload the data on its own, but only when auto refresh is on, no
 * settings dialog is open and a chart is not zoomed. Each end-of-load path restarts that timer, so
 * the next automatic reload is counted from the last finished load. The filter dialog edits the
 * widget, the caption of the parent UltraTile and the lock and auto-refresh flags.
 */
using Infragistics.Win.Misc;
using Velneto.RISr2.Configuration;
using Velneto.RISr2.Lib;
using Velneto.RISr2.Lib.util;
using Velneto.RISr2.r2Common.ControlIntercept;
using Velneto.RISr2.r2Common.Utils;
using Velneto.RISr2.r2Dashboard.BaseWidgets;
using Velneto.RISr2.r2Dashboard.Forms;
using Velneto.RISr2.r2Dashboard.Properties;
using Velneto.RISr2.r2Dashboard.Utils;
using log4net;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Velneto.RISr2.r2Dashboard.Controls
{
    public class TileWidget : UserControl
    {
        public static readonly ILog Logger = LogWriter.LogManager.GetCachedLogger("r2ui.Dashboard");

        /// <summary>
        /// The getter returns the first child of the widget panel only when it implements IWidget,
        /// and null otherwise. The private setter ignores null and keeps the current widget. Any
        /// other value replaces every existing child and is docked to fill the panel.
        /// </summary>
        public IWidget Widget
        {
            get
            {
                if (upWidgetControlPanel.ClientArea.Controls.Count > 0 && upWidgetControlPanel.ClientArea.Controls[0] is IWidget)
                {
                    return upWidgetControlPanel.ClientArea.Controls[0] as IWidget;
                }

                return null;
            }

            private set
            {
                if (value != null)
                {
                    if (value != null)
                    {
                        upWidgetControlPanel.ClientArea.Controls.Clear();
                        upWidgetControlPanel.ClientArea.Controls.Add(value as Control);
                        (value as Control).Dock = DockStyle.Fill;
                    }
                }
            }
        }

        /// <summary>
        /// Sets the funnel icon only through SetFilterLock and is handed to the filter dialog. It
        /// does not stop refreshes here.
        /// </summary>
        public bool IsFilterLocked { get; set; }

        /// <summary>
        /// Defaults to false, so timer ticks do nothing until this is set directly or through the
        /// filter dialog.
        /// </summary>
        public bool IsAutoRefreshEnabled { get; set; }

        #region Private members

        /// <summary>
        /// Resolves to the Windows Forms timer, so Tick is raised on the UI thread. It is started
        /// only at the end of a load, so nothing refreshes automatically before the first load
        /// completes.
        /// </summary>
        private Timer mRefreshTimer = new Timer { };
        /// <summary>
        /// Set to true while a modal settings dialog is open, so a tick cannot reload the widget
        /// while it is being edited.
        /// </summary>
        private bool mSupressAutoRefresh = false;
        private WidgetDataManager mDataManager;
        private object lockObject = new object();

        /// <summary>
        /// English defaults, which the constructor replaces with their translated text.
        /// </summary>
        private string mNoDataMessage = "No data to present";
        private string mErrorGettingDataMessage = "Error retrieving data";

        #endregion

        public TileWidget(IWidget widget)
        {
            InitializeComponent();
            // Leaves the data manager and the timer unconfigured in the designer, so none of the
            // refresh logic is active there.
            if (DesignTime.Check)
            {
                // call this or crash at design time
                return;
            }

            mDataManager = new WidgetDataManager();
            EventHelper.RegisterEvent(mDataManager, "OnDataRetrievalStarted", new WidgetDataManager.DataRetrievalHandler(this.MDataManager_OnDataRetrievalStarted));
            EventHelper.RegisterEvent(mDataManager, "OnDataRetrievalEnded", new WidgetDataManager.DataRetrievalHandler(this.MDataManager_OnDataRetrievalEnded));
            // The setting is in minutes. For example, a value of 5 gives 300000 ms between ticks.
            mRefreshTimer.Interval = (int)TimeSpan.FromMinutes(GUIConfiguration.getInstance().KpiAutoRefreshInterval).TotalMilliseconds;
            EventHelper.RegisterEvent(mRefreshTimer, "Tick", new EventHandler(MRefreshTimer_Tick));

            mNoDataMessage = GUIIntercept.ApplyTranslation(mNoDataMessage);
            mErrorGettingDataMessage = GUIIntercept.ApplyTranslation(mErrorGettingDataMessage);
            lblLoading.Text = GUIIntercept.ApplyTranslation(lblLoading.Text);

            Widget = widget;
            Dock = DockStyle.Fill;

            
        }

        #region Event Handlers

        private void MRefreshTimer_Tick(object sender, EventArgs e)
        {
            // The tick is marshalled to the UI thread before it checks the flags and reads the
            // hosted control.
            if (InvokeRequired)
            {
                Invoke(new Action(() => this.MRefreshTimer_Tick(sender, e)));
                return;
            }
            if (this.IsAutoRefreshEnabled)
            {
                if (!this.mSupressAutoRefresh && !IsThisChartZoomed())
                {
                    this.RefreshWidget();
                }
            }
        }

        private void MDataManager_OnDataRetrievalStarted(object sender, WidgetEventArgs e)
        {
            ToggleLoading(true);
        }

        private void MDataManager_OnDataRetrievalEnded(object sender, WidgetEventArgs e)
        {
            // Finished, and any state not listed, shows the widget. The no-data and error states
            // swap in the message panel instead.
            if (e.RetrivalState == WidgetDataRetrivalState.Finished)
                ToggleLoading(false);
            else if (e.RetrivalState == WidgetDataRetrivalState.FinishedNoData)
                SetNoData();
            else if (e.RetrivalState == WidgetDataRetrivalState.Error)
                SetError();
            else
                ToggleLoading(false);
        }

        #endregion

        #region Public Methods

        // Allows to call the refresh of a Widget programmetically.
        public void RefreshWidget()
        {
            // Stopping the timer first means no tick can start a second load while this one runs.
            // One of the end handlers starts it again.
            if (Logger.IsDebugEnabled)
            {
                Logger.DebugFormat("Calling refresh on widget: {0}", Widget.WidgetName);
            }

            mRefreshTimer.Stop();
            lock (lockObject)
            {
                mDataManager.LoadWidgetData(Widget);
            }
        }

        /// <summary>
        /// The chart's WindowRect covers its full view at a width and height of 1. A zoom shrinks
        /// either side, for example to a width of 0.5, and this then returns true so that auto
        /// refresh leaves the zoomed view alone.
        /// </summary>
        private bool IsThisChartZoomed()
        {
            bool isZoomed = false;
            if (Widget is DataChartBase)
            {
                DataChartBase databaseWidget = (DataChartBase)Widget;
                Infragistics.Win.DataVisualization.Rectangle windowRectSize = ((DataChartBase)databaseWidget).WindowRect;
                // this means the chart is zoomed
                isZoomed = windowRectSize.Height < 1 || windowRectSize.Width < 1;
                
            }
            return isZoomed;
        }

        // Visual control for loading content process.
        public void ToggleLoading(bool IsLoading)
        {
            // When loading, the overlay covers the whole tile, toolbar included. When done, it
            // re-shows the appearance button hidden by SetNoData and SetError, raises the widget
            // panel above the message panel, stamps the refresh time and restarts the timer.
            if (this.InvokeRequired)
            {
                this.Invoke(new Action(() => this.ToggleLoading(IsLoading)));
                return;
            }
            if (IsLoading)
            {
                LoadingPanel.Visible = true;
                LoadingPanel.BringToFront();
            }
            else
            {
                LoadingPanel.Visible = false;
                LoadingPanel.SendToBack();
                ubAppearanceSettings.Visible = true;
                upWidgetControlPanel.Visible = true;
                upWidgetControlPanel.BringToFront();
                this.UpdateLastRefreshDateTime();
                mRefreshTimer.Stop();
                mRefreshTimer.Start();
            }
        }

        /// <summary>
        /// The message panel and the widget panel fill the same area, so BringToFront decides which
        /// one is shown. The appearance button is hidden because there is nothing to style, and the
        /// refresh time is left unchanged. The timer restarts, so a later tick can try again.
        /// </summary>
        public void SetNoData()
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new Action(() => this.SetNoData()));
                return;
            }

            LoadingPanel.Visible = false;
            LoadingPanel.SendToBack();
            ubAppearanceSettings.Visible = false;
            errorPictureBox.Image = Properties.Resources.NoDataToShow;
            lblError.Text = mNoDataMessage;
            pnlErrorPicture.BringToFront();
            mRefreshTimer.Stop();
            mRefreshTimer.Start();
        }

        /// <summary>
        /// Same sequence as SetNoData, but with the error image and the error message.
        /// </summary>
        public void SetError()
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new Action(() => this.SetError()));
                return;
            }


            LoadingPanel.Visible = false;
            LoadingPanel.SendToBack();
            ubAppearanceSettings.Visible = false;
            errorPictureBox.Image = Properties.Resources.ErrorLoadingWidget;
            lblError.Text = mErrorGettingDataMessage;
            pnlErrorPicture.BringToFront();
            mRefreshTimer.Stop();
            mRefreshTimer.Start();
        }

        #endregion

        #region Private methods

        private void btnRefreshWidget_Click(object sender, EventArgs e)
        {
            RefreshWidget();
        }

        private void UpdateLastRefreshDateTime()
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new Action(() => this.UpdateLastRefreshDateTime()));
                return;
            }
            // The translated template must keep its {0} placeholder. The time uses the current
            // culture's default format.
            lblLastRefreshTime.Text = string.Format(GUIIntercept.ApplyTranslation("Last refreshed on: {0}"), DateTime.Now.ToString());
        }

        /// <summary>
        /// The Parent casts assume the tile sits directly inside an UltraTile. On any other parent
        /// they throw InvalidCastException.
        /// </summary>
        private void btnFilters_Click(object sender, EventArgs e)
        {
            if (TileWidget.Logger.IsDebugEnabled)
            {
                TileWidget.Logger.DebugFormat("The edit filter button was clicked on widget {0}", this.Widget.WidgetName);
            }
            this.mSupressAutoRefresh = true;
            using (EditWidgetTileForm filterForm = new EditWidgetTileForm(Widget))
            {
                string widgetName = ((UltraTile)Parent).Caption;

                filterForm.WidgetName = widgetName;
                filterForm.IsFilterLocked = this.IsFilterLocked;
                filterForm.IsAutoRefresh = IsAutoRefreshEnabled;

                filterForm.ShowDialog();

                // Caption, lock, auto refresh and the reload are applied only on OK, so a
                // cancelled dialog changes nothing.
                if (filterForm.DialogResult == DialogResult.OK)
                {
                    // Change the Tile's Title to the edited widget name.
                    ((UltraTile)this.Parent).Caption = filterForm.WidgetName;

                    this.SetFilterLock(filterForm.IsFilterLocked);
                    this.IsAutoRefreshEnabled = filterForm.IsAutoRefresh;
                    
                    this.RefreshWidget();
                }
            }
            // Cleared only after the dialog is disposed, so no tick can run a refresh while the
            // dialog is still showing.
            this.mSupressAutoRefresh = false;
        }

        /// <summary>
        /// Stores the flag and swaps the funnel icon to match it.
        /// </summary>
        public void SetFilterLock(bool SetLocked)
        {
            IsFilterLocked = SetLocked;
            if (SetLocked)
                btnFilters.Appearance.ImageBackground = Properties.Resources.FunnelLock_24;
            else
                btnFilters.Appearance.ImageBackground = Properties.Resources.funnel_24;
                
        }

        /// <summary>
        /// Suppresses auto refresh for as long as the modal dialog stays open. It triggers no
        /// reload afterwards.
        /// </summary>
        private void ubAppearanceSettings_Click(object sender, EventArgs e)
        {
            mSupressAutoRefresh = true;
            using (WidgetAppearanceSettingsForm appSettingsForm = new WidgetAppearanceSettingsForm(Widget))
            {
                appSettingsForm.StartPosition = FormStartPosition.CenterParent;
                appSettingsForm.ShowDialog();
            }
            mSupressAutoRefresh = false;
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // Runs whether or not disposing is true, and before the base class tears down the
            // child controls.
            EventHelper.UnRegisterAllEvents(this);
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private Infragistics.Win.Misc.UltraPanel upWidget;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
        private Infragistics.Win.Misc.UltraButton btnRefreshWidget;
        private Infragistics.Win.Misc.UltraLabel lblLastRefreshTime;
        private Infragistics.Win.Misc.UltraButton btnFilters;
        private Infragistics.Win.Misc.UltraPanel LoadingPanel;
        private Infragistics.Win.UltraWinEditors.UltraPictureBox loadingPanelPictureBox;
        private Infragistics.Win.UltraWinEditors.UltraPictureBox errorPictureBox;
        private Infragistics.Win.Misc.UltraPanel upWidgetControlPanel;
        private Infragistics.Win.Misc.UltraLabel lblLoading;
        private Infragistics.Win.Misc.UltraPanel pnlErrorPicture;
        private Infragistics.Win.Misc.UltraLabel lblError;
        private Infragistics.Win.Misc.UltraPanel ultraPanel1;
        private Infragistics.Win.Misc.UltraButton ubAppearanceSettings;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel2;
        private Infragistics.Win.Misc.UltraPanel ultraPanel2;
        private Infragistics.Win.Misc.UltraPanel ultraPanel3;

        /// <summary>
        /// The table gives a 20 px header row for the filter and appearance buttons, a fill row for
        /// the widget and a 20 px footer row. The footer flows right to left, so the refresh button
        /// sits at the right edge with the timestamp beside it. The loading overlay and the outer
        /// panel both fill the whole control, and the runtime code decides their stacking order.
        /// </summary>
        private void InitializeComponent()
        {
            Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance2 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance3 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance4 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance5 = new Infragistics.Win.Appearance();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.ultraPanel1 = new Infragistics.Win.Misc.UltraPanel();
            this.flowLayoutPanel2 = new System.Windows.Forms.FlowLayoutPanel();
            this.btnFilters = new Infragistics.Win.Misc.UltraButton();
            this.ubAppearanceSettings = new Infragistics.Win.Misc.UltraButton();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.btnRefreshWidget = new Infragistics.Win.Misc.UltraButton();
            this.lblLastRefreshTime = new Infragistics.Win.Misc.UltraLabel();
            this.upWidget = new Infragistics.Win.Misc.UltraPanel();
            this.pnlErrorPicture = new Infragistics.Win.Misc.UltraPanel();
            this.lblError = new Infragistics.Win.Misc.UltraLabel();
            this.errorPictureBox = new Infragistics.Win.UltraWinEditors.UltraPictureBox();
            this.upWidgetControlPanel = new Infragistics.Win.Misc.UltraPanel();
            this.LoadingPanel = new Infragistics.Win.Misc.UltraPanel();
            this.lblLoading = new Infragistics.Win.Misc.UltraLabel();
            this.loadingPanelPictureBox = new Infragistics.Win.UltraWinEditors.UltraPictureBox();
            this.ultraPanel2 = new Infragistics.Win.Misc.UltraPanel();
            this.ultraPanel3 = new Infragistics.Win.Misc.UltraPanel();
            this.tableLayoutPanel1.SuspendLayout();
            this.ultraPanel1.ClientArea.SuspendLayout();
            this.ultraPanel1.SuspendLayout();
            this.flowLayoutPanel2.SuspendLayout();
            this.flowLayoutPanel1.SuspendLayout();
            this.upWidget.ClientArea.SuspendLayout();
            this.upWidget.SuspendLayout();
            this.pnlErrorPicture.ClientArea.SuspendLayout();
            this.pnlErrorPicture.SuspendLayout();
            this.upWidgetControlPanel.SuspendLayout();
            this.LoadingPanel.ClientArea.SuspendLayout();
            this.LoadingPanel.SuspendLayout();
            this.ultraPanel2.ClientArea.SuspendLayout();
            this.ultraPanel2.SuspendLayout();
            this.ultraPanel3.ClientArea.SuspendLayout();
            this.ultraPanel3.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.BackColor = System.Drawing.Color.Transparent;
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.ultraPanel1, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.flowLayoutPanel1, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.upWidget, 0, 1);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 3;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(361, 237);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // ultraPanel1
            // 
            this.ultraPanel1.Appearance.BackColor = System.Drawing.Color.Transparent;
            // 
            // ultraPanel1.ClientArea
            // 
            this.ultraPanel1.ClientArea.Controls.Add(this.flowLayoutPanel2);
            this.ultraPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ultraPanel1.Location = new System.Drawing.Point(0, 0);
            this.ultraPanel1.Margin = new System.Windows.Forms.Padding(0);
            this.ultraPanel1.Name = "ultraPanel1";
            this.ultraPanel1.Size = new System.Drawing.Size(361, 20);
            this.ultraPanel1.StyleSetName = "DashboardTileWidget";
            this.ultraPanel1.TabIndex = 3;
            // 
            // flowLayoutPanel2
            // 
            this.flowLayoutPanel2.BackColor = System.Drawing.Color.Transparent;
            this.flowLayoutPanel2.Controls.Add(this.btnFilters);
            this.flowLayoutPanel2.Controls.Add(this.ubAppearanceSettings);
            this.flowLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.flowLayoutPanel2.Location = new System.Drawing.Point(0, 0);
            this.flowLayoutPanel2.Margin = new System.Windows.Forms.Padding(0);
            this.flowLayoutPanel2.MaximumSize = new System.Drawing.Size(0, 20);
            this.flowLayoutPanel2.Name = "flowLayoutPanel2";
            this.flowLayoutPanel2.Size = new System.Drawing.Size(361, 20);
            this.flowLayoutPanel2.TabIndex = 2;
            // 
            // btnFilters
            // 
            appearance1.BackColor = System.Drawing.Color.White;
            appearance1.BackColor2 = System.Drawing.Color.White;
            appearance1.ImageBackground = global::Velneto.RISr2.r2Dashboard.Properties.Resources.funnel_24;
            appearance1.ImageHAlign = Infragistics.Win.HAlign.Center;
            appearance1.ImageVAlign = Infragistics.Win.VAlign.Bottom;
            this.btnFilters.Appearance = appearance1;
            this.btnFilters.Location = new System.Drawing.Point(0, 1);
            this.btnFilters.Margin = new System.Windows.Forms.Padding(0, 1, 0, 0);
            this.btnFilters.MaximumSize = new System.Drawing.Size(20, 20);
            this.btnFilters.Name = "btnFilters";
            this.btnFilters.ShowFocusRect = false;
            this.btnFilters.ShowOutline = false;
            this.btnFilters.Size = new System.Drawing.Size(20, 18);
            this.btnFilters.StyleSetName = "DashboardTileWidget";
            this.btnFilters.TabIndex = 0;
            this.btnFilters.UseFlatMode = Infragistics.Win.DefaultableBoolean.True;
            this.btnFilters.UseOsThemes = Infragistics.Win.DefaultableBoolean.False;
            this.btnFilters.Click += new System.EventHandler(this.btnFilters_Click);
            // 
            // ubAppearanceSettings
            // 
            appearance2.ImageBackground = global::Velneto.RISr2.r2Dashboard.Properties.Resources.cog_hole_24;
            appearance2.ImageHAlign = Infragistics.Win.HAlign.Center;
            appearance2.ImageVAlign = Infragistics.Win.VAlign.Bottom;
            this.ubAppearanceSettings.Appearance = appearance2;
            this.ubAppearanceSettings.Location = new System.Drawing.Point(20, 1);
            this.ubAppearanceSettings.Margin = new System.Windows.Forms.Padding(0, 1, 0, 0);
            this.ubAppearanceSettings.MaximumSize = new System.Drawing.Size(20, 20);
            this.ubAppearanceSettings.Name = "ubAppearanceSettings";
            this.ubAppearanceSettings.ShowFocusRect = false;
            this.ubAppearanceSettings.ShowOutline = false;
            this.ubAppearanceSettings.Size = new System.Drawing.Size(20, 18);
            this.ubAppearanceSettings.StyleSetName = "DashboardTileWidget";
            this.ubAppearanceSettings.TabIndex = 1;
            this.ubAppearanceSettings.UseFlatMode = Infragistics.Win.DefaultableBoolean.True;
            this.ubAppearanceSettings.UseOsThemes = Infragistics.Win.DefaultableBoolean.False;
            this.ubAppearanceSettings.Click += new System.EventHandler(this.ubAppearanceSettings_Click);
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.BackColor = System.Drawing.Color.Transparent;
            this.flowLayoutPanel1.Controls.Add(this.btnRefreshWidget);
            this.flowLayoutPanel1.Controls.Add(this.lblLastRefreshTime);
            this.flowLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.flowLayoutPanel1.FlowDirection = System.Windows.Forms.FlowDirection.RightToLeft;
            this.flowLayoutPanel1.Location = new System.Drawing.Point(0, 217);
            this.flowLayoutPanel1.Margin = new System.Windows.Forms.Padding(0);
            this.flowLayoutPanel1.MaximumSize = new System.Drawing.Size(0, 20);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new System.Drawing.Size(361, 20);
            this.flowLayoutPanel1.TabIndex = 1;
            // 
            // btnRefreshWidget
            // 
            appearance3.BackColor = System.Drawing.Color.White;
            appearance3.BackColor2 = System.Drawing.Color.White;
            appearance3.ImageBackground = global::Velneto.RISr2.r2Dashboard.Properties.Resources.CircleArrow_24;
            appearance3.ImageHAlign = Infragistics.Win.HAlign.Right;
            appearance3.ImageVAlign = Infragistics.Win.VAlign.Bottom;
            this.btnRefreshWidget.Appearance = appearance3;
            this.btnRefreshWidget.Location = new System.Drawing.Point(341, 1);
            this.btnRefreshWidget.Margin = new System.Windows.Forms.Padding(0, 1, 0, 0);
            this.btnRefreshWidget.Name = "btnRefreshWidget";
            this.btnRefreshWidget.ShowFocusRect = false;
            this.btnRefreshWidget.ShowOutline = false;
            this.btnRefreshWidget.Size = new System.Drawing.Size(20, 18);
            this.btnRefreshWidget.StyleSetName = "DashboardTileWidget";
            this.btnRefreshWidget.TabIndex = 0;
            this.btnRefreshWidget.UseFlatMode = Infragistics.Win.DefaultableBoolean.True;
            this.btnRefreshWidget.UseOsThemes = Infragistics.Win.DefaultableBoolean.False;
            this.btnRefreshWidget.Click += new System.EventHandler(this.btnRefreshWidget_Click);
            // 
            // lblLastRefreshTime
            // 
            this.lblLastRefreshTime.AutoSize = true;
            this.lblLastRefreshTime.Font = new System.Drawing.Font("Gisha", 9.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(177)));
            this.lblLastRefreshTime.Location = new System.Drawing.Point(338, 4);
            this.lblLastRefreshTime.Margin = new System.Windows.Forms.Padding(3, 4, 3, 0);
            this.lblLastRefreshTime.Name = "lblLastRefreshTime";
            this.lblLastRefreshTime.Size = new System.Drawing.Size(0, 0);
            this.lblLastRefreshTime.StyleSetName = "DashboardTileWidget";
            this.lblLastRefreshTime.TabIndex = 2;
            this.lblLastRefreshTime.UseHotTracking = Infragistics.Win.DefaultableBoolean.False;
            // 
            // upWidget
            // 
            appearance4.BackColor = System.Drawing.Color.White;
            this.upWidget.Appearance = appearance4;
            this.upWidget.BorderStyle = Infragistics.Win.UIElementBorderStyle.None;
            // 
            // upWidget.ClientArea
            // 
            this.upWidget.ClientArea.Controls.Add(this.pnlErrorPicture);
            this.upWidget.ClientArea.Controls.Add(this.upWidgetControlPanel);
            this.upWidget.Dock = System.Windows.Forms.DockStyle.Fill;
            this.upWidget.Location = new System.Drawing.Point(0, 20);
            this.upWidget.Margin = new System.Windows.Forms.Padding(0);
            this.upWidget.Name = "upWidget";
            this.upWidget.Size = new System.Drawing.Size(361, 197);
            this.upWidget.StyleSetName = "DashboardTileWidget";
            this.upWidget.TabIndex = 0;
            // 
            // pnlErrorPicture.ClientArea
            // 
            this.pnlErrorPicture.ClientArea.Controls.Add(this.lblError);
            this.pnlErrorPicture.ClientArea.Controls.Add(this.errorPictureBox);
            this.pnlErrorPicture.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlErrorPicture.ForeColor = System.Drawing.SystemColors.ControlText;
            this.pnlErrorPicture.Location = new System.Drawing.Point(0, 0);
            this.pnlErrorPicture.Name = "pnlErrorPicture";
            this.pnlErrorPicture.Size = new System.Drawing.Size(361, 197);
            this.pnlErrorPicture.StyleSetName = "DashboardTileWidget";
            this.pnlErrorPicture.TabIndex = 0;
            // 
            // lblError
            // 
            this.lblError.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.lblError.AutoSize = true;
            this.lblError.Font = new System.Drawing.Font("Microsoft Sans Serif", 20F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(177)));
            this.lblError.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(156)))), ((int)(((byte)(156)))), ((int)(((byte)(156)))));
            this.lblError.Location = new System.Drawing.Point(39, 131);
            this.lblError.Name = "lblError";
            this.lblError.Size = new System.Drawing.Size(263, 34);
            this.lblError.StyleSetName = "TileWidgetMessages";
            this.lblError.TabIndex = 2;
            this.lblError.Text = "Error retrieving data";
            this.lblError.UseHotTracking = Infragistics.Win.DefaultableBoolean.False;
            // 
            // errorPictureBox
            // 
            this.errorPictureBox.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.errorPictureBox.BorderShadowColor = System.Drawing.Color.Empty;
            this.errorPictureBox.Location = new System.Drawing.Point(100, 31);
            this.errorPictureBox.Name = "errorPictureBox";
            this.errorPictureBox.Size = new System.Drawing.Size(152, 97);
            this.errorPictureBox.StyleSetName = "DashboardTileWidget";
            this.errorPictureBox.TabIndex = 0;
            // 
            // upWidgetControlPanel
            // 
            this.upWidgetControlPanel.BorderStyle = Infragistics.Win.UIElementBorderStyle.None;
            this.upWidgetControlPanel.Cursor = System.Windows.Forms.Cursors.Default;
            this.upWidgetControlPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.upWidgetControlPanel.Location = new System.Drawing.Point(0, 0);
            this.upWidgetControlPanel.Name = "upWidgetControlPanel";
            this.upWidgetControlPanel.Size = new System.Drawing.Size(361, 197);
            this.upWidgetControlPanel.StyleSetName = "DashboardTileWidget";
            this.upWidgetControlPanel.TabIndex = 1;
            // 
            // LoadingPanel
            // 
            appearance5.ImageBackgroundStyle = Infragistics.Win.ImageBackgroundStyle.Centered;
            appearance5.ImageHAlign = Infragistics.Win.HAlign.Right;
            appearance5.ImageVAlign = Infragistics.Win.VAlign.Bottom;
            this.LoadingPanel.Appearance = appearance5;
            // 
            // LoadingPanel.ClientArea
            // 
            this.LoadingPanel.ClientArea.Controls.Add(this.ultraPanel3);
            this.LoadingPanel.ClientArea.Controls.Add(this.lblLoading);
            this.LoadingPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.LoadingPanel.Location = new System.Drawing.Point(0, 0);
            this.LoadingPanel.Name = "LoadingPanel";
            this.LoadingPanel.Size = new System.Drawing.Size(361, 237);
            this.LoadingPanel.StyleSetName = "DashboardTileWidget";
            this.LoadingPanel.TabIndex = 0;
            // 
            // lblLoading
            // 
            this.lblLoading.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.lblLoading.AutoSize = true;
            this.lblLoading.Font = new System.Drawing.Font("Microsoft Sans Serif", 20F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(177)));
            this.lblLoading.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(156)))), ((int)(((byte)(156)))), ((int)(((byte)(156)))));
            this.lblLoading.Location = new System.Drawing.Point(108, 138);
            this.lblLoading.Name = "lblLoading";
            this.lblLoading.Size = new System.Drawing.Size(136, 34);
            this.lblLoading.StyleSetName = "TileWidgetMessages";
            this.lblLoading.TabIndex = 1;
            this.lblLoading.Text = "Loading...";
            this.lblLoading.UseHotTracking = Infragistics.Win.DefaultableBoolean.False;
            // 
            // loadingPanelPictureBox
            // 
            this.loadingPanelPictureBox.BackColor = System.Drawing.Color.Transparent;
            this.loadingPanelPictureBox.BorderShadowColor = System.Drawing.Color.Empty;
            this.loadingPanelPictureBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.loadingPanelPictureBox.Location = new System.Drawing.Point(0, 0);
            this.loadingPanelPictureBox.Name = "loadingPanelPictureBox";
            this.loadingPanelPictureBox.Size = new System.Drawing.Size(68, 56);
            this.loadingPanelPictureBox.StyleSetName = "DashboardTileWidgetLoading";
            this.loadingPanelPictureBox.TabIndex = 0;
            // 
            // ultraPanel2.ClientArea
            // 
            this.ultraPanel2.ClientArea.Controls.Add(this.tableLayoutPanel1);
            this.ultraPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ultraPanel2.Location = new System.Drawing.Point(0, 0);
            this.ultraPanel2.Name = "ultraPanel2";
            this.ultraPanel2.Size = new System.Drawing.Size(361, 237);
            this.ultraPanel2.StyleSetName = "DashboardTileWidget";
            this.ultraPanel2.TabIndex = 3;
            // 
            // ultraPanel3
            // 
            this.ultraPanel3.Anchor = System.Windows.Forms.AnchorStyles.None;
            // 
            // ultraPanel3.ClientArea
            // 
            this.ultraPanel3.ClientArea.Controls.Add(this.loadingPanelPictureBox);
            this.ultraPanel3.Location = new System.Drawing.Point(138, 76);
            this.ultraPanel3.Name = "ultraPanel3";
            this.ultraPanel3.Size = new System.Drawing.Size(68, 56);
            this.ultraPanel3.StyleSetName = "DashboardTileWidget";
            this.ultraPanel3.TabIndex = 2;
            // 
            // TileWidget
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.ultraPanel2);
            this.Controls.Add(this.LoadingPanel);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "TileWidget";
            this.Size = new System.Drawing.Size(361, 237);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.ultraPanel1.ClientArea.ResumeLayout(false);
            this.ultraPanel1.ResumeLayout(false);
            this.flowLayoutPanel2.ResumeLayout(false);
            this.flowLayoutPanel1.ResumeLayout(false);
            this.flowLayoutPanel1.PerformLayout();
            this.upWidget.ClientArea.ResumeLayout(false);
            this.upWidget.ResumeLayout(false);
            this.pnlErrorPicture.ClientArea.ResumeLayout(false);
            this.pnlErrorPicture.ClientArea.PerformLayout();
            this.pnlErrorPicture.ResumeLayout(false);
            this.upWidgetControlPanel.ResumeLayout(false);
            this.LoadingPanel.ClientArea.ResumeLayout(false);
            this.LoadingPanel.ClientArea.PerformLayout();
            this.LoadingPanel.ResumeLayout(false);
            this.ultraPanel2.ClientArea.ResumeLayout(false);
            this.ultraPanel2.ResumeLayout(false);
            this.ultraPanel3.ClientArea.ResumeLayout(false);
            this.ultraPanel3.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
