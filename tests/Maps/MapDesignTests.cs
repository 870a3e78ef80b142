using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DravoTec.Designer.Tests;
using DravoTec.Examples.DesignerHost;
using Xunit;

namespace DravoTec.WinForms.Maps.Tests
{
	/// <summary>The map at design time, on the designer host example's surface.</summary>
	public class MapDesignTests
	{
		[Fact]
		public void TheMapsToolboxItemMakesAChartWhoseSmartTagNamesTheMap()
		{
			using (DesignedChart d = new DesignedChart())
			{
				// The map's toolbox item makes a chart with a map attached.
				Chart chart = Assert.IsType<Chart>(d.Host.Drop(typeof(Map), new Point(0, 0)));
				Map map = null;
				foreach (object extension in chart.Extensions)
					if (extension is Map)
						map = (Map)extension;
				Assert.NotNull(map);
				Assert.Same(chart, map.Chart);
				// The chart's smart tag takes the map's names for its data wizard and gallery items.
				Assert.Equal("Adjust Data to Map", d.Host.FindSmartTagItem(chart, "DataWizard").Item.DisplayName);
				Assert.Equal("Select a Map", d.Host.FindSmartTagItem(chart, "SelectGallery").Item.DisplayName);
			}
		}

		/// <summary>A chart from the Map toolbox item with the US map and a table (State, Sales) as its data source set through the smart tag.</summary>
		static Chart MapChartWithATable(ChartDesignHost host)
		{
			Chart chart = (Chart)host.Drop(typeof(Map), new Point(0, 0));
			((Map)chart.Extensions.Find(typeof(Map))).MapSource = @"US\Continental-USA-StatesAbrev.svg";
			DataTable table = new DataTable("States");
			table.Columns.Add("State", typeof(string));
			table.Columns.Add("Sales", typeof(double));
			table.Rows.Add("CA", 25.0);
			table.Rows.Add("TX", 12.0);
			SmartTagItem source = host.FindSmartTagItem(chart, "DataSource");
			source.Property.SetValue(source.List, table);
			return chart;
		}

		[Fact]
		public void AMapChartWithATableStopsRepaintingWhileAdjustDataToMapIsOpen()
		{
			using (DesignedChart d = new DesignedChart(DesignedChart.BinFolder))
			using (Form shown = new Form())
			{
				d.Host.View.Dock = DockStyle.Fill;
				shown.Controls.Add(d.Host.View);
				shown.Show();
				Chart chart = MapChartWithATable(d.Host);
				chart.BringToFront(); // (over the chart DesignedChart dropped)
				int paints = 0;
				chart.PrePaint += delegate { paints++; };
				Application.DoEvents();
				// the chart uncovered once while the wizard is open (its data read again in the paint)
				Modal.Run(() => d.Host.Invoke(chart, "DataWizard"), w => { chart.Invalidate(); return false; }, 10);
				Assert.InRange(paints, 1, 10);
			}
		}

		/// <summary>A left click on the control as the display sends it (through the window's message queue).</summary>
		static void Click(Control control)
		{
			Type xplat = typeof(Control).Assembly.GetType("System.Windows.Forms.XplatUI");
			Type msg = typeof(Control).Assembly.GetType("System.Windows.Forms.Msg");
			MethodInfo post = xplat.GetMethod("PostMessage", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public, null, new Type[] { typeof(IntPtr), msg, typeof(IntPtr), typeof(IntPtr) }, null);
			IntPtr at = (IntPtr)((4 << 16) | 4);
			post.Invoke(null, new object[] { control.Handle, Enum.ToObject(msg, 0x201), (IntPtr)1, at });
			post.Invoke(null, new object[] { control.Handle, Enum.ToObject(msg, 0x202), IntPtr.Zero, at });
		}

