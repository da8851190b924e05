/*
 * Base for filters shown as a button that opens a multi-select dialog over a lookup table from
 * RISDataStore. A click loads the table, marks the held keys and shows the dialog; on OK, the held
 * keys are replaced with the chosen rows' value-member strings. The held key list is the filter's
 * state: GetFilterData turns it into decimals, SetFilterData overwrites it, and IsValid checks it.
 * Subclasses pass the column names, table and data set to the constructor and set mIdentifier
 * themselves.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Collections.Generic;
using System.Data;
using Velneto.RISr2.r2Common.Controls;
using Velneto.RISr2.r2Dashboard.Interfaces;
using Velneto.RISr2.Lib.Dashboard;
using Velneto.RISr2.Datastore;

namespace Velneto.RISr2.r2Dashboard.Filters
{
	public abstract class MultiSelectFilterBase : Button, IWidgetFilter
	{
		protected string mIdentifier = String.Empty;
		protected string mValueMember = String.Empty;
		protected string mDisplayMember = String.Empty;
		protected string mTableName = String.Empty;
		protected string mDataSetName = String.Empty;
		protected DataTable mDataSource = new DataTable();
		protected MultiSelectForm mMultiSelectFrm;
		protected MultiSelectControl mMultiSelectCtr;
        /// <summary>
        /// Holds the keys as strings; while it is empty, the next load fills it with every row's
        /// key.
        /// </summary>
        List<string> mCurrentSelectedValues = new List<string>();

        #region Properties

        #region IWidgetFilter Members

        public abstract string FilterName { get; }

		public WidgetFilterType WidgetType
		{
			get { return WidgetFilterType.List; }
		}

		public bool IsValid
		{
                        // This works out as invalid only when the control has a data source and no
                        // keys are held; with keys held, or with neither, the filter is valid.
                        get { return !((mMultiSelectCtr.DataSource != null || this.mCurrentSelectedValues.Count != 0) && mCurrentSelectedValues.Count <= 0); }
		}

		#endregion

		#endregion

		#region Ctors
		public MultiSelectFilterBase(string valueMember, string displayMember, string tableName, string dataSetName)
		{
			init();

			mValueMember = valueMember;
			mDisplayMember = displayMember;
			mTableName = tableName;
			mDataSetName = dataSetName;

			mDataSource = new DataTable();

			mMultiSelectCtr = new MultiSelectControl();
			mMultiSelectFrm = new MultiSelectForm(mMultiSelectCtr);

			mMultiSelectFrm.StartPosition = FormStartPosition.CenterParent;
		}
		#endregion
		#region Event Handlers

		private void MultiSelectFilterBase_Click(object sender, EventArgs e)
		{
			PopulateControlWithData();
			// Marks the held keys before the dialog opens, so it shows the current selection.
			SelectRowsByKey(mCurrentSelectedValues);
            mMultiSelectCtr.ClearValues();
			if (mMultiSelectFrm.ShowDialog() == DialogResult.OK)
			{
				mCurrentSelectedValues.Clear();
				mCurrentSelectedValues.AddRange(GetListOfKeysFromRows(mMultiSelectCtr.SelectedRows));
			}
			else
			{
				// On cancel, the held keys stay as they were and the grid is reset to them.
				SelectRowsByKey(mCurrentSelectedValues);
			}
		}
		#endregion
		#region Private Helpers
		private void init()
		{
			this.AutoSize = true;
			this.Size = new Size(45, 45);
			this.Image = global::Velneto.RISr2.r2Dashboard.Properties.Resources.Modality;
			this.ImageAlign = ContentAlignment.MiddleCenter;

			this.Click += new EventHandler(MultiSelectFilterBase_Click);
		}

		List<string> GetListOfKeysFromRows(List<DataRow> aLstRows)
		{
			List<string> rows = new List<string>();
			foreach (DataRow r in aLstRows)
			{
				// Takes each key from the row's value member column.
				rows.Add(r[mValueMember].ToString());
			}
			return rows;
		}

		private void PopulateControlWithData()
		{
			DataSet aDataSet = RISDataStore.getInstance().getLookupTable(mDataSetName);
			mDataSource = aDataSet.Tables[mTableName];
			mMultiSelectCtr.DataSource = mDataSource;
			mMultiSelectCtr.ValueMember = mValueMember;
			mMultiSelectCtr.DisplayMember = mDisplayMember;

			// With nothing held, every row counts as selected, so a first open shows all rows
			// checked.
			if (mCurrentSelectedValues.Count == 0)
			{
				List<string> currentRows = new List<string>();
				foreach (DataRow row in mDataSource.Rows)
				{
					currentRows.Add(row[mValueMember].ToString());
				}
				mCurrentSelectedValues = currentRows;
			}
		}

		private void SelectRowsByKey(List<string> listOfKeysToSelect)
		{
			if (mMultiSelectCtr.DataSource != null)
			{
				mMultiSelectCtr.ClearSelection();
				mMultiSelectCtr.AddSelectedRowsByKey(listOfKeysToSelect.ToArray(), mValueMember);
			}
		}
		#endregion

		#region IWidgetFilter Members

		public WidgetFilterData GetFilterData()
		{
	        List<Object> values = new List<object>();
	 
            foreach(string lKey in mCurrentSelectedValues)
            {
                // Decimal.Parse uses the current culture, and a key that is not numeric throws
                // FormatException; for example, key "12" becomes 12m.
                values.Add(Decimal.Parse(lKey));
            }

            Dictionary<Object, string> aInfo = new Dictionary<object, string>();
            DataRow[] rows = mMultiSelectCtr.SelectedRows.ToArray();
            foreach (DataRow row in rows)
            {
                aInfo.Add(row[mValueMember], row[mDisplayMember].ToString());
            }

            // False when every row is selected or no data source is bound, true otherwise; for
            // example, 5 rows with 5 keys gives false, and 3 keys gives true.
            Boolean includeFilter = (mMultiSelectCtr.DataSource != null) ? !(mMultiSelectCtr.DataSource.Rows.Count == values.Count) : false;

            WidgetFilterData wfd = new WidgetFilterData(mIdentifier, this.WidgetType, values, includeFilter, aInfo);
	        return wfd;
		}

		#endregion

        #region IWidgetFilter Members

        public void SetFilterData(WidgetFilterData filterData)
        {
            if(filterData != null && filterData.Values != null && filterData.Values.Count > 0)
            {
                mCurrentSelectedValues.Clear();

                List<string> lList = new List<string>();
                foreach (Object lObject in filterData.Values)
                {
                    lList.Add(lObject.ToString());
                }

                mCurrentSelectedValues.AddRange(lList);
                // Only re-marks rows when a data source is bound; otherwise the keys are kept, and
                // since the list is no longer empty, the next click applies them instead of
                // selecting all.
                SelectRowsByKey(mCurrentSelectedValues);
            }
        }

        #endregion
    }
}
