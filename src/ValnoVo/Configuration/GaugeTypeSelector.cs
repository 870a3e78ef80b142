using System;
using System.ComponentModel;
using System.Resources;
using System.Windows.Forms;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using ValnoVo.Data;

namespace ValnoVo.Configuration
{
	partial class GaugeTypeSelector : IconSelector
	{
		private System.ComponentModel.IContainer components = null;
		private ConfigHost host;
		private GaugeInfo gauge;

		public GaugeTypeSelector()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Picker of gauge types, kept in step with host notifications in both directions.
		/// </summary>
		public GaugeTypeSelector(ConfigHost host, GaugeInfo gauge, ColorScheme colorScheme)
			: base(colorScheme)
		{
			InitializeComponent();
			this.TopGap = 6;
			this.host = host;
			this.gauge = gauge;
			this.host.AddGaugeChangedHandler(new EventHandler(this.OnGaugeChanged));
			this.BackColor = this.ColorScheme.TasksBackground;
			// Assumes the GaugeType values are 0 to 3 in declaration order, matching the item
			// positions.
			this.SelectedIndex = (int)this.gauge.Type;

			// Room for exactly four items; more GaugeType values would overflow the array.
			IconSelectorItem[] items = new IconSelectorItem[4];
			int index = 0;
			ResourceManager resources = Resources.ResourceManager;
			foreach (GaugeType type in Enum.GetValues(typeof(GaugeType)))
			{
				string name = "Gauge" + type.ToString();
				// Icons are looked up by the resource name "Gauge" followed by the enum name.
				items[index++] = new IconSelectorItem(resources, name);
			}
			this.Items = items;
		}

		public GaugeInfo GetGaugeDefinition()
		{
			return this.gauge;
		}

		public void SetGaugeDefinition(GaugeInfo value)
		{
			this.gauge = value;
		}

		private void OnGaugeChanged(object sender, EventArgs e)
		{
			this.SelectedIndex = (int)this.gauge.Type;
		}

		protected override void HandleSelectionChanged(object sender, EventArgs e)
		{
			// The index is cast straight back to GaugeType, so item order must match enum order.
			this.host.ChangeGaugeType(this.gauge, (GaugeType)this.SelectedIndex);
		}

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
			this.SuspendLayout();
			// 
			// GaugeTypePanel
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Name = "GaugeTypePanel";
			this.Size = new System.Drawing.Size(274, 343);
			this.ResumeLayout(false);

		}

		#endregion

	}

}
