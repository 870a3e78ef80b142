/*
 * Builds and wires the gauge control behind a chart item, choosing one of four gauge classes by
 * GaugeType and applying a fixed palette and per-type scale setup. It overlays an error icon and
 * its click target while LastReadError is set, and it maps predefined size steps to pixel sizes
 * per gauge type. Mouse events are forwarded to the parent, to drag and drill-down handling and to
 * a context menu. Saving and loading write the item's own fields through a persistence wrapper and
 * then store the gauge's full XML export as a "GaugeData" blob. Multi-state loading swaps in a
 * freshly built gauge of the stored type.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Runtime.CompilerServices;
using DravoTec.WinForms.Adornments;
using DravoTec.WinForms.Gauge;
using DravoTec.WinForms.Gauge.Designer;
using DravoTec.WinForms.Gauge.HitDetection;
using DravoTec.WinForms.Internal;
using DravoTec.WinForms.Gauge.Internal;
using DravoTec.WinForms.Maps;
using ValnoVo.Data;

#endregion

namespace ValnoVo
{
	using SysaVo.DravoTec.Base;

	internal partial class GaugeInfo : BaseInfo, IPathResolver
	{
		#region Error Handling

		/// <summary>
		/// Each call with an error adds the paint and click handlers, and each call without one
		/// removes them; CalcPredefined runs before the first paint, as PaintErrorImage does again
		/// later when the holder's client size differs from m_errorLastSize.
		/// </summary>
		public override void ShowErrorChanged()
		{
			if (this.LastReadError == null)
			{
				this.gauge.PostPaint -= new CustomPaintEventHandler(this.PaintErrorImage);
				this.gauge.MouseClick -= new MouseEventHandler(this.HandleMouseClick);
			}
			else
			{
				this.gauge.PostPaint += new CustomPaintEventHandler(this.PaintErrorImage);
				this.gauge.MouseClick += new MouseEventHandler(this.HandleMouseClick);
				this.CalcPredefined();
			}
			this.gauge.Invalidate();
		}

		private void HandleMouseClick(object sender, MouseEventArgs e)
		{
			// The clickable area is the bottom-left strip where the icon is drawn: y at or below
			// m_errorY, which the last paint set, and x from 0 to the image width.
			if (e.Button == MouseButtons.Left && e.Y >= this.m_errorY && e.X >= 0)
			{
				if (e.Clicks == 1)
				{
					Image im = this.SelectErrorImage();
					if (e.X <= im.Width)
						AppHelpers.ShowError(null, this.gauge.Parent, this.LastReadError, Resources.ErrorReadingData);
				}
			}
		}

		private Image SelectErrorImage()
		{
			// Medium gives the small icon and Large or Larger the medium one; Icon, Smaller, Small
			// and any other value fall to the smallest.
			switch (this.m_approxPredefined)
			    {
				case PredefinedSize.Medium:
					return Resources.ErrorSmall;
				case PredefinedSize.Large:
				case PredefinedSize.Larger:
					return Resources.ErrorMedium;
				default:
					return Resources.ErrorSmallest;
			}
		}

		private void PaintErrorImage(object sender, CustomPaintEventArgs e)
		{
			if (this.m_errorLastSize != this.m_globalInfo.ChartHolder.ClientSize)
				this.CalcPredefined();
			Image im = this.SelectErrorImage();
			// The icon sits flush with the bottom edge: a 150-pixel-high paint area and a 24-pixel
			// image give m_errorY = 126, which HandleMouseClick then uses for hit testing.
			this.m_errorY = e.Height - im.Height;
			e.Graphics.DrawImageUnscaled(im, 0, this.m_errorY);
		}

		public override Point ErrorLocation(bool horiz, int degs)
		{
			// Fixed offsets per gauge type; horiz matters only for Vertical, Horizontal and
			// Digital, and degs only for the horizontal case of Horizontal and Digital, where more
			// than 90 selects the lower point.
			switch (this.gaugeType)
			{
				case GaugeType.Radial:
					return new Point(-3, 74);
				case GaugeType.Vertical:
					if (horiz)
						return new Point(16, 70);
					else
						return new Point(9, 75);
				case GaugeType.Horizontal:
				case GaugeType.Digital:
					if (horiz)
						if (degs > 90)
							return new Point(-5, 64);
						else
							return new Point(-5, 17);
					else
						return new Point(-5, 19);
				default:
					return Point.Empty;
			}
		}

		#endregion Error Handling

		internal static Type GetDesignerType(GaugeType gt)
		{
			// Gives the same mapping as GetGaugeControlType; unknown types yield null.
			switch (gt)
			{
				case GaugeType.Horizontal:
					return typeof (HorizontalGauge);
				case GaugeType.Vertical:
					return typeof (VerticalGauge);
				case GaugeType.Radial:
					return typeof (RadialGauge);
				case GaugeType.Digital:
					return typeof (DigitalPanel);
				default:
					return null;
			}
		}

		internal static GaugeType ParseGaugeType(string tname)
		{
			// Case-insensitive; Enum.Parse throws on null or on an unknown name, and a numeric
			// string parses even when it matches no defined member.
			return (GaugeType) Enum.Parse(typeof (GaugeType), tname, true);
		}

		internal static Type GetGaugeControlType(GaugeType gt)
		{
			switch (gt)
			{
				case GaugeType.Horizontal:
					return typeof (HorizontalGauge);
				case GaugeType.Vertical:
					return typeof (VerticalGauge);
				case GaugeType.Radial:
					return typeof (RadialGauge);
				case GaugeType.Digital:
					return typeof (DigitalPanel);
				default:
					return null;
			}
		}

		#region ctor

		internal static BaseGauge CreateGauge(GaugeType gt, int index)
		{
			// Unknown types return null before the palette is applied; Digital panels also get an
			// appearance size of 1.
			BaseGauge created = null;
			switch (gt)
			{
				case GaugeType.Vertical:
					created = new VerticalGauge();
					break;
				case GaugeType.Radial:
					created = new RadialGauge();
					break;
				case GaugeType.Horizontal:
					created = new HorizontalGauge();
					break;
				case GaugeType.Digital:
					DigitalPanel panel = new DigitalPanel();
					panel.Appearance.Size = 1f;
					created = panel;
					break;
				default:
					return null;
			}
			ApplyPaletteByName(created, "BlackForest");
			// A negative index leaves the gauge with only the palette, skipping the scale setup
			// that fills it.
			if (index >= 0)
				ConfigureGauge(created, gt, index, true);
			return created;
		}

		public override void MakeInteractive(bool allowMove, bool allowDrag)
		{
			// Removal works with fresh delegate instances because delegates compare equal by
			// target and method, but each enabling call adds one more subscription.
			MouseEventHandler mouseMoveHandler = new MouseEventHandler(this.HandleMouseMoveForward);
			MouseEventHandler mouseDownHandler = new MouseEventHandler(this.HandleMouseDownForward);

			if (allowMove)
			{
				this.gauge.MouseMove += mouseMoveHandler;
				this.gauge.MouseDown += mouseDownHandler;
			}
			else
			{
				this.gauge.MouseMove -= mouseMoveHandler;
				this.gauge.MouseDown -= mouseDownHandler;
			}
		}

		private static int GetDefaultPadding(GaugeType gt)
		{
			if (gt == GaugeType.Radial || gt == GaugeType.Vertical)
				return 0;
			return 64 - 1;
		}

		public override int SnapshotHeight
		{
			get { return GetDefaultPadding(this.gaugeType); }
		}

		private void HandleMouseDownForward(object sender, MouseEventArgs e)
		{
			if (e.Button != MouseButtons.Left)
				return;
			if (e.Clicks == 1)
			    {
				BaseInfo.SendParentMouseMsg(this.m_control, 0x201, e.Location);
			}
		}

		private void HandleMouseMoveForward(object sender, MouseEventArgs e)
		{
			BaseInfo.SendParentMouseMsg(this.m_control, 0x200, e.Location);
		}

		#endregion ctor

		internal static void ConfigureGauge(BaseGauge gauge, GaugeType gt, int index, bool fill)
		{
			switch (gt)
			{
				case GaugeType.Radial:
					ConfigureRadialScales(gauge, index, fill);
					break;
				case GaugeType.Vertical:
					ConfigureVerticalScales(gauge, index, fill);
					break;
				case GaugeType.Horizontal:
					ConfigureHorizontalScales(gauge, index, fill);
					break;
				case GaugeType.Digital:
					ConfigureDigitalPanel(gauge, index, fill);
					break;
			}
		}

		/// <summary>
		/// Always builds a new gauge for the stored chartIndex and makes it the shared m_control;
		/// callers that already show a control must swap it in themselves, as LoadMulti does.
		/// </summary>
		private BaseGauge SetGaugeType(GaugeType gt)
		{
			this.gaugeType = gt;
			this.gauge = GaugeInfo.CreateGauge(gt, this.chartIndex);
			this.m_control = this.gauge;

			return this.gauge;
		}

		internal void AssignGauge(BaseGauge gaugeControl, GaugeType gt)
		{
			// Adopts a control built elsewhere, marks the item dirty and records the type in the
			// current chart's entry, which must be a GaugeMultiData or the cast throws.
			this.gaugeType = gt;
			this.gauge = gaugeControl;
			this.m_control = gaugeControl;
			this.Dirty = true;
			if (this.m_globalInfo != null)
			{
				int index = this.m_globalInfo.CurrentChart;
				List<DataItem> items = this.m_globalInfo.Items;
				if (items != null && index < items.Count)
					((GaugeInfo.GaugeMultiData) items[index]).SetGaugeType(gt);
			}
			// An index at or past ScaleMargin falls back to 0 before the scales are configured
			// without fill.
			if (this.chartIndex >= this.ScaleMargin)
				this.chartIndex = 0;

			GaugeInfo.ConfigureGauge(gaugeControl, gt, this.chartIndex, false);
		}

		public override void AddCommands(bool isSimple)
		{
			// Each call builds a new menu and adds another click subscription; only right clicks
			// open it, at the click point.
			this.contextMenu = this.BuildMenu();
			this.gauge.MouseClick += new MouseEventHandler(this.ShowContextMenu);
		}

		private void ShowContextMenu(object sender, MouseEventArgs e)
		{
			if (e.Button != MouseButtons.Right)
				return;

			this.contextMenu.Show(this.gauge, e.Location);
		}

		#region Predefined

		public override Size GetPredefinedSize(PredefinedSize ps)
		{
			return GaugeInfo.GetPredefinedSizeFor(ps, this.gaugeType);
		}

		internal static Size GetPredefinedSizeFor(PredefinedSize ps, GaugeType kind)
		{
			// Radial sizes are square. Vertical sizes are 3:5 width to height (Medium 90×150), and
			// other types use the same numbers transposed (Medium 150×90), apart from the shared
			// 60×48 Icon; unlisted values give Size.Empty.
			if (kind == GaugeType.Radial)
			{
				switch (ps)
				{
					case PredefinedSize.Icon:
						return new Size(60, 60);
					case PredefinedSize.Smaller:
						return new Size(100, 100);
					case PredefinedSize.Small:
						return new Size(120, 120);
					case PredefinedSize.Medium:
						return new Size(150, 150);
					case PredefinedSize.Large:
						return new Size(180, 180);
					case PredefinedSize.Larger:
						return new Size(200, 200);
					default:
						return Size.Empty;
				}
			}
			if (kind == GaugeType.Vertical)
			{
				switch (ps)
				{
					case PredefinedSize.Icon:
						return new Size(60, 48);
					case PredefinedSize.Smaller:
						return new Size(60, 100);
					case PredefinedSize.Small:
						return new Size(72, 120);
					case PredefinedSize.Medium:
						return new Size(90, 150);
					case PredefinedSize.Large:
						return new Size(108, 180);
					case PredefinedSize.Larger:
						return new Size(120, 200);
					default:
						return Size.Empty;
				}
			}
			switch (ps)
			{
				case PredefinedSize.Icon:
					return new Size(60, 48);
				case PredefinedSize.Smaller:
					return new Size(100, 60);
				case PredefinedSize.Small:
					return new Size(120, 74);
				case PredefinedSize.Medium:
					return new Size(150, 90);
				case PredefinedSize.Large:
					return new Size(180, 108);
				case PredefinedSize.Larger:
					return new Size(200, 120);
				default:
					return Size.Empty;
			}
		}

		public override Size ApplyPredefined(
			PredefinedSize ps,
			PredefinedSize ap,
			ViewFlags options)
		{
			// The Gridlines bit asks for customizer handling, and the Legend bit sets the new
			// panel's visibility.
			bool popup = (options & ViewFlags.Gridlines) != 0;
			bool noScroll = (options & ViewFlags.Legend) != 0;

			if (popup)
			{
				// RemoveCustomizerForPredefined decides whether a sidebar panel is built; the item
				// turns dirty unless the Tooltip bit is set.
				popup = this.RemoveCustomizerForPredefined(ps, noScroll);
				if ((options & ViewFlags.Tooltip) == 0)
					this.Dirty = true;
			}

			Size rsize = GaugeInfo.GetPredefinedSizeFor(ps, this.gaugeType);
			// Only the Icon size gets a SidebarChartPanel, which takes the previous customizer and
			// the icon size; the table size is returned in every case.
			if (popup && ps == PredefinedSize.Icon)
			{
				this.m_customizer = new SidebarChartPanel(
					this.m_globalInfo,
					this,
					this.m_customizer,
					rsize);
				this.m_customizer.SetVisible(noScroll);
			}
			return rsize;
		}
		#endregion Predefined

		#region Interactivity Code

		public override void AttachEvents(bool attachInteractive, bool addCommands)
		{
			base.AttachEvents(attachInteractive, addCommands);
			// Drag handlers are added only for a floating holder with commands, and removed when
			// either flag is false; with both true on a non-floating holder, existing
			// subscriptions are left as they are.
			if (addCommands && this.m_globalInfo.Floating)
			{
				this.gauge.MouseDown +=
					new MouseEventHandler(this.HandleDragStart);
				this.gauge.MouseMove +=
					new MouseEventHandler(this.HandleDragMove);
				this.gauge.MouseUp +=
					new MouseEventHandler(this.HandleDragEnd);
			}
			else if (!attachInteractive || !addCommands)
			{
				this.gauge.MouseDown -=
					new MouseEventHandler(this.HandleDragStart);
				this.gauge.MouseMove -=
					new MouseEventHandler(this.HandleDragMove);
				this.gauge.MouseUp -=
					new MouseEventHandler(this.HandleDragEnd);
			}
			if (attachInteractive && this.SupportsDrillDown)
			{
				if (addCommands)
					this.gauge.MouseDoubleClick +=
						new MouseEventHandler(this.HandleDrillDown);
				else
					this.gauge.MouseDoubleClick -=
						new MouseEventHandler(this.HandleDrillDown);
			}
		}

		private void HandleDrillDown(object sender, MouseEventArgs e)
		{
			HitTestTargetStack targets = this.gauge.HitTest(e.Location);
			// A hit stack of one or fewer targets does nothing.
			if (targets.Count <= 1)
				return;

			try
			{
				// The wait cursor is reset to Default in ShowDrillDownError, which both the
				// callback and the catch block reach.
				this.ChangeCursor(Cursors.WaitCursor);
				this.m_dataSource.DrillDown(
					0,
					this.gauge,
					new ExceptionHandler(this.ShowDrillDownError));
			}
			catch (Exception exc)
			{
				this.ShowDrillDownError(null, exc);
			}
		}

		private void ShowDrillDownError(object sender, Exception exc)
		{
			// A null exception only restores the cursor.
			if (exc != null)
			{
				AppHelpers.ShowError(
					this.m_globalInfo.Form,
					null,
					exc,
					Resources.ErrorDrillDown);
			}

			this.ChangeCursor(Cursors.Default);
		}

		private void HandleDragEnd(object sender, MouseEventArgs e)
		{
			this.m_globalInfo.EndDrag(e);
		}

		private void HandleDragMove(object sender, MouseEventArgs e)
		{
			this.m_globalInfo.DoDrag(e);
		}

		private void HandleDragStart(object sender, MouseEventArgs e)
		{
			// Only single left presses start a drag; move and release events are forwarded to
			// m_globalInfo unfiltered.
			if (e.Button != MouseButtons.Left)
				return;
			if (e.Clicks != 1)
				return;
			this.m_globalInfo.StartDrag(e);
		}

		#endregion Interactivity Code

		#region Serialization

		public override void Serialize(bool writing, Stream strm, DataItem info,
		                               LoadFlags multiState)
		{
			// Steps run in a fixed order that reading and writing share: PreSerialize, the
			// persistence start, the item's fields, the "GaugeData" blob, End, then PostSerialize;
			// changing the order on one side breaks files for the other.
			object ps = this.PreSerialize(writing, false);

			// The gauge doubles as the persistence factory, so it must exist before a reader or
			// writer is made.
			if (this.gauge == null)
				this.CreateControl();

			IPersistBaseFactory factory = this.gauge;
			IPersistBase pb;

			if (writing)
				pb = factory.CreateBinaryWriter(strm);
			else
			{
				pb = factory.CreateBinaryReader(strm);
				pb.FileContents = 7;
			}

			pb.Start(
				this.gauge,
				"DravoTec.PS",
				PersFlags.Verify,
				null);

			GaugePersistBaseWrapper wrapper = new GaugePersistBaseWrapper(pb, writing);

			if (writing)
				((IPersistWrapper) wrapper).SecureText = this.m_secureText;

			this.SerializeCore(writing, wrapper, true, info, 0);

			byte[] data = null;
			// When writing, the gauge's full state is exported as XML and the bytes are handed to
			// pb.Serialize.
			if (writing)
			{
				MemoryStream ms = new MemoryStream();
				this.gauge.Export(FileFormat.Xml, ms);
				data = ms.ToArray();
			}

			// On reading, the same call returns the stored bytes, which must not be null, since
			// MemoryStream throws on a null array.
			data = (byte[]) pb.Serialize(
				"GaugeData",
				data,
				null,
				ObjFlags.ValueNotPtr | ObjFlags.Always);

			if (!writing)
			{
				MemoryStream ms = new MemoryStream(data);
				this.gauge.Import(FileFormat.Xml, ms);
			}

			pb.End();
			this.PostSerialize(writing, ps, false);
		}

		#endregion

		#region Misc

		public override void CreateControl()
		{
			this.SetGaugeType(this.gaugeType);
		}

		public override BaseInfo Clone()
		{
			// The clone gets a freshly configured control of the same type; only BackColor is
			// carried over from the source control here.
			GaugeInfo clone = new GaugeInfo(m_globalInfo, null);
			clone.AmbientHost = this.AmbientHost;
			clone.gaugeType = this.gaugeType;
			clone.CreateControl();
			clone.m_control.BackColor = this.m_control.BackColor;
			return clone;
		}

		public override void Close(bool forCut)
		{
			base.Close(forCut);
			this.gauge = null;
		}

		#endregion

		#region Multi

		public override void LoadMulti(DataItem item, int index, ToolFlags options)
		{
			GaugeInfo.GaugeMultiData multiData = (GaugeInfo.GaugeMultiData) item;
			BaseGauge oldGauge = this.gauge;
			BaseGauge newGauge = this.gauge;

			// With an existing control, a new gauge of the stored type replaces it and is swapped
			// into the parent after the base load. Without one, CreateControl builds it and
			// newGauge keeps the old reference, so no replacement happens.
			if (this.m_control != null)
			{
				newGauge = this.SetGaugeType(multiData.GetGaugeType());
			}
			else
			{
				this.gaugeType = multiData.GetGaugeType();
				this.CreateControl();
			}
			base.LoadMulti(item, index, options);
			if (newGauge != oldGauge)
				ValnoVo.GlobalInfo.ReplaceControl(oldGauge, newGauge);
		}

		public override DataItem BuildMulti(string name)
		{
			return new GaugeInfo.GaugeMultiData(this, name, null, this.gaugeType);
		}

		#endregion Multi

		#region IServiceProvider Members

		public override object GetService(Type serviceType)
		{
			// A new AmbientDisplay wrapper is returned on each request, and every other service
			// type gets null.
			if (serviceType == typeof (DravoTec.WinForms.Internal.IAmbientDisplay))
			{
				return new GaugeInfo.AmbientDisplay(this.gauge);
			}
			return null;
		}

		#endregion
	}
}
