using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using DravoTec.WinForms;
using DravoTec.WinForms.Maps;
using DravoTec.WinForms.Tests.Core;
using DravoTec.WinForms.Tests.Interaction;
using Xunit;

namespace DravoTec.WinForms.Maps.Tests
{
	/// <summary>One short test per job of the maps extension, on the test's own nested map.</summary>
	public class MapTests
	{
		[Fact]
		public void LoadsAMapWithItsDetailLevels()
		{
			using (MapHost host = new MapHost())
			{
				host.LoadNested();
				Assert.Equal("nested.svg", host.Map.MapSource);
				Assert.Equal(1, host.Map.MaxDetailLevel);
				Assert.Equal(0, host.Map.DetailLevel);
				Assert.Equal(2, host.Map.VisibleMapRegions.Count);
				Assert.Equal(4, host.Map.MaxDetailRegions.Count);
				Assert.Same(typeof(MapGallery), host.Chart.GalleryAttributes.GetType());
			}
		}

		[Fact]
		public void DrawsTheRegionsColouredByTheWinningSeries()
		{
			using (MapHost host = new MapHost())
			{
				host.LoadNested();
				using (Bitmap bitmap = host.Render())
				{
					// West (6 against 5) goes to series 0, East (7 against 11) to series 1.
					PointF west = MapHost.Centre(bitmap, MapHost.Series0);
					PointF east = MapHost.Centre(bitmap, MapHost.Series1);
					Assert.True(MapHost.Count(bitmap, MapHost.Series0) > 5000, "West is drawn");
					Assert.True(MapHost.Count(bitmap, MapHost.Series1) > 5000, "East is drawn");
					Assert.True(west.X < east.X, "West lies left of East");
					// Region labels follow the point labels (off by default): shown, their text is drawn.
					host.Chart.AllSeries.PointLabels.Visible = true;
					using (Bitmap labelled = host.Render())
					{
						int changed = 0;
						for (int y = 0; y < bitmap.Height; y++)
							for (int x = 0; x < bitmap.Width; x++)
								if (labelled.GetPixel(x, y) != bitmap.GetPixel(x, y))
									changed++;
						Assert.True(changed > 50, "region labels are drawn " + changed);
					}
				}
			}
		}

		[Fact]
		public void SumsValuesIntoParentRegions()
		{
			using (MapHost host = new MapHost())
			{
				host.LoadNested();
				MapRegion west = host.Map.FindMapRegion("West");
				MapRegion east = host.Map.FindMapRegion("East");
				Assert.Equal(6d, west[0]);
				Assert.Equal(5d, west[1]);
				Assert.Equal(7d, east[0]);
				Assert.Equal(11d, east[1]);
				Assert.Equal(0, west.WinnerSeries);
				Assert.Equal(1, east.WinnerSeries);
			}
		}

		[Fact]
		public void WinnerTypeAndCallbackPickTheSeries()
		{
			using (MapHost host = new MapHost())
			{
				host.LoadNested();
				host.Map.WinnerSeriesType = WinnerSeriesType.Min;
				host.Map.DetailLevel = 1;
				host.Map.DetailLevel = 0;
				Assert.Equal(1, host.Map.FindMapRegion("West").WinnerSeries);
				Assert.Equal(0, host.Map.FindMapRegion("East").WinnerSeries);

				host.Map.WinnerCallback += delegate(object sender, WinnerDelegateEventArgs e) { e.WinnerSeries = 1; };
				host.Map.WinnerSeriesType = WinnerSeriesType.Max;
				host.Map.DetailLevel = 1;
				host.Map.DetailLevel = 0;
				Assert.Equal(1, host.Map.FindMapRegion("West").WinnerSeries);
				Assert.Equal(1, host.Map.FindMapRegion("East").WinnerSeries);
			}
		}

