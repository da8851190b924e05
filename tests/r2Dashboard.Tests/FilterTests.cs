/*
 * Exercises lookup-backed widget filters against the rows they load. For the modality
 * multi-select, a click opens MultiSelectForm, which Dialogs.WhenShown answers. Keys selected
 * there become decimal values with display texts, and a restored filter preselects the same keys.
 * For combo filters, the defaults list every key with IncludeFilter false, and unchecking grid
 * rows narrows the data. For the organization structure filter, the default covers all six units,
 * a subset sets IncludeFilter, unchecking everything in its dialog makes the filter invalid, and
 * checking a unit checks its descendants.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Velneto.RISr2.Lib.Dashboard;
using Velneto.RISr2.r2Common.Controls;
using Velneto.RISr2.r2Dashboard.Factory;
using Velneto.RISr2.r2Dashboard.Filters;
using Velneto.RISr2.r2Dashboard.Forms;
using Xunit;

namespace r2Dashboard.Tests
{
    public class FilterTests
    {
        private static WidgetFilterData Data(string identifier, params object[] values)
        {
            // The values are passed as given, with IncludeFilter true.
            return new WidgetFilterData(identifier, WidgetFilterType.List, values.ToList(), true, null);
        }

        [Fact]
        public void MultiSelectFilterOffersTheLookupRowsAndKeepsTheSelection()
        {
            ModalityFilter filter = (ModalityFilter)WidgetFilterFactory.getWidgetFilter("ModalityFilter");
            List<string> offered = null;
            Dialogs.WhenShown<MultiSelectForm>(form =>
            {
                MultiSelectControl list = Dialogs.Find<MultiSelectControl>(form);
                // Records the descriptions of the rows selected when the dialog opens; six are
                // expected for a new filter.
                offered = list.SelectedRows.Select(r => r["DESCRIPTION"].ToString()).ToList();
                list.ClearSelection();
                // The keys are passed as strings and matched against MODALITY_KEY, yet the filter
                // data reports them as decimals 12m and 31m.
                list.AddSelectedRowsByKey(new[] { "12", "31" }, "MODALITY_KEY");
                form.DialogResult = DialogResult.OK;
            });
            // Clicking the filter control opens the dialog modally; the callback answers it before
            // PerformClick returns.
            filter.PerformClick();

            Assert.Equal(6, offered.Count);
            Assert.Contains("MR 3T", offered);
            WidgetFilterData data = filter.GetFilterData();
            Assert.Equal("ModalityFilter", data.Identifier);
            Assert.Equal(new List<object> { 12m, 31m }, data.Values);
            Assert.True(data.IncludeFilter);
            Assert.Equal("Ultrasound Room 1", data.DisplayTexts[31m]);

            ModalityFilter restored = new ModalityFilter();
            restored.SetFilterData(data);
            Dialogs.WhenShown<MultiSelectForm>(form =>
            {
                MultiSelectControl list = Dialogs.Find<MultiSelectControl>(form);
                // Reopening the restored filter lists its preselected keys: 12 and 31, in that
                // order.
                offered = list.SelectedRows.Select(r => r["MODALITY_KEY"].ToString()).ToList();
                // Clearing everything and confirming leaves an empty selection, which is why the
                // restored filter ends up invalid.
                list.ClearSelection();
                form.DialogResult = DialogResult.OK;
            });
            restored.PerformClick();

            Assert.Equal(new List<string> { "12", "31" }, offered);
            Assert.False(restored.IsValid);
        }

        [Fact]
        public void ComboFiltersOfferTheLookupRowsAndKeepTheSelection()
        {
            Dictionary<string, string> offered = new Dictionary<string, string>
            {
                { "BodyPartFilter", "(Blanks), Abdomen, Chest, Extremity, Head, Pelvis, Spine" },
                { "OrderPriorityFilter", "(Blanks), Pre-operative, Routine, STAT, Urgent" },
                { "StatusFilter", "Arrived, Discontinued, Exam Done, In Progress, Ordered, Scheduled" },
                { "ModalityTypeFilter", "CR, CT, MG, MR, US" },
                { "PatientClassFilter", "Day Case, Emergency, Inpatient, Outpatient" }
            };
            foreach (KeyValuePair<string, string> entry in offered)
            {
                WidgetFilterData all = WidgetFilterFactory.getWidgetFilter(entry.Key).GetFilterData();
                // Each key is mapped through DisplayTexts and joined in value order. With every
                // row selected, the filter includes nothing, so IncludeFilter is false.
                Assert.Equal(entry.Value, string.Join(", ", all.Values.Select(k => all.DisplayTexts[k])));
                Assert.False(all.IncludeFilter);
            }

            BodyPartFilter filter = new BodyPartFilter();
            // Unchecks what a click in the drop-down unchecks: all rows but (Blanks) and Chest.
            foreach (var row in filter.Rows.Where(r => !new[] { "0", "2" }.Contains((string)r.Cells["BODY_PART_KEY"].Value)))
            {
                // The Value setter writes the Selected cell of the row, so only keys "0" and "2"
                // remain selected.
                row.Cells["Selected"].Value = false;
            }
            WidgetFilterData data = filter.GetFilterData();
            Assert.Equal("BodyPartFilter", data.Identifier);
            // Body part keys stay strings, unlike the decimal modality and organization keys.
            Assert.Equal(new List<object> { "0", "2" }, data.Values);
            Assert.True(data.IncludeFilter);
            Assert.Equal("Chest", data.DisplayTexts["2"]);

            BodyPartFilter restored = new BodyPartFilter();
            restored.SetFilterData(data);
            // The control text joins the display texts of the selection with ", ".
            Assert.Equal("(Blanks), Chest", restored.Text);
            Assert.True(restored.IsValid);
            // Data with no values leaves nothing selected, and the filter reports invalid.
            restored.SetFilterData(Data("BodyPartFilter"));
            Assert.False(restored.IsValid);
        }

        [Fact]
        public void OrganizationStructureFilterStartsWithAllUnitsAndKeepsASubset()
        {
            OrganizationStructureFilter filter = (OrganizationStructureFilter)WidgetFilterFactory.getWidgetFilter("OrganizationStructureFilter");
            WidgetFilterData all = filter.GetFilterData();
            // The values are sorted before comparing, because their default order is not part of
            // the check.
            Assert.Equal(new List<object> { 1m, 2m, 3m, 4m, 5m, 6m }, all.Values.OrderBy(v => v).ToList());
            Assert.False(all.IncludeFilter);

            filter.SetFilterData(Data("OrganizationStructureFilter", 2m, 4m));
            WidgetFilterData subset = filter.GetFilterData();
            Assert.Equal(new List<object> { 2m, 4m }, subset.Values);
            Assert.True(subset.IncludeFilter);
            Assert.Equal("North Campus", subset.DisplayTexts[2m]);

            Dialogs.WhenShown<OrganizationStructureFilterForm>(form =>
            {
                // The handler is called directly, with the form as sender, instead of clicking a
                // button.
                form.btnUncheckAll_Click(form, System.EventArgs.Empty);
                form.DialogResult = DialogResult.OK;
            });
            filter.PerformClick();
            Assert.False(filter.IsValid);
        }

        [Fact]
        public void CheckingAnOrgUnitChecksItsDescendants()
        {
            using (OrganizationStructureFilterForm form = new OrganizationStructureFilterForm(new List<string>(), true))
            {
                form.CheckOrgKeysInTree(new List<string> { "2" });
                // Checking unit 2 also checks units 4 and 5 below it in the tree. The keys are
                // sorted because their order is not asserted.
                Assert.Equal(new List<string> { "2", "4", "5" }, form.GetAllCheckedOrgKeys().OrderBy(k => k).ToList());
            }
        }
    }
}