		[Fact]
		public void NextOnTheColourRangePageWithoutARangeShowsTheErrorAndTheHostStaysUp()
		{
			Chart.SetLicenseString(string.Empty);
			using (HostForm form = new HostForm())
			{
				form.DesignHost.HostService.BasePath = DesignedChart.BinFolder;
				form.Show();
				Chart chart = MapChartWithATable(form.DesignHost);
				string wizardAfter = null;
				List<SeenWindow> seen = Modal.Run(() => form.DesignHost.Invoke(chart, "DataWizard"), w =>
				{
					if (w.TypeName == "MessageBoxForm")
						w.Form.Close();
					if (w.TypeName == "Wizard")
					{
						// Next to the label links, Next to the ranges (none added), Next clicked to the colour range page
						DesignedChart.Call(w.Form, "m_btnNext_Click", null, null);
						DesignedChart.Call(w.Form, "m_btnNext_Click", null, null);
						Click((Control)DesignedChart.Field(w.Form, "nextLinkLabel"));
						w.Form.FormClosing += delegate { wizardAfter = w.Form.Enabled + " " + DesignedChart.Field(w.Form, "currentPage").GetType().Name; };
					}
					return w.TypeName == "MessageBoxForm";
				}, 10);
				Assert.Contains(seen, w => w.TypeName == "MessageBoxForm" && w.Message == "The number of steps must be greater than zero.");
				Assert.True(form.Visible);
				// the wizard, enabled again, stayed on the ranges page
				Assert.Equal("True ConditionalAttributesPage", wizardAfter);
			}
		}

		[Fact]
		public void TheColourRangePageSplitsARangeWithADecimalEndOrAnEmptyMinimum()
		{
			Chart.SetLicenseString(string.Empty);
			using (HostForm form = new HostForm())
			{
				form.DesignHost.HostService.BasePath = DesignedChart.BinFolder;
				form.Show();
				Chart chart = MapChartWithATable(form.DesignHost);
				string bands = null;
				Modal.Run(() => form.DesignHost.Invoke(chart, "DataWizard"), w =>
				{
					if (w.TypeName == "MessageBoxForm")
						w.Form.Close();
					if (w.TypeName == "Wizard")
					{
						// Next to the ranges page, a range 0 to 2.5 added there, Next clicked to the colour range page (one interval)
						DesignedChart.Call(w.Form, "m_btnNext_Click", null, null);
						DesignedChart.Call(w.Form, "m_btnNext_Click", null, null);
						object ranges = DesignedChart.Field(w.Form, "currentPage");
						DesignedChart.Call(ranges, "OnAddNewClick", null, EventArgs.Empty);
						((TextBox)DesignedChart.Field(ranges, "txtFrom")).Text = "0";
						((TextBox)DesignedChart.Field(ranges, "txtTo")).Text = "2.5";
						Click((Control)DesignedChart.Field(w.Form, "nextLinkLabel"));
						Chart preview = ((DravoTec.Wizard.IWizardComponentPreview)DesignedChart.Field(w.Form, "previewWizard")).Chart;
						Func<string> texts = () => string.Join(" ", preview.ConditionalAttributes.Cast<ConditionalAttributes>().Select(c => c.Text));
						w.Form.FormClosing += delegate
						{
							object page = DesignedChart.Field(w.Form, "currentPage");
							bands = page.GetType().Name + " " + texts();
							// the minimum box emptied, then two intervals (a failure is noted: thrown here, it
							// would stop the timer that closes the windows)
							try
							{
								((TextBox)DesignedChart.Field(page, "m_txtMin")).Text = "";
								((NumericUpDown)DesignedChart.Field(page, "m_Intervals")).Value = 2;
								bands += ", " + texts();
							}
							catch (Exception e)
							{
								bands += ", " + e.GetType().Name;
							}
						};
					}
					return w.TypeName == "MessageBoxForm";
				}, 10);
				Assert.Equal("MultiSeriesConditionalAttributesPage 0-2.5, 0-1.25 1.25-2.5", bands);
			}
		}
	}
}