		[Fact]
		public void DetailLevelShowsTheSubRegions()
		{
			using (MapHost host = new MapHost())
			{
				host.LoadNested();
				int changed = 0;
				host.Map.DetailLevelChanged += delegate { changed++; };
				host.Map.DetailLevel = 1;
				Assert.Equal(1, changed);
				Assert.Equal(4, host.Map.VisibleMapRegions.Count);
				Assert.Equal(4, host.Chart.AxisX.Labels.Count);
				using (Bitmap bitmap = host.Render())
				{
					// A (1, 4) and D (4, 9) go to series 1, B (5, 1) and C (3, 2) to series 0:
					// each colour now lies on both sides.
					PointF s0 = MapHost.Centre(bitmap, MapHost.Series0);
					PointF s1 = MapHost.Centre(bitmap, MapHost.Series1);
					Assert.True(MapHost.Count(bitmap, MapHost.Series0) > 5000);
					Assert.True(MapHost.Count(bitmap, MapHost.Series1) > 5000);
					Assert.True(Math.Abs(s0.X - s1.X) < 20, "both colours straddle the middle");
				}
				host.Map.DetailLevel = 5;
				Assert.Equal(1, host.Map.DetailLevel);
				host.Map.DetailLevel = 0;
				Assert.Equal(2, host.Map.VisibleMapRegions.Count);
			}
		}

		[Fact]
		public void TheDetailCommandsChangeTheLevel()
		{
			using (MapHost host = new MapHost())
			{
				host.LoadNested();
				int more = host.Map.GetMapCommandID(MapCommandId.MoreDetail);
				int less = host.Map.GetMapCommandID(MapCommandId.LessDetail);
				Assert.Equal(more - 1, less);
				bool onToolBar = false;
				for (int i = 0; i < host.Chart.ToolBar.Length; i++)
					onToolBar |= host.Chart.ToolBar[i].CommandId == more;
				Assert.True(onToolBar, "the more-detail button is on the toolbar");

				// What a click on the toolbar button sends through the chart's commands.
				DravoTec.WinForms.Internal.ICommandCollection commands = host.Chart.Commands;
				commands.OnCommandEvent(new DravoTec.WinForms.Internal.CommandsEventArgs(more, 0));
				Assert.Equal(1, host.Map.DetailLevel);
				Assert.Equal(4, host.Map.VisibleMapRegions.Count);
				// The map handles its command itself: the chart does not go on to save its
				// defaults (which detaches and re-attaches the map under new command ids).
				Assert.Equal(less, host.Map.GetMapCommandID(MapCommandId.LessDetail));
				commands.OnCommandEvent(new DravoTec.WinForms.Internal.CommandsEventArgs(less, 0));
				Assert.Equal(0, host.Map.DetailLevel);
			}
		}

		[Fact]
		public void TheRegionMenuDrillsZoomsAndCancels()
		{
			using (MapHost host = new MapHost())
			{
				host.LoadNested();
				host.Render().Dispose();
				MapRegion west = host.Map.FindMapRegion("West");
				DravoTec.WinForms.Internal.IUIObject element = (DravoTec.WinForms.Internal.IUIObject)west;
				DravoTec.WinForms.Internal.ICommandCollection commands = host.Chart.Commands;
				// A right click on the region opens the map's menu.
				Command menu = commands.GetCommandFromIndex(element.GetCommandMenu());
				int drill = host.Map.GetMapCommandID(MapCommandId.DrillDown);
				int cancel = host.Map.GetMapCommandID(MapCommandId.CancelDrillDown);
				int zoom = host.Map.GetMapCommandID(MapCommandId.Zoom);
				Assert.Equal(host.Map.GetMapCommandID(MapCommandId.Menu), menu.ID);
				Assert.True(menu.SubCommands.IndexOf(drill) >= 0 && menu.SubCommands.IndexOf(cancel) >= 0 && menu.SubCommands.IndexOf(zoom) >= 0);

				// What choosing an item of that menu sends through the chart's commands.
				DravoTec.WinForms.Internal.CommandsEventArgs args = new DravoTec.WinForms.Internal.CommandsEventArgs(zoom, 0);
				args.uiObject = element;
				int before = MapHost.Count(host.Render(), MapHost.Series0);
				commands.OnCommandEvent(args);
				Assert.True(MapHost.Count(host.Render(), MapHost.Series0) > before * 1.5, "zoomed to West");
				host.Map.CancelZoom();

				args = new DravoTec.WinForms.Internal.CommandsEventArgs(drill, 0);
				args.uiObject = element;
				commands.OnCommandEvent(args);
				Assert.Equal("West", host.Map.DrillDownMapRegion.DataText);
				args = new DravoTec.WinForms.Internal.CommandsEventArgs(cancel, 0);
				args.uiObject = element;
				commands.OnCommandEvent(args);
				Assert.Null(host.Map.DrillDownMapRegion);
				Assert.Equal(2, host.Map.VisibleMapRegions.Count);
			}
		}

