/*
 * Wraps a DravoTec chart as a dashboard gadget: it creates and styles the chart, persists it to
 * and from binary streams, feeds it rows from data providers, and handles hit testing,
 * highlighting, drill-down, error display, sizing and toolbar commands. A static default stream,
 * filled by the first control created, lets any instance reset its chart to the starting state,
 * while the per-instance snapshot vk is taken in Init and exchanged as ConfigReset. Data flows
 * from ReadData or AddData through a DataMapper and a list of PointSelectedHandler callbacks into
 * the chart, and the conditional indexes collected in aa then drive OnConditionalAttributes. The
 * nested DrillDownState stack saves chart and data blob before each drill so GoBack can restore
 * them, and ChartMenuBuilder builds gallery, appearance and axes menus that toggle chart
 * properties and ask the host menu builder to rebuild.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Collections;
using System.Collections.Specialized;
using ValnoVo.Data;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using DravoTec.WinForms.Internal;
using DravoTec.WinForms.Internal.Highlight;
using DravoTec.WinForms;
using DravoTec.WinForms.Galleries;
using System.Windows.Forms.Design;
using System.Drawing.Design;
using System.Drawing.Imaging;
using System.Resources;
using DravoTec.WinForms.DataProviders;
using ValnoVo.Configuration;
using DravoTec.WinForms.Adornments;
using DravoTec.WinForms.Maps;
using ValnoVo;

#region Namespace ValnoVo
namespace ValnoVo
{
	#region Class ChartGadgetInfo
	internal partial class ChartGadgetInfo : BaseInfo, IPathResolver
	{
		/// <summary>
		/// Starts with the same smart-settings flags that SerializeCore uses as its default, with
		/// no remembered point or series (-1 in vp and vo), and with a series count of 3 as the
		/// first value NeedsPieRefresh compares against.
		/// </summary>
		public ChartGadgetInfo(GlobalInfo A_0, IDataSource A_1)
			: base(A_0, A_1)
		{
			this.vl = SmartSettings.AxisY | SmartSettings.Decimals | SmartSettings.AxisLabels;
			this.vm = false;
			this.vp = -1;
			this.vo = -1;
			this.vq = 3;
		}
		#region Constructor ChartGadgetInfo (static)
		/// <summary>
		/// Builds state shared by all instances. vj starts empty and CreateControl fills it once
		/// with the first chart's binary export. ae lists the palette names that
		/// IDocumentSource.Position maps to indexes. af is indexed by Gallery value and gives a
		/// gallery menu slot: values below 10 are top-level slots and 10 and above are slots in the
		/// Other submenu, so af[7] = 19 puts gallery 7 at Other slot 9.
		/// </summary>
		static ChartGadgetInfo()
		{
			vj = new MemoryStream();
			ae = new string[] { "Default", "HighContrast.HighContrast", "Schemes.Professional", "DravoTec6.EarthTones", "DravoTec6.ModernBusiness", "Nature.Sky", "Mesa.Mesa", "Schemes4.Mocha", "Nature.Adventure", "Schemes3.Sand & Sky", "Schemes.Colorful", "Schemes2.Brown Sugar", "DarkPastels.Pastels", "Vivid", "Schemes.Classic", "Schemes2.Autumn", "Schemes2.Oceanica", "Schemes2.Slate", "Schemes3.Snowy Pine", "Schemes3.Lilacs in Mist", "Schemes3.Rainy Day", "DravoTec6.Alternate", "Schemes.Simple", "DravoTec6.Win", "DravoTec6.Web" };
			af = new int[] { -1, 1, 0, 2, 4, 3, 5, 19, 10, 13, 18, 11, 15, 6, 16, 8, 14, 12, 17, 7, 9 };
		}
		#endregion
		#region Method GetInnerControl
		/// <summary>
		/// Caches the chart control's first child in vt on first use; ReplaceControl clears the
		/// cache so that the new chart's child is looked up.
		/// </summary>
		private Control GetInnerControl()
		{
			if (this.vt == null)
			{
				this.vt = ((Control)this.vh).Controls[0];
			}
			return this.vt;
		}
		#endregion
		#region Method Serialize
		/// <summary>
		/// A_0 true writes to A_1 and false reads from it. The same sequence of named Serialize
		/// calls runs in both directions, so reads and writes stay aligned only while that order is
		/// identical on both paths.
		/// </summary>
		public override void Serialize(bool A_0, Stream A_1, GadgetMultiInfo A_2, ResizeEdges A_3)
		{
			// When reading with the Vertical flag in A_3, the cached Back command is dropped
			// before the chart contents are replaced.
			if (!A_0 && (A_3 & ResizeEdges.Vertical) != 0)
			{
				this.ve = null;
			}
			// Passing false as the second argument means the default-font stripping in
			// PreSerialize, and the matching restore in PostSerialize, do not run from this
			// method.
			object local1 = this.PreSerialize(A_0, false);
			DravoTec.WinForms.Internal.IContainerX local2 = this.vh;
			DravoTec.WinForms.Internal.IPersistBase local3;
			if (A_0)
			{
				// vm is false from the constructor; when it is true, the chart size is updated
				// before anything is written.
				if (this.vm)
				{
					this.vh.UpdateSizeNow();
				}
				local3 = local2.CreateBinaryWriter(A_1);
				local3.FileContents = (int)this.vh.FileContents;
			}
			else
			{
				local3 = local2.CreateBinaryReader(A_1);
			}
			local3.Start(this.vh, "DravoTec.PS", DravoTec.WinForms.Internal.PersFlags.Binary);
			PersistWriter local4 = new PersistWriter(local3, A_0);
			if (A_0)
			{
				local4.a(this.m_secureText);
			}
			// Smart settings, the series and point counts and the base state go through the stream
			// before the chart itself.
			this.SerializeCore(A_0, local4, true, A_2, default(ImportFlags));
			if (!A_0)
			{
				// On read, the point attributes are replaced and the chart is reset from the
				// shared default template, so the stream's chart loads onto a known starting
				// state.
				this.vi = new DravoTec.WinForms.PointAttributes();
				this.ImportFromStream(vj);
			}
			local3.Serialize("PointAttr", this.vi, null, DravoTec.WinForms.Internal.ObjFlags.Proxy | DravoTec.WinForms.Internal.ObjFlags.Collection);
			byte[] local5;
			// The ConfigReset snapshot is exchanged only in configure mode and only when the
			// Horizontal flag is clear. On read, a non-null array becomes the new vk snapshot, and
			// a null one leaves vk as it was.
			if (this.m_globalInfo.Configure && (A_3 & ResizeEdges.Horizontal) == 0)
			{
				local5 = (this.vk == null) ? null : this.vk.ToArray();
				local5 = (byte[])local3.Serialize("ConfigReset", local5, null, DravoTec.WinForms.Internal.ObjFlags.Indirect | DravoTec.WinForms.Internal.ObjFlags.Collection);
				if (!A_0 && local5 != null)
				{
					this.vk = new MemoryStream(local5);
				}
			}
			// Conditional indexes are stored as a count followed by that many ints, and a null
			// list writes a count of 0 and nothing else. Example: aa = [2, 0, 1] writes 3, then 2,
			// 0 and 1; reading that back builds a three-item list and hooks the conditional
			// callback.
			int local6 = A_0 && this.aa != null ? this.aa.Count : 0;
			local3.Serialize("CountCondition", ref local6, 0);
			int local7, local8;
			if (local6 != 0)
			{
				if (!A_0)
				{
					this.aa = new List<int>(local6);
					this.AttachConditionalCallback();
				}
				for (local7 = 0; local7 < local6; local7++)
				{
					local8 = A_0 ? this.aa[local7] : 0;
					local3.Serialize(null, ref local8, 0);
					if (!A_0)
					{
						this.aa.Add(local8);
					}
				}
			}
			local3.Serialize("Chart", this.vh, null, DravoTec.WinForms.Internal.ObjFlags.Proxy | DravoTec.WinForms.Internal.ObjFlags.Collection);
			// IsMap is written as true only when map mode is on and the extension exists. On read
			// it switches map mode on, creating the extension, or off, dropping it, to match the
			// stream.
			bool local9 = this.x && this.y != null;
			local3.Serialize("IsMap", ref local9, false);
			if (!A_0)
			{
				if (local9)
				{
					if (this.y == null)
					{
						this.y = new MapExtension(this);
						this.x = true;
					}
				}
				else if (this.y != null)
				{
					this.y = null;
					this.x = false;
				}
			}
			if (local9)
			{
				// The map extension's own data follows the IsMap flag, so it is in the stream only
				// when that flag is true.
				this.y.a(A_0, (IPersistWrapper)(object)local4, A_2, A_3);
			}
			((IDisposable)local3).Dispose();
			this.PostSerialize(A_0, local1, false);
		}
		#endregion
		#region Method PreSerialize
		/// <summary>
		/// Acts only when writing with A_1 set. If the chart font is the UI font at 8 points
		/// regular, the font is cleared on the control and a copy is returned, so the default font
		/// is not persisted and PostSerialize can put the copy back. Every other case returns null.
		/// </summary>
		protected override object PreSerialize(bool A_0, bool A_1)
		{
			base.PreSerialize(A_0, A_1);
			if (A_0 && A_1)
			{
				Font local1 = ((Control)this.vh).Font;
				if (local1.Name == Settings.FontUI && local1.SizeInPoints == 8.0f && local1.Style == FontStyle.Regular)
				{
					((Control)this.vh).Font = null;
					return new Font(local1, local1.Style);
				}
			}
			return null;
		}
		#endregion
		#region Method PostSerialize
		/// <summary>
		/// Handles fonts only when A_2 is set. After a write it restores the font that PreSerialize
		/// saved. After a read, a chart with no serialized font that is still on Microsoft Sans
		/// Serif 8.25 regular is switched to the UI font at 8 points, which is the font
		/// CreateControl gives new charts.
		/// </summary>
		protected override void PostSerialize(bool A_0, object A_1, bool A_2)
		{
			base.PostSerialize(A_0, null, A_2);
			if (A_2)
			{
				if (A_0)
				{
					Font local1 = (Font)A_1;
					if (local1 != null)
					{
						((Control)this.vh).Font = local1;
						return;
					}
				}
				else if (!this.vh.ShouldSerializeFont() && ((Control)this.vh).Font.Name == "Microsoft Sans Serif" && ((Control)this.vh).Font.Size == 8.25 && ((Control)this.vh).Font.Style == FontStyle.Regular)
				{
					((Control)this.vh).Font = new Font(Settings.FontUI, 8f);
				}
			}
		}
		#endregion
		#region Method SerializeCore
		protected override void SerializeCore(bool A_0, IPersistWrapper A_1, bool A_2, GadgetMultiInfo A_3, ImportFlags A_4)
		{
			// Smart settings default to the same flag set the constructor uses. On write the live
			// series and point counts are copied into v and w first; on read those fields are
			// filled from the stream, and FakeLastKnownData applies them later.
			this.vl = (SmartSettings)A_1.Serialize("SmartSettings", this.vl, SmartSettings.AxisY | SmartSettings.Decimals | SmartSettings.AxisLabels);
			if (A_0)
			{
				this.v = this.vh.Data.Series;
				this.w = this.vh.Data.Points;
			}
			A_1.Serialize("Series", ref this.v, 0);
			A_1.Serialize("Points", ref this.w, 0);
			base.SerializeCore(A_0, A_1, A_2, A_3, A_4);
		}
		#endregion
		#region Method FakeLastKnownData
		/// <summary>
		/// Puts the stored series and point counts back on the chart only when both are non-zero,
		/// so a stream that recorded an empty chart leaves the current counts alone.
		/// </summary>
		public override void FakeLastKnownData()
		{
			if (this.v != 0 && this.w != 0)
			{
				this.vh.Data.Series = this.v;
				this.vh.Data.Points = this.w;
			}
		}
		#endregion
		#region Method PaintToGraphics
		/// <summary>
		/// The chart is resized to the target rectangle before painting; with A_2 false the titles
		/// and legend box are left out.
		/// </summary>
		public override void PaintToGraphics(Graphics A_0, Rectangle A_1, bool A_2, bool A_3)
		{
			((Control)this.vh).Size = A_1.Size;
			PaintStyles local1 = A_2 ? (PaintStyles)0 : PaintStyles.NoTitles | PaintStyles.NoLegendBox;
			this.vh.Paint(A_0, A_1, local1);
		}
		#endregion
		#region Method ExportImage
		/// <summary>
		/// Sets both the export size and the control size to A_2 before exporting; A_0 chooses
		/// between two numeric FileFormat values.
		/// </summary>
		public override void ExportImage(bool A_0, string A_1, Size A_2)
		{
			this.vh.ExportImageSize = A_2;
			((Control)this.vh).Size = A_2;
			this.vh.Export(A_0 ? (FileFormat)4 : (FileFormat)5, A_1);
		}
		#endregion
		#region Method SupportsTransparency
		/// <summary>
		/// Without glass mode the answer is IsMultiUI. In glass mode the answer is always true, and
		/// when the gadget is floating and the color is not empty, the chart's page and back colors
		/// take that color and the TracksPageColor and Surface styles are cleared.
		/// </summary>
		public override bool SupportsTransparency(Color A_0)
		{
			if (!this.m_globalInfo.Glass)
			{
				return this.m_globalInfo.IsMultiUI;
			}
			else if (this.m_globalInfo.Floating && !A_0.IsEmpty)
			{
				this.vh.PageColor = A_0;
				((Control)this.vh).BackColor = A_0;
				this.vh.ExtraStyle &= ~(ChartStyles.TracksPageColor | ChartStyles.Surface);
			}
			return true;
		}
		#endregion
		#region Method ResetTransparency
		public override void ResetTransparency()
		{
		}
		#endregion
		#region Method CreateCustomizer
		/// <summary>
		/// Each call creates a new ChartCustomizer over this gadget and its chart.
		/// </summary>
		public override IChartAnimator CreateCustomizer(bool A_0)
		{
			return new ChartCustomizer(this, this.vh, A_0);
		}
		#endregion
		#region Method MakeInteractive
		/// <summary>
		/// A_0 true subscribes both mouse handlers, and also shows the toolbar when A_1 is set and
		/// the predefined size is at least Medium; A_0 false unsubscribes them. The fresh delegate
		/// instances still remove the ones added earlier, because delegates compare equal by target
		/// and method.
		/// </summary>
		public override void MakeInteractive(bool A_0, bool A_1)
		{
			HitTestEventHandler local1 = new HitTestEventHandler(this.OnInteractiveMouseMove);
			HitTestEventHandler local2 = new HitTestEventHandler(this.OnInteractiveMouseDown);
			if (A_0)
			{
				if (A_1 && this.m_globalInfo.PredefinedSize >= PredefinedSize.Medium)
				{
					this.vh.ToolBar.Visible = true;
				}
				this.vh.MouseMove += local1;
				this.vh.MouseDown += local2;
			}
			else
			{
				this.vh.MouseMove -= local1;
				this.vh.MouseDown -= local2;
			}
		}
		#endregion
		#region Method OnInteractiveMouseDown
		/// <summary>
		/// Only a single left click is forwarded, and clicks on the chart's own toolbar stay with
		/// the chart. Any other such click goes to the parent as message 513 at the absolute
		/// location.
		/// </summary>
		private void OnInteractiveMouseDown(object A_0, HitTestEventArgs A_1)
		{
			if (A_1.Button != MouseButtons.Left || A_1.Clicks != 1)
			{
				return;
			}
			else if (A_1.HitType == HitType.ToolBar && (object)A_1.Object == (object)this.vh.ToolBar)
			{
				return;
			}
			BaseInfo.SendParentMouseMsg(this.m_control, 513, A_1.AbsoluteLocation);
		}
		#endregion
		#region Method OnInteractiveMouseMove
		/// <summary>
		/// Every mouse move is passed to the parent as message 512, without filtering.
		/// </summary>
		private void OnInteractiveMouseMove(object A_0, HitTestEventArgs A_1)
		{
			BaseInfo.SendParentMouseMsg(this.m_control, 512, A_1.AbsoluteLocation);
		}
		#endregion
		#region Method SupportsTransparentPaint
		/// <summary>
		/// Returns false when there is no chart, for custom galleries and for Radar; every other
		/// gallery allows transparent painting.
		/// </summary>
		public override bool SupportsTransparentPaint()
		{
			if (this.vh == null)
			{
				return false;
			}
			Gallery label1 = this.vh.Gallery;
			return !ChartGadgetInfo.IsCustomGallery(this.vh) && label1 != Gallery.Radar && label1 != Gallery.Radar;
		}
		#endregion
		#region Method PrepareForPaintMask
		/// <summary>
		/// In sidebar transparency mode, builds a separate chart by copying the live one through a
		/// binary export and import, sized to A_0. Every point is made white with a black border
		/// and every conditional attribute black, and PaintForMask later paints this chart.
		/// Otherwise A_1 is null. The marker with index 30 is returned in both cases.
		/// </summary>
		public override Marker2 PrepareForPaintMask(Rectangle A_0, out Control A_1)
		{
			if (this.TransparentInSidebar)
			{
				Chart local1 = this.CreateChart();
				MemoryStream local2 = new MemoryStream();
				this.vh.Export(FileFormat.Binary, local2);
				// Rewinds the stream so that the import reads the export from its start.
				local2.Position = 0;
				local1.Import(FileFormat.Binary, local2);
				((Control)local1).Size = A_0.Size;
				local1.AllSeries.Border.BetweenSegments = true;
				for (int label1 = 0; label1 < local1.Data.Points; label1++)
				{
					local1.Points[label1].Color = Color.White;
					local1.Points[label1].Border.Effect = BorderEffect.None;
					local1.Points[label1].Border.Color = Color.Black;
				}
				foreach (ConditionalAttributes local3 in local1.ConditionalAttributes)
				{
					local3.Color = Color.Black;
				}
				local1.ConditionalAttributes.Recalculate();
				A_1 = local1;
			}
			else
			{
				A_1 = null;
			}
			return new Marker2 { Index = 30 };
		}
		#endregion
		#region Method PaintForMask
		/// <summary>
		/// A_2 must be the chart handed out by PrepareForPaintMask, and it is painted only in
		/// sidebar transparency mode.
		/// </summary>
		public override void PaintForMask(Graphics A_0, Rectangle A_1, Control A_2, Color A_3, bool A_4)
		{
			if (this.TransparentInSidebar)
			{
				Chart local1 = (Chart)A_2;
				local1.Paint(A_0, A_1, (PaintStyles)0);
			}
		}
		#endregion
		#region Method ErrorLocation
		/// <summary>
		/// Returns one of two fixed offsets, chosen by A_0.
		/// </summary>
		public override Point ErrorLocation(bool A_0, int A_1)
		{
			if (A_0)
			{
				return new Point(-3, 62);
			}
			else
			{
				return new Point(-2, 65);
			}
		}
		#endregion
		#region Method NeedsPieRefresh
		/// <summary>
		/// Only Pie and Doughnut galleries can need a refresh. A change in series count is reported
		/// once and remembered in vq: with vq at 3 and two series, the first call stores 2 and
		/// returns true, and the next call goes on to check the exploding mode and each point's
		/// SeparateSlice.
		/// </summary>
		public override bool NeedsPieRefresh()
		{
			if (this.vh.Gallery != Gallery.Pie && this.vh.Gallery != Gallery.Doughnut)
			{
				return false;
			}
			int local1 = this.vh.Series.Count;
			if (this.vq != local1)
			{
				this.vq = local1;
				return true;
			}
			Pie local2 = (Pie)this.vh.GalleryAttributes;
			if (local2.ExplodingMode != ExplodingMode.None)
			{
				return true;
			}
			for (int label1 = 0; label1 < this.vh.Data.Points; label1++)
			{
				if (this.vh.Points[label1].SeparateSlice != 0)
				{
					return true;
				}
			}
			return false;
		}
		#endregion
		#region Method IsDirty
		public override bool IsDirty()
		{
			return this.vh.Dirty;
		}
		#endregion
		#region Method SetDirty
		public override void SetDirty(bool A_0)
		{
			this.vh.Dirty = A_0;
		}
		#endregion
		#region Method IsCustomGallery
		/// <summary>
		/// True when the gallery attributes do not implement IGalleryType, or when their properties
		/// for the current gallery have bit 4096 set.
		/// </summary>
		internal static bool IsCustomGallery(Chart A_0)
		{
			IGalleryType local1 = A_0.GalleryAttributes as IGalleryType;
			return local1 == null || (local1.GetProperties((int)A_0.Gallery) & 4096L) != 0L;
		}
		#endregion
		#region Method HasExtendedAttributes
		/// <summary>
		/// True only when the gallery attributes implement IGalleryType and have bit 1 set for the
		/// current gallery; a chart without IGalleryType never qualifies.
		/// </summary>
		internal static bool HasExtendedAttributes(Chart A_0)
		{
			IGalleryType local1 = A_0.GalleryAttributes as IGalleryType;
			return local1 != null && (local1.GetProperties((int)A_0.Gallery) & 1L) != 0L;
		}
		#endregion
		#region Method BuildMulti
		/// <summary>
		/// The multi-info records whether this gadget is in map mode, so that its identifier reads
		/// Map or Chart.
		/// </summary>
		public override GadgetMultiInfo BuildMulti(string A_0)
		{
			MultiChartInfo local1 = new MultiChartInfo(this, A_0, null);
			local1.SetMapFlag(this.IsMapMode());
			return local1;
		}
		#endregion
		#region Method GetService
		/// <summary>
		/// Only IAmbientDisplay is served, taken from the hosted control; any other type yields
		/// null.
		/// </summary>
		public override object GetService(Type A_0)
		{
			if (A_0 == typeof (IAmbientDisplay))
			{
				return this.m_control as IAmbientDisplay;
			}
			return null;
		}
		#endregion
		#region Method UpdateHighlight
		/// <summary>
		/// A_0 true clears any highlight and forgets the remembered point and series. A_0 false
		/// highlights the remembered pair again, provided both parts are set.
		/// </summary>
		public override void UpdateHighlight(bool A_0)
		{
			if (A_0)
			{
				this.vh.Highlight.ClearHighlight(null);
				this.vp = -1;
				this.vo = -1;
			}
			else if (this.vp != -1 && this.vo != -1)
			{
				IHighlightManager local1 = this.vh.Highlight;
				HighlightEventArgs local2 = new HighlightEventArgs();
				local2.Resolver = new SeriesPointResolver(this.vh, this.vo, this.vp);
				local1.HighlightItem(null, local2);
			}
		}
		#endregion
		#region Method Detect
		/// <summary>
		/// Hit tests the chart at A_0. Anything other than a point, or the space between points,
		/// returns null. The exception is A_1 set with a remembered highlight: the highlight is
		/// cleared and a HitInfo with c set is returned. A hit on the same point and series as
		/// before, with A_1 set, returns a HitInfo whose a is an empty string.
		/// </summary>
		public override HitInfo Detect(Point A_0, bool A_1)
		{
			if (this.vh == null)
			{
				return null;
			}
			else
			{
				HitTestEventArgs label1 = this.vh.HitTest(A_0.X, A_0.Y, true);
				HitInfo label2;
				if (label1.HitType != HitType.Point && label1.HitType != HitType.Between)
				{
					if (A_1)
					{
						if ((this.vp != -1 || this.vo != -1))
						{
							this.vh.Highlight.ClearHighlight(null);
							this.vp = -1;
							this.vo = -1;
							label2 = new HitInfo();
							label2.c = true;
							return label2;
						}
					}
					return null;
				}
				else
				{
					label2 = new HitInfo();
					if (A_1 && this.vp == label1.Point && this.vo == label1.Series)
					{
						label2.a = string.Empty;
						return label2;
					}
					// A new hit is remembered. Its tooltip is the chart's ToolTipFormat expanded
					// for that series and point, with newlines turned into <br/> tags, and with
					// A_1 set the new pair is highlighted at once.
					this.vp = label1.Point;
					this.vo = label1.Series;
					string label3 = this.vh.ExpandMacros(this.vh.ToolTipFormat, label1.Series, label1.Point, label1.HitType == HitType.Point);
					label2.a = label3.Replace("\n", "<br/>");
					label2.b = false;
					if (A_1)
					{
						this.UpdateHighlight(false);
					}
					return label2;
				}
			}
		}
		#endregion
		#region Method ExportTemplateCore
		/// <summary>
		/// Adds extra content flags to both TemplateContents and FileContents only for this export,
		/// plus flag 64 when the gallery has extended attributes. Both original values are then put
		/// back, so the chart's settings are unchanged afterwards.
		/// </summary>
		protected override void ExportTemplateCore(Stream A_0, ImportFlags A_1)
		{
			FileContents label1 = this.vh.TemplateContents;
			FileContents label2 = this.vh.FileContents;
			FileContents label3 = (FileContents)2621440;
			if (ChartGadgetInfo.HasExtendedAttributes(this.vh))
			{
				label3 |= (FileContents)64;
			}
			this.vh.TemplateContents = label1 | label3;
			this.vh.FileContents = label1 | label3 | (FileContents)4;
			this.vh.Export(FileFormat.Template, A_0);
			this.vh.TemplateContents = label1;
			this.vh.FileContents = label2;
		}
		#endregion
		#region Method ImportFromStream
		/// <summary>
		/// Locks the stream because vj is static and shared by all instances; rewinding first lets
		/// the same stream be imported any number of times.
		/// </summary>
		private void ImportFromStream(MemoryStream A_0)
		{
			lock (A_0)
			{
				A_0.Position = 0;
				this.vh.Import(FileFormat.Binary, A_0);
			}
		}
		#endregion
		#region Method RestoreDefaultTemplate
		internal void RestoreDefaultTemplate()
		{
			this.ImportFromStream(vj);
		}
		#endregion
		#region Method ImportTemplateCore
		/// <summary>
		/// With ImportFlags.b set, the chart is reset to the default template before the new
		/// template is applied. The X-axis label format after the import is kept in vu, and
		/// ReadData puts it back when its Bmp flag is set.
		/// </summary>
		protected override void ImportTemplateCore(Stream A_0, ImportFlags A_1)
		{
			if ((A_1 & ImportFlags.b) != 0)
			{
				this.ImportFromStream(vj);
			}
			this.vh.Import(FileFormat.Template, A_0);
			this.vu = this.vh.AxisX.LabelsFormat.Format;
		}
		#endregion
		#region Method IsSingleChartMode
		public override bool IsSingleChartMode()
		{
			return true;
		}
		#endregion
		#region Method SaveConfigSnapshot
		/// <summary>
		/// Replaces vk with a binary export of the chart as it is now; Init and the ConfigReset
		/// entry in Serialize both use this snapshot.
		/// </summary>
		internal void SaveConfigSnapshot()
		{
			this.vk = new MemoryStream();
			this.vh.Export(FileFormat.Binary, this.vk);
		}
		#endregion
		#region Method Init
		/// <summary>
		/// A_0 true reloads the chart from the vk snapshot, or from the shared default when there
		/// is no snapshot. The border, font and Bar gallery are then forced. If no snapshot exists
		/// yet it is taken now, so the first snapshot already holds these settings. A_1 equal to
		/// Map adds a map with the default source.
		/// </summary>
		public override void Init(bool A_0, string A_1)
		{
			if (A_0)
			{
				if (this.vk != null)
				{
					this.ImportFromStream(this.vk);
				}
				else
				{
					this.ImportFromStream(vj);
				}
			}
			this.vh.Border = new SimpleBorder(SimpleBorderType.ThickFrame, Color.Empty);
			((Control)this.vh).Font = new Font(Settings.FontUI, 8);
			this.vh.Gallery = Gallery.Bar;
			if (this.vk == null)
			{
				this.SaveConfigSnapshot();
			}
			if (A_1 == "Map")
			{
				GetOrCreateMap(this.vh, true);
			}
		}
		#endregion
		#region Method CreateChart
		/// <summary>
		/// Every chart gets the same X-axis label limits. When SmartSettings.AxisLabels is set at
		/// creation time, OnGetAxisLabel is hooked and both Y axes raise label notifications;
		/// changing vl later does not re-hook a chart that already exists.
		/// </summary>
		private Chart CreateChart()
		{
			Chart local1 = new Chart();
			local1.AxisX.MaxSizePercentage = 20;
			local1.AxisX.LabelTrimming = StringTrimming.EllipsisWord;
			if ((this.vl & SmartSettings.AxisLabels) != 0)
			{
				local1.GetAxisLabel += new AxisLabelEventHandler(this.OnGetAxisLabel);
				local1.AxisY.Notify = true;
				local1.AxisY2.Notify = true;
			}
			return local1;
		}
		#endregion
		#region Method FormatScaled
		/// <summary>
		/// Formats with two decimals, in the style that matches the axis format (fixed, number,
		/// currency or percent), using the axis culture; unknown formats fall back to fixed.
		/// </summary>
		private static string FormatScaled(ValueFormat A_0, double A_1)
		{
			string label1;
			switch (A_0.Format)
			{
				case AxisFormat.None:
					label1 = "f2";
					break;
				case AxisFormat.Number:
					label1 = "N2";
					break;
				case AxisFormat.Currency:
					label1 = "C2";
					break;
				case AxisFormat.Percentage:
					label1 = "P2";
					break;
				default:
					label1 = "f2";
					break;
			}
			return A_1.ToString(label1, A_0.Culture);
		}
		#endregion
		#region Method FormatAxisLabel
		/// <summary>
		/// A_1 is the axis step and picks the scale. At 1,000,000 or more the value is divided by a
		/// million and suffixed M. At 1,000 or more it is divided by a thousand and suffixed K.
		/// Otherwise the original text A_3 is kept, or the value is formatted when A_3 is null. If
		/// the axis shows no decimals and the scaled value has a fraction, two decimals are used:
		/// step 5000 and value 2500 with a Number format give 2.5, shown as 2.50K in an English
		/// culture.
		/// </summary>
		internal static string FormatAxisLabel(DravoTec.WinForms.Axis A_0, double A_1, double A_2, string A_3)
		{
			ValueFormat local1 = A_0.LabelsFormat;
			if (A_1 >= 1000000)
			{
				A_2 /= 1000000;
				string local2;
				if (local1.Decimals == 0 && A_2 != (int)A_2)
				{
					local2 = ChartGadgetInfo.FormatScaled(local1, A_2);
				}
				else
				{
					local2 = local1.FormatNumber(A_2);
				}
				return local2 + "M";
			}
			else if (A_1 >= 1000)
			{
				A_2 /= 1000;
				string local3;
				if (local1.Decimals == 0 && A_2 != (int)A_2)
				{
					local3 = ChartGadgetInfo.FormatScaled(local1, A_2);
				}
				else
				{
					local3 = local1.FormatNumber(A_2);
				}
				return local3 + "K";
			}
			else if (A_3 != null)
			{
				return A_3;
			}
			else
			{
				return local1.FormatNumber(A_2);
			}
		}
		#endregion
		#region Method OnGetAxisLabel
		/// <summary>
		/// Labels are rewritten only when the absolute step is 1000 or more. When a design site
		/// exists, it is disabled while Step is read and enabled again afterwards. The label text
		/// is parsed back into a number with the axis format before it is rescaled.
		/// </summary>
		private void OnGetAxisLabel(object A_0, AxisLabelEventArgs A_1)
		{
			DravoTec.WinForms.Axis local1 = A_1.Axis;
			double label1;
			ISwitchable label2 = this.m_globalInfo.m_designSite;
			if (label2 != null)
			{
				label2.Enabled(false);
				label1 = Math.Abs(local1.Step);
				label2.Enabled(true);
			}
			else
			{
				label1 = Math.Abs(local1.Step);
			}
			if (label1 < 1000)
			{
				return;
			}
			double label3 = local1.LabelsFormat.Parse(A_1.Text);
			A_1.Text = ChartGadgetInfo.FormatAxisLabel(local1, label1, label3, A_1.Text);
		}
		#endregion
		#region Method CreateControl
		/// <summary>
		/// Does nothing when a chart already exists. The gallery is set to Pie first so that the
		/// cast of GalleryAttributes to Pie holds and shadows can be turned on, and then the chart
		/// switches to Lines. The first chart created while vj is still empty fills that shared
		/// default stream.
		/// </summary>
		public override void CreateControl()
		{
			if (this.vh != null)
			{
				return;
			}
			this.vh = this.CreateChart();
			((Control)this.vh).Font = new Font(Settings.FontUI, 8f);
			this.vh.ExtraStyle |= ChartStyles.DeferredPaint;
			this.vh.Gallery = Gallery.Pie;
			((Pie)this.vh.GalleryAttributes).Shadows = true;
			this.vh.Gallery = Gallery.Lines;
			this.m_control = this.vh;
			if (vj.Length == 0)
			{
				lock (vj)
				{
					this.vh.Export(FileFormat.Binary, vj);
				}
			}
		}
		#endregion
		#region Method ReplaceControl
		/// <summary>
		/// The new control must be a Chart; clearing vt makes GetInnerControl look up the new
		/// chart's child.
		/// </summary>
		public override Control ReplaceControl(Control A_0)
		{
			this.vh = (Chart)A_0;
			this.vt = null;
			return base.ReplaceControl(A_0);
		}
		#endregion
		#region Method Clone
		/// <summary>
		/// The copy shares the global info and ambient host and gets a fresh chart with the same
		/// map mode. It has no data source and none of this chart's settings.
		/// </summary>
		public override BaseInfo Clone()
		{
			ChartGadgetInfo local1 = new ChartGadgetInfo(this.m_globalInfo, null);
			local1.AmbientHost = this.AmbientHost;
			local1.CreateControl();
			local1.SetMapMode(this.IsMapMode());
			return local1;
		}
		#endregion
		#region Method Close
		/// <summary>
		/// Drops the Back command and the chart reference after the base cleanup.
		/// </summary>
		public override void Close(bool A_0)
		{
			base.Close(A_0);
			this.ve = null;
			this.vh = null;
		}
		#endregion
		#region Method LoadMulti
		/// <summary>
		/// Creates the chart first when no control exists yet.
		/// </summary>
		public override void LoadMulti(GadgetMultiInfo A_0, int A_1, DrawFlags A_2)
		{
			if (this.m_control == null)
			{
				this.CreateControl();
			}
			base.LoadMulti(A_0, A_1, A_2);
		}
		#endregion
		#region Method GetIdentifier
		public override string GetIdentifier()
		{
			if (!this.x)
			{
				return "Chart";
			}
			return "Map";
		}
		#endregion
		#region Method OnModified
		public override void OnModified(Control A_0)
		{
			// The change is passed on as a user change only in map mode, and only when the map
			// extension's f() returns true.
			if (this.IsMapMode() && this.y.f())
			{
				this.OnChangedByUser(A_0, new ChangedByUserEventArgs());
			}
		}
		#endregion
		#region Method GetMap
		protected Map GetMap()
		{
			return (Map)this.vh.Extensions.Find(typeof (Map));
		}
		#endregion
		#region Method GetOrCreateMap
		/// <summary>
		/// Reuses the chart's Map extension or creates one bound to A_0. In both cases the base
		/// path is set to the maps folder, and A_1 also loads the default US states map.
		/// </summary>
		internal static Map GetOrCreateMap(Chart A_0, bool A_1)
		{
			Map label1;
			object label2 = A_0.Extensions.Find(typeof (Map));
			if (label2 == null)
			{
				label1 = new Map();
				label1.Chart = A_0;
			}
			else
			{
				label1 = (Map)label2;
			}
			label1.MapSourceBasePath = Settings.MapsPath;
			if (A_1)
			{
				label1.MapSource = "US\\Continental-USA-StatesAbrev.svg";
			}
			return label1;
		}
		#endregion
		#region Method AttachConditionalCallback
		/// <summary>
		/// z guards the subscription, so the callback is attached once no matter how often this
		/// runs.
		/// </summary>
		private void AttachConditionalCallback()
		{
			if (!this.z)
			{
				this.z = true;
				this.vh.ConditionalAttributesCallback += new ConditionalAttributesEventHandler(this.OnConditionalAttributes);
			}
		}
		#endregion
		#region Method RunDataCallbacks
		/// <summary>
		/// Does nothing when there are no callbacks. Otherwise it rewinds the provider, walks every
		/// row, and calls each callback with the mapper in list order, advancing the mapper between
		/// rows. The mapper's collected conditional indexes then replace aa; when present, the
		/// callback is hooked and the conditional attributes are recalculated.
		/// </summary>
		internal void RunDataCallbacks(DataMapper A_0, List<PointSelectedHandler> A_1)
		{
			if (A_1.Count == 0)
			{
				return;
			}
			this.vn.Position = -1;
			A_0.a(0);
			while (this.vn.MoveNext())
			{
				A_0.a(this.vn.Current);
				foreach (PointSelectedHandler local2 in A_1)
				{
					local2(this, A_0);
				}
				A_0.a(A_0.e() + 1);
			}
			this.aa = A_0.c();
			if (this.aa != null)
			{
				this.AttachConditionalCallback();
				this.vh.ConditionalAttributes.Recalculate();
			}
		}
		#endregion
		#region Method OnConditionalAttributes
		/// <summary>
		/// aa maps a point index to a conditional attribute index. The mapping is applied only when
		/// the point is inside aa, the index names an existing conditional attribute, and that
		/// attribute's series is -1 or equals the series being drawn. Example: with aa = [2, 0] and
		/// three conditional attributes, point 0 gets attribute 2 when the series matches.
		/// </summary>
		private void OnConditionalAttributes(object A_0, ConditionalAttributesEventArgs A_1)
		{
			if (this.aa != null && A_1.Point < this.aa.Count)
			{
				int local1 = this.aa[A_1.Point];
				if (local1 >= this.vh.ConditionalAttributes.Count)
				{
					return;
				}
				int local2 = this.vh.ConditionalAttributes[local1].Series;
				if (local2 == -1 || local2 == A_1.Series)
				{
					A_1.Attributes = local1;
				}
			}
		}
		#endregion
		#region Method ApplyDataSettings
		/// <summary>
		/// Rebuilds the chart's field maps from scratch. When the series fields A_5 and value
		/// fields A_0 have the same length they are added in pairs, series first: {Region, Dept}
		/// with {Sales, Cost} gives Region, Sales, Dept, Cost. Otherwise only the value fields are
		/// added. Extra label fields, the label field A_1 and the X label field A_3 follow when
		/// given.
		/// </summary>
		protected override void ApplyDataSettings(string[] A_0, string A_1, string[] A_2, string A_3, string[] A_4, string[] A_5)
		{
			if (this.vh == null)
			{
				return;
			}
			FieldMapCollection local1 = this.vh.DataSourceSettings.Fields;
			local1.Clear();
			if (A_5 != null && A_0 != null && A_5.Length == A_0.Length)
			{
				for (int local2 = 0; local2 < A_0.Length; local2++)
				{
					local1.Add(new FieldMap(A_5[local2], FieldUsage.Series | FieldUsage.SeriesLabel));
					local1.Add(new FieldMap(A_0[local2], FieldUsage.Value | FieldUsage.ValueLabel));
				}
			}
			else if (A_0 != null)
			{
				foreach (string local3 in A_0)
				{
					local1.Add(new FieldMap(local3, FieldUsage.Value | FieldUsage.ValueLabel));
				}
			}
			if (A_4 != null)
			{
				foreach (string local4 in A_4)
				{
					local1.Add(new FieldMap(local4, FieldUsage.ExtraLabel));
				}
			}
			if (A_1 != null)
			{
				local1.Add(new FieldMap(A_1, FieldUsage.Label));
			}
			if (A_3 != null)
			{
				local1.Add(new FieldMap(A_3, FieldUsage.XLabel));
			}
		}
		#endregion
		#region Method BuildCallbacks
		/// <summary>
		/// Callbacks run in list order: the given handler first, then a filter over the tooltip
		/// fields when there are any, then whatever the provider adds if it is an IPointRenderer.
		/// </summary>
		private List<PointSelectedHandler> BuildCallbacks(DataMapper A_0, string[] A_1, PointSelectedHandler A_2)
		{
			List<PointSelectedHandler> local1 = new List<PointSelectedHandler>();
			if (A_2 != null)
			{
				local1.Add(A_2);
			}
			if (A_1 != null && A_1.Length != 0)
			{
				FilterHandler local2 = new FilterHandler(A_0, A_1);
				local1.Add(local2.a);
			}
			IPointRenderer local3 = this.vn as IPointRenderer;
			if (local3 != null)
			{
				local3.Render(this.vi, local1);
			}
			return local1;
		}
		#endregion
		#region Method AddData
		/// <summary>
		/// Appends one batch in real time using the DeleteFirstPoint action. The mapper and
		/// callback list are built on the first call only and reused on later calls. Each call
		/// hands the mapper the last read data and the point count from before the append.
		/// </summary>
		public override void AddData(object A_0)
		{
			// An argument that is not an IDataProvider leaves vn unchanged.
			IDataProvider local1 = A_0 as IDataProvider;
			if (local1 != null)
			{
				this.vn = local1;
			}
			int local2 = this.vh.Data.Points;
			this.vh.RealTime.BeginAddData(1, RealTimeAction.DeleteFirstPoint);
			if (this.ab == null)
			{
				this.ab = new DataMapper(this.vh, local1);
				ConditionalHandler local3 = new ConditionalHandler(this.ab, this);
				PointSelectedHandler local4 = new PointSelectedHandler(local3.a);
				this.ac = this.BuildCallbacks(this.ab, this.m_tipFields, local4);
			}
			this.ab.a(this.LastReadData);
			this.ab.b(local2);
			this.RunDataCallbacks(this.ab, this.ac);
			this.vh.RealTime.EndAddData(true, true);
		}
		#endregion
		#region Method WaitingForData
		/// <summary>
		/// Keeps the current series attributes in vr and clears the data while the NoData message
		/// shows; ReadData adds those series back when data arrives.
		/// </summary>
		public override void WaitingForData()
		{
			base.WaitingForData();
			this.vh.SetMessageText("NoData", "Waiting for data...");
			this.vr = new ArrayList();
			this.vr.AddRange((ICollection)this.vh.Series);
			this.vh.Data.Clear();
		}
		#endregion
		#region Method ApplyCrosstab
		/// <summary>
		/// Wraps vn in a crosstab provider and makes that provider the chart's data source. With
		/// A_1 given, the field maps are rebuilt with the row heading fields as categories, then
		/// the column heading fields as segments, then the value fields; with null the existing
		/// maps are kept. The ExtraColumn style makes the provider exclude extra fields.
		/// </summary>
		private void ApplyCrosstab(DataSourceSettings A_0, FieldMapCollection A_1)
		{
			CrosstabDataProvider local1 = new CrosstabDataProvider();
			if ((A_0.Style & DataSourceStyles.ExtraColumn) != 0)
			{
				local1.RowHeadingSettings = RowHeadingSettings.ExcludeExtraFields;
			}
			if (A_1 != null)
			{
				A_1.Clear();
				foreach (string local2 in this.m_rowHeadingFields)
				{
					A_1.Add(new FieldMap(local2, FieldUsage.Category));
				}
				foreach (string local3 in this.m_colHeadingFields)
				{
					A_1.Add(new FieldMap(local3, FieldUsage.Segment));
				}
				foreach (string local4 in this.m_valueFields)
				{
					A_1.Add(new FieldMap(local4, FieldUsage.Value));
				}
			}
			local1.DataSource = this.vn;
			A_0.DataSource = local1;
		}
		#endregion
		#region Method ReadData
		/// <summary>
		/// Loads A_0 into the chart. A null argument does nothing, and a provider with no rows only
		/// clears existing data, and only when the source reports data. The ExportFormat bits act
		/// as step switches: Bmp marks a fresh read and restores the saved X label format, Gif
		/// recalculates used fields and is passed to the styler, Jpeg or Bmp clear data first, Png
		/// runs the styler, Pdf skips the SQL provider step, and Svg forces a map update.
		/// </summary>
		public override void ReadData(object A_0, IReadContext A_1, ExportFormat A_2)
		{
			if (A_0 == null)
			{
				return;
			}
			if ((A_2 & ExportFormat.Bmp) != 0)
			{
				this.vh.AxisX.LabelsFormat.Format = this.vu;
			}
			ISqlDataProvider local1 = this.m_dataSource as ISqlDataProvider;
			if (this.IsWaitingForData)
			{
				// Restores the series kept by WaitingForData before data is bound, then hides the
				// waiting message.
				if (this.vr != null)
				{
					this.vh.Series.AddRange((SeriesAttributes[])this.vr.ToArray(typeof (SeriesAttributes)));
					this.vr = null;
				}
				this.m_waitingForData = false;
				this.vh.SetMessageText("NoData", null);
			}
			if ((A_2 & ExportFormat.Gif) != 0)
			{
				this.CalculateUsedFields();
			}
			IDataProvider local2 = A_0 as IDataProvider;
			int local3 = local2.Count;
			bool local4 = (A_2 & ExportFormat.Bmp) != 0;
			if (local3 == 0)
			{
				if (this.m_dataSource.HasData)
				{
					this.vh.Data.Clear();
				}
				return;
			}
			if ((A_2 & (ExportFormat.Jpeg | ExportFormat.Bmp)) != 0)
			{
				this.vh.Data.Clear();
				// Point attributes are kept for galleries with extended attributes.
				if (!ChartGadgetInfo.HasExtendedAttributes(this.vh))
				{
					this.vh.Points.Clear();
				}
			}
			string[] local5 = this.m_tipFields;
			// Drill-down sources flagged NoTooltips get no tooltip callback.
			if ((this.m_dataSource.DrillDownFlags & DrillDownFlags.NoTooltips) != 0)
			{
				local5 = null;
			}
			// A fresh read or a new provider stamps the read time and adopts the provider.
			// Rereading the same provider instead calls SetReadOnly(false) on the SQL provider.
			if (local4 || this.vn != local2)
			{
				this.m_lastReadData = DateTime.Now;
				this.vn = local2;
			}
			else if (!local4 && local1 != null)
			{
				local1.SetReadOnly(false);
			}
			DataSourceSettings local6 = this.vh.DataSourceSettings;
			// Real-time append mode is chosen only on a fresh read with refresh enabled and a
			// non-zero interval, and then only for a single row or when the context has a
			// realtime_mode entry. Mode and buffer size default to vertical scroll and 20 unless
			// the context supplies them.
			if (local4 && this.RefreshEnabled && this.RefreshInterval != TimeSpan.Zero)
			{
				if (local3 == 1)
				{
					this.m_addData = true;
				}
				else if (A_1 != null && A_1.c(string.Format("realtime{0}mode", '_')))
				{
					this.m_addData = true;
				}
				if (this.m_addData)
				{
					if (A_1 == null || !A_1.c(string.Format("realtime{0}mode", '_')))
					{
						this.vh.RealTime.Mode = DravoTec.WinForms.RealTimeMode.VerticalScroll;
					}
					if (A_1 == null || !A_1.c(string.Format("realtime{0}buffersize", '_')))
					{
						this.vh.RealTime.BufferSize = 20;
					}
				}
			}
			FieldMapCollection local7 = local6.Fields;
			// Crosstab binding is used when both row and column heading fields exist, or when the
			// current field maps already hold both a Category and a Segment; otherwise vn is bound
			// directly.
			if (this.m_rowHeadingFields != null && this.m_rowHeadingFields.Length != 0 && this.m_colHeadingFields != null && this.m_colHeadingFields.Length != 0)
			{
				this.ApplyCrosstab(local6, local7);
			}
			else
			{
				bool local8 = false;
				bool local9 = false;
				foreach (FieldMap local10 in local7)
				{
					if (local10.Usage == FieldUsage.Category)
					{
						local8 = true;
					}
					else if (local10.Usage == FieldUsage.Segment)
					{
						local9 = true;
					}
				}
				if (local8 && local9)
				{
					this.ApplyCrosstab(local6, null);
				}
				else
				{
					local6.DataSource = this.vn;
				}
			}
			// In append mode the value field names are taken from the provider schema once, and
			// the first label is filled with the current time when it is empty and no label field
			// is set.
			if (local4 && this.m_addData)
			{
				if (this.m_valueFields == null)
				{
					local7.FillFromSchema();
					StringCollection local11 = new StringCollection();
					foreach (FieldMap local12 in local7)
					{
						if (local12.Usage == FieldUsage.Value)
						{
							local11.Add(local12.Name);
						}
					}
					this.m_valueFields = new string[local11.Count];
					local11.CopyTo(this.m_valueFields, 0);
				}
				if (string.IsNullOrEmpty(this.vh.Data.Labels[0]) && this.m_labelField == null)
				{
					this.vh.Data.Labels[0] = this.FormatTimeUsingRefresh(DateTime.Now);
				}
			}
			if ((A_2 & ExportFormat.Png) != 0)
			{
				ChartStyler.a(this.vh, this.vl, (A_2 & ExportFormat.Gif) != 0);
			}
			// A new mapper and callback list are built for every read, whereas AddData keeps
			// reusing its own.
			DataMapper local13 = new DataMapper(this.vh, this.vn);
			List<PointSelectedHandler> local14 = this.BuildCallbacks(local13, local5, null);
			this.RunDataCallbacks(local13, local14);
			if (local1 != null && (A_2 & ExportFormat.Pdf) == 0)
			{
				local1.Apply(this, this.vh);
			}
			// vq is saved and put back around ChartHolder.Initialize, so that call cannot change
			// the series count NeedsPieRefresh compares with.
			int local15 = this.vq;
			if (this.ChangeMask && this.m_globalInfo.ChartHolder != null)
			{
				this.m_globalInfo.ChartHolder.Initialize();
			}
			this.vq = local15;
			// In map mode the map is updated when in configure mode or when the Svg bit is set.
			if (this.IsMapMode())
			{
				if (this.m_globalInfo.Configure || (A_2 & ExportFormat.Svg) != 0)
				{
					this.y.a(this.vh, true, false);
				}
			}
		}
		#endregion
		#region Method ShowErrorChanged
		/// <summary>
		/// When there is a read error, hooks the error image painter and its click handler and
		/// recomputes the size class; when there is none, unhooks them. In both cases the chart
		/// repaints, including its children.
		/// </summary>
		public override void ShowErrorChanged()
		{
			if (this.IsWaitingForData)
			{
				this.vh.SetMessageText("NoData", null);
			}
			if (this.LastReadError != null)
			{
				this.vh.PostPaint += new CustomPaintEventHandler(this.OnErrorPostPaint);
				this.vh.MouseUp += new HitTestEventHandler(this.OnErrorMouseUp);
				this.CalcPredefined();
				this.vh.View3D.Enabled = this.vh.View3D.Enabled;
			}
			else
			{
				this.vh.PostPaint -= new CustomPaintEventHandler(this.OnErrorPostPaint);
				this.vh.MouseUp -= new HitTestEventHandler(this.OnErrorMouseUp);
			}
			((Control)this.vh).Invalidate(true);
		}
		#endregion
		#region Method OnErrorMouseUp
		/// <summary>
		/// A single left click inside the error image area, which OnErrorPostPaint places at the
		/// bottom left, shows the read error. The test uses m_errorY from the last paint.
		/// </summary>
		private void OnErrorMouseUp(object A_0, HitTestEventArgs A_1)
		{
			if (A_1.Button != MouseButtons.Left || A_1.Clicks != 1)
			{
				return;
			}
			Image label1 = this.GetErrorImage();
			if (A_1.X >= 0 && A_1.X <= label1.Width && A_1.Y >= this.m_errorY)
			{
				A_1.Handled = true;
				AppSettings.a(null, ((Control)this.vh).Parent, this.LastReadError, Resources.ErrorReadingData);
			}
		}
		#endregion
		#region Method GetErrorImage
		/// <summary>
		/// The image follows the approximate size class: Larger uses the large image, Large the
		/// medium one, and every other size the small one.
		/// </summary>
		private Image GetErrorImage()
		{
			switch (this.m_approxPredefined)
			{
				case PredefinedSize.Larger:
					return Resources.ErrorLarge;
				case PredefinedSize.Large:
					return Resources.ErrorMedium;
				default:
					return Resources.ErrorSmall;
			}
		}
		#endregion
		#region Method OnErrorPostPaint
		/// <summary>
		/// Recomputes the size class when the holder's client size has changed, then draws the
		/// image at the bottom-left corner. A 200-pixel area with a 32-pixel image puts it at y
		/// 168, and OnErrorMouseUp reuses that value.
		/// </summary>
		private void OnErrorPostPaint(object A_0, CustomPaintEventArgs A_1)
		{
			if (this.m_errorLastSize != this.m_globalInfo.ChartHolder.ClientSize)
			{
				this.CalcPredefined();
			}
			Image label1 = this.GetErrorImage();
			this.m_errorY = A_1.Height - label1.Height;
			A_1.Graphics.DrawImageUnscaled(label1, 0, this.m_errorY);
		}
		#endregion
		#region Method AddCommandByKind
		internal Command AddCommandByKind(string A_0, CommandId2 A_1, bool A_2)
		{
			return this.AddCommandById(A_0, (int)A_1, A_2);
		}
		#endregion
		#region Method AddCommandById
		/// <summary>
		/// Adds a command without letting the collection mark itself dirty. IgnoreDirty is turned
		/// back off only if this call turned it on, so a caller's own setting survives. A_2 makes a
		/// toggle command, and the image index starts at -1.
		/// </summary>
		internal Command AddCommandById(string A_0, int A_1, bool A_2)
		{
			CommandCollection label1 = this.vh.Commands;
			ICommandCollection label2 = label1;
			bool label3 = false;
			if (!label2.IgnoreDirty)
			{
				label3 = true;
				label2.IgnoreDirty = true;
			}
			Command label4 = new Command(A_1);
			label4.ImageIndex = -1;
			label4.Text = A_0;
			if (A_2)
			{
				label4.Style = CommandStyles.Toggle;
			}
			label1.Add(label4);
			if (label3)
			{
				label2.IgnoreDirty = false;
			}
			return label4;
		}
		#endregion
		#region Method AddCommands
		/// <summary>
		/// Returns at once when the collection already holds a command with ID 5, so the commands
		/// are not added twice. Images for the new commands come from one appended strip: with a
		/// base index of 30, Refresh takes 30, Close 31 and Back 32. When Close is not added its
		/// index is still skipped, so Back keeps the same image.
		/// </summary>
		public override void AddCommands(bool A_0)
		{
			ICommandCollection label1 = this.vh.Commands;
			if (label1.GetCommandIndexFromID(5) != -1)
			{
				return;
			}
			label1.IgnoreDirty = true;
			int label2 = this.vh.Commands.AppendImage(Resources.Icons);
			Command label3 = this.vh.Commands[CommandId.Options];
			SubCommandCollection label4 = label3.SubCommands;
			label4.RemoveAt(10);
			label4.Add(-1);
			// The floating toggle is offered only when the holder's dock state includes Floating,
			// and it starts checked when the gadget is already floating.
			if ((this.m_globalInfo.ChartHolder.DockState() & DockState.Floating) != 0)
			{
				this.vf = this.AddCommandByKind(Resources.Floating, CommandId2.b, true);
				if (this.m_globalInfo.Floating)
				{
					this.vf.Checked = true;
				}
				label4.Add(this.vf.ID);
			}
			Command label5 = this.AddCommandByKind(Resources.Refresh, CommandId2.e, false);
			label5.ImageIndex = label2++;
			label4.Add(label5.ID);
			Command label6 = this.AddCommandByKind(Resources.Size, CommandId2.f, false);
			label4.Add(label6.ID);
			ResourceManager label7 = Resources.ResourceManager;
			SubCommandCollection label8 = label6.SubCommands;
			// Size commands run from Larger down to Icon, or down to Smaller in sidebar-magnify
			// mode, with IDs counting down from CommandId2.l. OnUserCommand turns these IDs back
			// into sizes by subtracting 7.
			CommandId2 label9 = CommandId2.l;
			PredefinedSize label10 = PredefinedSize.Icon;
			if (this.m_globalInfo.RunningMode == RunningMode.SidebarMagnify)
			{
				label10 = PredefinedSize.Smaller;
			}
			for (PredefinedSize label11 = PredefinedSize.Larger; label11 >= label10; label11--)
			{
				string label12 = label7.GetString("Size" + label11);
				Command label13 = this.AddCommandByKind(label12, label9, false);
				label8.Add(label13.ID);
				label9--;
			}
			if ((this.m_globalInfo.ChartHolder.DockState() & DockState.Docked) != 0)
			{
				Command label14 = this.AddCommandByKind(Resources.Close, CommandId2.c, false);
				label14.ImageIndex = label2++;
				label4.Add(label14.ID);
			}
			else
			{
				label2++;
			}
			int label15 = label2++;
			// The Back command starts disabled, and a successful drill-down enables it.
			if (this.SupportsDrillDown)
			{
				this.ve = new Command(1);
				this.ve.Text = Resources.Back;
				this.ve.Enabled = false;
				this.ve.ImageIndex = label15;
				this.vh.Commands.Add(this.ve);
				this.vh.Commands[CommandId.Options].SubCommands.Add(this.ve.ID);
			}
			label1.IgnoreDirty = false;
		}
		#endregion
		#region Method ChangeCursor
		public override void ChangeCursor(Cursor A_0)
		{
			base.ChangeCursor(A_0);
			// The cursor is set on the inner child as well as on the gadget control.
			this.GetInnerControl().Cursor = A_0;
		}
		#endregion
		#region Method AttachEvents
		/// <summary>
		/// A_0 true adds or removes, according to A_1, the command handler and the drill-down
		/// double-click handler. Drag handlers are attached when A_1 is set, the gadget floats and
		/// it is not icon sized, and vs records that. In the other cases where A_0 or A_1 is false,
		/// they are removed if vs shows they were attached. In map mode with f() true, the
		/// ChangedByUser subscription follows A_1.
		/// </summary>
		public override void AttachEvents(bool A_0, bool A_1)
		{
			base.AttachEvents(A_0, A_1);
			if (A_0)
			{
				if (A_1)
				{
					this.vh.UserCommand += new CommandUIEventHandler(this.OnUserCommand);
					if (this.SupportsDrillDown)
					{
						this.vh.MouseDoubleClick += new HitTestEventHandler(this.OnDrillDown);
					}
				}
				else
				{
					this.vh.UserCommand -= new CommandUIEventHandler(this.OnUserCommand);
					if (this.SupportsDrillDown)
					{
						this.vh.MouseDoubleClick -= new HitTestEventHandler(this.OnDrillDown);
					}
				}
			}
			bool label1 = this.IsMapMode();
			if (A_1 && this.m_globalInfo.Floating)
			{
				if (this.m_globalInfo.PredefinedSize != PredefinedSize.Icon)
				{
					this.vh.MouseDown += new HitTestEventHandler(this.OnDragMouseDown);
					this.vh.MouseMove += new HitTestEventHandler(this.OnDragMouseMove);
					this.vh.MouseUp += new HitTestEventHandler(this.OnDragMouseUp);
					this.vs = true;
				}
			}
			else if (!A_0 || !A_1)
			{
				if (this.vs)
				{
					this.vs = false;
					this.vh.MouseDown -= new HitTestEventHandler(this.OnDragMouseDown);
					this.vh.MouseMove -= new HitTestEventHandler(this.OnDragMouseMove);
					this.vh.MouseUp -= new HitTestEventHandler(this.OnDragMouseUp);
				}
			}
			if (label1 && this.y.f())
			{
				if (A_1)
				{
					this.vh.ChangedByUser += new ChangedByUserEventHandler(this.OnChangedByUser);
				}
				else
				{
					this.vh.ChangedByUser -= new ChangedByUserEventHandler(this.OnChangedByUser);
				}
			}
		}
		#endregion
		#region Method OnChangedByUser
		/// <summary>
		/// Uses the sending chart, or the gadget's own chart when the sender is not a Chart. The
		/// map extension is updated only when the first series' color differs from what y.b()
		/// returns.
		/// </summary>
		private void OnChangedByUser(object A_0, ChangedByUserEventArgs A_1)
		{
			Chart label1 = A_0 as Chart;
			if (label1 == null)
			{
				label1 = this.vh;
			}
			Color label2 = label1.Series[0].Color;
			if (label2 != this.y.b())
			{
				this.y.a(label1, false, false);
			}
		}
		#endregion
		#region Method OnDragMouseDown
		/// <summary>
		/// A single left click starts a window drag and is marked handled, except a click on the
		/// chart's toolbar while floating.
		/// </summary>
		private void OnDragMouseDown(object A_0, HitTestEventArgs A_1)
		{
			if (A_1.Button != MouseButtons.Left || A_1.Clicks != 1)
			{
				return;
			}
			else if (this.m_globalInfo != null && this.m_globalInfo.Floating && A_1.HitType == HitType.ToolBar && (object)A_1.Object == (object)this.vh.ToolBar)
			{
				return;
			}
			this.m_globalInfo.StartDrag(A_1);
			A_1.Handled = true;
		}
		#endregion
		#region Method OnDragMouseMove
		private void OnDragMouseMove(object A_0, HitTestEventArgs A_1)
		{
			if (this.m_globalInfo.DoDrag(A_1))
			{
				A_1.Handled = true;
			}
		}
		#endregion
		#region Method OnDragMouseUp
		private void OnDragMouseUp(object A_0, HitTestEventArgs A_1)
		{
			// Releasing on the toolbar while floating is not treated as the end of a drag.
			if (this.m_globalInfo != null && this.m_globalInfo.Floating && A_1.HitType == HitType.ToolBar && (object)A_1.Object == (object)this.vh.ToolBar)
			{
				return;
			}
			if (this.m_globalInfo.EndDrag(A_1))
			{
				A_1.Handled = true;
			}
		}
		#endregion
		#region Method OnDrillDownError
		/// <summary>
		/// Shows the error and, when the source keeps drill-down details, pops the state that
		/// OnDrillDown pushed. The cursor is reset whether or not there was an error.
		/// </summary>
		private void OnDrillDownError(object A_0, Exception A_1)
		{
			if (A_1 != null)
			{
				AppSettings.a(this.m_globalInfo.Form, null, A_1, Resources.ErrorDrillDown);
				if ((this.m_dataSource.DrillDownFlags & DrillDownFlags.ShowDetails) != 0)
				{
					this.vg.Pop();
				}
			}
			this.ChangeCursor(Cursors.Default);
		}
		#endregion
		#region Method OnDrillDown
		/// <summary>
		/// Only double clicks on a point, or between points, drill down. In map mode the map must
		/// be at its most detailed level and the clicked region must map to a point, whose index
		/// then replaces the hit's point.
		/// </summary>
		private void OnDrillDown(object A_0, HitTestEventArgs A_1)
		{
			if (!this.SupportsDrillDown)
			{
				return;
			}
			else if (A_1.HitType != HitType.Point && A_1.HitType != HitType.Between)
			{
				return;
			}
			int label1 = A_1.Point;
			if (this.IsMapMode())
			{
				Map label2 = this.GetMap();
				if (label2.DetailLevel != label2.MaxDetailLevel)
				{
					return;
				}
				MapRegion label3 = A_1.Object as MapRegion;
				if (label3 != null && label3.Point != -1)
				{
					label1 = label3.Point;
				}
				else
				{
					return;
				}
			}
			ValnoVo.Data.DrillDownFlags local1 = this.m_dataSource.DrillDownFlags;
			ChartGadgetInfo.DrillDownState local2;
			// With ShowDetails, the current chart and data blob are pushed before drilling, so
			// GoBack can return to them.
			if ((local1 & ValnoVo.Data.DrillDownFlags.ShowDetails) != 0)
			{
				local2 = new ChartGadgetInfo.DrillDownState(this);
				if (this.vg == null)
				{
					this.vg = new Stack<ChartGadgetInfo.DrillDownState>();
				}
				this.vg.Push(local2);
			}
			object local3 = null;
			// Exceptions thrown here go through the same handler that the data source calls back
			// into.
			try
			{
				this.ChangeCursor(Cursors.WaitCursor);
				local3 = this.m_dataSource.DrillDown(label1, this.vh, new ValnoVo.Data.ExceptionHandler(this.OnDrillDownError));
			}
			catch (Exception local4)
			{
				this.OnDrillDownError(null, local4);
			}
			// A null result leaves the chart as it was.
			if (local3 == null)
			{
				return;
			}
			// The chart is emptied of data, axes, series, legend items and field maps. The drilled
			// data is then read with the Png and Gif steps but without the Bmp fresh-read step.
			this.vh.Data.Clear();
			this.vh.AxesY.Clear();
			this.vh.Series.Clear();
			this.vh.AxesY.Clear();
			this.vh.LegendBox.ItemAttributes.Clear();
			this.vh.DataSourceSettings.Fields.Clear();
			this.CalculateUsedFields();
			this.ReadData(local3, null, ExportFormat.Png | ExportFormat.Gif);
			this.vh.LegendBox.SizeToFit();
			this.ve.Enabled = true;
			this.ChangeCursor(Cursors.Default);
		}
		#endregion
		#region Method DoCommand
		public override void DoCommand(ReadMode A_0)
		{
			// The default ReadMode is treated as Back; every other mode goes to the base.
			if (A_0 == default(ReadMode))
			{
				this.GoBack();
				return;
			}
			base.DoCommand(A_0);
		}
		#endregion
		#region Method GoBack
		/// <summary>
		/// Restores the newest saved state and re-runs AddCommands. Back stays enabled only while
		/// older states remain on the stack.
		/// </summary>
		private void GoBack()
		{
			if (this.vg != null && this.vg.Count > 0)
			{
				ChartGadgetInfo.DrillDownState label1 = this.vg.Pop();
				label1.Restore(this);
				this.AddCommands(true);
				if (this.ve != null)
				{
					this.ve.Enabled = this.vg.Count > 0;
				}
			}
		}
		#endregion
		#region Method OnUserCommand
		/// <summary>
		/// Maps command IDs to actions. The floating toggle flips the flag and calls
		/// AttachEvents(false, true), which attaches the drag handlers when the gadget now floats
		/// and removes them when it does not. For CommandId2.d, the subcommand ID minus 100 selects
		/// the multi-info to load.
		/// </summary>
		private void OnUserCommand(object A_0, CommandUIEventArgs A_1)
		{
			switch ((CommandId2)A_1.CommandId)
			{
				case CommandId2.a:
					this.GoBack();
					break;
				case CommandId2.b:
					this.m_globalInfo.Floating = !this.m_globalInfo.Floating;
					this.AttachEvents(false, true);
					this.m_globalInfo.ApplyFloating();
					break;
				case CommandId2.c:
					this.m_globalInfo.Close();
					break;
				case CommandId2.d:
					this.m_globalInfo.LoadMulti(A_1.SubCommandId - 100, default(DrawFlags));
					break;
				case CommandId2.e:
					this.Refresh(-1, DataFlags.Append);
					break;
				case CommandId2.g:
				case CommandId2.h:
				case CommandId2.i:
				case CommandId2.j:
				case CommandId2.k:
				case CommandId2.l:
					this.m_globalInfo.PredefinedSize = (PredefinedSize)(A_1.CommandId - 7);
					break;
			}
		}
		#endregion
		#region Method GetPredefinedSize
		public override Size GetPredefinedSize(PredefinedSize A_0)
		{
			return SizeForPredefined(A_0);
		}
		#endregion
		#region Method SizeForPredefined
		/// <summary>
		/// Every size except Icon keeps a width-to-height ratio of about 1.62; Icon is 120 by 90. A
		/// value not listed gives Size.Empty.
		/// </summary>
		internal static Size SizeForPredefined(PredefinedSize A_0)
		{
			Size label2 = Size.Empty;
			PredefinedSize label1 = A_0;
			switch (label1)
			{
				case PredefinedSize.Larger:
					label2 = new Size(648, 400);
					break;
				case PredefinedSize.Large:
					label2 = new Size(518, 320);
					break;
				case PredefinedSize.Medium:
					label2 = new Size(405, 250);
					break;
				case PredefinedSize.Small:
					label2 = new Size(324, 200);
					break;
				case PredefinedSize.Smaller:
					label2 = new Size(243, 150);
					break;
				case PredefinedSize.Icon:
					label2 = new Size(120, 90);
					break;
			}
			return label2;
		}
		#endregion
		#region Method ApplyPredefined
		/// <summary>
		/// With the Labels option, RemoveCustomizerForPredefined decides whether a new customizer
		/// is installed, and a missing Grid option marks the gadget dirty. Small and Smaller wrap
		/// the previous customizer in a SizeCustomizer and Icon wraps it in a BorderCustomizer,
		/// each activated by the Legend option; other sizes install none. For a non-icon size with
		/// a new customizer, the current control is made visible. The returned size comes from the
		/// size table for A_0.
		/// </summary>
		public override Size ApplyPredefined(PredefinedSize A_0, PredefinedSize A_1, ChartOptions A_2)
		{
			Size label1 = Size.Empty;
			bool label2 = (A_2 & ChartOptions.Labels) != 0;
			bool label3 = (A_2 & ChartOptions.Legend) != 0;
			if (label2)
			{
				label2 = this.RemoveCustomizerForPredefined(A_0, label3);
				if ((A_2 & ChartOptions.Grid) == 0)
				{
					this.Dirty = true;
				}
			}
			label1 = this.GetPredefinedSize(A_0);
			switch (A_0)
			{
				case PredefinedSize.Small:
					if (label2)
					{
						this.m_customizer = new SizeCustomizer(this.vh, this.m_customizer, A_0);
						this.m_customizer.SetActive(label3);
					}
					break;
				case PredefinedSize.Smaller:
					if (label2)
					{
						this.m_customizer = new SizeCustomizer(this.vh, this.m_customizer, A_0);
						this.m_customizer.SetActive(label3);
					}
					break;
				case PredefinedSize.Icon:
					if (label2)
					{
						this.m_customizer = new BorderCustomizer(this.m_globalInfo, this, this.m_customizer, label1);
						this.m_customizer.SetActive(label3);
					}
					break;
			}
			if (A_0 != PredefinedSize.Icon)
			{
				if (label2)
				{
					Control label4 = this.m_globalInfo.m_currBaseInfo.m_control;
					if (!label4.Visible)
					{
						label4.Visible = true;
					}
				}
			}
			return label1;
		}
		#endregion
		#region Method IsMapMode
		internal bool IsMapMode()
		{
			return this.x;
		}
		#endregion
		#region Method SetMapMode
		/// <summary>
		/// Turning map mode on creates the map extension if needed; turning it off keeps any
		/// existing extension.
		/// </summary>
		internal void SetMapMode(bool A_0)
		{
			this.x = A_0;
			if (this.x && this.y == null)
			{
				this.y = new MapExtension(this);
			}
		}
		#endregion
		#region Method GetMapState
		internal MapExtension GetMapState()
		{
			return this.y;
		}
		#endregion
		#region Method Load
		/// <summary>
		/// Resolves names found while loading. For border adornments, the names image, simple and
		/// none, or any ImageBorderType name matched ignoring case, put a new border in A_3 and
		/// return NotFound; an unknown name returns Succeeded with A_3 untouched. The background
		/// names solid and gradient work the same way. Panes, and the AxisY and AxisX entries named
		/// exactly that, return Invalid; everything else returns Succeeded.
		/// </summary>
		LoadResult IPathResolver.Load(ref string A_0, Type A_1, string A_2, ref object A_3)
		{
			if (A_1 == typeof (IBorderAdornment))
			{
				string label1;
				if ((label1 = A_0) != null)
				{
					switch (label1)
					{
						case "image":
							A_3 = new ImageBorder();
							return LoadResult.NotFound;
						case "simple":
							A_3 = new SimpleBorder();
							return LoadResult.NotFound;
						case "none":
							A_3 = new SimpleBorder(SimpleBorderType.None);
							return LoadResult.NotFound;
					}
				}
				DravoTec.WinForms.Adornments.ImageBorderType label2;
				try
				{
					label2 = (DravoTec.WinForms.Adornments.ImageBorderType)Enum.Parse(typeof (DravoTec.WinForms.Adornments.ImageBorderType), A_0, true);
					A_3 = new ImageBorder(label2);
					return LoadResult.NotFound;
				}
				catch
				{
				}
				return LoadResult.Succeeded;
			}
			else
			{
				if (A_1 == typeof (IBackgroundAdornment))
				{
					string label3;
					if ((label3 = A_0) != null)
					{
						switch (label3)
						{
							case "solid":
								A_3 = new SolidBackground();
								return LoadResult.NotFound;
							case "gradient":
								A_3 = new GradientBackground();
								return LoadResult.NotFound;
						}
					}
				}
				if (A_1 == typeof (Pane))
				{
					return LoadResult.Invalid;
				}
				if (A_1 == typeof (DravoTec.WinForms.AxisY) && A_2 == "AxisY")
				{
					return LoadResult.Invalid;
				}
				if (A_1 == typeof (DravoTec.WinForms.AxisX) && A_2 == "AxisX")
				{
					return LoadResult.Invalid;
				}
				return LoadResult.Succeeded;
			}
		}
		#endregion
		#region Method OnComponentChanged
		/// <summary>
		/// Returns true only for Border and Background changes. A Palette change in map mode goes
		/// to OnModified first and returns false.
		/// </summary>
		public override bool OnComponentChanged(MemberDescriptor A_0, object A_1, object A_2)
		{
			if (A_0 == null)
			{
				return false;
			}
			if ((this.x && A_0.Name == "Palette"))
			{
				this.OnModified(null);
				return false;
			}
			else if (A_0.Name == "Border" || A_0.Name == "Background")
			{
				return true;
			}
			else
			{
				return false;
			}
		}
		#endregion
		#region Method BuildUI
		/// <summary>
		/// One menu builder per gadget, created on first use and rebound to the current host
		/// builder on every call.
		/// </summary>
		public override IDocumentSource BuildUI(IMenuBuilder A_0)
		{
			if (this.ad == null)
			{
				this.ad = new ChartGadgetInfo.ChartMenuBuilder();
			}
			this.ad.Bind(this, A_0);
			return this.ad;
		}
		#endregion
		#region Class DrillDownState
		internal partial class DrillDownState
		{
			#region Constructor DrillDownState
			/// <summary>
			/// Captures the chart as a binary export, together with the data source's data blob, at
			/// the moment of construction.
			/// </summary>
			public DrillDownState(ChartGadgetInfo A_0)
			{
				this.vv = new MemoryStream();
				A_0.vh.Export(FileFormat.Binary, this.vv);
				this.b = A_0.m_dataSource.DataBlob;
			}
			#endregion
			#region Method Restore
			/// <summary>
			/// Rewinds and reimports the saved chart and puts the blob back. The Back command is
			/// then looked up by ID in the reimported command collection, so ve refers to the
			/// command that is now there.
			/// </summary>
			public void Restore(ChartGadgetInfo A_0)
			{
				this.vv.Position = 0;
				A_0.vh.Import(FileFormat.Binary, this.vv);
				A_0.m_dataSource.DataBlob = this.b;
				A_0.ve = A_0.vh.Commands[A_0.ve.ID];
			}
			#endregion
		}
		#endregion
		#region Class MultiChartInfo
		internal partial class MultiChartInfo : GadgetMultiInfo
		{
			#region Constructor MultiChartInfo
			public MultiChartInfo(ChartGadgetInfo A_0, string A_1, object A_2)
				: base(A_1, A_2, A_0)
			{
			}
			#endregion
			#region Method GetMapFlag
			internal bool GetMapFlag()
			{
				return this.vw;
			}
			#endregion
			#region Method SetMapFlag
			internal void SetMapFlag(bool A_0)
			{
				this.vw = A_0;
			}
			#endregion
			#region Method GetIdentifier
			/// <summary>
			/// Mirrors ChartGadgetInfo.GetIdentifier, using the flag that BuildMulti set.
			/// </summary>
			public override string GetIdentifier()
			{
				if (!this.vw)
				{
					return "Chart";
				}
				return "Map";
			}
			#endregion
			#region Method GetSize
			public override Size GetSize(PredefinedSize A_0)
			{
				return ChartGadgetInfo.SizeForPredefined(A_0);
			}
			#endregion
		}
		#endregion
		#region Class ChartMenuBuilder
		internal partial class ChartMenuBuilder : IDocumentSource
		{
			#region Constructor ChartMenuBuilder
			public ChartMenuBuilder()
			{
			}
			#endregion
			#region Method Bind
			/// <summary>
			/// Later handlers use vx for the gadget and vy to rebuild the host menus, so binding
			/// has to happen before Attach runs.
			/// </summary>
			public void Bind(ChartGadgetInfo A_0, IMenuBuilder A_1)
			{
				this.vx = A_0;
				this.vy = A_1;
			}
			#endregion
			#region Method CreateGalleryItem
			/// <summary>
			/// The gallery value serves as both the tag and the image selector: the image index is
			/// 19 + value - 1, so gallery 1 uses image 19.
			/// </summary>
			private ToolStripMenuItem CreateGalleryItem(int A_0, ImageList.ImageCollection A_1, EventHandler A_2)
			{
				Gallery label1 = (Gallery)A_0;
				ToolStripMenuItem label2 = new ToolStripMenuItem();
				label2.Text = label1.ToString();
				label2.Image = A_1[19 + A_0 - 1];
				label2.Tag = label1;
				label2.Click += A_2;
				return label2;
			}
			#endregion
			#region Method BuildColorsMenu
			/// <summary>
			/// Fills the colors submenu from two helper lists, the second placed under an Other
			/// item, sharing one running counter and one click handler. When the menu opens, its
			/// items are passed to the host builder's AddItems.
			/// </summary>
			private void BuildColorsMenu(ToolStripMenuItem A_0)
			{
				A_0.DropDownOpening += new EventHandler(this.OnColorsOpening);
				ToolStripItemCollection label1 = A_0.DropDownItems;
				int label2 = 0;
				EventHandler label3 = new EventHandler(this.OnColorClick);
				MenuBuilderHelper.a(label1, MenuBuilderHelper.lc, label3, false, ref label2);
				ToolStripMenuItem label4 = new ToolStripMenuItem();
				label4.Text = Resources.Other;
				MenuBuilderHelper.a(label4.DropDownItems, MenuBuilderHelper.ld, label3, false, ref label2);
				label1.Add(label4);
			}
			#endregion
			#region Method OnColorClick
			private void OnColorClick(object A_0, EventArgs A_1)
			{
				this.vy.AddItem(A_0, ref this.wh);
			}
			#endregion
			#region Method OnColorsOpening
			private void OnColorsOpening(object A_0, EventArgs A_1)
			{
				this.vy.AddItems(((ToolStripMenuItem)A_0).DropDownItems, ref this.wh);
			}
			#endregion
			#region Method BuildAppearanceMenu
			/// <summary>
			/// Map menus hold 7 items: Map, Colors, Font, Legend Box, Point Labels, Data Grid and
			/// ToolBar. Chart menus hold 11: the same without Map, plus Multiple Colors, 3D,
			/// Stacked, Cluster and Advanced. OnAppearanceOpening reads items by these positions,
			/// so the order has to stay in step with it.
			/// </summary>
			private ToolStripMenuItem BuildAppearanceMenu(bool A_0, ImageList.ImageCollection A_1)
			{
				ToolStripMenuItem label1 = new ToolStripMenuItem("&Appearance");
				label1.DropDownOpening += new EventHandler(this.OnAppearanceOpening);
				ToolStripMenuItem[] label2 = new ToolStripMenuItem[A_0 ? 7 : 11];
				ToolStripMenuItem label3 = new ToolStripMenuItem("&Colors", A_1[16]);
				this.BuildColorsMenu(label3);
				int label4 = 0;
				if (A_0)
				{
					label2[label4++] = new ToolStripMenuItem("&Map ...", null, new EventHandler(this.OnMap));
				}
				label2[label4++] = label3;
				label2[label4++] = new ToolStripMenuItem("&Font ...", null, new EventHandler(this.OnFont));
				label2[label4++] = new ToolStripMenuItem("&Legend Box", A_1[40], new EventHandler(this.OnToggleLegend));
				label2[label4++] = new ToolStripMenuItem("&Point Labels", A_1[39], new EventHandler(this.OnTogglePointLabels));
				label2[label4++] = new ToolStripMenuItem("&Data Grid", A_1[49], new EventHandler(this.OnToggleDataGrid));
				label2[label4++] = new ToolStripMenuItem("&ToolBar", null, new EventHandler(this.OnToggleToolBar));
				if (!A_0)
				{
					label2[label4++] = new ToolStripMenuItem("&Multiple Colors", null, new EventHandler(this.OnToggleMultipleColors));
					label2[label4++] = new ToolStripMenuItem("&3D", A_1[41], new EventHandler(this.OnToggle3D));
					ToolStripMenuItem label5 = new ToolStripMenuItem("&Stacked");
					label5.DropDownOpening += new EventHandler(this.OnStackedOpening);
					ToolStripMenuItem[] label6 = new ToolStripMenuItem[3];
					label6[0] = new ToolStripMenuItem("&No", null, new EventHandler(this.OnStackedNo));
					label6[1] = new ToolStripMenuItem("N&ormal", null, new EventHandler(this.OnStackedNormal));
					label6[2] = new ToolStripMenuItem("&100%", null, new EventHandler(this.OnStacked100));
					label5.DropDownItems.AddRange(label6);
					label2[label4++] = label5;
					label2[label4++] = new ToolStripMenuItem("Cl&uster", null, new EventHandler(this.OnToggleCluster));
					label2[label4++] = new ToolStripMenuItem("&Advanced ...", A_1[50], new EventHandler(this.OnAdvanced));
				}
				label1.DropDownItems.AddRange(label2);
				return label1;
			}
			#endregion
			#region Method BuildMenus
			/// <summary>
			/// Builds the chart and map appearance menus once, plus an axes menu whose items carry
			/// tags 0, 1 and 2 for the Y, X and secondary Y axes, as GetAxis reads them.
			/// </summary>
			private void BuildMenus(ImageList.ImageCollection A_0)
			{
				this.wf = this.BuildAppearanceMenu(false, A_0);
				this.wg = this.BuildAppearanceMenu(true, A_0);
				this.wi = new ToolStripMenuItem("A&xes");
				this.wi.DropDownOpening += new EventHandler(this.OnAxesOpening);
				ToolStripMenuItem[] label1 = new ToolStripMenuItem[3];
				label1[0] = this.BuildYAxisMenu("&Y Axis", 0);
				label1[1] = this.BuildXAxisMenu("&X Axis", 1);
				label1[2] = this.BuildYAxisMenu("&Secondary Y Axis", 2);
				this.wi.DropDownItems.AddRange(label1);
			}
			#endregion
			#region Method OnAxesOpening
			/// <summary>
			/// Non-custom galleries disable all three axis menus. Otherwise the secondary Y menu is
			/// enabled only when AxisY2 is visible and at least one series is plotted on it.
			/// </summary>
			private void OnAxesOpening(object A_0, EventArgs A_1)
			{
				Chart label1 = this.vx.vh;
				ToolStripItemCollection label2 = this.wi.DropDownItems;
				if (!ChartGadgetInfo.IsCustomGallery(label1))
				{
					label2[0].Enabled = false;
					label2[1].Enabled = false;
					label2[2].Enabled = false;
					return;
				}
				AxisY label3 = label1.AxisY2;
				bool label4 = false;
				if (label3.Visible)
				{
					foreach (SeriesAttributes label5 in this.vx.vh.Series)
					{
						if ((object)label5.AxisY == (object)label1.AxisY2)
						{
							label4 = true;
							break;
						}
					}
				}
				label2[0].Enabled = true;
				label2[1].Enabled = true;
				label2[2].Enabled = label4;
			}
			#endregion
			#region Method BuildYAxisMenu
			/// <summary>
			/// The tag goes on the parent and on every item, so GetAxis works for the opening
			/// event, whose sender is the parent, and for clicks, whose sender is the item.
			/// </summary>
			private ToolStripMenuItem BuildYAxisMenu(string A_0, int A_1)
			{
				ToolStripMenuItem label1 = new ToolStripMenuItem(A_0);
				label1.Tag = A_1;
				label1.DropDownOpening += new EventHandler(this.OnYAxisOpening);
				ToolStripMenuItem[] label2 = new ToolStripMenuItem[5];
				label2[0] = new ToolStripMenuItem("&Grid", null, new EventHandler(this.OnToggleGrid));
				label2[1] = new ToolStripMenuItem("&Angled Labels", null, new EventHandler(this.OnAngledLabels));
				label2[2] = new ToolStripMenuItem("&Interlaced", null, new EventHandler(this.OnInterlaced));
				label2[3] = new ToolStripMenuItem("&Logarithmic", null, new EventHandler(this.OnLogarithmic));
				label2[4] = new ToolStripMenuItem("More &Options ...", null, new EventHandler(this.OnAxisOptions));
				foreach (ToolStripMenuItem label3 in label2)
				{
					label3.Tag = A_1;
				}
				label1.DropDownItems.AddRange(label2);
				return label1;
			}
			#endregion
			#region Method OnYAxisOpening
			/// <summary>
			/// Angled Labels is checked for any non-zero angle, and Logarithmic for any non-zero
			/// log base.
			/// </summary>
			private void OnYAxisOpening(object A_0, EventArgs A_1)
			{
				DravoTec.WinForms.Axis label1 = this.GetAxis(A_0);
				ToolStripItemCollection label2 = ((ToolStripMenuItem)A_0).DropDownItems;
				((ToolStripMenuItem)label2[0]).Checked = label1.Grids.Major.Visible;
				((ToolStripMenuItem)label2[1]).Checked = label1.LabelAngle != 0;
				((ToolStripMenuItem)label2[2]).Checked = label1.Grids.Interlaced;
				((ToolStripMenuItem)label2[3]).Checked = label1.LogBase != 0;
			}
			#endregion
			#region Method BuildXAxisMenu
			private ToolStripMenuItem BuildXAxisMenu(string A_0, int A_1)
			{
				ToolStripMenuItem label1 = new ToolStripMenuItem(A_0);
				label1.Tag = A_1;
				label1.DropDownOpening += new EventHandler(this.OnXAxisOpening);
				ToolStripMenuItem[] label2 = new ToolStripMenuItem[5];
				label2[0] = new ToolStripMenuItem("&Grid", null, new EventHandler(this.OnToggleGrid));
				label2[1] = new ToolStripMenuItem("&Vertical Labels", null, new EventHandler(this.OnVerticalLabels));
				label2[2] = new ToolStripMenuItem("&Staggered", null, new EventHandler(this.OnStaggered));
				label2[3] = new ToolStripMenuItem("&Interlaced", null, new EventHandler(this.OnInterlaced));
				label2[4] = new ToolStripMenuItem("More &Options ...", null, new EventHandler(this.OnAxisOptions));
				foreach (ToolStripMenuItem label3 in label2)
				{
					label3.Tag = A_1;
				}
				label1.DropDownItems.AddRange(label2);
				return label1;
			}
			#endregion
			#region Method OnXAxisOpening
			/// <summary>
			/// Vertical Labels is checked only at exactly 90 degrees.
			/// </summary>
			private void OnXAxisOpening(object A_0, EventArgs A_1)
			{
				DravoTec.WinForms.Axis label1 = this.GetAxis(A_0);
				ToolStripItemCollection label2 = ((ToolStripMenuItem)A_0).DropDownItems;
				((ToolStripMenuItem)label2[0]).Checked = label1.Grids.Major.Visible;
				((ToolStripMenuItem)label2[1]).Checked = label1.LabelAngle == 90;
				((ToolStripMenuItem)label2[2]).Checked = label1.Staggered;
				((ToolStripMenuItem)label2[3]).Checked = label1.Grids.Interlaced;
			}
			#endregion
			#region Method OnStackedOpening
			/// <summary>
			/// Checks the item whose position equals the numeric Stacked value, so the items No,
			/// Normal and 100% must keep that order.
			/// </summary>
			private void OnStackedOpening(object A_0, EventArgs A_1)
			{
				ToolStripItemCollection label1 = ((ToolStripMenuItem)A_0).DropDownItems;
				int label2 = (int)this.vx.vh.AllSeries.Stacked;
				for (int label3 = 0; label3 < 3; label3++)
				{
					ToolStripMenuItem label4 = (ToolStripMenuItem)label1[label3];
					label4.Checked = label3 == label2;
				}
			}
			#endregion
			#region Method OnAppearanceOpening
			/// <summary>
			/// ToolBar sits at position 6 in the map menu and at 5 in the chart menu; the chart
			/// menu also has Multiple Colors at 6 and Cluster at 9.
			/// </summary>
			private void OnAppearanceOpening(object A_0, EventArgs A_1)
			{
				ToolStripItemCollection label1 = (this.vx.IsMapMode() ? this.wg : this.wf).DropDownItems;
				Chart label2 = this.vx.vh;
				int label3 = this.vx.IsMapMode() ? 6 : 5;
				((ToolStripMenuItem)label1[label3]).Checked = label2.ToolBar.Visible;
				if (!this.vx.IsMapMode())
				{
					((ToolStripMenuItem)label1[6]).Checked = label2.AllSeries.MultipleColors;
					((ToolStripMenuItem)label1[9]).Checked = label2.View3D.Cluster;
				}
			}
			#endregion
			#region Method Attach
			/// <summary>
			/// Creates the toolbar and menu items once. Each of twenty galleries gets an item in
			/// the toolbar dropdown and one in the menu, placed by af into ten top-level slots or
			/// into a ten-slot Other submenu that fills the last position. Example: gallery 2 has
			/// af value 0 and goes first, while gallery 7 has 19 and goes to Other slot 9. Map mode
			/// leaves out the gallery, 3D and axes items and uses the map appearance menu. The
			/// Transpose and date-label items are created only when the inserter has a dropdown
			/// index.
			/// </summary>
			void IDocumentSource.Attach(ToolStripInserter A_0)
			{
				if (this.vz == null)
				{
					this.vz = new ToolStripDropDownButton("Gallery");
					this.vz.DisplayStyle = ToolStripItemDisplayStyle.Image;
					this.vz.ImageIndex = 16;
					this.vz.Size = new Size(29, 22);
					this.we = new ToolStripMenuItem("&Gallery");
					ImageList label1 = Settings.ToolIcons;
					ImageList.ImageCollection label2 = label1.Images;
					EventHandler label3 = new EventHandler(this.OnGalleryClick);
					ToolStripMenuItem[] label4 = new ToolStripMenuItem[11];
					ToolStripMenuItem[] label5 = new ToolStripMenuItem[10];
					ToolStripMenuItem[] label6 = new ToolStripMenuItem[11];
					ToolStripMenuItem[] label7 = new ToolStripMenuItem[10];
					for (int label8 = 1; label8 <= 20; label8++)
					{
						ToolStripMenuItem label9 = this.CreateGalleryItem(label8, label2, label3);
						ToolStripMenuItem label10 = this.CreateGalleryItem(label8, label2, label3);
						label9.Size = new Size(164, 22);
						int label11 = ChartGadgetInfo.af[label8];
						if (label11 < 10)
						{
							label4[label11] = label9;
							label6[label11] = label10;
						}
						else
						{
							label5[label11 - 10] = label9;
							label7[label11 - 10] = label10;
						}
					}
					ToolStripMenuItem label12 = new ToolStripMenuItem();
					label12.Size = new Size(164, 22);
					label12.Text = "Other";
					label12.DropDownItems.AddRange(label5);
					label4[label4.Length - 1] = label12;
					this.vz.DropDownItems.AddRange(label4);
					ToolStripMenuItem label13 = new ToolStripMenuItem();
					label13.Text = "Other";
					label13.DropDownItems.AddRange(label7);
					label6[label4.Length - 1] = label13;
					this.we.DropDownItems.AddRange(label6);
					this.wa = new ToolStripButton();
					this.wa.DisplayStyle = ToolStripItemDisplayStyle.Image;
					this.wa.ImageIndex = 39;
					this.wa.Size = new Size(23, 22);
					this.wa.Text = "Point Labels";
					this.wa.Click += new EventHandler(this.OnTogglePointLabels);
					this.wb = new ToolStripButton();
					this.wb.DisplayStyle = ToolStripItemDisplayStyle.Image;
					this.wb.ImageIndex = 40;
					this.wb.Size = new Size(23, 22);
					this.wb.Text = "Legend Box";
					this.wb.Click += new EventHandler(this.OnToggleLegend);
					this.wc = new ToolStripButton();
					this.wc.DisplayStyle = ToolStripItemDisplayStyle.Image;
					this.wc.ImageIndex = 41;
					this.wc.Size = new Size(23, 22);
					this.wc.Text = "3D / 2D";
					this.wc.Click += new EventHandler(this.OnToggle3D);
					this.BuildMenus(label2);
					if (A_0.HasDropDownIndex())
					{
						this.wj = new ToolStripMenuItem();
						this.wj.Text = "Transpose";
						this.wj.Click += new EventHandler(this.OnTranspose);
						this.wk = new ToolStripMenuItem();
						this.wk.Text = "Use dates as Labels";
						this.wk.Click += new EventHandler(this.OnDatesAsLabels);
					}
				}
				bool label14 = this.vx.IsMapMode();
				if (!label14)
				{
					A_0.InsertAtHead(this.vz);
				}
				A_0.InsertAtHead(this.wa);
				A_0.InsertAtHead(this.wb);
				if (!label14)
				{
					A_0.InsertAtHead(this.wc);
				}
				if (!label14)
				{
					A_0.InsertAtTail(this.we);
				}
				A_0.InsertAtTail(label14 ? this.wg : this.wf);
				if (!label14)
				{
					A_0.InsertAtTail(this.wi);
				}
				if (A_0.HasDropDownIndex())
				{
					A_0.AddToDropDown(this.wj);
					A_0.AddToDropDown(this.wk);
				}
				// Syncs the check states once the items are inserted.
				this.Length();
			}
			#endregion
			#region Method Position
			/// <summary>
			/// Returns the position of the chart's palette in ae, compared ignoring case, or -1
			/// when the palette is not listed.
			/// </summary>
			int IDocumentSource.Position()
			{
				string label1 = this.vx.vh.Palette;
				for (int label2 = 0; label2 < ChartGadgetInfo.ae.Length; label2++)
				{
					if (string.Compare(label1, ChartGadgetInfo.ae[label2], true) == 0)
					{
						return label2;
					}
				}
				return -1;
			}
			#endregion
			#region Method Position
			/// <summary>
			/// Indexes past the end of ae are ignored. A valid index sets the palette, reports the
			/// change and rebuilds the host menus.
			/// </summary>
			void IDocumentSource.Position(int A_0)
			{
				if (A_0 >= ChartGadgetInfo.ae.Length)
				{
					return;
				}
				this.vx.vh.Palette = ChartGadgetInfo.ae[A_0];
				this.vx.OnModified(null);
				this.vy.Rebuild();
			}
			#endregion
			#region Method Length
			int IDocumentSource.Length()
			{
				if (this.vx.TransparentInSidebar)
				{
					return 7;
				}
				return 10;
			}
			#endregion
			#region Method IsSupported
			/// <summary>
			/// Returns true only when the chart's data source is a crosstab provider. A DataWizard
			/// query under the ExtraColumn style also makes that provider exclude extra fields.
			/// </summary>
			bool IDocumentSource.IsSupported(string A_0)
			{
				bool label1 = false;
				Chart label2 = this.vx.vh;
				CrosstabDataProvider label3 = label2.DataSource as CrosstabDataProvider;
				if (label3 != null)
				{
					label1 = true;
				}
				if (label1 && A_0 == "DataWizard" && (label2.DataSourceSettings.Style & DataSourceStyles.ExtraColumn) != 0)
				{
					label3.RowHeadingSettings |= RowHeadingSettings.ExcludeExtraFields;
				}
				return label1;
			}
			#endregion
			#region Method Length
			/// <summary>
			/// Syncs the UI with the chart. The data link is enabled only when there is data, and
			/// once the items exist the toggle buttons follow point labels, 3D and legend. For
			/// charts, the toolbar image and the single checked gallery item follow the current
			/// gallery, found through af as in Attach, so gallery 7 checks Other item 9.
			/// </summary>
			public void Length()
			{
				WizardPanel label1 = this.vy.Owner() as WizardPanel;
				if (label1 != null)
				{
					label1.DataLink.Enabled = this.vx.DataSource != null && this.vx.DataSource.HasData;
				}
				if (this.vz == null)
				{
					return;
				}
				Chart label2 = this.vx.vh;
				this.wa.Checked = label2.AllSeries.PointLabels.Visible;
				this.wc.Checked = label2.View3D.Enabled;
				this.wb.Checked = label2.LegendBox.Visible;
				if (this.vx.Identifier == "Chart")
				{
					int label3 = (int)label2.Gallery;
					this.vz.ImageIndex = 19 + label3 - 1;
					if (this.wd != null)
					{
						this.wd.Checked = false;
					}
					int label4 = ChartGadgetInfo.af[label3];
					if (label4 < 10)
					{
						this.wd = (ToolStripMenuItem)this.vz.DropDownItems[label4];
					}
					else
					{
						ToolStripMenuItem label5 = (ToolStripMenuItem)this.vz.DropDownItems[10];
						this.wd = (ToolStripMenuItem)label5.DropDownItems[label4 - 10];
					}
					this.wd.Checked = true;
				}
				if (this.wj != null)
				{
					this.wj.Checked = ((label2.DataSourceSettings.Style & DataSourceStyles.VerticalGrouping) != 0);
				}
			}
			#endregion
			#region Method Reset
			void IDocumentSource.Reset()
			{
				this.Length();
			}
			#endregion
			#region Method OnToggle3D
			/// <summary>
			/// Each toggle handler flips one chart setting and rebuilds the host menus so that the
			/// check marks update.
			/// </summary>
			private void OnToggle3D(object A_0, EventArgs A_1)
			{
				Chart label1 = this.vx.vh;
				label1.View3D.Enabled = !label1.View3D.Enabled;
				this.vy.Rebuild();
			}
			#endregion
			#region Method OnToggleCluster
			private void OnToggleCluster(object A_0, EventArgs A_1)
			{
				Chart label1 = this.vx.vh;
				label1.View3D.Cluster = !label1.View3D.Cluster;
				this.vy.Rebuild();
			}
			#endregion
			#region Method OnToggleLegend
			private void OnToggleLegend(object A_0, EventArgs A_1)
			{
				Chart label1 = this.vx.vh;
				label1.LegendBox.Visible = !label1.LegendBox.Visible;
				this.vy.Rebuild();
			}
			#endregion
			#region Method OnTogglePointLabels
			private void OnTogglePointLabels(object A_0, EventArgs A_1)
			{
				Chart label1 = this.vx.vh;
				label1.AllSeries.PointLabels.Visible = !label1.AllSeries.PointLabels.Visible;
				this.vy.Rebuild();
			}
			#endregion
			#region Method OnGalleryClick
			/// <summary>
			/// The clicked item's tag holds its Gallery, and the check mark moves from the
			/// previously checked item to this one.
			/// </summary>
			private void OnGalleryClick(object A_0, EventArgs A_1)
			{
				ToolStripMenuItem label1 = (ToolStripMenuItem)A_0;
				Gallery label2 = (Gallery)label1.Tag;
				this.vx.vh.Gallery = label2;
				this.vz.Image = Settings.ToolIcons.Images[19 + (int)label2 - 1];
				this.wd.Checked = false;
				this.wd = label1;
				this.vy.Rebuild();
			}
			#endregion
			#region Method OnFont
			/// <summary>
			/// The chart font changes, and the menus rebuild, only when the dialog is confirmed.
			/// </summary>
			private void OnFont(object A_0, EventArgs A_1)
			{
				Chart label1 = this.vx.vh;
				FontDialog label2 = new FontDialog();
				label2.Font = label1.Font;
				if (label2.ShowDialog() == DialogResult.OK)
				{
					label1.Font = label2.Font;
					this.vy.Rebuild();
				}
			}
			#endregion
			#region Method ValidateMap
			/// <summary>
			/// Loads A_0 into a throwaway chart's map and throws when that yields no annotation
			/// objects, so a file that fails this check is never set on the live map.
			/// </summary>
			private void ValidateMap(string A_0)
			{
				Chart label1 = new Chart();
				Map label2 = ChartGadgetInfo.GetOrCreateMap(label1, false);
				label2.MapSource = A_0;
				int label3 = label2.AnnotationObjectsList.Count;
				if (label3 == 0)
				{
					throw new Exception(Resources.InvalidMap);
				}
			}
			#endregion
			#region Method OnTranspose
			/// <summary>
			/// Flips vertical grouping and rereads the data so the new grouping applies, then
			/// rebuilds the menus and syncs the check mark.
			/// </summary>
			private void OnTranspose(object A_0, EventArgs A_1)
			{
				DataSourceSettings label1 = this.vx.vh.DataSourceSettings;
				if ((label1.Style & DataSourceStyles.VerticalGrouping) != 0)
				{
					label1.Style &= ~DataSourceStyles.VerticalGrouping;
				}
				else
				{
					label1.Style |= DataSourceStyles.VerticalGrouping;
				}
				this.vx.Refresh(-1, DataFlags.Read);
				this.vy.Rebuild();
				this.wj.Checked = ((label1.Style & DataSourceStyles.VerticalGrouping) != 0);
			}
			#endregion
			#region Method OnDatesAsLabels
			/// <summary>
			/// Flips ExtraColumn and mirrors it into a crosstab source's row heading settings
			/// before rereading the data.
			/// </summary>
			private void OnDatesAsLabels(object A_0, EventArgs A_1)
			{
				DataSourceSettings label1 = this.vx.vh.DataSourceSettings;
				if ((label1.Style & DataSourceStyles.ExtraColumn) != 0)
				{
					label1.Style &= ~DataSourceStyles.ExtraColumn;
				}
				else
				{
					label1.Style |= DataSourceStyles.ExtraColumn;
				}
				CrosstabDataProvider label2 = this.vx.vh.DataSource as CrosstabDataProvider;
				if (label2 != null)
				{
					if ((label1.Style & DataSourceStyles.ExtraColumn) != 0)
					{
						label2.RowHeadingSettings = RowHeadingSettings.ExcludeExtraFields;
					}
					else
					{
						label2.RowHeadingSettings = RowHeadingSettings.None;
					}
				}
				this.vx.Refresh(-1, DataFlags.Read);
				this.vy.Rebuild();
				this.wk.Checked = ((label1.Style & DataSourceStyles.ExtraColumn) != 0);
			}
			#endregion
			#region Method TryLoadMap
			/// <summary>
			/// Turns a validation failure into an error message and a false result.
			/// </summary>
			private bool TryLoadMap(string A_0)
			{
				try
				{
					this.ValidateMap(A_0);
					return true;
				}
				catch (Exception label1)
				{
					AppSettings.a(this.vx.GlobalInfo.ChartHolder as ChartForm, null, label1, "Failed to load Map");
					return false;
				}
			}
			#endregion
			#region Method OnMap
			/// <summary>
			/// Starts the dialog at the current map file: a relative source is joined to the base
			/// path, and if that file is missing, a .svg file of the same name is tried. After the
			/// chosen file validates, a file under the maps folder is stored relative to that
			/// folder, so Maps\US\States.svg becomes US\States.svg, and the menus are rebuilt.
			/// </summary>
			private void OnMap(object A_0, EventArgs A_1)
			{
				Map label1 = this.vx.GetMap();
				string label2 = label1.MapSource;
				if (!Path.IsPathRooted(label2))
				{
					string label3 = label1.MapSourceBasePath;
					if (!string.IsNullOrEmpty(label3))
					{
						label2 = Path.Combine(label3, label2);
					}
				}
				if (!File.Exists(label2))
				{
					string label4 = Path.ChangeExtension(label2, ".svg");
					if (File.Exists(label4))
					{
						label2 = label4;
					}
				}
				OpenFileDialog label5 = new OpenFileDialog();
				label5.Filter = Resources.MapFilter;
				label5.FileName = label2;
				if (label5.ShowDialog() == DialogResult.OK)
				{
					if (this.TryLoadMap(label5.FileName))
					{
						if (label5.FileName.StartsWith(Settings.MapsPath, StringComparison.InvariantCultureIgnoreCase))
						{
							label1.MapSource = label5.FileName.Substring(Settings.MapsPath.Length + 1);
						}
						this.vy.Rebuild();
					}
				}
			}
			#endregion
			#region Method OnToggleDataGrid
			private void OnToggleDataGrid(object A_0, EventArgs A_1)
			{
				Chart label1 = this.vx.vh;
				label1.DataGrid.Visible = !label1.DataGrid.Visible;
				this.vy.Rebuild();
			}
			#endregion
			#region Method OnToggleToolBar
			private void OnToggleToolBar(object A_0, EventArgs A_1)
			{
				Chart label1 = this.vx.vh;
				label1.ToolBar.Visible = !label1.ToolBar.Visible;
				this.vy.Rebuild();
			}
			#endregion
			#region Method OnToggleMultipleColors
			private void OnToggleMultipleColors(object A_0, EventArgs A_1)
			{
				Chart label1 = this.vx.vh;
				label1.AllSeries.MultipleColors = !label1.AllSeries.MultipleColors;
				this.vy.Rebuild();
			}
			#endregion
			#region Method OnAdvanced
			private void OnAdvanced(object A_0, EventArgs A_1)
			{
				Chart label1 = this.vx.vh;
				label1.ShowPropertiesDialog(null, 0);
				this.vy.Rebuild();
			}
			#endregion
			#region Method OnStackedNo
			private void OnStackedNo(object A_0, EventArgs A_1)
			{
				this.vx.vh.AllSeries.Stacked = Stacked.No;
				this.vy.Rebuild();
			}
			#endregion
			#region Method OnStackedNormal
			private void OnStackedNormal(object A_0, EventArgs A_1)
			{
				this.vx.vh.AllSeries.Stacked = Stacked.Normal;
				this.vy.Rebuild();
			}
			#endregion
			#region Method OnStacked100
			private void OnStacked100(object A_0, EventArgs A_1)
			{
				this.vx.vh.AllSeries.Stacked = Stacked.Stacked100;
				this.vy.Rebuild();
			}
			#endregion
			#region Method GetAxis
			/// <summary>
			/// Tag 0 is the Y axis, 1 the X axis and 2 the secondary Y axis; any other tag gives
			/// null.
			/// </summary>
			private DravoTec.WinForms.Axis GetAxis(object A_0)
			{
				ToolStripMenuItem label1 = (ToolStripMenuItem)A_0;
				Chart label2 = this.vx.vh;
				switch ((int)label1.Tag)
				{
					case 0:
						return label2.AxisY;
					case 1:
						return label2.AxisX;
					case 2:
						return label2.AxisY2;
					default:
						return null;
				}
			}
			#endregion
			#region Method OnToggleGrid
			private void OnToggleGrid(object A_0, EventArgs A_1)
			{
				DravoTec.WinForms.Axis label1 = this.GetAxis(A_0);
				label1.Grids.Major.Visible = !label1.Grids.Major.Visible;
				this.vy.Rebuild();
			}
			#endregion
			#region Method OnAngledLabels
			/// <summary>
			/// Toggles between 0 and 45 degrees; any non-zero angle goes back to 0.
			/// </summary>
			private void OnAngledLabels(object A_0, EventArgs A_1)
			{
				DravoTec.WinForms.Axis label1 = this.GetAxis(A_0);
				label1.LabelAngle = (short)(label1.LabelAngle == 0 ? 45 : 0);
				this.vy.Rebuild();
			}
			#endregion
			#region Method OnVerticalLabels
			/// <summary>
			/// Toggles between 0 and 90 degrees; any non-zero angle goes back to 0.
			/// </summary>
			private void OnVerticalLabels(object A_0, EventArgs A_1)
			{
				DravoTec.WinForms.Axis label1 = this.GetAxis(A_0);
				label1.LabelAngle = (short)(label1.LabelAngle == 0 ? 90 : 0);
				this.vy.Rebuild();
			}
			#endregion
			#region Method OnInterlaced
			private void OnInterlaced(object A_0, EventArgs A_1)
			{
				DravoTec.WinForms.Axis label1 = this.GetAxis(A_0);
				label1.Grids.Interlaced = !label1.Grids.Interlaced;
				this.vy.Rebuild();
			}
			#endregion
			#region Method OnStaggered
			private void OnStaggered(object A_0, EventArgs A_1)
			{
				DravoTec.WinForms.Axis label1 = this.GetAxis(A_0);
				label1.Staggered = !label1.Staggered;
				this.vy.Rebuild();
			}
			#endregion
			#region Method OnLogarithmic
			/// <summary>
			/// Switches between a log base of 0 and a log base of 10.
			/// </summary>
			private void OnLogarithmic(object A_0, EventArgs A_1)
			{
				DravoTec.WinForms.Axis label1 = this.GetAxis(A_0);
				label1.LogBase = label1.LogBase == 0 ? 10 : 0;
				this.vy.Rebuild();
			}
			#endregion
			#region Method OnAxisOptions
			/// <summary>
			/// Opens the chart's property dialog on this axis, then rebuilds the menus.
			/// </summary>
			private void OnAxisOptions(object A_0, EventArgs A_1)
			{
				DravoTec.WinForms.Axis label1 = this.GetAxis(A_0);
				this.vx.vh.ShowPropertiesDialog(label1, 2);
				this.vy.Rebuild();
			}
			#endregion
		}
		#endregion
	}
	#endregion
}
#endregion
