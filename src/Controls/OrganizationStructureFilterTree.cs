using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using Velneto.RISr2.r2Common.Utils;
using Velneto.RISr2.r2Common.Controls;
using Velneto.RISr2.Datastore;
using WebReference = Velneto.RISr2.Datastore.WebReference;


namespace Velneto.RISr2.r2Dashboard.Controls
{
    public partial class OrganizationStructureFilterTree : UserControl
    {
        #region Variables

        public bool Loaded = false;
        
       	private List<TreeNodeCS> mTempListOfNodes = new List<TreeNodeCS>();
        private List<decimal> mAllowedOrgKeys;
        private List<string> mAllCheckedNodeOrgKeys;
        private Velneto.RISr2.Datastore.WebReference.OrganizationStructure mDsOrgStructure = new Velneto.RISr2.Datastore.WebReference.OrganizationStructure();
        
        #endregion

        /// <summary>
        /// Get the keys for each org structure node in the tree. This will return a property and will often
        /// not include the parent orgs.
        /// This is public to allow morph to call it to get the org keys of the nodes in the tree so it can
        /// build the list of users who have them in their permissions
        /// </summary>
        public List<string> lstAllCheckedOrgKeys
        {
            get
            {
            	// Rebuilt on every read into the same list instance, so a list held from an
            	// earlier read changes too.
            	ListAllCheckedOrgKeys();
            	return mAllCheckedNodeOrgKeys;
            }
        }
        
        /// <summary>
        /// This can only be called after the tree is created so as to get the one that has only the allowed orgkeys in it.
        /// </summary>
        public DataTable StoredDataTable
        {
            get
            {
                // Before InitTree this is the empty table of the initial instance.
                return mDsOrgStructure.ORG_STRUCTURE;
            }
        }
        
        public OrganizationStructureFilterTree()
        {
            InitializeComponent();
            mAllCheckedNodeOrgKeys = new List<string>();
        }

        /// <summary>
        /// Creates the tree to present to the user
        /// </summary>
        /// <param name="UserAllowedOrgKeys">The users allowed orgkeys</param>
        public void InitTree(List<string> UserAllowedOrgKeys)
        {
            // The empty instance from the field initialiser is used only for its DataSetName and
            // is then replaced by the lookup table.
            mDsOrgStructure = (Velneto.RISr2.Datastore.WebReference.OrganizationStructure) 
                Velneto.RISr2.Datastore.RISDataStore.getInstance().getLookupTable( mDsOrgStructure.DataSetName );
           
            decimal rootOrgKey = OrganizationStructureHelper.GetRootOrganization();

            // If the root key has no row, row is null and the next lines throw.
            WebReference.OrganizationStructure.ORG_STRUCTURERow row = mDsOrgStructure.ORG_STRUCTURE.FindByORG_STRUCTURE_KEY(rootOrgKey);
            
            TreeNodeCS node = new TreeNodeCS();
            node.NodeValue = rootOrgKey;
            // The root shows DESCRIPTION, while child nodes show CODE.
            node.Tag = new TreeNodeInfo(rootOrgKey, row.DESCRIPTION);
            node.Text = row.DESCRIPTION;
            trvOrg.Nodes.Add(node);

            // Convert the user keys from string to decimal so we can filter out the keys in the tree that the user isn't allowed to see
            List<decimal> aUserAllowedOrgKeys = new List<decimal>();
            foreach (string orgKey in UserAllowedOrgKeys)
            {
                // A key that is not a number throws FormatException and no children are built. The
                // root node has already been added by then.
                aUserAllowedOrgKeys.Add(decimal.Parse(orgKey));
            }

            if (aUserAllowedOrgKeys.Contains(rootOrgKey))
            {
                node.ForeColor = Color.Black;
            }
            else
            {
                node.ForeColor = Color.LightGray;
            }

            mAllowedOrgKeys = aUserAllowedOrgKeys;

            BuildTrimmedUltraTree(node, aUserAllowedOrgKeys);
            trvOrg.ExpandAll();
        }

