using System;
using System.Drawing;
using System.IO;
using System.Linq;
using ValnoVo.Commands;
using Xunit;

namespace ValnoVo.SidebarTests
{
	/// <summary>
	/// The sidebar gadget's jobs, through the code the sidebar reaches: ActiveGadget (023) loads
	/// the presenter from ValnoVo.SidebarPresenter.dll, the tests call it as the HTML gadget does,
	/// and Out-Chart (through the PowerShell stand-in) sends to its IPC service.
	/// </summary>
	[Collection("Sidebar")]
	public class SidebarJobTests
	{
		private static string NewName()
		{
			return "sb" + Guid.NewGuid().ToString("N").Substring(0, 8);
		}

		/// <summary>A docked gadget of that name, showing a bar chart Out-Chart -Sidebar sent.</summary>
		private static SidebarPresenter GadgetWithChart(string name, out ActiveGadget gadget)
		{
			gadget = SidebarHost.Create();
			SidebarPresenter presenter = (SidebarPresenter)gadget.Presenter;
			SidebarHost.OnUi(() => { presenter.OnDock(name); return true; });
			SidebarHost.Run("Out-Chart -Sidebar " + name + " -Gallery Bar", "a", 10, "b", 50, "c", 30);
			Assert.True(SidebarHost.WaitFor(() => presenter.ItemsCount == 1 && presenter.GadgetIdentifier == "Chart"), "the chart did not reach the gadget");
			return presenter;
		}

		[Fact]
		public void WithoutALicenceTheGadgetPaintsTheLicenceMessage()
		{
			SidebarHost.Leave();
			ActiveGadget gadget = SidebarHost.Create();
			try
			{
				SidebarPresenter presenter = (SidebarPresenter)gadget.Presenter;
				SidebarHost.OnUi(() => { presenter.ShowEmpty(); return true; });
				Bitmap bitmap = SidebarHost.Paint(presenter, 130, 120);
				// the message is drawn in white on the sidebar's colour
				int white = 0;
				for (int x = 0; x < bitmap.Width; x++)
					for (int y = 0; y < bitmap.Height; y++)
						if (bitmap.GetPixel(x, y).GetBrightness() > 0.9f)
							white++;
				Assert.True(white > 50, "no message painted: " + white);
				Assert.Equal(0, presenter.ItemsCount);
			}
			finally
			{
				SidebarHost.Close(gadget);
			}
		}

		[Fact]
		public void OutChartSidebarSendsTheChartToTheNamedGadgetWhichTheGadgetsQueryLists()
		{
			SidebarHost.Enter();
			string name = NewName();
			ActiveGadget gadget;
			SidebarPresenter presenter = GadgetWithChart(name, out gadget);
			try
			{
				// Tab completion of -Sidebar asks the service "*gadgets"
				string[] names = BaseCommand.TabCompletion("Out-Chart", "Out-Chart -Sidebar ", "");
				Assert.Contains(name, names);
				// the gadget paints the bars
				Bitmap bitmap = SidebarHost.Paint(presenter, 130, 120);
				Assert.True(SidebarHost.CountNot(bitmap, Color.FromArgb(40, 48, 64)) > 2000);
			}
			finally
			{
				SidebarHost.Close(gadget);
				SidebarHost.Leave();
			}
		}
	}
}
