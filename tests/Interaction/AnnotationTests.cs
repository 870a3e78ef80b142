using System;
using System.Drawing;
using System.Windows.Forms;
using DravoTec.WinForms;
using DravoTec.WinForms.Annotation;
using DravoTec.WinForms.Tests.Core;
using Xunit;

namespace DravoTec.WinForms.Tests.Interaction
{
	/// <summary>
	/// Annotations (DravoTec.WinForms.Annotation) on a chart in a form: each object drawn where it
	/// is placed, and selected, moved, resized and grouped with the mouse as the user edits them.
	/// </summary>
	public class AnnotationTests
	{
		private static readonly Color Red = Color.FromArgb(220, 20, 20);

		private static Annotations Attach(CoreChartHost host)
		{
			host.SetData(new double[] { 10, 20, 40 });
			host.Chart.AllSeries.Color = Color.FromArgb(20, 40, 220);
			Annotations annotations = new Annotations();
			host.Chart.Extensions.Add(annotations);
			annotations.EnableUI = true;
			return annotations;
		}

		private static T Place<T>(Annotations annotations, T shape, int left, int top, int width, int height) where T : AnnotationObject
		{
			shape.Left = left;
			shape.Top = top;
			shape.Width = width;
			shape.Height = height;
			shape.Color = Red;
			annotations.List.Add(shape);
			User.Settle();
			return shape;
		}

		public static TheoryData<string> Shapes()
		{
			return new TheoryData<string> { "Rectangle", "Circle", "Balloon", "Arc", "Arrow", "Polygon", "Text", "Picture" };
		}

		private static AnnotationObject Make(string kind)
		{
			switch (kind)
			{
				case "Rectangle": return new AnnotationRectangle();
				case "Circle": return new AnnotationCircle();
				case "Balloon": return new AnnotationBalloon();
				case "Arc": return new AnnotationArc();
				case "Arrow": return new AnnotationArrow();
				case "Polygon": return new AnnotationPolygon(new[] { new Point(0, 0), new Point(100, 0), new Point(50, 60) });
				case "Text":
					AnnotationText text = new AnnotationText("WWWW");
					text.TextColor = Red;
					text.Font = new Font(FontFamily.GenericSansSerif, 20, FontStyle.Bold);
					return text;
				default:
					Bitmap picture = new Bitmap(16, 16);
					using (Graphics g = Graphics.FromImage(picture))
						g.Clear(Red);
					return new AnnotationPicture(picture);
			}
		}

		[Theory]
		[MemberData(nameof(Shapes))]
		public void EachAnnotationIsDrawnWhereItIsPlaced(string kind)
		{
			using (CoreChartHost host = new CoreChartHost())
			{
				Annotations annotations = Attach(host);
				AnnotationObject shape = Make(kind);
				shape.Color = Red;
				shape.Border.Color = Red;
				shape.Border.Width = 3;
				Place(annotations, shape, 60, 60, 100, 60);
				using (Bitmap screen = User.Screen(User.Surface(host.Chart)))
				{
					Rectangle drawn = Pixels.Bounds(screen, Red, 20);
					Assert.False(drawn.IsEmpty, kind + " is drawn");
					Rectangle place = new Rectangle(55, 55, 111, 71);
					Assert.True(place.Contains(drawn), kind + " drawn at " + drawn);
				}
			}
		}

		/// <summary>Each drawing tool of the annotation toolbar makes one shape of the dragged size.</summary>
		[Fact]
		public void TheToolBarsToolsDrawShapesOfTheDraggedSize()
		{
			using (CoreChartHost host = new CoreChartHost())
			{
				Annotations annotations = Attach(host);
				User.Settle();
				System.Collections.Generic.List<AnnotationObject> created = new System.Collections.Generic.List<AnnotationObject>();
				annotations.ObjectCreated += delegate(object sender, AnnotationEventArgs e) { created.Add(e.Object); };
				Control surface = User.Surface(host.Chart);
				// The toolbar's buttons: Select, Text, Rectangle, Circle, Arc, Arrow, Balloon, ...
				int[] tools = { 2, 3, 1, 5, 6 };
				for (int i = 0; i < tools.Length; i++)
				{
					ToolBar bar = annotations.ToolBar;
					User.Click(User.Window(bar), User.Button(bar, (CommandId)bar[tools[i]].CommandId));
					User.Drag(surface, new Point(40 + 10 * i, 30 + 10 * i), new Point(160 + 10 * i, 110 + 10 * i));
					Assert.Equal(i + 1, created.Count);
					AnnotationObject shape = created[i];
					Assert.Equal(new Rectangle(40 + 10 * i, 30 + 10 * i, 120, 80), new Rectangle(shape.Left, shape.Top, shape.Width, shape.Height));
					Assert.Null(annotations.NewObjectType);
				}
				Assert.Equal(new[] { typeof(AnnotationRectangle), typeof(AnnotationCircle), typeof(AnnotationText), typeof(AnnotationArrow), typeof(AnnotationBalloon) },
					created.ConvertAll(o => o.GetType()).ToArray());
			}
		}

		/// <summary>Clicks on the chart's own toolbar leave the annotation toolbar and its toggle in place.</summary>
		[Fact]
		public void TheAnnotationToolBarStaysThroughChartToolBarClicks()
		{
			using (CoreChartHost host = new CoreChartHost())
			{
				host.Chart.ToolBar.Visible = true;
				Annotations annotations = Attach(host);
				User.Settle();
				Control bar = User.Window(host.Chart.ToolBar);
				foreach (CommandId id in new[] { CommandId.LegendBox, CommandId.Show3D, CommandId.Zoom, CommandId.Zoom, CommandId.Show3D })
				{
					User.Click(bar, User.Button(host.Chart.ToolBar, id));
					Assert.True(User.Window(annotations.ToolBar).Visible, "annotation toolbar after " + id);
					// The toggle is the twenty-first command of the annotations' block, which Select opens.
					int toggle = annotations.ToolBar[0].CommandId + 20;
					Assert.True(host.Chart.ToolBar.FindCommand((CommandId)toggle) >= 0, "toggle after " + id);
				}
			}
		}