        /// <summary>
        /// Loads up and traverses all the nodes in the tree comparing each one to the keys we are interested in
        /// having checked, we check(display the node for selection) selected on the node that matches a key in our
        /// alstOfOrgKeysToCheckKeys so that the user can delete them.
        /// </summary>
        /// <param name="alstOfOrgKeysToCheck">Keys we are interested in having checked</param>
        public void CheckOrgKeysInTree(List<string> alstOfOrgKeysToCheck)
        {
            foreach (TreeNodeCS tnCS in trvOrg.Nodes)
            {
            	// Keys are matched as strings against Value.ToString(), so callers must pass the
            	// same text form. For example "5.0" does not match a value that prints as "5".
            	// Ticking a node here fires the cascade, which ticks all its descendants whatever
            	// their key.
            	if (alstOfOrgKeysToCheck.Contains(tnCS.Value.ToString()) && 
            	    mAllowedOrgKeys.Contains(Convert.ToDecimal(tnCS.Value)))
            	{
            		tnCS.Checked = true;
            	}
        		// Check the child nodes of this tree node
            	CheckOrgKeyChildNodesInTree(tnCS, alstOfOrgKeysToCheck);
            }
        }
        
        /// <summary>
        /// Set the checked node to false;
        /// </summary>
        public void UnCheckAllNodes()
        {
            // Unticking the root cascades to clear every node. This throws if InitTree has not yet
            // added a root.
            trvOrg.Nodes[0].Checked = false;
        }

        /// <summary>
        /// Takes the given tree node and checks each of its child nodes, recursively, whose key is in the
        /// passed list and allowed for the user
        /// </summary>
        /// <param name="tn">The parent node to search for children</param>
        /// <param name="alstOfOrgKeysToCheck">The orgKeys we want to have checked</param>
		private void CheckOrgKeyChildNodesInTree(TreeNodeCS tn, List<string> alstOfOrgKeysToCheck)
        {
			foreach(TreeNodeCS tnCS in tn.Nodes)
            {
            	if (alstOfOrgKeysToCheck.Contains(tnCS.Value.ToString()) &&
            	    mAllowedOrgKeys.Contains(Convert.ToDecimal(tnCS.Value)))
            	{
            		tnCS.Checked = true;
            	}
            	// Check the child nodes of this tree node
            	CheckOrgKeyChildNodesInTree(tnCS, alstOfOrgKeysToCheck);
            }
        }
        
		private void trvOrg_BeforeSelect(object sender, TreeViewCancelEventArgs e)
		{
			// Selection is always cancelled, so no node is ever highlighted; only checkboxes
			// change.
			e.Cancel = true;
		}        
        
		private void trvOrg_BeforeCheck(object sender, TreeViewCancelEventArgs e)
		{
			// Only user clicks and key presses are blocked on greyed nodes. Changes made in code
			// arrive with TreeViewAction.Unknown and pass, so the cascade in trvOrg_AfterCheck can
			// tick greyed descendants.
			e.Cancel = (e.Node.ForeColor == Color.LightGray && e.Action != TreeViewAction.Unknown);
		}
        
        private void trvOrg_KeyDown(object sender, KeyEventArgs e)
        {
        	// Every key is marked handled on the tree.
        	e.Handled = true;
        }
        
        private void trvOrg_AfterCheck(object sender, TreeViewEventArgs e)
        {
        	// Detached while descendants are ticked below, so each Checked change doesn't re-enter
        	// this handler and cascade again. It must be reattached at the end; an exception
        	// before that leaves the tree without cascading.
        	trvOrg.AfterCheck -= trvOrg_AfterCheck;
        	
        	bool isChecked = e.Node.Checked;
        	
        	// Since this may have children get the list of all the children
        	mTempListOfNodes.Clear();
        	foreach (TreeNodeCS tnCS in e.Node.Nodes)
    		{
    			FindAllChildNodes(tnCS);
    		}

    		if (mTempListOfNodes.Count > 0)
    		{
    			foreach (TreeNodeCS tnCS in mTempListOfNodes)
    			{
    				tnCS.Checked = isChecked;
    				// A ticked descendant turns grey, so BeforeCheck stops the user unticking it
    				// alone; it can only be cleared from an ancestor. On untick, allowed nodes
    				// return to black and disallowed ones stay grey.
    				if (tnCS.Checked == true || !mAllowedOrgKeys.Contains(Convert.ToDecimal(tnCS.Value)))
    				{
    					tnCS.ForeColor = Color.LightGray;
    				}
    				else
    				{
    					tnCS.ForeColor = Color.Black;
    				}
    			}
    		}
    		
        	trvOrg.AfterCheck += trvOrg_AfterCheck;
        }
        
