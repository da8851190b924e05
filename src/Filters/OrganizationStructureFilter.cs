/*
 * Provides an organization structure filter as a button that opens a tree picker form. The form is
 * built once in the constructor with every node checked, so the held key list starts as all
 * organization units. Each click rebuilds the tree's checks from the held keys, and OK replaces
 * them with the form's checked keys. GetFilterData turns the held keys into decimals and looks up
 * their descriptions in the form's stored table.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Velneto.RISr2.r2Dashboard.Forms;
using Velneto.RISr2.r2Dashboard.Interfaces;
using System.Drawing;
using Velneto.RISr2.Lib.Dashboard;
using Velneto.RISr2.Datastore;
using System.Linq;
using Velneto.RISr2.r2Dashboard.Properties;
using System.Data;

namespace Velneto.RISr2.r2Dashboard.Filters
{
    public class OrganizationStructureFilter : Button, IWidgetFilter
    {
        public static string Identifier = "OrganizationStructureFilter";

        /// <summary>
        /// Holds the selection as ORG_STRUCTURE_KEY strings; the form's own checks are copied into
        /// it only on OK.
        /// </summary>
        private List<string> currentlyCheckedOrgKeys;
        private OrganizationStructureFilterForm frmOrgPicker;

        public OrganizationStructureFilter()
		{
			init();
            currentlyCheckedOrgKeys = new List<string>();
            frmOrgPicker = new OrganizationStructureFilterForm(new List<string>(), true);
            frmOrgPicker.CheckAllTreeNodes();
            currentlyCheckedOrgKeys.Clear(); 
            currentlyCheckedOrgKeys.AddRange(frmOrgPicker.GetAllCheckedOrgKeys());
            
            Click += new EventHandler(OrganizationStructureFilter_Click);
		}

		#region Private Helpers
		private void init()
		{
			Size = new Size(45, 45);
			Image = Properties.Resources.OrgStructure_32;
			ImageAlign = ContentAlignment.MiddleCenter;
            
		}
		#endregion


        #region Event Handlers
        void OrganizationStructureFilter_Click(object sender, System.EventArgs e)
        {
            frmOrgPicker.btnUncheckAll_Click(this, EventArgs.Empty); //force all nodes to be unchecked in case there was some leftover state from before
            frmOrgPicker.CheckOrgKeysInTree(currentlyCheckedOrgKeys);

            if (frmOrgPicker.ShowDialog() == DialogResult.OK)
            {
                // Cancel leaves the held keys unchanged, and the tree is re-synced from them on
                // the next click.
                this.currentlyCheckedOrgKeys.Clear();
                this.currentlyCheckedOrgKeys.AddRange(frmOrgPicker.GetAllCheckedOrgKeys());
            }
        }
        #endregion

        #region  IWidgetFilter Members

        public string FilterName
        {
            get { return "Organization Structure Filter"; }
        }

        public bool IsValid
        {
            get { return (this.currentlyCheckedOrgKeys.Count > 0); }
        }

        public WidgetFilterType WidgetType
        {
            get { return WidgetFilterType.List; }
        }

        public WidgetFilterData GetFilterData()
        {
            List<Object> values = new List<object>();
            foreach(string lKey in currentlyCheckedOrgKeys)
            {
                // Decimal.Parse uses the current culture, and a non-numeric key throws
                // FormatException.
                values.Add(Decimal.Parse(lKey));
            }

            Dictionary<Object, string> aInfo = new Dictionary<object, string>();
            DataTable dataTableOfAllOrgUnits = frmOrgPicker.GetStoredDataTable(); 
            // Matches each table row by its key text against the held keys, so a key with no row
            // gets no description but is still sent as a value.
            DataRow[] selectedOrgUnitDataRows = dataTableOfAllOrgUnits.AsEnumerable().Where(row => currentlyCheckedOrgKeys.Contains(row["ORG_STRUCTURE_KEY"].ToString())).ToArray();
            foreach (DataRow row in selectedOrgUnitDataRows)
            {
                aInfo.Add(row["ORG_STRUCTURE_KEY"], row["DESCRIPTION"].ToString());
            }

            // False only when every row of the table matched; for example, 4 units with all 4 keys
            // held gives false, and 3 keys gives true.
            Boolean includeFilter = !(selectedOrgUnitDataRows.Length == dataTableOfAllOrgUnits.Rows.Count);
            WidgetFilterData wfd = new WidgetFilterData(Identifier, this.WidgetType, values, includeFilter, aInfo);
            
            return wfd;
        }

        #endregion

        public void SetFilterData(WidgetFilterData filterData)
        {
            if (filterData != null && filterData.Values != null && filterData.Values.Count > 0)
            {
                List<string> lList = new List<string>();
                foreach (Object lObject in filterData.Values)
                {
                    lList.Add(lObject.ToString());
                }

                this.currentlyCheckedOrgKeys.Clear();
                // Only the held keys change here; the tree picks them up on the next click.
                this.currentlyCheckedOrgKeys.AddRange(lList);
            }
        }

        /// <summary>
        /// Returns a new list holding the same strings, so changes to it do not touch the source
        /// list.
        /// </summary>
        private List<string> CopyList(List<string> listToCopy)
        {
            List<string> copy = new List<string>();
            copy.AddRange(listToCopy);

            return copy;
        }
    }
}
