using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using ValnoVo.Data;

namespace ValnoVo.Configuration.Data
{
	partial class DataSourceControl
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}


		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.m_checkNoData = new System.Windows.Forms.CheckBox();
			this.m_iconTypes = new ValnoVo.Data.IconSelector();
			this.SuspendLayout();
			// 
			// m_checkNoData
			// 
			this.m_checkNoData.AutoSize = true;
			this.m_checkNoData.Location = new System.Drawing.Point(76, 304);
			this.m_checkNoData.Name = "m_checkNoData";
			this.m_checkNoData.Size = new System.Drawing.Size(363, 17);
			this.m_checkNoData.TabIndex = 0;
			this.m_checkNoData.Text = "Do not connect to data at this time. I will configure my data source later.";
			this.m_checkNoData.UseVisualStyleBackColor = true;
			this.m_checkNoData.CheckedChanged += new System.EventHandler(this.CheckNoData_CheckedChanged);
			// 
			// m_iconTypes
			// 
			this.m_iconTypes.SelectedIndex = 0;
			this.m_iconTypes.IconGap = 1;
			this.m_iconTypes.Items = null;
			this.m_iconTypes.Location = new System.Drawing.Point(0, 2);
			this.m_iconTypes.Name = "m_iconTypes";
			this.m_iconTypes.Size = new System.Drawing.Size(480, 260);
			this.m_iconTypes.TabIndex = 1;
			this.m_iconTypes.TitleGap = 4;
			this.m_iconTypes.TopGap = 2;
			// 
			// DataSourceControl
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.BackColor = System.Drawing.SystemColors.Window;
			this.Controls.Add(this.m_iconTypes);
			this.Controls.Add(this.m_checkNoData);
			this.Name = "DataSourceControl";
			this.Size = new System.Drawing.Size(500, 324);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

		private CheckBox m_checkNoData;
		private IconSelector m_iconTypes;
	}
}