        private void FindAllChildNodes(TreeNodeCS tn)
    	{
    		mTempListOfNodes.Add(tn);
    		
    		foreach (TreeNodeCS tnCS in tn.Nodes)
    		{
    			FindAllChildNodes(tnCS);
    		}
    		
    		return;
    	}
        
        /// <summary>
        /// Takes the given tree node searches for child nodes, if its switched on in our passed list
        /// or the node has children of its own, the node will be added as a child to the given parent
        /// node
        /// </summary>
        /// <param name="aParentNode"></param>
        /// <param name="lstUserOrgKeys"></param>
        private void BuildTrimmedUltraTree(TreeNodeCS aParentNode, List<decimal> lstUserOrgKeys)
        {
            // The key is spliced in unquoted, so this relies on it being numeric.
            WebReference.OrganizationStructure.ORG_STRUCTURERow[] trimmedRows = (WebReference.OrganizationStructure.ORG_STRUCTURERow[])
                mDsOrgStructure.ORG_STRUCTURE.Select(
                mDsOrgStructure.ORG_STRUCTURE.PARENT_ORG_STRUCTURE_KEYColumn.ColumnName + " = " + 
                ((TreeNodeInfo)aParentNode.Tag).Key);

            foreach (WebReference.OrganizationStructure.ORG_STRUCTURERow row in trimmedRows)
            {
                TreeNodeCS childNode = new TreeNodeCS();
                childNode.Tag = new TreeNodeInfo(row.ORG_STRUCTURE_KEY, row.CODE);
                childNode.Text = row.CODE;
                childNode.NodeValue = row.ORG_STRUCTURE_KEY;

                if (lstUserOrgKeys.Contains(row.ORG_STRUCTURE_KEY))
                {
                    childNode.ForeColor = Color.Black;
                }
            	else
            	{
            		childNode.ForeColor = Color.LightGray;
            	}
                // Search for child nodes of this tree node
                BuildTrimmedUltraTree(childNode, lstUserOrgKeys);
                
                // If the node is in the list of OrgKeys the user can see or the node has children, add it
                if (lstUserOrgKeys.Contains(row.ORG_STRUCTURE_KEY) || childNode.Nodes.Count > 0)
                {
                    aParentNode.Nodes.Add(childNode);
                }
            }
        }
        
        /// <summary>
        /// Traverses the tree and adds all the orgkeys of its tree nodes that have been allowed to be checked
        /// to the mAllCheckedNodeOrgKeys
        /// </summary>
        private void ListAllCheckedOrgKeys()
        {
        	// Clear out the current list as we will be repopulating
        	mAllCheckedNodeOrgKeys.Clear();
            // Search for only the checked child nodes of each parent organization node
            foreach (TreeNodeCS tnCS in trvOrg.Nodes)
            {
            	// Only want to add it if it's not alreay in the list and it's checked
            	if (!mAllCheckedNodeOrgKeys.Contains(tnCS.Value.ToString()) && tnCS.Checked)
            	{
            		mAllCheckedNodeOrgKeys.Add(tnCS.Value.ToString());
            	}
            	// Look for checked child nodes
            	AddChildNodesToListIfChecked(tnCS);
            }
        }
        
        /// <summary>
        /// Takes the given tree node and adds the orgkeys of its checked child nodes, recursively,
        /// to the mAllCheckedNodeOrgKeys
        /// </summary>
        /// <param name="tn">The parent node to search for checked children</param>
        private void AddChildNodesToListIfChecked(TreeNodeCS tn)
        {
			foreach(TreeNodeCS tnCS in tn.Nodes)
            {
            	// Only want to add it if it's not alreay in the list and it's checked
            	if (!mAllCheckedNodeOrgKeys.Contains(tnCS.Value.ToString()) && tnCS.Checked)
            	{
            		mAllCheckedNodeOrgKeys.Add(tnCS.Value.ToString());
            	}
            	// Look for checked child nodes
            	AddChildNodesToListIfChecked(tnCS);
            }
        }

        private void OrganizationStructureFilterTree_Load(object sender, EventArgs e)
        {

        }
    }
}
