using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DravoTec.Designer.Gauge;
using DravoTec.WinForms.Gauge;
using Xunit;

namespace DravoTec.Designer.Gauge.Tests
{
	/// <summary>
	/// The gauge designer's jobs, each through the designer as a developer uses it: a gauge of the
	/// stand-in library on a design surface, its designer, and its editors opened from properties.
	/// </summary>
	[Collection("Gauge designer")]
	public class GaugeDesignerTests
	{
		[Fact]
		public void DesignerIsCreatedForTheGaugeWithItsVerbs()
		{
			using (GaugeDesignHost host = new GaugeDesignHost())
			{
				RadialGauge gauge = host.Create<RadialGauge>();
				IDesigner designer = host.Host.GetDesigner(gauge);
				Assert.IsType<WinFormsGaugeControlDesigner>(designer);
				string[] verbs = designer.Verbs.Cast<DesignerVerb>().Select(v => v.Text).ToArray();
				Assert.Equal(new[] { "Import Template...", "Export Template...", "About..." }, verbs);
			}
		}

		[Fact]
		public void TemplateGivesTheGaugeTheSettingsOfAnother()
		{
			using (GaugeDesignHost host = new GaugeDesignHost())
			{
				RadialGauge gauge = host.Create<RadialGauge>();
				RadialGauge template = host.Create<RadialGauge>();
				template.Border.Style = new RadialBorderStyle("SemiCircularBorder07");
				template.MainScale.Max = 250;
				// as the property grid sets it: the designer's Template property shown on the gauge
				TypeDescriptor.GetProperties(gauge)["Template"].SetValue(gauge, template);
				Assert.Equal("SemiCircularBorder07", gauge.Border.Style.Name);
				Assert.Equal(250, gauge.MainScale.Max);
			}
		}

		[Fact]
		public void AboutVerbShowsTheGaugeProduct()
		{
			using (GaugeDesignHost host = new GaugeDesignHost())
			{
				RadialGauge gauge = host.Create<RadialGauge>();
				DesignerVerb about = host.Host.GetDesigner(gauge).Verbs.Cast<DesignerVerb>().Single(v => v.Text == "About...");
				string version = null;
				host.UIService.Interact = form => version = ((Label)GaugeDesignHost.Field(form, "labelVersion")).Text;
				about.Invoke();
				Assert.StartsWith("DravoTec Gauge for WinForms (stand-in)", version);
			}
		}