		/// <summary>
		/// A right click on a region opens the map's menu as the chart shows it: Windows Forms asks
		/// each owner-drawn item to paint itself, and the Color item shows the region's colour. A
		/// colour chosen there colours the region, as it colours a bar: the point's command reaches
		/// the chart's element of the region's point.
		/// </summary>
		[Fact]
		public void ARightClickOnARegionOpensTheMapsMenuAndItsColourColoursTheRegion()
		{
			using (MapHost host = new MapHost())
			{
				host.LoadNested();
				Control surface = User.Surface(host.Chart);
				Rectangle west;
				using (Bitmap screen = User.Screen(surface))
					west = Pixels.Columns(screen, MapHost.Series0)[0];
				using (MenuRecorder menus = new MenuRecorder(host.Chart))
				{
					Point p = new Point(west.X + west.Width / 2, west.Y + west.Height / 4);
					User.Mouse(surface, "OnMouseDown", MouseButtons.Right, p);
					User.Mouse(surface, "OnMouseUp", MouseButtons.Right, p);
					Assert.NotNull(MenuRecorder.Item(menus.Menu, host.Map.GetMapCommandID(MapCommandId.DrillDown)));
					MenuItem color = MenuRecorder.Item(menus.Menu, (int)CommandId.Color);
					foreach (MenuItem item in menus.Menu.MenuItems)
						using (Bitmap canvas = new Bitmap(200, 24))
						{
							using (Graphics g = Graphics.FromImage(canvas))
								typeof(MenuItem).GetMethod("OnDrawItem", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(item,
									new object[] { new DrawItemEventArgs(g, SystemFonts.MenuFont, new Rectangle(0, 0, 200, 24), item.Index, DrawItemState.None) });
							if (item == color)
								Assert.True(Pixels.Count(canvas, MapHost.Series0) > 20, "the region's colour");
						}
					color.MenuItems[3].PerformClick();
				}
				Color chosen = ((DravoTec.WinForms.Internal.IAmbient)host.Chart).GetPaletteColor(3);
				using (Bitmap screen = User.Screen(surface))
					Assert.True(Pixels.Count(screen, chosen, west, 0) > 5000, "West is drawn in the chosen colour");
			}
		}

		[Fact]
		public void DrillsDownIntoARegionAndBack()
		{
			using (MapHost host = new MapHost())
			{
				host.LoadNested();
				string drilling = null;
				int drilled = 0, cancelling = 0, cancelled = 0;
				host.Map.DrillingDown += delegate(object sender, MapDrillEventArgs e) { drilling = e.DataText; };
				host.Map.DrilledDown += delegate { drilled++; };
				host.Map.CancellingDrillDown += delegate { cancelling++; };
				host.Map.CancelledDrillDown += delegate { cancelled++; };

				// The shown form answers after the drill-down: its paint asks for no further paint
				// (past 20 paints the chart is hidden, which ends the loop).
				int paints = 0;
				host.Chart.PostPaint += delegate { if (++paints > 20) host.Chart.Hide(); };
				Application.DoEvents();
				host.Map.FindMapRegion("West").DrillDownTo();
				Application.DoEvents();
				host.Render().Dispose();
				Application.DoEvents();
				Assert.True(paints < 10, paints + " paints");
				Assert.Equal("West", drilling);
				Assert.Equal(1, drilled);
				Assert.Equal("West", host.Map.DrillDownMapRegion.DataText);
				Assert.Equal(1, host.Map.DetailLevel);
				// Only West's sub-regions remain, and the drill path is the chart's title.
				Assert.Equal(2, host.Map.VisibleMapRegions.Count);
				Assert.Equal("West", host.Chart.Titles[host.Chart.Titles.Count - 1].Text);
				using (Bitmap bitmap = host.Render())
					Assert.True(MapHost.Count(bitmap, MapHost.Series0) + MapHost.Count(bitmap, MapHost.Series1) > 5000);

				host.Map.CancelDrillDown();
				Assert.Equal(1, cancelling);
				Assert.Equal(1, cancelled);
				Assert.Null(host.Map.DrillDownMapRegion);
				Assert.Equal(0, host.Map.DetailLevel);
				Assert.Equal(2, host.Map.VisibleMapRegions.Count);
			}
		}

		[Fact]
		public void AClickHitsTheRegionUnderTheMouse()
		{
			using (MapHost host = new MapHost())
			{
				host.LoadNested();
				// The map drawn at a scale other than 1 (about 1.4), its four sub-regions shown.
				host.Chart.FindForm().ClientSize = new Size(900, 600);
				host.Map.DetailLevel = 1;
				// Each sub-region is a run of columns of its winner's colour on the screen: A and D
				// of series 1, B and C of series 0 (the legend's markers are narrower).
				List<Rectangle> runs = new List<Rectangle>();
				using (Bitmap screen = User.Screen(User.Surface(host.Chart)))
					foreach (Color color in new Color[] { MapHost.Series1, MapHost.Series0 })
						runs.AddRange(Pixels.Columns(screen, color).FindAll(r => r.Width > 30));
				string[] names = { "A", "D", "B", "C" };
				Assert.Equal(4, runs.Count);
				for (int i = 0; i < 4; i++)
				{
					HitTestEventArgs hit = host.Chart.HitTest(runs[i].X + runs[i].Width / 2, runs[i].Y + runs[i].Height / 2);
					Assert.Equal(names[i], Assert.IsAssignableFrom<MapRegion>(hit.Object).DataText);
				}

				// What a click handler does with the region under the mouse: at level 0 A's middle
				// is West's.
				host.Map.DetailLevel = 0;
				MapRegion region = (MapRegion)host.Chart.HitTest(runs[0].X + runs[0].Width / 2, runs[0].Y + runs[0].Height / 2).Object;
				region.DrillDownTo();
				Assert.Equal("West", host.Map.DrillDownMapRegion.DataText);

				// Drilled into West, the map is zoomed to it: a point just inside A's lower edge
				// is A's.
				Rectangle a;
				using (Bitmap screen = User.Screen(User.Surface(host.Chart)))
					a = Pixels.Columns(screen, MapHost.Series1).Find(r => r.Width > 30);
				Assert.Equal("A", ((MapRegion)host.Chart.HitTest(a.X + a.Width / 2, a.Bottom - 4).Object).DataText);
			}
		}

		[Fact]
		public void ALeftClickOnARegionDrillsIntoIt()
		{
			using (MapHost host = new MapHost())
			{
				host.LoadNested();
				// The mouse events the chart's drawing surface handles, as Windows Forms raises them,
				// on West's upper sub-region (West's middle is the gap between its two).
				Control surface = User.Surface(host.Chart);
				Rectangle west;
				using (Bitmap screen = User.Screen(surface))
					west = Pixels.Columns(screen, MapHost.Series0)[0];
				MouseEventArgs e = new MouseEventArgs(MouseButtons.Left, 1, west.X + west.Width / 2, west.Y + west.Height / 4, 0);
				foreach (string name in new string[] { "OnMouseDown", "OnMouseUp", "OnMouseClick" })
					typeof(Control).GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(surface, new object[] { e });
				Assert.Equal("West", host.Map.DrillDownMapRegion.DataText);
			}
		}

		[Fact]
		public void AHandledDrillingDownEventKeepsTheMap()
		{
			using (MapHost host = new MapHost())
			{
				host.LoadNested();
				host.Map.DrillingDown += delegate(object sender, MapDrillEventArgs e) { e.Handled = true; };
				host.Map.FindMapRegion("East").DrillDownTo();
				Assert.Null(host.Map.DrillDownMapRegion);
				Assert.Equal(0, host.Map.DetailLevel);
			}
		}

		[Fact]
		public void ZoomsToARegionAndCancelsTheZoom()
		{
			using (MapHost host = new MapHost())
			{
				host.LoadNested();
				int before, after;
				// The first picture is laid out before the legend has its size; the second is
				// the settled layout.
				host.Render().Dispose();
				using (Bitmap bitmap = host.Render())
					before = MapHost.Count(bitmap, MapHost.Series0);
				host.Map.FindMapRegion("West").ZoomTo();
				using (Bitmap bitmap = host.Render())
					after = MapHost.Count(bitmap, MapHost.Series0);
				Assert.True(after > before * 1.5, "the zoomed region is drawn larger: " + before + " -> " + after);

				// The arrow keys scroll the zoomed map: West moves left as the view moves right.
				PointF centre, moved;
				using (Bitmap bitmap = host.Render())
					centre = MapHost.Centre(bitmap, MapHost.Series0);
				((DravoTec.WinForms.Internal.IKeyboardX)host.Map).KeyDown(new KeyEventArgs(Keys.Right));
				using (Bitmap bitmap = host.Render())
					moved = MapHost.Centre(bitmap, MapHost.Series0);
				Assert.True(moved.X < centre.X, "the view scrolls: " + centre.X + " -> " + moved.X);

				host.Map.CancelZoom();
				using (Bitmap bitmap = host.Render())
					Assert.Equal(before, MapHost.Count(bitmap, MapHost.Series0));
			}
		}

		/// <summary>
		/// The bottom scroll bar of a zoomed map is a horizontal bar: a click in it right of its
		/// thumb scrolls the map sideways.
		/// </summary>
		[Fact]
		public void TheBottomScrollBarOfAZoomedMapScrollsItSideways()
		{
			using (MapHost host = new MapHost())
			{
				host.LoadNested();
				host.Map.FindMapRegion("West").ZoomTo();
				Control surface = User.Surface(host.Chart);
				Rectangle east, bar;
				using (Bitmap screen = User.Screen(surface))
				{
					// East's left edge (the legend lies right of it), and the bar's box below the
					// map, filled with the chart's back colour.
					east = Pixels.Bounds(screen, MapHost.Series1);
					int bottom = Pixels.Bounds(screen, MapHost.Series0).Bottom;
					bar = Pixels.Bounds(screen, host.Chart.BackColor, new Rectangle(0, bottom, screen.Width, screen.Height - bottom), 0);
				}
				User.Click(surface, new Point(bar.Right - 12, bar.Y + bar.Height / 2));
				Rectangle moved;
				using (Bitmap screen = User.Screen(surface))
					moved = Pixels.Bounds(screen, MapHost.Series1);
				Assert.True(moved.X < east.X && moved.Y == east.Y, east + " -> " + moved);
			}
		}

		[Fact]
		public void AZoomRectangleZoomsTheMapIntoIt()
		{
			using (MapHost host = new MapHost())
			{
				host.LoadNested();
				host.Render().Dispose();
				int before;
				PointF west;
				using (Bitmap bitmap = host.Render())
				{
					before = MapHost.Count(bitmap, MapHost.Series0);
					west = MapHost.Centre(bitmap, MapHost.Series0);
				}
				// What the chart does with a rectangle dragged in zoom mode (Chart.ZoomRange raises
				// UserZooming, which the map handles): a small box round West's centre fills the
				// plot with West; East is out of view.
				host.Chart.Zoom = true;
				typeof(Chart).GetMethod("ZoomRange", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(host.Chart,
					new object[] { (int)west.X - 60, (int)west.Y - 40, (int)west.X + 60, (int)west.Y + 40 });
				using (Bitmap bitmap = host.Render())
				{
					Assert.True(MapHost.Count(bitmap, MapHost.Series0) > before * 2, "West fills the plot");
					// (the legend's marker of series 1 stays)
					Assert.True(MapHost.Count(bitmap, MapHost.Series1) < 500, "East is out of view");
				}
				// The chart's zoom button, clicked again, leaves zoom mode and shows the whole map.
				DravoTec.WinForms.Internal.ICommandCollection commands = host.Chart.Commands;
				commands.OnCommandEvent(new DravoTec.WinForms.Internal.CommandsEventArgs((int)CommandId.Zoom, 0));
				Assert.False(host.Chart.Zoom);
				using (Bitmap bitmap = host.Render())
					Assert.Equal(before, MapHost.Count(bitmap, MapHost.Series0));
			}
		}

		[Fact]
		public void LabelLinksMatchDataTextToRegions()
		{
			using (MapHost host = new MapHost())
			{
				host.Write("nested.svg", MapHost.NestedSvg);
				host.SetData("Alpha", "Beta", "C", "D");
				host.Map.LabelLinks.Add(new LabelLink("Alpha", "A", "Region A"));
				host.Map.LabelLinks.Add(new LabelLink("Beta", "B", "Region B"));
				host.Map.MapSource = "nested.svg";
				// At detail level 0 a region is found through its parent.
				Assert.Equal("West", host.Map.FindMapRegion("Alpha").DataText);
				host.Map.DetailLevel = 1;
				MapRegion a = host.Map.FindMapRegion("Alpha");
				Assert.NotNull(a);
				Assert.Equal("Alpha", a.DataText);
				Assert.Equal("A", a.SvgText);
				Assert.Equal("Region A", a.DisplayText);
				// The values of Alpha and Beta reach West.
				Assert.Equal(6d, host.Map.FindMapRegion("West")[0]);
				Assert.NotNull(host.Map.FindMapRegion("Region B", LabelLinkSearchTypes.FromDisplay));
			}
		}

		[Fact]
		public void ReadsALabelLinkFileAndWritesATemplate()
		{
			using (MapHost host = new MapHost())
			{
				host.Write("nested.svg", MapHost.NestedSvg);
				string links = host.Write("links.xml",
					"<LabelLinks><LabelLink><DataText>Alpha</DataText><SvgText>A</SvgText><DisplayText>Region A</DisplayText></LabelLink>" +
					"<labellink><datatext>Beta</datatext><svgtext>B</svgtext><displaytext></displaytext></labellink></LabelLinks>");
				host.SetData("Alpha", "Beta", "C", "D");
				host.Map.LabelLinkFile = links;
				Assert.Equal(2, host.Map.LabelLinks.Count);
				host.Map.MapSource = "nested.svg";
				host.Map.DetailLevel = 1;
				Assert.Equal("Region A", host.Map.FindMapRegion("Alpha").DisplayText);
				Assert.Equal("B", host.Map.FindMapRegion("Beta").DisplayText);

				XmlDocument template = host.Map.DummyLabelLinkFile;
				Assert.Equal("LabelLinks", template.DocumentElement.Name);
				Assert.Equal(4, template.DocumentElement.ChildNodes.Count);
				string written = Path.Combine(host.Folder, "template.xml");
				template.Save(written);
				using (MapHost other = new MapHost())
				{
					other.Map.LabelLinkFile = written;
					Assert.Equal(4, other.Map.LabelLinks.Count);
				}
			}
		}

		[Fact]
		public void LooksUpRegionsByTextAndIndexer()
		{
			using (MapHost host = new MapHost())
			{
				host.LoadNested();
				Assert.Null(host.Map.FindMapRegion("Nowhere"));
				MapRegion west = host.Map.FindMapRegion("West");
				Assert.Equal(0, west.Level);
				Assert.NotNull(host.Map["West"]);
				Assert.Null(host.Map["Nowhere"]);
				host.Map.DetailLevel = 1;
				MapRegion a = host.Map.FindMapRegion("A");
				Assert.Equal(1, a.Level);
				Assert.Equal(0, a.Point);
				int n = 0;
				foreach (MapRegion r in host.Map.VisibleMapRegions)
					n += r.Level == 1 ? 1 : 0;
				Assert.Equal(4, n);
			}
		}

		[Fact]
		public void DefaultAttributesStyleTheRegions()
		{
			using (MapHost host = new MapHost())
			{
				host.Write("nested.svg", MapHost.NestedSvg);
				host.Map.MapSource = "nested.svg";
				Color plain = Color.FromArgb(10, 120, 30);
				host.Map.DefaultAttributes.Color = plain;
				host.Map.Recalculate();
				using (Bitmap bitmap = host.Render())
					Assert.True(MapHost.Count(bitmap, plain) > 5000, "regions without data take the default colour");
			}
		}

		[Fact]
		public void SavesAndLoadsTheParsedMap()
		{
			MemoryStream stream = new MemoryStream();
			using (MapHost host = new MapHost())
			{
				host.LoadNested();
				Assert.True(host.Map.ExportMap(stream));
			}
			stream.Position = 0;
			using (MapHost host = new MapHost())
			{
				host.SetData();
				host.Map.ImportMap(stream);
				Assert.Equal(1, host.Map.MaxDetailLevel);
				Assert.Equal(4, host.Map.MaxDetailRegions.Count);
				Assert.Equal(6d, host.Map.FindMapRegion("West")[0]);
				using (Bitmap bitmap = host.Render())
				{
					Assert.True(MapHost.Count(bitmap, MapHost.Series0) > 5000);
					Assert.True(MapHost.Count(bitmap, MapHost.Series1) > 5000);
				}
			}
		}

		/// <summary>
		/// A map only added to the chart's extensions keeps its gallery in its own entry (the
		/// chart's gallery value is None): the chart's file, XML as binary, opens as that map.
		/// A map given the chart has its gallery in the list with a gallery value, which the XML
		/// layout keeps without the gallery object: it opens as that map too.
		/// </summary>
		[Theory]
		[InlineData(FileFormat.Xml, false)]
		[InlineData(FileFormat.Binary, false)]
		[InlineData(FileFormat.Xml, true)]
		public void AMapAddedToTheExtensionsOpensFromTheChartsFileAsAMap(FileFormat format, bool givenTheChart)
		{
			MemoryStream file = new MemoryStream();
			using (MapHost maps = new MapHost())
			{
				maps.Write("nested.svg", MapHost.NestedSvg);
				using (CoreChartHost host = new CoreChartHost())
				{
					Map map = new Map();
					map.MapSourceBasePath = maps.Folder;
					if (givenTheChart)
						map.Chart = host.Chart;
					else
						host.Chart.Extensions.Add(map);
					map.MapSource = "nested.svg";
					map.CurrentGallery = true;
					host.Chart.Export(format, file);
				}
				file.Position = 0;
				using (CoreChartHost host = new CoreChartHost())
				{
					host.Chart.Import(format, file);
					Assert.IsType<MapGallery>(host.Chart.GalleryAttributes);
					Assert.Equal(4, ((Map)host.Chart.Extensions.Find(typeof(Map))).MaxDetailRegions.Count);
				}
			}
		}

		/// <summary>
		/// File > Open of a map chart's file: the chart restores its commands without the
		/// extensions', and the map's detail buttons are on the toolbar again and work.
		/// </summary>
		[Fact]
		public void TheDetailButtonsAreThereAfterTheMapChartIsOpened()
		{
			using (MapHost host = new MapHost())
			{
				host.LoadNested();
				host.Chart.ToolBar.Visible = true;
				User.Settle();
				MemoryStream file = new MemoryStream();
				host.Chart.Export(FileFormat.Binary, file);
				file.Position = 0;
				host.Chart.Import(FileFormat.Binary, file);
				User.Settle();
				Map map = (Map)host.Chart.Extensions.Find(typeof(Map));
				int more = map.GetMapCommandID(MapCommandId.MoreDetail);
				ToolBar bar = host.Chart.ToolBar;
				Assert.Equal(bar.Length - 1, bar.FindCommand(more));
				User.Click(User.Window(bar), User.Button(bar, (CommandId)more));
				Assert.Equal(1, map.DetailLevel);
			}
		}

		[Fact]
		public void DataSetAfterTheMapColoursTheRegions()
		{
			using (MapHost host = new MapHost())
			{
				host.Write("nested.svg", MapHost.NestedSvg);
				host.Map.MapSource = "nested.svg";
				host.SetData();
				using (Bitmap bitmap = host.Render())
				{
					Assert.True(MapHost.Count(bitmap, MapHost.Series0) > 5000);
					Assert.True(MapHost.Count(bitmap, MapHost.Series1) > 5000);
				}
				Assert.Equal(6d, host.Map.FindMapRegion("West")[0]);

				// New values are summed again: West (6, 25) now goes to series 1 as well.
				host.Chart.Data[1, 0] = 24;
				using (Bitmap bitmap = host.Render())
					Assert.True(MapHost.Count(bitmap, MapHost.Series0) < 1000, "no region is left to series 0");
				Assert.Equal(25d, host.Map.FindMapRegion("West")[1]);
			}
		}

		[Fact]
		public void AMapShownBeforeItsSourceDrawsItOnceTheSourceIsSet()
		{
			using (MapHost host = new MapHost())
			{
				// The shown chart paints the map gallery while it has no map yet.
				host.Chart.Refresh();
				Application.DoEvents();
				host.LoadNested();
				for (int i = 0; i < 20; i++)
				{
					System.Threading.Thread.Sleep(20);
					Application.DoEvents();
				}
				Rectangle shown = host.Chart.RectangleToScreen(host.Chart.ClientRectangle);
				using (Bitmap screen = new Bitmap(shown.Width, shown.Height))
				{
					using (Graphics g = Graphics.FromImage(screen))
						g.CopyFromScreen(shown.Location, Point.Empty, shown.Size);
					Assert.True(MapHost.Count(screen, MapHost.Series0) > 5000, "the regions are drawn on screen");
				}
			}
		}

		[Fact]
		public void TheDefaultMapShipsWhereTheLoaderLooks()
		{
			string bin = AppDomain.CurrentDomain.BaseDirectory;
			Assert.True(File.Exists(Path.Combine(bin, "US", "Continental-USA-StatesAbrev.svg")));
			using (MapHost host = new MapHost())
			{
				host.Map.MapSourceBasePath = bin;
				host.Map.MapSource = @"US\Continental-USA-StatesAbrev.svg";
				Assert.Equal(0, host.Map.MaxDetailLevel);
				Assert.NotNull(host.Map.FindMapRegion("TX"));
				Assert.True(host.Map.VisibleMapRegions.Count >= 5);
			}
		}

		[Fact]
		public void TheDefaultMapIsFoundThroughTheInstallPathInTheRegistry()
		{
			// The install folder is read from HKLM\<ProductInfo.RegistryPath> "PathName" (Mono's
			// registry here); the map library is its Extensions/Maps/Library folder.
			string install = Path.Combine(Path.GetTempPath(), "maps-install-" + Guid.NewGuid().ToString("N"));
			string library = Path.Combine(install, "Extensions", "Maps", "Library", "US");
			Directory.CreateDirectory(library);
			File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "US", "Continental-USA-StatesAbrev.svg"), Path.Combine(library, "Continental-USA-StatesAbrev.svg"));
			Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(DravoTec.WinForms.Internal.ProductInfo.RegistryPath);
			object previous = key.GetValue("PathName");
			try
			{
				key.SetValue("PathName", install);
				using (MapHost host = new MapHost())
				{
					host.Map.MapSourceBasePath = null;
					host.Map.MapSource = @"US\Continental-USA-StatesAbrev.svg";
					Assert.NotNull(host.Map.FindMapRegion("NY"));
				}
			}
			finally
			{
				if (previous != null)
					key.SetValue("PathName", previous);
				else
					key.DeleteValue("PathName", false);
				key.Close();
				Directory.Delete(install, true);
			}
		}
	}
}