		[Fact]
		public void TheMouseSelectsMovesAndResizesAnAnnotation()
		{
			using (CoreChartHost host = new CoreChartHost())
			{
				Annotations annotations = Attach(host);
				AnnotationRectangle rect = Place(annotations, new AnnotationRectangle(), 60, 60, 100, 50);
				Control surface = User.Surface(host.Chart);
				Assert.Same(rect, annotations.HitTest(110, 85));

				User.Click(surface, new Point(110, 85));
				Assert.Equal(1, annotations.SelectionList.Count);
				Assert.Same(rect, annotations.SelectionList[0]);

				User.Drag(surface, new Point(110, 85), new Point(140, 105));
				Assert.Equal(new Rectangle(90, 80, 100, 50), new Rectangle(rect.Left, rect.Top, rect.Width, rect.Height));

				// The handle at the lower right corner.
				User.Drag(surface, new Point(190, 130), new Point(210, 150));
				Assert.Equal(new Rectangle(90, 80, 120, 70), new Rectangle(rect.Left, rect.Top, rect.Width, rect.Height));

				// A click on the empty plot drops the selection.
				User.Click(surface, new Point(20, 200));
				Assert.Equal(0, annotations.SelectionList.Count);
			}
		}

		/// <summary>A click on the text of a text annotation opens its editor in place; a click away keeps what was typed.</summary>
		[Fact]
		public void AClickOnATextAnnotationEditsItInPlace()
		{
			using (CoreChartHost host = new CoreChartHost())
			{
				Annotations annotations = Attach(host);
				AnnotationText text = Place(annotations, new AnnotationText("Text"), 60, 60, 100, 40);
				Control surface = User.Surface(host.Chart);
				User.Click(surface, new Point(110, 80));
				Assert.True(text.Active);
				System.Linq.Enumerable.Single(System.Linq.Enumerable.OfType<TextBox>(surface.Controls)).Text = "Sales";
				User.Click(surface, new Point(20, 200));
				Assert.Equal("Sales", text.Text);
			}
		}

		[Fact]
		public void AGroupMovesItsMembersTogether()
		{
			using (CoreChartHost host = new CoreChartHost())
			{
				Annotations annotations = Attach(host);
				AnnotationRectangle a = new AnnotationRectangle();
				a.Left = 40; a.Top = 40; a.Width = 40; a.Height = 30; a.Color = Red;
				AnnotationCircle b = new AnnotationCircle();
				b.Left = 120; b.Top = 90; b.Width = 40; b.Height = 30; b.Color = Red;
				AnnotationGroup group = new AnnotationGroup(new AnnotationObject[] { a, b });
				annotations.List.Add(group);
				User.Settle();
				Assert.Equal(new Rectangle(40, 40, 120, 80), new Rectangle(group.Left, group.Top, group.Width, group.Height));
				Assert.Same(group, annotations.HitTest(60, 55));

				Control surface = User.Surface(host.Chart);
				User.Click(surface, new Point(60, 55));
				User.Drag(surface, new Point(60, 55), new Point(80, 65));
				Assert.Equal(new Point(60, 50), new Point(a.Left, a.Top));
				Assert.Equal(new Point(140, 100), new Point(b.Left, b.Top));
			}
		}

		/// <summary>A group of shapes with no width, on one vertical, takes a new height without an error.</summary>
		[Fact]
		public void AGroupWithNoWidthTakesANewHeight()
		{
			using (CoreChartHost host = new CoreChartHost())
			{
				Annotations annotations = Attach(host);
				AnnotationRectangle a = new AnnotationRectangle();
				a.Left = 80; a.Top = 40; a.Width = 0; a.Height = 60; a.Color = Red;
				AnnotationRectangle b = new AnnotationRectangle();
				b.Left = 80; b.Top = 120; b.Width = 0; b.Height = 40; b.Color = Red;
				AnnotationGroup group = new AnnotationGroup(new AnnotationObject[] { a, b });
				annotations.List.Add(group);
				User.Settle();
				Assert.Equal(0, group.Width);
				Assert.Null(Record.Exception(() => group.Height = 150));
				Assert.Equal(new Point(80, 80), new Point(a.Left, b.Left));
			}
		}

		[Theory]
		[InlineData(FileFormat.Binary)]
		[InlineData(FileFormat.Xml)]
		public void AnnotationsComeBackWithTheSavedChart(FileFormat format)
		{
			System.IO.MemoryStream stream = new System.IO.MemoryStream();
			Rectangle drawn;
			using (CoreChartHost source = new CoreChartHost())
			{
				Place(Attach(source), new AnnotationRectangle(), 60, 60, 100, 50);
				using (Bitmap screen = User.Screen(User.Surface(source.Chart)))
					drawn = Pixels.Bounds(screen, Red, 20);
				source.Chart.Export(format, stream);
			}
			stream.Position = 0;
			using (CoreChartHost target = new CoreChartHost())
			{
				target.Chart.Import(format, stream);
				Annotations loaded = (Annotations)target.Chart.Extensions[0];
				Assert.Equal(1, loaded.List.Count);
				using (Bitmap screen = User.Screen(User.Surface(target.Chart)))
					Assert.Equal(drawn, Pixels.Bounds(screen, Red, 20));
			}
		}
	}
}
