using System;
using System.Drawing;
using DravoTec.WinForms;
using DravoTec.WinForms.Annotation;
using DravoTec.WinForms.Maps;
using Xunit;

namespace DravoTec.WinForms.Maps.Tests
{
	/// <summary>
	/// The SVG dialect the loader reads: the first group of the svg element is the map, each region
	/// a group of one shape and one label, nested groups the next detail level; paths take M, L,
	/// l, H, h, V, v and z; fills come from style="fill:#RRGGBB"; coordinates are points (1/72 in).
	/// </summary>
	public class MapLoaderTests
	{
		private static string Map(string regions)
		{
			return "<?xml version=\"1.0\"?>\n<svg xmlns=\"http://www.w3.org/2000/svg\" xmlns:xlink=\"http://www.w3.org/1999/xlink\" viewBox=\"0 0 144 72\">\n<g>\n" + regions + "\n</g>\n</svg>";
		}

		private static string Region(string id, string shape, string label)
		{
			return "<g id=\"" + id + "\">" + shape + "<text transform=\"matrix(1 0 0 1 20 20)\"><tspan x=\"0\" y=\"0\">" + label + "</tspan></text></g>";
		}

		private static float Dpi()
		{
			using (Graphics g = Graphics.FromHwnd(IntPtr.Zero))
				return g.DpiX;
		}

		private static int Px(double points)
		{
			return (int)(points * Dpi() / 72d);
		}

		private static void Near(int expected, int actual)
		{
			Assert.InRange(actual, expected - 1, expected + 1);
		}

		[Fact]
		public void PathCommandsBuildTheOutline()
		{
			using (MapHost host = new MapHost())
			{
				// M absolute move, h/v relative lines, H absolute, z close: a 72 x 36 box at (36, 18).
				host.Write("m.svg", Map(Region("Box", "<path d=\"M36 18 h72 v36 H36 z\" style=\"fill:#FF8000\"/>", "Box")
					+ Region("Tri", "<path d=\"M0 0 L36 0 l-36 36 V0 z\"/>", "Tri")));
				host.Map.MapSource = "m.svg";
				MapRegion box = host.Map.FindMapRegion("Box");
				AnnotationPolygon outline = Assert.IsType<AnnotationPolygon>(box.Boundary);
				Near(Px(36), outline.Left);
				Near(Px(18), outline.Top);
				Near(Px(72), outline.Width);
				Near(Px(36), outline.Height);
				MapRegion tri = host.Map.FindMapRegion("Tri");
				Near(Px(36), tri.Boundary.Width);
				Near(Px(36), tri.Boundary.Height);
			}
		}

		[Fact]
		public void FillColoursComeFromTheStyle()
		{
			using (MapHost host = new MapHost())
			{
				host.Write("m.svg", Map(Region("Box", "<path d=\"M0 0 H10 V10 H0 z\" style=\"stroke:#000000;fill:#FF8000\"/>", "Box")
					+ Region("Rect", "<rect x=\"20\" y=\"0\" width=\"10\" height=\"10\" style=\"fill:#0080FF\"/>", "Rect")));
				host.Map.MapSource = "m.svg";
				Assert.Equal(Color.FromArgb(255, 128, 0).ToArgb(), host.Map.FindMapRegion("Box").Boundary.Color.ToArgb());
				Assert.Equal(Color.FromArgb(0, 128, 255).ToArgb(), host.Map.FindMapRegion("Rect").Boundary.Color.ToArgb());
			}
		}

		[Fact]
		public void ARectWithoutXAndYStartsAtTheOrigin()
		{
			using (MapHost host = new MapHost())
			{
				host.Write("m.svg", Map(Region("Rect", "<rect width=\"10\" height=\"20\"/>", "Rect")));
				host.Map.MapSource = "m.svg";
				MapRegion rect = host.Map.FindMapRegion("Rect");
				Assert.NotNull(rect);
				Near(0, rect.Boundary.Left);
				Near(Px(20), rect.Boundary.Height);
			}
		}

		[Fact]
		public void APrefixedNamespaceOfTheSvgTagStaysDeclared()
		{
			using (MapHost host = new MapHost())
			{
				host.Write("m.svg", Map(Region("Box", "<path d=\"M0 0 H10 V10 H0 z\"/>", "Box")).Replace("<g id=", "<g xlink:title=\"Box\" id="));
				host.Map.MapSource = "m.svg";
				Assert.NotNull(host.Map.FindMapRegion("Box"));
			}
		}

		[Fact]
		public void TheTextIsTheKeyWhenTheRegionHasNoId()
		{
			using (MapHost host = new MapHost())
			{
				host.Write("m.svg", Map("<g><path d=\"M0 0 H10 V10 H0 z\"/><text transform=\"matrix(1 0 0 1 5 5)\"><tspan x=\"0\" y=\"0\">North</tspan><tspan x=\"0\" y=\"12\">Shore</tspan></text></g>"));
				host.Map.MapSource = "m.svg";
				MapRegion region = host.Map.FindMapRegion("North Shore");
				Assert.NotNull(region);
				Assert.Equal("North\r\nShore", region.SvgText);
			}
		}

		[Fact]
		public void AMalformedRegionThrowsMapSourceException()
		{
			using (MapHost host = new MapHost())
			{
				host.Write("notext.svg", Map("<g id=\"Lost\"><path d=\"M0 0 H10 V10 H0 z\"/></g>"));
				MapSourceException e = Assert.Throws<MapSourceException>(() => host.Map.MapSource = "notext.svg");
				Assert.Contains("Missing Text", e.Message);

				host.Write("twoshapes.svg", Map("<g id=\"Two\"><path d=\"M0 0 H10 V10 H0 z\"/><path d=\"M20 0 H30 V10 H20 z\"/><text>Two</text></g>"));
				Assert.Throws<MapSourceException>(() => host.Map.MapSource = "twoshapes.svg");

				// Broken markup, and a fill the loader cannot read, are reported the same way.
				host.Write("unclosed.svg", Map(Region("Box", "<path d=\"M0 0 H10 V10 H0 z\"/>", "Box")).Replace("</svg>", ""));
				Assert.Throws<MapSourceException>(() => host.Map.MapSource = "unclosed.svg");
				host.Write("shortfill.svg", Map(Region("Box", "<path d=\"M0 0 H10 V10 H0 z\" style=\"fill:#F80\"/>", "Box")));
				Assert.Throws<MapSourceException>(() => host.Map.MapSource = "shortfill.svg");
			}
		}

		[Fact]
		public void AnUnresolvedNameKeepsTheLoadedMap()
		{
			using (MapHost host = new MapHost())
			{
				host.Write("nested.svg", MapHost.NestedSvg);
				host.Map.MapSource = "nested.svg";
				// A name the loader cannot resolve leaves the loaded map in place.
				host.Map.MapSource = "nowhere.svg";
				Assert.Equal(2, host.Map.VisibleMapRegions.Count);
			}
		}
	}
}
