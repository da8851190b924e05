/*
 * Tests widget settings on a pie widget whose SQL carries placeholders. WidgetSettingsControl
 * builds one filter control per FilterData entry, in order. SaveValues writes back only when every
 * filter is valid and otherwise leaves the widget's list object untouched. On the tile form, the
 * Additional Filters dialog adds or removes the referral-source extended filter. BuildWidgetSQL
 * expands the placeholders into a join and a bound IN clause. In the appearance dialog, OK keeps a
 * change and Cancel discards it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Velneto.RISr2.Lib.Dashboard;
using Velneto.RISr2.r2Dashboard;
using Velneto.RISr2.r2Dashboard.Controls;
using Velneto.RISr2.r2Dashboard.Factory;
using Velneto.RISr2.r2Dashboard.Filters;
using Velneto.RISr2.r2Dashboard.Forms;
using Velneto.RISr2.r2Dashboard.Interfaces;
using Velneto.RISr2.r2Dashboard.Settings;
using Velneto.RISr2.r2Dashboard.Utils;
using Xunit;

namespace r2Dashboard.Tests
{
    public class SettingsTests
    {
        // A pie whose SQL carries the [##...PlaceHolder##] markers.
        private const string PieWidget = "ProdPercentOfStudiesPerformedByModalityType";

        private static WidgetFilterData Data(string identifier, params object[] values)
        {
            // ComboBox-type data with IncludeFilter true and the given keys.
            return new WidgetFilterData(identifier, WidgetFilterType.ComboBox, values.ToList(), true, null);
        }

        private static WidgetFilterData ReferralSources(params object[] keys)
        {
            // Building the data through the extended filter itself makes it carry what
            // GetFilterData adds, such as the parent table ORDERS checked later.
            IWidgetFilter filter = WidgetExtendedFilterFactory.getExtendedWidgetFilter(ReferralSourceFilter.Identifier);
            filter.SetFilterData(Data(ReferralSourceFilter.Identifier, keys));
            return filter.GetFilterData();
        }

        private static void Click(Control parent, string name)
        {
            ((Button)parent.Controls.Find(name, true).Single()).PerformClick();
        }

        // Sets the extended filter's check in the Additional Filters dialog and answers OK; returns
        // the check it had.
        private static bool ToggleReferralSource(Form form, bool check)
        {
            // The dialog callback overwrites this during the click's modal loop, before the method
            // returns.
            bool wasChecked = !check;
            Dialogs.WhenShown<AdditionalFiltersForm>(dialog =>
            {
                CheckedListBox list = Dialogs.Find<CheckedListBox>(dialog);
                // The items are the extended filters' identifiers; if the identifier were absent,
                // IndexOf would give -1 and GetItemChecked would throw.
                int index = list.Items.IndexOf(ReferralSourceFilter.Identifier);
                wasChecked = list.GetItemChecked(index);
                list.SetItemChecked(index, check);
                dialog.DialogResult = DialogResult.OK;
            });
            Click(form, "btnAdditionalFilters");
            return wasChecked;
        }

        [Fact]
        public void SettingsControlBuildsOneFilterPerEntryAndSavesOnlyValidFilters()
        {
            // Each call gives a new widget from the factory. The referral-source data is appended
            // last, after the pie's standard filters.
            IWidget widget = WidgetFactory.getWidget(PieWidget);
            widget.FilterData.Add(ReferralSources("2"));
            List<string> identifiers = widget.FilterData.Select(f => f.Identifier).ToList();
            using (WidgetSettingsControl control = new WidgetSettingsControl())
            {
                control.InitWithWidgetData(widget);
                List<IWidgetFilter> filters = Dialogs.Find<FlowLayoutPanel>(control).Controls.OfType<IWidgetFilter>().ToList();
                // Each control's type name equals its entry's identifier, and the controls appear
                // in the same order as the entries.
                Assert.Equal(identifiers, filters.Select(f => f.GetType().Name));
                Assert.Equal(new List<object> { "2" }, filters.Last().GetFilterData().Values);

                IWidgetFilter patientClass = filters.OfType<PatientClassFilter>().Single();
                // The patient class filter is the second entry, which is why the check below reads
                // FilterData[1].
                patientClass.SetFilterData(Data(PatientClassFilter.Identifier, "3"));
                Assert.True(control.SaveValues());
                Assert.Equal(identifiers, widget.FilterData.Select(f => f.Identifier));
                Assert.Equal(new List<object> { "3" }, widget.FilterData[1].Values);
                Assert.Equal("ORDERS", widget.FilterData.Last().CustomColumnParentTable);

                List<WidgetFilterData> saved = widget.FilterData;
                // Empty values make the patient class filter invalid, so SaveValues returns false
                // and the widget keeps the list it had.
                patientClass.SetFilterData(Data(PatientClassFilter.Identifier));
                Assert.False(control.SaveValues());
                Assert.Same(saved, widget.FilterData);
            }
        }

        [Fact]
        public void AdditionalFiltersAddsACheckedAndRemovesAnUncheckedExtendedFilter()
        {
            using (EditWidgetTileForm form = new EditWidgetTileForm(WidgetFactory.getWidget(PieWidget)))
            {
                // Shown modelessly, so the test keeps running and drives the form with button
                // clicks.
                form.Show();
                Control.ControlCollection panel = Dialogs.Find<FlowLayoutPanel>(Dialogs.Find<WidgetSettingsControl>(form)).Controls;
                // The number of standard filter controls, before any extended filter is added.
                int standard = panel.Count;
                Assert.False(ToggleReferralSource(form, true));
                // Checking the extended filter adds two controls at the end: one tagged with its
                // identifier, then the filter itself.
                Assert.Equal(standard + 2, panel.Count);
                Assert.Equal(ReferralSourceFilter.Identifier, panel[standard].Tag);
                Assert.IsType<ReferralSourceFilter>(panel[standard + 1]);

                // Unchecking reports the previous check as true and removes both added controls.
                Assert.True(ToggleReferralSource(form, false));
                Assert.Equal(standard, panel.Count);
                Assert.DoesNotContain(panel.Cast<Control>(), c => c is IWidgetExtendedFilter || ReferralSourceFilter.Identifier.Equals(c.Tag));
            }
        }

        [Fact]
        public void ExtendedFilterFillsThePlaceHoldersAndAddsItsCondition()
        {
            IWidget widget = WidgetFactory.getWidget(PieWidget);
            widget.FilterData.Add(ReferralSources("1", "3"));
            Dictionary<string, object> binds = new Dictionary<string, object>();

            string sql = WidgetDataManager.BuildWidgetSQL(widget.WidgetCompoundSQL, widget.FilterData, binds);

            // The extended filter joins ORDERS as EXT0 on ORDER_KEY and carries
            // REFERRAL_SOURCE_KEY into the inner select, where the outer condition reads it
            // through alias M.
            Assert.Contains("select EXT0.REFERRAL_SOURCE_KEY REFERRAL_SOURCE_KEY, ", sql);
            Assert.Contains("from ORDERS EXT0, ", sql);
            Assert.Contains("where EXT0.ORDER_KEY = s.ORDER_KEY AND ", sql);
            // There is one bind per key, numbered from 0. Keys "1" and "3" give
            // ReferralSourceFilter0 = "1" and ReferralSourceFilter1 = "3".
            Assert.Contains("WHERE M.REFERRAL_SOURCE_KEY IN (:ReferralSourceFilter0, :ReferralSourceFilter1) GROUP BY", sql);
            Assert.Equal("3", binds["ReferralSourceFilter1"]);
        }

        [Fact]
        public void AppearanceOkKeepsAChangeAndCancelRestoresThePreviousValue()
        {
            IWidget widget = WidgetFactory.getWidget(PieWidget);
            // Two rounds on the same widget: 40 confirmed with OK, then 70 dismissed with Cancel.
            // A final value of 40 shows Cancel restored the value from before its round.
            foreach (int value in new[] { 40, 70 })
            {
                // Registered before each ShowDialog; the TrackBar is found by its control name
                // "Label Extent".
                Dialogs.WhenShown<WidgetAppearanceSettingsForm>(form =>
                {
                    ((TrackBar)form.Controls.Find("Label Extent", true).Single()).Value = value;
                    Click(form, value == 40 ? "ubOK" : "ubCancel");
                });
                using (WidgetAppearanceSettingsForm form = new WidgetAppearanceSettingsForm(widget))
                {
                    // Blocks until the callback's button click closes the dialog.
                    form.ShowDialog();
                }
            }
            // The stored pie label extent reads back as the double 40.0.
            Assert.Equal(40.0, widget.GetPropertyValue(PropertyIdentifier.PieLabelExtent));
        }
    }
}
