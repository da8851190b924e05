namespace Velneto.RISr2.r2Dashboard.Filters
{
	partial class HourRangeFilter
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		private void InitializeComponent()
		{
			this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
			this.lblFrom = new Infragistics.Win.Misc.UltraLabel();
			this.dtpFromHour = new System.Windows.Forms.DateTimePicker();
			this.lblTo = new Infragistics.Win.Misc.UltraLabel();
			this.dtpToHour = new System.Windows.Forms.DateTimePicker();
			this.flowLayoutPanel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// flowLayoutPanel1
			// 
			this.flowLayoutPanel1.Controls.Add(this.lblFrom);
			this.flowLayoutPanel1.Controls.Add(this.dtpFromHour);
			this.flowLayoutPanel1.Controls.Add(this.lblTo);
			this.flowLayoutPanel1.Controls.Add(this.dtpToHour);
			this.flowLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.flowLayoutPanel1.Location = new System.Drawing.Point(0, 0);
			this.flowLayoutPanel1.Name = "flowLayoutPanel1";
			this.flowLayoutPanel1.Size = new System.Drawing.Size(301, 22);
			this.flowLayoutPanel1.TabIndex = 0;
			this.flowLayoutPanel1.WrapContents = false;
			// 
			// lblFrom
			// 
			this.lblFrom.AutoSize = true;
			this.lblFrom.Location = new System.Drawing.Point(3, 3);
			this.lblFrom.Margin = new System.Windows.Forms.Padding(3, 3, 3, 0);
			this.lblFrom.Name = "lblFrom";
			this.lblFrom.Size = new System.Drawing.Size(61, 14);
			this.lblFrom.StyleSetName = "DashboardForm";
			this.lblFrom.TabIndex = 0;
			this.lblFrom.Text = "From Hour:";
			// 
			// dtpFromHour
			// 
			this.dtpFromHour.CustomFormat = "hh tt";
			this.dtpFromHour.DropDownAlign = System.Windows.Forms.LeftRightAlignment.Right;
			this.dtpFromHour.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
			this.dtpFromHour.Location = new System.Drawing.Point(70, 0);
			this.dtpFromHour.Margin = new System.Windows.Forms.Padding(3, 0, 3, 3);
			this.dtpFromHour.Name = "dtpFromHour";
			this.dtpFromHour.ShowUpDown = true;
			this.dtpFromHour.Size = new System.Drawing.Size(60, 20);
			this.dtpFromHour.TabIndex = 1;
			this.dtpFromHour.Value = new System.DateTime(1900, 1, 1, 7, 0, 0, 0);
			// 
			// lblTo
			// 
			this.lblTo.AutoSize = true;
			this.lblTo.Location = new System.Drawing.Point(148, 3);
			this.lblTo.Margin = new System.Windows.Forms.Padding(15, 3, 3, 0);
			this.lblTo.Name = "lblTo";
			this.lblTo.Size = new System.Drawing.Size(48, 14);
			this.lblTo.StyleSetName = "DashboardForm";
			this.lblTo.TabIndex = 2;
			this.lblTo.Text = "To Hour:";
			// 
			// dtpToHour
			// 
			this.dtpToHour.CustomFormat = "hh tt";
			this.dtpToHour.DropDownAlign = System.Windows.Forms.LeftRightAlignment.Right;
			this.dtpToHour.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
			this.dtpToHour.Location = new System.Drawing.Point(202, 0);
			this.dtpToHour.Margin = new System.Windows.Forms.Padding(3, 0, 3, 3);
			this.dtpToHour.Name = "dtpToHour";
			this.dtpToHour.ShowUpDown = true;
			this.dtpToHour.Size = new System.Drawing.Size(57, 20);
			this.dtpToHour.TabIndex = 3;
			this.dtpToHour.Value = new System.DateTime(1900, 1, 1, 19, 0, 0, 0);
			// 
			// HourRangeFilter
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.flowLayoutPanel1);
			this.Name = "HourRangeFilter";
			this.Size = new System.Drawing.Size(301, 22);
			this.flowLayoutPanel1.ResumeLayout(false);
			this.flowLayoutPanel1.PerformLayout();
			this.ResumeLayout(false);
		}

		#endregion

		private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
		private Infragistics.Win.Misc.UltraLabel lblFrom;
		private System.Windows.Forms.DateTimePicker dtpFromHour;
		private Infragistics.Win.Misc.UltraLabel lblTo;
		private System.Windows.Forms.DateTimePicker dtpToHour;
	}
}
