using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using DravoTec.WinForms;

namespace DravoTec.Examples.DesignerHost
{
	/// <summary>
	/// The host window: a toolbox (double-click or drag the Chart onto the form), the design
	/// surface, the property grid, the smart-tag panel, the selected component's verbs, the
	/// designer code of the form, and saving/opening the chart in its persisted forms.
	/// </summary>
	public sealed class HostForm : Form
	{
		readonly ChartDesignHost host = new ChartDesignHost();
		readonly PropertyGrid grid = new PropertyGrid();
		readonly SmartTagPanel smartTag;
		readonly ListBox toolbox = new ListBox();
		readonly ToolStripMenuItem verbsMenu = new ToolStripMenuItem("&Verbs");
		readonly ToolStripStatusLabel status = new ToolStripStatusLabel();
		readonly SplitContainer right;
		bool rebuildPending;

		public HostForm()
		{
			Text = "DravoTec chart designer host";
			ClientSize = new Size(1100, 720);
			host.UI.Owner = this;
			host.EditorService.Owner = this;
			smartTag = new SmartTagPanel(host);

			toolbox.Items.Add("Chart");
			// A chart with the map extension, made by the map's toolbox item.
			toolbox.Items.Add(typeof(DravoTec.WinForms.Maps.Map));
			// The gauges of the gauge library, designed by the gauge designer (DravoTec.Designer.Gauge).
			toolbox.Items.Add(typeof(DravoTec.WinForms.Gauge.RadialGauge));
			toolbox.Items.Add(typeof(DravoTec.WinForms.Gauge.HorizontalGauge));
			toolbox.Items.Add(typeof(DravoTec.WinForms.Gauge.VerticalGauge));
			toolbox.Items.Add(typeof(DravoTec.WinForms.Gauge.DigitalPanel));
			toolbox.FormattingEnabled = true;
			toolbox.Format += delegate(object s, ListControlConvertEventArgs e) { e.Value = e.ListItem is Type ? ((Type)e.ListItem).Name : e.ListItem; };
			toolbox.Dock = DockStyle.Left;
			toolbox.Width = 110;
			toolbox.DoubleClick += delegate { DropTool(toolbox.SelectedItem, new Point(24, 24)); };
			toolbox.MouseDown += delegate(object s, MouseEventArgs e)
			{
				int index = toolbox.IndexFromPoint(e.Location);
				if (e.Clicks == 1 && index >= 0)
					toolbox.DoDragDrop(index.ToString(), DragDropEffects.Copy);
			};

			Control view = host.View;
			view.Dock = DockStyle.Fill;
			view.AllowDrop = true;
			view.DragEnter += delegate(object s, DragEventArgs e) { e.Effect = DragDropEffects.Copy; };
			view.DragDrop += delegate(object s, DragEventArgs e)
			{
				object tool = toolbox.Items[int.Parse((string)e.Data.GetData(typeof(string)))];
				DropTool(tool, host.RootForm.PointToClient(new Point(e.X, e.Y)));
			};

			right = new SplitContainer();
			right.Orientation = Orientation.Horizontal;
			right.Dock = DockStyle.Right;
			right.Width = 330;
			grid.Dock = DockStyle.Fill;
			smartTag.Dock = DockStyle.Fill;
			right.Panel1.Controls.Add(grid);
			right.Panel2.Controls.Add(smartTag);

			MenuStrip menu = new MenuStrip();
			ToolStripMenuItem file = new ToolStripMenuItem("&File");
			file.DropDownItems.Add("Save chart as &binary...", null, delegate { SaveChart(FileFormat.Binary, "Chart files (*.bin)|*.bin"); });
			file.DropDownItems.Add("Save chart as &XML...", null, delegate { SaveChart(FileFormat.Xml, "XML files (*.xml)|*.xml"); });
			file.DropDownItems.Add("&Open chart...", null, delegate { OpenChart(); });
			file.DropDownItems.Add(new ToolStripSeparator());
			file.DropDownItems.Add("E&xit", null, delegate { Close(); });
			ToolStripMenuItem code = new ToolStripMenuItem("&Code");
			code.DropDownItems.Add("&Show designer code", null, delegate { ShowCode(); });
			code.DropDownItems.Add("&Run designer code", null, delegate { RunCode(); });
			menu.Items.Add(file);
			menu.Items.Add(verbsMenu);
			menu.Items.Add(code);

			StatusStrip strip = new StatusStrip();
			strip.Items.Add(status);

			Controls.Add(view);
			Controls.Add(right);
			Controls.Add(toolbox);
			Controls.Add(menu);
			Controls.Add(strip);
			MainMenuStrip = menu;

			host.Selection.SelectionChanged += delegate { OnSelectionChanged(); };
			IComponentChangeService changes = (IComponentChangeService)host.Host.GetService(typeof(IComponentChangeService));
			changes.ComponentChanged += delegate { ScheduleRebuild(); };
			OnSelectionChanged();
			// An exception a window lets out (a wizard page's) is shown as the designer reports
			// errors; without a handler Mono ends the program (Application.Exit closes the host).
			Application.ThreadException += OnThreadException;
		}