		[Fact]
		public void AngleEditorTakesTheAnglePointedAt()
		{
			using (GaugeDesignHost host = new GaugeDesignHost())
			{
				RadialGauge gauge = host.Create<RadialGauge>();
				RadialScale scale = gauge.MainScale;
				host.Edit(scale, "StartAngle", control =>
				{
					// straight below the centre is 90 degrees
					Point below = new Point(control.ClientSize.Width / 2, control.ClientSize.Height - 30);
					GaugeDesignHost.Call(control, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, below.X, below.Y, 0));
					GaugeDesignHost.Call(control, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, below.X, below.Y, 0));
				});
				Assert.Equal(90f, scale.StartAngle, 1);
			}
		}

		[Fact]
		public void LocationEditorMovesTheTitleToThePointClicked()
		{
			using (GaugeDesignHost host = new GaugeDesignHost())
			{
				HorizontalGauge gauge = host.Create<HorizontalGauge>();
				Title title = new Title();
				gauge.Titles.Add(title);
				host.Edit(title, "Location", control =>
				{
					Size picture = new Size(control.ClientSize.Width, control.ClientSize.Height - 18);
					Point at = new Point(picture.Width / 4, picture.Height / 2);
					GaugeDesignHost.Call(control, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, at.X, at.Y, 0));
					GaugeDesignHost.Call(control, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, at.X, at.Y, 0));
				});
				Assert.Equal(0.25f, title.Location.X, 1);
				Assert.Equal(0.5f, title.Location.Y, 1);
			}
		}

		[Fact]
		public void CollectionEditorsAddItemsThroughTheGauge()
		{
			using (GaugeDesignHost host = new GaugeDesignHost())
			{
				RadialGauge gauge = host.Create<RadialGauge>();
				RadialScale scale = gauge.MainScale;
				object created = null;
				Action<Control> addOne = dialog =>
				{
					created = GaugeDesignHost.Call(host.CurrentEditor, "CreateInstance", typeof(object));
				};
				host.Edit(gauge, "Titles", addOne);
				Assert.Same(created, gauge.Titles.Single());
				host.Edit(scale, "Sections", addOne);
				Assert.Same(created, scale.Sections.Single());
				host.Edit(scale, "Strips", addOne);
				host.Edit(scale, "Strips", addOne);
				Assert.Equal(2, scale.Strips.Count);
				Assert.Equal(scale.Strips[0].Radius, scale.Strips[1].Radius);
			}
		}

		[Fact]
		public void CustomLabelsEditorSetsTheScaleLabels()
		{
			using (GaugeDesignHost host = new GaugeDesignHost())
			{
				RadialGauge gauge = host.Create<RadialGauge>();
				RadialScale scale = gauge.MainScale;
				host.Edit(scale, "CustomLabels", form =>
				{
					System.Data.DataTable table = (System.Data.DataTable)GaugeDesignHost.Field(form, "_dataTable");
					table.Rows.Add(50.0, "Half");
					((Form)form).DialogResult = DialogResult.OK;
				});
				Assert.Equal("Half", scale.CustomLabels[50.0]);
			}
		}

		[Fact]
		public void ValueEditorSetsTheIndicatorValueTyped()
		{
			using (GaugeDesignHost host = new GaugeDesignHost(designTimeBinding: true))
			{
				RadialGauge gauge = host.Create<RadialGauge>();
				Indicator needle = gauge.MainScale.Indicators[0];
				host.Edit(needle, "Value", control =>
				{
					TextBox box = GaugeDesignHost.Find<TextBox>(control);
					box.Text = "42.5";
				});
				Assert.Equal(42.5, needle.Value);
				Assert.Equal(42.5, gauge.MainValue);
			}
		}

		[Fact]
		public void DataBindingEditorBindsThePropertyToTheColumnPicked()
		{
			using (GaugeDesignHost host = new GaugeDesignHost(designTimeBinding: true))
			{
				RadialGauge gauge = host.Create<RadialGauge>("gauge1");
				System.Data.DataSet data = host.Create<System.Data.DataSet>("dataSet1");
				data.Tables.Add("Table1").Columns.Add("Limit", typeof(double));
				RadialScale scale = gauge.MainScale;
				host.Edit(scale, "Max", control =>
				{
					TreeView tree = GaugeDesignHost.Find<TreeView>(control);
					tree.SelectedNode = tree.Nodes.Cast<TreeNode>().Single(n => n.Text == "dataSet1").Nodes[0].Nodes[0];
				});
				object core = GaugeDesignHost.GetGaugeService(scale, "IBaseGaugeCoreService");
				object[] args = new object[] { scale, "Max", null, null };
				GaugeDesignHost.InvokeContract(core, "IBaseGaugeCoreService", "GetDataBinding", args);
				Assert.Same(data, args[2]);
				Assert.Equal("Table1.Limit", args[3]);
			}
		}

		[Fact]
		public void CallbackServiceEditorPicksAComponentOfTheForm()
		{
			using (GaugeDesignHost host = new GaugeDesignHost())
			{
				RadialGauge gauge = host.Create<RadialGauge>();
				Timer timer = host.Create<Timer>("timer1");
				host.Edit(gauge, "CallbackService", control =>
				{
					ListBox list = (ListBox)control;
					list.SelectedItem = timer.Site.Name;
				});
				Assert.Equal(timer.Site.Name, gauge.CallbackService);
			}
		}

		[Fact]
		public void ImageEditorLoadsTheImageFile()
		{
			using (GaugeDesignHost host = new GaugeDesignHost())
			{
				RadialGauge gauge = host.Create<RadialGauge>();
				BitmapImage image = new BitmapImage();
				gauge.Images.Add(image);
				string file = Path.Combine(Path.GetTempPath(), "gauge-image-test.png");
				using (Bitmap bitmap = new Bitmap(7, 5))
					bitmap.Save(file, System.Drawing.Imaging.ImageFormat.Png);
				try
				{
					host.Edit(image, "Image", dialog =>
					{
						object editor = GaugeDesignHost.Call(dialog, "get_Editor");
						GaugeDesignHost.Call(editor, "LoadFile", file);
						((Form)dialog).DialogResult = DialogResult.OK;
					});
				}
				finally
				{
					File.Delete(file);
				}
				Assert.NotNull(image.Image);
				Assert.Equal(new Size(7, 5), image.Image.Size);
			}
		}

		[Fact]
		public void StylePickerSetsTheStyleClicked()
		{
			using (GaugeDesignHost host = new GaugeDesignHost())
			{
				RadialGauge gauge = host.Create<RadialGauge>();
				Needle needle = (Needle)gauge.MainScale.Indicators[0];
				Assert.Equal("Needle05", needle.Style.Name);
				host.Edit(needle, "Style", picker =>
				{
					Control grid = (Control)GaugeDesignHost.Call(picker, "get_StyleEditor");
					// the third cell of the first row: the styles' third name
					Point third = new Point(90 * 2 + 10, 10);
					GaugeDesignHost.Call(grid, "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, third.X, third.Y, 0));
					GaugeDesignHost.Call(grid, "OnMouseClick", new MouseEventArgs(MouseButtons.Left, 1, third.X, third.Y, 0));
				});
				Assert.Equal("ThickNeedle01", needle.Style.Name);
			}
		}

		[Fact]
		public void ToolTipDialogPreviewsMacrosAndSetsTheText()
		{
			using (GaugeDesignHost host = new GaugeDesignHost())
			{
				RadialGauge gauge = host.Create<RadialGauge>();
				gauge.MainValue = 42;
				Indicator needle = gauge.MainScale.Indicators[0];
				string preview = null;
				host.Edit(needle, "ToolTip", dialog =>
				{
					GaugeDesignHost.Call(dialog, "set_EditedText", "Speed %v");
					preview = ((TextBox)GaugeDesignHost.Field(dialog, "textBoxPreview")).Text;
					((Form)dialog).DialogResult = DialogResult.OK;
				});
				Assert.Equal("Speed 42", preview);
				Assert.Equal("Speed %v", needle.ToolTip);
			}
		}

		[Fact]
		public void ValueFormatDialogSetsTheFormatPicked()
		{
			using (GaugeDesignHost host = new GaugeDesignHost())
			{
				DigitalPanel panel = host.Create<DigitalPanel>();
				panel.Value = 1234.5;
				host.Edit(panel, "Format", dialog =>
				{
					// the user clicks the row of "N" (the fifth format)
					DataGrid grid = (DataGrid)GaugeDesignHost.Field(dialog, "view");
					grid.CurrentCell = new DataGridCell(4, 0);
					GaugeDesignHost.Call(dialog, "ButtonClicked", grid, EventArgs.Empty);
				});
				Assert.Equal("N", panel.Format);
				Assert.Equal(1234.5.ToString("N"), panel.FormattedValue);
			}
		}
	}
}
