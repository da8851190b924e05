/*
 * Wraps an OrganizationStructureFilterTree in a dialog. The constructor builds the tree either
 * from the allowed org keys or, when allowAllOrgKeys is true, from every ORG_STRUCTURE_KEY in the
 * organisation structure lookup. The public methods check nodes by key, read back the checked keys
 * and expose the tree's stored table. OK and Cancel close through their DialogResult, while
 * Uncheck All first checks every node and then unchecks them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Velneto.RISr2.Datastore;
using Velneto.RISr2.Datastore.WebReference;
using Velneto.RISr2.r2Common.ControlIntercept;
using Velneto.RISr2.r2Dashboard.Controls;

namespace Velneto.RISr2.r2Dashboard.Forms
{
    /// <summary>
    /// Dialog around the organisation structure tree: the user checks the org units to filter on.
    /// </summary>
    public class OrganizationStructureFilterForm : Form
    {
        private OrganizationStructureFilterTree orgTree;
        private Button btnOK;
        private Button btnCancel;
        private Button btnUncheckAll;
        private FlowLayoutPanel pnlButtons;

        /// <param name="allowedOrgKeys">the org units the user may check</param>
        /// <param name="allowAllOrgKeys">true: every org unit may be checked</param>
        public OrganizationStructureFilterForm(List<string> allowedOrgKeys, bool allowAllOrgKeys)
        {
            InitializeComponent();
            btnOK.Text = GUIIntercept.ApplyTranslation(btnOK.Text);
            btnCancel.Text = GUIIntercept.ApplyTranslation(btnCancel.Text);
            btnUncheckAll.Text = GUIIntercept.ApplyTranslation(btnUncheckAll.Text);
            Text = GUIIntercept.ApplyTranslation(Text);

            if (allowAllOrgKeys)
            {
                // With allowAllOrgKeys the passed list is discarded and replaced by the keys of
                // the lookup DataSet's first table.
                DataSet orgStructure = RISDataStore.getInstance().getLookupTable(new OrganizationStructure().DataSetName);
                allowedOrgKeys = AllOrgKeys(orgStructure.Tables[0]);
            }
            orgTree.InitTree(allowedOrgKeys);
        }

        public void CheckAllTreeNodes()
        {
            // The keys come from the tree's own stored table rather than from the lookup, so
            // exactly the keys that table holds are checked.
            orgTree.CheckOrgKeysInTree(AllOrgKeys(orgTree.StoredDataTable));
        }

        public List<string> GetAllCheckedOrgKeys()
        {
            return orgTree.lstAllCheckedOrgKeys;
        }

        public void CheckOrgKeysInTree(List<string> orgKeysToCheck)
        {
            orgTree.CheckOrgKeysInTree(orgKeysToCheck);
        }

        public DataTable GetStoredDataTable()
        {
            return orgTree.StoredDataTable;
        }

        public void btnUncheckAll_Click(object sender, EventArgs e)
        {
            // Unchecking the root clears its descendants; Mono raises AfterCheck only when the
            // root's state changes, so it is checked first.
            CheckAllTreeNodes();
            orgTree.UnCheckAllNodes();
        }

        /// <summary>
        /// Reads ORG_STRUCTURE_KEY from each row as text. A DBNull value becomes an empty string
        /// through ToString.
        /// </summary>
        private static List<string> AllOrgKeys(DataTable orgStructureTable)
        {
            return orgStructureTable.AsEnumerable().Select(row => row["ORG_STRUCTURE_KEY"].ToString()).ToList();
        }

        private void InitializeComponent()
        {
            this.orgTree = new OrganizationStructureFilterTree();
            this.btnOK = new Button();
            this.btnCancel = new Button();
            this.btnUncheckAll = new Button();
            this.pnlButtons = new FlowLayoutPanel();
            this.pnlButtons.SuspendLayout();
            this.SuspendLayout();
            // 
            // orgTree
            // 
            this.orgTree.Dock = DockStyle.Fill;
            this.orgTree.Name = "orgTree";
            // 
            // buttons
            // 
            this.btnOK.DialogResult = DialogResult.OK;
            this.btnOK.Name = "btnOK";
            this.btnOK.Text = "OK";
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Text = "Cancel";
            this.btnUncheckAll.AutoSize = true;
            this.btnUncheckAll.Name = "btnUncheckAll";
            this.btnUncheckAll.Text = "Uncheck All";
            this.btnUncheckAll.Click += new EventHandler(this.btnUncheckAll_Click);
            this.pnlButtons.Controls.Add(this.btnCancel);
            this.pnlButtons.Controls.Add(this.btnOK);
            this.pnlButtons.Controls.Add(this.btnUncheckAll);
            this.pnlButtons.Dock = DockStyle.Bottom;
            this.pnlButtons.FlowDirection = FlowDirection.RightToLeft;
            this.pnlButtons.Height = 35;
            // 
            // OrganizationStructureFilterForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(360, 420);
            this.Controls.Add(this.orgTree);
            this.Controls.Add(this.pnlButtons);
            this.FormBorderStyle = FormBorderStyle.SizableToolWindow;
            this.Name = "OrganizationStructureFilterForm";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Organization Structure";
            this.pnlButtons.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