		void OnThreadException(object sender, System.Threading.ThreadExceptionEventArgs e)
		{
			host.UI.ShowError(e.Exception);
		}

		public ChartDesignHost DesignHost { get { return host; } }

		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			// the property grid above, the smart-tag panel below with room for all its items
			right.SplitterDistance = right.Height * 2 / 5;
		}

		void DropTool(object tool, Point location)
		{
			if (!(tool is Type))
			{
				DropChart(location);
				return;
			}
			IComponent component = host.Drop((Type)tool, location);
			status.Text = "Dropped " + component.Site.Name + " (designer: " + host.GetDesigner(component).GetType().FullName + ")";
		}

		public Chart DropChart(Point location)
		{
			Chart chart = host.DropChart(location);
			status.Text = "Dropped " + chart.Site.Name + " (designer: " + host.GetDesigner(chart).GetType().FullName + ")";
			return chart;
		}

		IComponent Selected
		{
			get
			{
				IComponent selected = host.Selection.PrimarySelection as IComponent;
				return selected ?? host.Host.RootComponent;
			}
		}

		void OnSelectionChanged()
		{
			IComponent selected = Selected;
			grid.SelectedObject = selected;
			smartTag.Component = selected == host.Host.RootComponent ? null : selected;
			verbsMenu.DropDownItems.Clear();
			ComponentDesigner designer = host.GetDesigner(selected);
			if (designer != null && designer.Verbs != null)
			{
				foreach (DesignerVerb verb in designer.Verbs)
				{
					DesignerVerb v = verb;
					verbsMenu.DropDownItems.Add(v.Text, null, delegate { Run(delegate { v.Invoke(); }); });
				}
			}
			verbsMenu.Enabled = verbsMenu.DropDownItems.Count != 0;
		}

		void ScheduleRebuild()
		{
			if (rebuildPending || !IsHandleCreated)
				return;
			rebuildPending = true;
			BeginInvoke(new MethodInvoker(delegate
			{
				rebuildPending = false;
				smartTag.Rebuild();
				grid.Refresh();
			}));
		}

		void Run(MethodInvoker action)
		{
			try
			{
				action();
			}
			catch (Exception e)
			{
				host.UI.ShowError(e.InnerException ?? e);
			}
		}

		Chart SelectedChart
		{
			get
			{
				Chart chart = Selected as Chart;
				if (chart == null)
					host.UI.ShowMessage("Select a chart first.");
				return chart;
			}
		}

		void SaveChart(FileFormat format, string filter)
		{
			Chart chart = SelectedChart;
			if (chart == null)
				return;
			using (SaveFileDialog dialog = new SaveFileDialog())
			{
				dialog.Filter = filter;
				if (dialog.ShowDialog(this) != DialogResult.OK)
					return;
				Run(delegate
				{
					using (FileStream stream = File.Create(dialog.FileName))
						chart.Export(format, stream);
					status.Text = "Saved " + chart.Site.Name + " to " + dialog.FileName;
				});
			}
		}

		void OpenChart()
		{
			Chart chart = SelectedChart;
			if (chart == null)
				return;
			using (OpenFileDialog dialog = new OpenFileDialog())
			{
				dialog.Filter = "Chart files (*.bin;*.xml)|*.bin;*.xml";
				if (dialog.ShowDialog(this) != DialogResult.OK)
					return;
				Run(delegate
				{
					IComponentChangeService changes = (IComponentChangeService)host.Host.GetService(typeof(IComponentChangeService));
					changes.OnComponentChanging(chart, null);
					chart.Import(dialog.FileName);
					changes.OnComponentChanged(chart, null, null, null);
					status.Text = "Opened " + dialog.FileName + " into " + chart.Site.Name;
				});
			}
		}

		void ShowCode()
		{
			Run(delegate
			{
				Form window = new Form();
				window.Text = "Designer code of Form1";
				window.ClientSize = new Size(760, 560);
				TextBox text = new TextBox();
				text.Multiline = true;
				text.ReadOnly = true;
				text.ScrollBars = ScrollBars.Both;
				text.WordWrap = false;
				text.Font = new Font(FontFamily.GenericMonospace, 9f);
				text.Dock = DockStyle.Fill;
				text.Text = host.WriteCode("Form1").Replace("\n", Environment.NewLine);
				window.Controls.Add(text);
				window.Show(this);
			});
		}

		void RunCode()
		{
			Run(delegate
			{
				Form form = ChartCodeWriter.ReadBack(host.WriteCode("Form1"), "DesignedForms.Form1");
				form.Text = "Form1 (built from the designer code)";
				form.Show(this);
			});
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				Application.ThreadException -= OnThreadException;
				host.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
