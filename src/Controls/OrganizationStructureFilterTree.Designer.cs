namespace Velneto.RISr2.r2Dashboard.Controls
{
    partial class OrganizationStructureFilterTree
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

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.trvOrg = new Velneto.RISr2.r2Common.Controls.DoubleClickFixTreeView();
            this.SuspendLayout();
            // 
            // trvOrg
            // 
            this.trvOrg.CheckBoxes = true;
            this.trvOrg.Dock = System.Windows.Forms.DockStyle.Fill;
            this.trvOrg.Location = new System.Drawing.Point(0, 0);
            this.trvOrg.Margin = new System.Windows.Forms.Padding(0);
            this.trvOrg.Name = "trvOrg";
            this.trvOrg.Size = new System.Drawing.Size(150, 150);
            this.trvOrg.TabIndex = 0;
            this.trvOrg.BeforeCheck += new System.Windows.Forms.TreeViewCancelEventHandler(this.trvOrg_BeforeCheck);
            this.trvOrg.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.trvOrg_AfterCheck);
            this.trvOrg.BeforeSelect += new System.Windows.Forms.TreeViewCancelEventHandler(this.trvOrg_BeforeSelect);
            this.trvOrg.KeyDown += new System.Windows.Forms.KeyEventHandler(this.trvOrg_KeyDown);
            // 
            // OrganizationStructureFilterTree
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.trvOrg);
            this.Name = "OrganizationStructureFilterTree";
            this.Load += new System.EventHandler(this.OrganizationStructureFilterTree_Load);
            this.ResumeLayout(false);
        }

        #endregion

        private Velneto.RISr2.r2Common.Controls.DoubleClickFixTreeView trvOrg;
    }
}
