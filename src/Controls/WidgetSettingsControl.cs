/*
 * Shows one dashboard widget's settings (name, type, description, emblem, lock and auto-refresh
 * flags) and builds a stack of editable filter controls from the widget's filter data. The
 * constructor loads worklist specs into the drill-down combo and leaves the form empty and
 * disabled. InitWithWidgetData then either fills the form from a widget and enables editing, or
 * clears and disables it on null. SaveValues checks every filter control and writes their filter
 * data back to the current widget in panel order. The Additional Filters dialog adds or removes
 * extended filter controls, each paired with a label whose Tag holds the filter's type name so the
 * two can be found together.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Infragistics.Win;
using Infragistics.Win.Misc;
using Infragistics.Win.UltraWinEditors;

using Velneto.RISr2.Datastore;
using Velneto.RISr2.DataWindow.DataWindowBase.CustomControls;
using Velneto.RISr2.Lib;
using Velneto.RISr2.Lib.Dashboard;
using Velneto.RISr2.r2Common.ControlIntercept;
using Velneto.RISr2.r2Common.Controls;
using Velneto.RISr2.r2Common.Utils;
using Velneto.RISr2.r2Dashboard.Factory;
using Velneto.RISr2.r2Dashboard.Forms;
using Velneto.RISr2.r2Dashboard.Interfaces;
using Velneto.RISr2.r2Dashboard.Properties;
using log4net;

namespace Velneto.RISr2.r2Dashboard.Controls
{
    /// <summary>
    /// Every filter in the panel is added as a label followed by its control, so the panel's child
    /// order is the display order and also the order in which filter data is saved.
    /// </summary>
    public class WidgetSettingsControl : UserControl
    {
        public static readonly ILog Logger = LogWriter.LogManager.GetCachedLogger("r2ui.Dashboard");

        /// <summary>
        /// Holds the widget last passed to InitWithWidgetData. It stays null until a widget arrives
        /// and is not reset by a null call. SaveValues writes into it, and ToggleEdditing reads its
        /// SQL.
        /// </summary>
        private IWidget mCurrentWidget = null;
        /// <summary>
        /// Filled once in the constructor by loadLookupTable; its WORKLIST_SPEC table backs the
        /// drill-down combo through a filtered view.
        /// </summary>
        private Datastore.WebReference.WorklistSpec dsWorklistSpec = new Datastore.WebReference.WorklistSpec();

        private UltraPanel pnlSettings;
        private TextBox txtDescription;
        private UltraLabel lblDescription;
        private UltraLabel lblWidgetType;
        private TextBox txtWidgetType;
        private UltraPictureBox pbxEmblem;
        private UltraLabel lblWidgetName;
        private TextBox txtWidgetName;
        private UltraGroupBox gbxFilters;
        private FlowLayoutPanel flpStackOfFilters;
        private CheckBox chkLocked;
        private ErrorProvider errorProvider1;
        private CheckBox chkAutoRefresh;
        private UltraLabel lblDrillDownWorklist;
        private Combobox cbxDrillDownWorklist;
        private UltraButton btnAdditionalFilters;
        private IContainer components = null;

        /// <summary>
        /// Gets or sets the name of the widget.
        /// </summary>
        /// <value>
        /// The name of the widget.
        /// </value>
        public string WidgetName
        {
            get
            {
                // There is no backing field: the text box is the only store, so the getter returns
                // whatever the user has typed.
                return txtWidgetName.Text;
            }
            set
            {
                txtWidgetName.Text = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="WidgetSettingsControl"/> is filter locked.
        /// </summary>
        /// <value>
        /// <c>true</c> if filter locked; otherwise, <c>false</c>.
        /// </value>
        public bool IsFilterLocked
        {
            get
            {
                // Reads and writes the check box directly, so the value always matches what the
                // form shows.
                return chkLocked.Checked;
            }
            set
            {
                chkLocked.Checked = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [auto refresh].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [auto refresh]; otherwise, <c>false</c>.
        /// </value>
        public bool IsAutoRefresh
        {
            get
            {
                return chkAutoRefresh.Checked;
            }
            set
            {
                chkAutoRefresh.Checked = value;
            }
        }

        /// <summary>
        /// Gets the name of the drill down worklist.
        /// </summary>
        /// <value>
        /// The name of the drill down worklist.
        /// </value>
        public string DrillDownWorklistName
        {
            get
            {
                return cbxDrillDownWorklist.Text;
            }

            set
            {
                // If assigning the text throws, the error is swallowed. When the combo still shows
                // text and has at least one item, the first item is selected; otherwise the combo
                // is left as it was.
                try
                {
                    cbxDrillDownWorklist.Text = value;
                }
                catch
                {
                    if (cbxDrillDownWorklist.Text != string.Empty &&
                        cbxDrillDownWorklist.Items.Count > 0)
                    {
                        cbxDrillDownWorklist.SelectedIndex = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WidgetSettingsControl"/> class.
        /// </summary>
        public WidgetSettingsControl()
        {
            InitializeComponent();

            if (DesignTime.Check)
            {
                // This is a workaround for design time refreshing, the following code is NOT designed 
                // for properly running in (VS designer)runtime.
                // Do nothing in design time...
                return;
            }

            // translate User Interface
            TranslateControls();

            // The lookup table must be loaded before binding, because the view and the member
            // names below are built from its WORKLIST_SPEC table.
            RISDataStore.getInstance().loadLookupTable(dsWorklistSpec);

            // Rows are keyed by WORKLIST_SPEC_KEY but shown and matched by WORKLIST_NAME, so
            // setting Text selects a worklist by its name.
            cbxDrillDownWorklist.ValueMember = dsWorklistSpec.WORKLIST_SPEC.WORKLIST_SPEC_KEYColumn.ColumnName;
            cbxDrillDownWorklist.DisplayMember = dsWorklistSpec.WORKLIST_SPEC.WORKLIST_NAMEColumn.ColumnName;

            // remove query that performs joins
            // Only worklists with no SQL_WHERE_CLAUSE stay in the view, so a worklist with a where
            // clause can never be picked as the drill-down target.
            // Mono's DataSetExtensions has no AsDataView, so the same rows are taken by a row filter.
            System.Data.DataView dv = new System.Data.DataView(dsWorklistSpec.WORKLIST_SPEC, dsWorklistSpec.WORKLIST_SPEC.SQL_WHERE_CLAUSEColumn.ColumnName + " IS NULL", string.Empty, DataViewRowState.CurrentRows);

            cbxDrillDownWorklist.DataSource = dv;
            
            // The default name is set after the data source, so it can match one of the bound
            // worklist names.
            cbxDrillDownWorklist.Text = Properties.Resources.DrillDownDefaultWorklistName;

            // The form starts cleared, with every editing control disabled, until a widget is
            // supplied.
            InitWithWidgetData(null);
        }

        /// <summary>
        /// Initializes the with widget data if aWidget != null, 
        /// then populate the widget filter controls.
        /// </summary>
        /// <param name="aWidget">A widget.</param>
        public void InitWithWidgetData(IWidget aWidget)
        {
            // A null widget clears and disables the form but leaves mCurrentWidget pointing at the
            // previous widget.
            if (aWidget == null)
            {
                ClearAndToggleEditing(false);
            }
            else
            {
                // The name, lock and auto-refresh values passed on are read from the form's
                // current controls, not from the widget. They therefore carry over from whatever
                // the form showed before this call.
                mCurrentWidget = aWidget;
                //clear prev widget data is done diectly on UI not on class
                PopulateDataFromWidget(mCurrentWidget, WidgetName, IsFilterLocked, IsAutoRefresh);
            }
        }

        /// <summary>
        /// Clears the filters and the various widget specific controls on the form.
        /// </summary>
        private void ClearFormData()
        {
            // Iterate over the widget billboard, and empty it
            flpStackOfFilters.Controls.Clear();

            // clear out some textboxes
            txtDescription.Clear();
            txtWidgetName.Clear();
            txtWidgetType.Clear();
            // Auto refresh and the drill-down worklist are not reset here, so they keep their
            // values across a clear.
            chkLocked.Checked = false;
            // This placeholder stays visible whenever the widget has no emblem.
            pbxEmblem.Image = Properties.Resources.NoPhotoIcon;
        }

        /// <summary>
        /// Toggles the edditing.
        /// </summary>
        /// <param name="isEditingAllowed">if set to <c>true</c> [is editing allowed].</param>
        private void ToggleEdditing(bool isEditingAllowed)
        {
            // Description and type are read-only text boxes, so they are not toggled here.
            chkLocked.Enabled = isEditingAllowed;
            // Auto Refresh
            chkAutoRefresh.Enabled = isEditingAllowed;
            gbxFilters.Enabled = isEditingAllowed;
            // txtWidgetName
            txtWidgetName.Enabled = isEditingAllowed;
            // DrillDownWorklist
            cbxDrillDownWorklist.Enabled = isEditingAllowed;
            // The button is enabled only when editing is allowed, a widget is set, and that
            // widget's select/from clause contains the placeholder token. The null test
            // short-circuits before the SQL is read. For example, with editing allowed but no
            // widget set, the result is false.
            btnAdditionalFilters.Enabled = isEditingAllowed &&
                // HACK: if the widget definition has the token [##ColumnPlaceHolder##] in the select clause, then we're pivoting on extended filters
                mCurrentWidget != null && mCurrentWidget.WidgetCompoundSQL.SelectAndFromCaluse.Contains("[##ColumnPlaceHolder##]");

        }

        /// <summary>
        /// Clear data and turn on the edditing
        /// </summary>
        /// <param name="isEditingAllowed">if set to <c>true</c> [is editing allowed].</param>
        private void ClearAndToggleEditing(bool isEditingAllowed)
        {
            // Used for a null widget and after a failed populate, leaving an empty form that
            // cannot be edited.
            ClearFormData();
            ToggleEdditing(isEditingAllowed);
        }

        /// <summary>
        /// Translate Controls & Forms that are inside the Control's Form
        /// </summary>
        private void TranslateControls()
        {
            // Each caption is the designer text run through GUIIntercept.ApplyTranslation. This
            // runs once, in the constructor, before any widget data is loaded.
            gbxFilters.Text = GUIIntercept.ApplyTranslation(gbxFilters.Text);
            lblWidgetName.Text = GUIIntercept.ApplyTranslation(lblWidgetName.Text);
            lblWidgetType.Text = GUIIntercept.ApplyTranslation(lblWidgetType.Text);
            lblDescription.Text = GUIIntercept.ApplyTranslation(lblDescription.Text);
            chkAutoRefresh.Text = GUIIntercept.ApplyTranslation(chkAutoRefresh.Text);
            chkLocked.Text = GUIIntercept.ApplyTranslation(chkLocked.Text);
            lblDrillDownWorklist.Text = GUIIntercept.ApplyTranslation(lblDrillDownWorklist.Text);
            btnAdditionalFilters.Text = GUIIntercept.ApplyTranslation(btnAdditionalFilters.Text);
        }

        /// <summary>
        /// Populates the data from widget.
        /// </summary>
        /// <param name="aWidget">A widget.</param>
        /// <param name="aWidgetName">Name of the widget.</param>
        /// <param name="aIsFilterLocked">if set to <c>true</c> [is filter locked].</param>
        /// <param name="aIsAutoRefresh">if set to <c>true</c> [auto refresh].</param>
        private void PopulateDataFromWidget(IWidget aWidget, string aWidgetName, bool aIsFilterLocked, bool aIsAutoRefresh)
        {
            // The guard skips building the message string when debug logging is off.
            if (Logger.IsDebugEnabled)
            {
                Logger.Debug(string.Format("Populate the form data for widget: {0}", aWidgetName));
            }

            try
            {
                // Clearing first removes the previous widget's filter controls, so filters never
                // accumulate across widgets.
                ClearFormData();
                // get widget name and IsFilterLocked
                txtWidgetName.Text = aWidgetName;
                txtWidgetType.Text = aWidget.Type;
                txtDescription.Text = aWidget.Description;
                chkLocked.Checked = aIsFilterLocked;
                chkAutoRefresh.Checked = aIsAutoRefresh;
                // A null emblem leaves the placeholder image set by ClearFormData.
                if (aWidget.Emblem != null)
                { pbxEmblem.Image = aWidget.Emblem; }
                // get & init filters
                List<WidgetFilterData> dataLst = new List<WidgetFilterData>();
                // The loop runs over this new list rather than over the widget's own FilterData
                // property.
                dataLst.AddRange(aWidget.FilterData);

                foreach (WidgetFilterData filterData in dataLst)
                {
                    IWidgetFilter wgFilter = null;
                    // A filter counts as extended only when all three custom-column fields are
                    // non-null. If CustomColumnName is set but PrimaryKeyColumnName is null, for
                    // example, the plain factory is used.
                    if (filterData.CustomColumnName != null
                        && filterData.CustomColumnParentTable != null
                        && filterData.PrimaryKeyColumnName != null)
                    {
                        wgFilter = WidgetExtendedFilterFactory.getExtendedWidgetFilter(filterData.Identifier);
                    }
                    else
                    {
                        wgFilter = WidgetFilterFactory.getWidgetFilter(filterData.Identifier);

                    }
                    // If a factory returns null, this call throws NullReferenceException, which
                    // the catch below handles like any other failure.
                    wgFilter.SetFilterData(filterData);

                    //add to container
                    UltraLabel filterLabel = CreateLabelForFilter(wgFilter);
                    // The label is added before its filter, so in the top-down flow each caption
                    // sits directly above its control.
                    flpStackOfFilters.Controls.Add(filterLabel);
                    flpStackOfFilters.Controls.Add((Control)wgFilter);
                }
                // Editing is enabled only after every filter has been built. Any exception skips
                // this line and goes to the catch.
                ToggleEdditing(true);
            }
            catch (Exception ex)
            {
                if (Logger.IsErrorEnabled)
                {
                    Logger.Error(ex);
                }

                // After the error is shown, the form is cleared and disabled, which discards any
                // filter controls already added for this widget.
                MessageBoxCS.ShowException(ex);
                ClearAndToggleEditing(false);
            }
        }

        /// <summary>
        /// Tag holds the filter's runtime type name, which btnAdditionalFilters_Click matches to
        /// find and remove this label. An empty FilterName gives an empty caption without calling
        /// the translator.
        /// </summary>
        private static UltraLabel CreateLabelForFilter(IWidgetFilter filter)
        {
            UltraLabel filterLabel = new UltraLabel
            {
                StyleSetName = "DashboardForm",
                Text = filter.FilterName == string.Empty ? "" : GUIIntercept.ApplyTranslation(filter.FilterName),
                Tag = filter.GetType().Name,
                AutoSize = true
            };
            return filterLabel;
        }

        /// <summary>
        /// This method iterates over the child controls of the flpStackOfFilters flow layout panel
        /// and performs validations on each special filter control. if the validations succeed then
        /// it returns true, otherwise it returns false.
        /// In addition it populates the error provider.
        /// </summary>
        /// <returns></returns>
        private bool ValidFiltersValue()
        {
            // Error icons from a previous check are cleared first, so only the current invalid
            // filters are marked.
            errorProvider1.Clear();
            bool isValidFilter = true;
            foreach (Control control in flpStackOfFilters.Controls)
            {
                // Labels in the panel are not filters and are skipped.
                if (control is IWidgetFilter)
                {
                    if (!((IWidgetFilter)control).IsValid)
                    {
                        errorProvider1.SetError(control, GUIIntercept.ApplyTranslation("Value is illegal or missing"));
                        // The loop does not stop at the first failure, so every invalid filter
                        // gets its own error icon.
                        isValidFilter = false;
                    }

                }
            }
            return isValidFilter;
        }

        /// <summary>
        /// Saves the values.
        /// </summary>
        public bool SaveValues()
        {
            // On failure, false is returned and nothing is written to the widget.
            if (ValidFiltersValue())
            {
                // Save filter Locked Property & Widget Name
                IsFilterLocked = chkLocked.Checked;
                IsAutoRefresh = chkAutoRefresh.Checked;
                WidgetName = txtWidgetName.Text;
                // Save filters in order
                List<WidgetFilterData> wfData = new List<WidgetFilterData>();
                // Filter data is collected in panel order, so extended filters added through the
                // dialog are saved after the widget's original filters.
                foreach (Control control in flpStackOfFilters.Controls)
                {
                    if (control is IWidgetFilter)
                    {
                        wfData.Add(((IWidgetFilter)control).GetFilterData());
                    }
                }
                // Replaces the widget's whole filter list. mCurrentWidget must already be set by
                // InitWithWidgetData with a non-null widget.
                mCurrentWidget.FilterData = wfData;
                return true;
            }
            else return false;
        }

        /// <summary>
        /// Only extended filter controls are listed, by runtime type name; plain filters are never
        /// offered for removal.
        /// </summary>
        private void btnAdditionalFilters_Click(object sender, EventArgs e)
        {
            // create list of filter types that are currently selected
            var filterTypes = flpStackOfFilters.Controls.Cast<Control>()
                .Where(f => f is IWidgetExtendedFilter)
                .Select(f => f.GetType().Name)
                .ToList();

            // The dialog gets the names of the extended filters already present and is disposed
            // when the using block ends.
            using (AdditionalFiltersForm form = new AdditionalFiltersForm(filterTypes))
            {
                form.StartPosition = FormStartPosition.CenterParent;

                // if user clicks ok, add all new filters, remove all unselected filters
                if (form.ShowDialog() == DialogResult.OK)
                {
                    // checked filters that are not currently instantiated get added to the flowlayoutpanel
                    var checkedFilters = form.CheckedExtendedFilters
                        .Except(filterTypes, StringComparer.InvariantCultureIgnoreCase);

                    // unchecked filters currently in the flowpanel get purged
                    var filtersToRemove = form.UncheckedExtendedFilters
                        .Intersect(filterTypes, StringComparer.InvariantCultureIgnoreCase);

                    // Each new filter is created by name, appended as a label plus control at the
                    // end of the panel, and scrolled into view.
                    foreach (var checkedFilterName in checkedFilters)
                    {
                        var checkedFilter = WidgetExtendedFilterFactory.getExtendedWidgetFilter(checkedFilterName);
                        UltraLabel checkedFilterLabel = CreateLabelForFilter(checkedFilter);
                        flpStackOfFilters.Controls.Add(checkedFilterLabel);
                        flpStackOfFilters.Controls.Add((Control)checkedFilter);
                        flpStackOfFilters.ScrollControlIntoView((Control)checkedFilter);
                    }

                    foreach (var filterToRemove in filtersToRemove)
                    {
                        // The control is found by its runtime type name and the label by its Tag.
                        // Only the first match of each is removed, and a missing one is skipped.
                        Control ctlFilter = flpStackOfFilters.Controls.Cast<Control>().Where(c => c.GetType().Name.Equals(filterToRemove)).FirstOrDefault();
                        Control ctlLabel = flpStackOfFilters.Controls.Cast<Control>().Where(c => c is Infragistics.Win.Misc.UltraLabel && c.Tag is string && c.Tag.Equals(filterToRemove)).FirstOrDefault();
                        if (ctlFilter != null)
                        {
                            flpStackOfFilters.Controls.Remove(ctlFilter);
                        }
                        if (ctlLabel != null)
                        {
                            flpStackOfFilters.Controls.Remove(ctlLabel);
                        }
                    }
                }

            }
        }



        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing">
        /// true to release both managed and unmanaged resources;
        /// false to release only unmanaged resources.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            // components owns errorProvider1, so disposing it here also releases the error
            // provider.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Layout is suspended and the group box and error provider are put into init mode before
        /// setup, then resumed at the end. The button, check boxes and drill-down combo are
        /// anchored to the bottom so they stay below the filter box when the control is resized.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            Infragistics.Win.Appearance buttonAppearance = new Infragistics.Win.Appearance();
            this.pnlSettings = new UltraPanel();
            this.btnAdditionalFilters = new UltraButton();
            this.cbxDrillDownWorklist = new Combobox();
            this.lblDrillDownWorklist = new UltraLabel();
            this.chkAutoRefresh = new CheckBox();
            this.chkLocked = new CheckBox();
            this.gbxFilters = new UltraGroupBox();
            this.flpStackOfFilters = new FlowLayoutPanel();
            this.txtDescription = new TextBox();
            this.lblDescription = new UltraLabel();
            this.lblWidgetType = new UltraLabel();
            this.txtWidgetType = new TextBox();
            this.pbxEmblem = new UltraPictureBox();
            this.lblWidgetName = new UltraLabel();
            this.txtWidgetName = new TextBox();
            this.errorProvider1 = new ErrorProvider(this.components);
            this.pnlSettings.ClientArea.SuspendLayout();
            this.pnlSettings.SuspendLayout();
            ((ISupportInitialize)(this.gbxFilters)).BeginInit();
            this.gbxFilters.SuspendLayout();
            ((ISupportInitialize)(this.errorProvider1)).BeginInit();
            this.SuspendLayout();
            // 
            // pnlSettings
            // 
            this.pnlSettings.ClientArea.Controls.Add(this.btnAdditionalFilters);
            this.pnlSettings.ClientArea.Controls.Add(this.cbxDrillDownWorklist);
            this.pnlSettings.ClientArea.Controls.Add(this.lblDrillDownWorklist);
            this.pnlSettings.ClientArea.Controls.Add(this.chkAutoRefresh);
            this.pnlSettings.ClientArea.Controls.Add(this.chkLocked);
            this.pnlSettings.ClientArea.Controls.Add(this.gbxFilters);
            this.pnlSettings.ClientArea.Controls.Add(this.txtDescription);
            this.pnlSettings.ClientArea.Controls.Add(this.lblDescription);
            this.pnlSettings.ClientArea.Controls.Add(this.lblWidgetType);
            this.pnlSettings.ClientArea.Controls.Add(this.txtWidgetType);
            this.pnlSettings.ClientArea.Controls.Add(this.pbxEmblem);
            this.pnlSettings.ClientArea.Controls.Add(this.lblWidgetName);
            this.pnlSettings.ClientArea.Controls.Add(this.txtWidgetName);
            this.pnlSettings.Dock = DockStyle.Fill;
            this.pnlSettings.Location = new System.Drawing.Point(0, 0);
            this.pnlSettings.Margin = new Padding(0);
            this.pnlSettings.Name = "pnlSettings";
            this.pnlSettings.Size = new System.Drawing.Size(389, 599);
            this.pnlSettings.StyleSetName = "DashboardForm";
            this.pnlSettings.TabIndex = 0;
            // 
            // btnAdditionalFilters
            // 
            this.btnAdditionalFilters.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            buttonAppearance.BackColor = System.Drawing.Color.FromArgb(13, 88, 119);
            buttonAppearance.ForeColor = System.Drawing.Color.White;
            this.btnAdditionalFilters.Appearance = buttonAppearance;
            this.btnAdditionalFilters.Location = new System.Drawing.Point(6, 519);
            this.btnAdditionalFilters.Name = "btnAdditionalFilters";
            this.btnAdditionalFilters.ShowFocusRect = false;
            this.btnAdditionalFilters.ShowOutline = false;
            this.btnAdditionalFilters.Size = new System.Drawing.Size(142, 23);
            this.btnAdditionalFilters.StyleSetName = "DashboardForm";
            this.btnAdditionalFilters.TabIndex = 13;
            this.btnAdditionalFilters.Text = "Additional Filters";
            this.btnAdditionalFilters.UseFlatMode = DefaultableBoolean.True;
            this.btnAdditionalFilters.UseOsThemes = DefaultableBoolean.False;
            this.btnAdditionalFilters.Click += new EventHandler(this.btnAdditionalFilters_Click);
            // 
            // cbxDrillDownWorklist
            // 
            this.cbxDrillDownWorklist.AllowDefaultsToAddInactiveItems = true;
            this.cbxDrillDownWorklist.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.cbxDrillDownWorklist.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbxDrillDownWorklist.FlatStyle = FlatStyle.Flat;
            this.cbxDrillDownWorklist.FormattingEnabled = true;
            this.cbxDrillDownWorklist.Location = new System.Drawing.Point(193, 573);
            this.cbxDrillDownWorklist.Name = "cbxDrillDownWorklist";
            this.cbxDrillDownWorklist.Size = new System.Drawing.Size(190, 21);
            this.cbxDrillDownWorklist.TabIndex = 12;
            // 
            // lblDrillDownWorklist
            // 
            this.lblDrillDownWorklist.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.lblDrillDownWorklist.AutoSize = true;
            this.lblDrillDownWorklist.Location = new System.Drawing.Point(190, 555);
            this.lblDrillDownWorklist.Name = "lblDrillDownWorklist";
            this.lblDrillDownWorklist.Size = new System.Drawing.Size(102, 14);
            this.lblDrillDownWorklist.TabIndex = 11;
            this.lblDrillDownWorklist.Text = "Drill Down Worklist:";
            // 
            // chkAutoRefresh
            // 
            this.chkAutoRefresh.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.chkAutoRefresh.AutoSize = true;
            this.chkAutoRefresh.Location = new System.Drawing.Point(6, 577);
            this.chkAutoRefresh.Name = "chkAutoRefresh";
            this.chkAutoRefresh.Size = new System.Drawing.Size(125, 17);
            this.chkAutoRefresh.TabIndex = 9;
            this.chkAutoRefresh.Text = "Auto Refresh Widget";
            this.chkAutoRefresh.UseVisualStyleBackColor = true;
            // 
            // chkLocked
            // 
            this.chkLocked.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.chkLocked.AutoSize = true;
            this.chkLocked.Location = new System.Drawing.Point(6, 558);
            this.chkLocked.Name = "chkLocked";
            this.chkLocked.Size = new System.Drawing.Size(142, 17);
            this.chkLocked.TabIndex = 8;
            this.chkLocked.Text = "Locked for Master Filters";
            this.chkLocked.UseVisualStyleBackColor = true;
            // 
            // gbxFilters
            // 
            this.gbxFilters.Controls.Add(this.flpStackOfFilters);
            this.gbxFilters.Location = new System.Drawing.Point(3, 151);
            this.gbxFilters.Name = "gbxFilters";
            this.gbxFilters.Size = new System.Drawing.Size(383, 363);
            this.gbxFilters.StyleSetName = "DashboardForm";
            this.gbxFilters.TabIndex = 7;
            this.gbxFilters.Text = "Filters";
            // 
            // flpStackOfFilters
            // 
            this.flpStackOfFilters.AutoScroll = true;
            this.flpStackOfFilters.Dock = DockStyle.Fill;
            this.flpStackOfFilters.FlowDirection = FlowDirection.TopDown;
            this.flpStackOfFilters.Location = new System.Drawing.Point(3, 16);
            this.flpStackOfFilters.Name = "flpStackOfFilters";
            this.flpStackOfFilters.Size = new System.Drawing.Size(377, 344);
            this.flpStackOfFilters.TabIndex = 0;
            this.flpStackOfFilters.WrapContents = false;
            // 
            // txtDescription
            // 
            this.txtDescription.Location = new System.Drawing.Point(6, 109);
            this.txtDescription.Multiline = true;
            this.txtDescription.Name = "txtDescription";
            this.txtDescription.ReadOnly = true;
            this.txtDescription.Size = new System.Drawing.Size(377, 36);
            this.txtDescription.TabIndex = 6;
            // 
            // lblDescription
            // 
            this.lblDescription.AutoSize = true;
            this.lblDescription.Location = new System.Drawing.Point(3, 93);
            this.lblDescription.Margin = new Padding(3, 3, 3, 0);
            this.lblDescription.Name = "lblDescription";
            this.lblDescription.Size = new System.Drawing.Size(64, 14);
            this.lblDescription.StyleSetName = "DashboardForm";
            this.lblDescription.TabIndex = 5;
            this.lblDescription.Text = "Description:";
            // 
            // lblWidgetType
            // 
            this.lblWidgetType.AutoSize = true;
            this.lblWidgetType.Location = new System.Drawing.Point(89, 50);
            this.lblWidgetType.Margin = new Padding(3, 3, 3, 0);
            this.lblWidgetType.Name = "lblWidgetType";
            this.lblWidgetType.Size = new System.Drawing.Size(63, 14);
            this.lblWidgetType.StyleSetName = "DashboardForm";
            this.lblWidgetType.TabIndex = 4;
            this.lblWidgetType.Text = "Chart Type:";
            // 
            // txtWidgetType
            // 
            this.txtWidgetType.Location = new System.Drawing.Point(92, 66);
            this.txtWidgetType.Name = "txtWidgetType";
            this.txtWidgetType.ReadOnly = true;
            this.txtWidgetType.Size = new System.Drawing.Size(266, 20);
            this.txtWidgetType.TabIndex = 3;
            // 
            // pbxEmblem
            // 
            this.pbxEmblem.BackColor = System.Drawing.Color.White;
            this.pbxEmblem.BorderShadowColor = System.Drawing.Color.Empty;
            this.pbxEmblem.BorderStyle = UIElementBorderStyle.Solid;
            this.pbxEmblem.Location = new System.Drawing.Point(5, 7);
            this.pbxEmblem.Name = "pbxEmblem";
            this.pbxEmblem.Size = new System.Drawing.Size(80, 80);
            this.pbxEmblem.StyleSetName = "DashboardForm";
            this.pbxEmblem.TabIndex = 2;
            // 
            // lblWidgetName
            // 
            this.lblWidgetName.AutoSize = true;
            this.lblWidgetName.Location = new System.Drawing.Point(89, 8);
            this.lblWidgetName.Margin = new Padding(3, 3, 3, 0);
            this.lblWidgetName.Name = "lblWidgetName";
            this.lblWidgetName.Size = new System.Drawing.Size(59, 14);
            this.lblWidgetName.StyleSetName = "DashboardForm";
            this.lblWidgetName.TabIndex = 1;
            this.lblWidgetName.Text = "KPI Name:";
            // 
            // txtWidgetName
            // 
            this.txtWidgetName.Location = new System.Drawing.Point(92, 24);
            this.txtWidgetName.Name = "txtWidgetName";
            this.txtWidgetName.Size = new System.Drawing.Size(266, 20);
            this.txtWidgetName.TabIndex = 0;
            // 
            // errorProvider1
            // 
            this.errorProvider1.ContainerControl = this;
            // 
            // WidgetSettingsControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.pnlSettings);
            this.Name = "WidgetSettingsControl";
            this.Size = new System.Drawing.Size(389, 599);
            this.pnlSettings.ClientArea.ResumeLayout(false);
            this.pnlSettings.ClientArea.PerformLayout();
            this.pnlSettings.ResumeLayout(false);
            ((ISupportInitialize)(this.gbxFilters)).EndInit();
            this.gbxFilters.ResumeLayout(false);
            ((ISupportInitialize)(this.errorProvider1)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
