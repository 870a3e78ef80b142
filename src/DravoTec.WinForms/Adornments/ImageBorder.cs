/*
 * Draws bitmap-skinned borders: a framed face, the strips beside docked panels, and an optional
 * inner frame, all cut from one skin image. A skin is either a built-in type, loaded once per type
 * from embedded resource folders into a shared static cache, or a `.resources` file owned by this
 * instance. Each instance builds its own renderer (`_painter`) from the skin source
 * (`_imagePainterFile`), and every draw and layout call goes through that pair. `SetColorType` or
 * the file constructor must run before any drawing. Drawing enters through `IAdornment.Draw`,
 * which turns smoothing off and, for cached types, holds that type's mutex for the whole draw.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.IO;
using System.Threading;

using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms.Adornments
{
	[TypeConverter(typeof(ImageBorderTypeConverter))]
	public sealed class ImageBorder : MarshalByRefObject, IAdornment, IPersistable, IBorderAdornment
	{
		/// <summary>
		/// Bitmap name handed to `StockBorderAdornment` when a skin is loaded from a `.resources`
		/// file.
		/// </summary>
		internal const string BorderBitmap = "border01.bmp";
		internal const string MaskBitmap = "mask01.bmp";
		internal const string MaskExtBitmap = "maskExt01.bmp";

		/// <summary>
		/// Per-instance renderer built from `_imagePainterFile`; it holds the base and display
		/// colors, the tint and the frame ambient, and it measures and draws every piece.
		/// </summary>
		BorderPainterBase _painter;

		/// <summary>
		/// Skin source. For built-in types it can be the cached object shared by every instance of
		/// the same type, so it must not be disposed through one instance.
		/// </summary>
		AdornmentPainter _imagePainterFile;
		/// <summary>
		/// True when the skin came from `SetColorType` and may be shared; false for a `.resources`
		/// skin, which this instance owns and disposes.
		/// </summary>
		bool _useInternalPainterDib;

		ImageBorderType _type;
		IAdornmentHost _host;
		/// <summary>
		/// Slot in `_imagePainterInfo` for the current type; -1 for file skins, which makes
		/// `IAdornment.Draw` skip the per-type mutex.
		/// </summary>
		int _imagePainterInfoIndex;

		/// <summary>
		/// One slot per `ImageBorderType`, indexed by `(int)type`, so lookups rely on the enum
		/// values running from 0 to Length-1.
		/// </summary>
		static BorderContext[] _imagePainterInfo;
		/// <summary>
		/// Set to true in the static constructor; while true, loaded built-in skins are cached in
		/// `_imagePainterInfo` and draws lock the slot's mutex.
		/// </summary>
		static bool _brokenInternalPainterDib;

		static ImageBorder()
		{
			_brokenInternalPainterDib = true;

			int typeLength = Enum.GetValues(typeof(ImageBorderType)).Length;
			_imagePainterInfo = new BorderContext[typeLength];

			// Each slot first names its own type as the resource folder to load from.
			for (int i = 0; i < typeLength; ++i)
				_imagePainterInfo[i].BorderType = (ImageBorderType)i;

			// These slots are redirected so their types read resources from the Arch, Solid or
			// Rounded folder, while `SetColorType` still asks for a bitmap named after the type
			// itself.
			_imagePainterInfo[3].BorderType = ImageBorderType.Arch;
			_imagePainterInfo[4].BorderType = ImageBorderType.Arch;
			_imagePainterInfo[5].BorderType = ImageBorderType.Arch;

			_imagePainterInfo[7].BorderType = ImageBorderType.Solid;
			_imagePainterInfo[8].BorderType = ImageBorderType.Solid;
			_imagePainterInfo[9].BorderType = ImageBorderType.Solid;
			_imagePainterInfo[10].BorderType = ImageBorderType.Solid;
			_imagePainterInfo[11].BorderType = ImageBorderType.Solid;
			_imagePainterInfo[12].BorderType = ImageBorderType.Solid;
			_imagePainterInfo[13].BorderType = ImageBorderType.Solid;

			_imagePainterInfo[17].BorderType = ImageBorderType.Rounded;
			_imagePainterInfo[18].BorderType = ImageBorderType.Rounded;
			_imagePainterInfo[19].BorderType = ImageBorderType.Rounded;
		}

		/// <summary>
		/// Same type as the default used when deserializing, so a default instance and a restored
		/// default match.
		/// </summary>
		public ImageBorder() : this(ImageBorderType.RoundedShadow)
		{
		}

		public override string ToString()
		{
			return "Image Skin";
		}

		/// <summary>
		/// One method both writes and reads: `info.Serialize` returns the stored or current value,
		/// with RoundedShadow as the default. On read, `SetColorType(_type, true)` rebuilds the
		/// renderer for the restored type. It keeps the color just read into `_painter.BaseColor`,
		/// because `SetColorType` captures `BaseColor` before it rebuilds.
		/// </summary>
		void IPersistable.Serialize(bool serializeOut, IPersistBase info)
		{
			_type = (ImageBorderType)info.Serialize("Type", _type, ImageBorderType.RoundedShadow);
			info.Serialize("Color", ref _painter.BaseColor);

			if (!serializeOut)
				SetColorType(_type, true);
		}

		public ImageBorder(ImageBorderType type) : this(type, Color.Empty)
		{
		}

		/// <summary>
		/// Passes false because no renderer exists yet to dispose. An empty color leaves the skin's
		/// own display color in place.
		/// </summary>
		public ImageBorder(ImageBorderType type, Color color)
		{
			SetColorType(type, false);

			if (color != Color.Empty)
				_painter.DisplayColor = color;
		}

		/// <summary>
		/// Only a `.resources` extension is accepted, compared in lowercase, so "Skin.RESOURCES"
		/// also matches; any other path ends in the exception below. The description file is named
		/// after the skin, e.g. "blue.resources" reads "blue.txt".
		/// </summary>
		public ImageBorder(string fileName)
		{
			// -1 keeps this instance out of the static cache and the per-type mutex.
			_imagePainterInfoIndex = -1;

			AdornmentPainter imagePainterFile = null;
			if (Path.GetExtension(fileName).ToLower(CultureInfo.CurrentCulture) == ".resources")
			{
				ResourceFolder source = new ResourceFolder(null, fileName);
				imagePainterFile = new StockBorderAdornment(source, null, source, BorderBitmap, Path.GetFileNameWithoutExtension(fileName) + ".txt", null);
				// The resource folder is released as soon as the adornment has been constructed
				// from it.
				source.Dispose();
			}

			if (imagePainterFile != null)
			{
				// Marks the file as owned here, so `Dispose` disposes it.
				_useInternalPainterDib = false;
				_painter = imagePainterFile.BuildRenderer();
				_imagePainterFile = imagePainterFile;

				return;
			}
			throw new Exception();
		}

		/// <summary>
		/// Clears the renderer's tint. Only an owned file skin is disposed, because a cached
		/// built-in skin may still be drawing for other instances.
		/// </summary>
		void IDisposable.Dispose()
		{
			_painter.ResetTint();

			if (!_useInternalPainterDib)
				_imagePainterFile.Dispose();
		}

		/// <summary>
		/// Switches to a built-in skin type. `state` true disposes the current renderer first,
		/// which is needed for every call after construction. A cached source for the type is
		/// reused; otherwise one is built from the resource folder and, while caching is on, stored
		/// in the slot.
		/// </summary>
		void SetColorType(ImageBorderType type, bool state)
		{
			int newTypeIndex = (int)type;

			Color color = Color.Empty;
			IFrameAmbient ambient = null;
			// Captured before disposal and rebuild so that a type change keeps the user's base
			// color and the host's ambient.
			if (_painter != null)
			{
				color = _painter.BaseColor;
				ambient = _painter.FrameAmbient;
			}

			if (state)
				((IDisposable)this).Dispose();

			_type = type;
			_imagePainterInfoIndex = newTypeIndex;

			// `info` is a copy of the slot struct. The cache is written back by calling `Attach`
			// on the array element itself, so the stored owner persists.
			BorderContext info = _imagePainterInfo[newTypeIndex];
			AdornmentPainter file;
			if (info.Owner == null)
			{
				// Folder and bitmap may differ: a slot redirected to Solid reads the Solid folder
				// but asks for a bitmap named after its own type.
				string bitmapName = type.ToString();
				IImageResolver source = new ResourceFolder("Res.", info.BorderType.ToString());
				IImageResolver resources = source;

				string tokens;
				// An optional `border.txt` in the folder supplies tokens that wrap the resolver
				// before the skin is built.
				AdornmentPainter.ReadFlags(resources, "border.txt", out tokens);
				if (!string.IsNullOrEmpty(tokens))
					resources = AdornmentHelper.ParseTokens(resources, tokens);

				file = new StockBorderAdornment(resources, null, source, bitmapName, null, null);

				if (_brokenInternalPainterDib)
					_imagePainterInfo[newTypeIndex].Attach(file);

				// Both resolvers are released once the skin is built; the wrapper is disposed
				// separately only when token parsing produced a distinct object.
				source.Dispose();
				if (resources != source)
					resources.Dispose();
			}
			else
				file = info.Owner;

			// Each instance gets its own renderer even when the source is shared, so colors and
			// tint stay per instance.
			_painter = file.BuildRenderer();
			_imagePainterFile = file;
			_useInternalPainterDib = true;

			// An empty captured color is not copied, so a fresh type keeps its skin default.
			if (!color.IsEmpty)
				_painter.BaseColor = color;

			_painter.FrameAmbient = ambient;
			UpdateElementInfo();
		}

		/// <summary>
		/// Draws one horizontal strip from three pieces: a left piece (`toppart`), a repeated
		/// middle (`middlepart`) and a right piece (`bottompart`). For example, with `pos.Width`
		/// 100, a left piece 8 wide and a right piece 10 wide, the middle starts at `pos.Left+8`
		/// with width 82, and the right piece fills `pos.Left+90` to `pos.Left+100`.
		/// </summary>
		void DrawExternalImage(ref PaintInfo pi, ref Rectangle pos, ref RenderState layout, RenderOption toppart, RenderOption middlepart, RenderOption bottompart, out int topadorn, out int bottomadorn)
		{
			Size szTopPart = _painter.MeasureSide(toppart);
			Size szMiddlePart = _painter.MeasureSide(middlepart);
			Size szBottomPart = _painter.MeasureSide(bottompart);

			bool bShadow = (toppart & RenderOption.ShowShadow) != 0;

			int nTotalWidth = szTopPart.Width;
			int nTotalHeight = szTopPart.Height;

			// `layout.X` carries the strip's y coordinate. `layout.Count` is the lowest y a shadow
			// piece may start at.
			int cy = layout.X;

			Rectangle rc = new Rectangle(pos.Left, cy, nTotalWidth, nTotalHeight);
			int startY = layout.Count;
			Bitmap bmpMask = null;
			IGraphicsEx originalIgx = null;

			Point loc = rc.Location;

			// In direct mode the strip is drawn into an off-screen bitmap that is `pos.Width` wide
			// and as tall as the tallest piece. Drawing starts at the origin and the bitmap is
			// copied to `loc` afterward.
			if ((pi.paintBar & PaintBar.DirectVisual) != 0)	// a direct bar...
			{
				nTotalHeight = Math.Max(Math.Max(szTopPart.Height, szMiddlePart.Height), szBottomPart.Height);
				bmpMask = new Bitmap(pos.Width, nTotalHeight);

				originalIgx = pi.gx;
				pi.gx = new GraphicsEx(Graphics.FromImage(bmpMask));

				rc.X = 0; rc.Y = 0;
				cy = nTotalHeight;
				startY = 0;
			}

			// Shadow pieces are bottom-aligned to `cy` but never start above `startY`, e.g. `cy`
			// 200, piece height 12, `startY` 195 gives y 195.
			if (bShadow)
				rc.Y = Math.Max(cy - szTopPart.Height, startY);

			_painter.DrawEdge(pi.gx, toppart, ref rc);
			rc.Offset(nTotalWidth, 0);
			rc.Width = pos.Width - nTotalWidth - szBottomPart.Width;
			rc.Height = szMiddlePart.Height;

			if (bShadow)
				rc.Y = Math.Max(cy - szMiddlePart.Height, startY);

			// fill the middle

			int nOffset = bShadow ? _imagePainterFile.ContentRect.Height : _imagePainterFile.ContentRect.Top;
			// The repeat offset computed above comes from the content rectangle's height for
			// shadow strips and its top otherwise.
			_painter.DrawEdgeRepeated(pi.gx, middlepart, ref rc, nOffset, true);

			rc.X = rc.Right;
			rc.Size = szBottomPart;

			if (bShadow)
				rc.Y = Math.Max(cy - szBottomPart.Height, startY);

			_painter.DrawEdge(pi.gx, bottompart, ref rc);

			// `topadorn` is the left piece's height, or the tallest piece's height in direct mode;
			// `bottomadorn` is the right piece's height.
			topadorn = nTotalHeight;
			bottomadorn = szBottomPart.Height;

			// Set only by `DrawInside` when it fills the background; the corner widths then raise
			// `layout.Depth` and `layout.Thickness`.
			if ((layout.Gradient & ColorSide.End) != 0)
			{
				layout.Depth = Math.Max(layout.Depth, nTotalWidth);
				layout.Thickness = Math.Max(layout.Thickness, szBottomPart.Width);
			}

			if (originalIgx != null)
			{
				// A direct-mode shadow strip was bottom-aligned inside its bitmap, so the bitmap
				// is placed `nTotalHeight` above `loc`.
				if (bShadow)
					loc.Y -= nTotalHeight;

				originalIgx.DrawImage(bmpMask, loc.X, loc.Y);
				// Restores the caller's graphics before the temporary bitmap is released.
				pi.gx.Dispose();
				pi.gx = originalIgx;

				bmpMask.Dispose();
			}
		}

		/// <summary>
		/// Draws one vertical side strip by repeating `part` over `pos.Height`, with its width
		/// fixed to the piece width. With `ShowFrame` set, `pos.X` is treated as the right edge and
		/// the strip ends there. The piece height is returned even when `pos.Height` is not
		/// positive and nothing is drawn.
		/// </summary>
		int DrawInternalImage(ref PaintInfo pi, ref Rectangle pos, int startHeight, RenderOption part, ref RenderState layout)
		{
			// draw the internal rect

			Size szPart = _painter.MeasureSide(part);

			if (pos.Height > 0)
			{
				int nOffset = (part == RenderOption.Angled) ? _imagePainterFile.ContentRect.Left : _imagePainterFile.ContentRect.Width;

				if ((part & RenderOption.ShowFrame) != 0)
					pos.X -= szPart.Width;

				pos.Width = szPart.Width;

				Bitmap bmpSource = null;
				IGraphicsEx originalIgx = null;
				Point loc = pos.Location;

				if ((pi.paintBar & PaintBar.DirectVisual) != 0)
				{
					bmpSource = new Bitmap(szPart.Width, pos.Height);
					originalIgx = pi.gx;
					pi.gx = new GraphicsEx(Graphics.FromImage(bmpSource));

					pos.X = 0; pos.Y = 0;
				}

				_painter.DrawEdgeRepeated(pi.gx, part, ref pos, nOffset, false);

				if (originalIgx != null)
				{
					originalIgx.DrawImage(bmpSource, loc.X, loc.Y);
					pi.gx.Dispose();
					pi.gx = originalIgx;
					bmpSource.Dispose();
				}
			}

			return szPart.Height;
		}

		/// <summary>
		/// The getter reports this assembly's name and the setter discards its value;
		/// `ShouldSerializeAssemblyName` keeps the property out of serialized output.
		/// </summary>
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		public string AssemblyName
		{
			get {return GetType().Assembly.GetName().Name;}
			set {}
		}

		/// <summary>Gets or sets the border color.</summary>
		[EldevexDescription("ImageBorder.Color"), NotifyParentProperty(true)]
		public Color Color
		{
			// Reads and writes `DisplayColor`. A change notifies the host with both flags false,
			// whereas a type change passes both true.
			get {return _painter.DisplayColor;}
			set
			{
				_painter.DisplayColor = value;

				if(_host != null)
					_host.OnAdornmentDirty( false, false );
			}
		}

		/// <summary>Gets or sets the border type.</summary>
		[EldevexDescription("ImageBorder.Type"), NotifyParentProperty(true), DefaultValue(ImageBorderType.RoundedShadow), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ImageBorderType Type
		{
			get {return _type;}
			set
			{
				// An equal type returns early, so no reload and no dirty notification happen.
				if (_type == value)
					return;

				SetColorType(value, true);

				if (_host != null)
					_host.OnAdornmentDirty( true, true );
			}
		}

		#region IBorderAdornment members
		[EditorBrowsable (EditorBrowsableState.Never)]
		public IBorderPainter GetPainter (Color colorExternal)
		{
			_painter.UpdateTint (_imagePainterFile, colorExternal);
			return _painter;
		}
		#endregion

		#region Persistence
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeColor()
		{
			return !_painter.BaseColor.IsEmpty;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeAssemblyName()
		{
			return false;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void ResetColor()
		{
			Color = Color.Empty;
		}
		#endregion

		#region Draw
		/// <summary>
		/// `bNoBack` keeps the background from being filled, so only the skin and its outer margins
		/// are drawn onto `g`.
		/// </summary>
		public void Draw(Graphics g, Rectangle r, Color clrExternal)
		{
			GraphicsEx igx = new GraphicsEx(g);
			AdornmentInfo ai = new AdornmentInfo();
			ai.bNoBack = true; ai.clrExternal = clrExternal;

			PaintInfo pi = new PaintInfo();
			pi.adornment = this; pi.gx = igx; pi.adornmentInfo = ai;

			((IAdornment)this).Draw(AdornmentItem.Faced, igx, ref r, ref ai, ref pi);

			// Detaches the caller's `Graphics` from the wrapper once drawing is done.
			igx.Graphics = null;
		}
        #endregion

		/// <summary>
		/// Built-in skins of one type share their cached source, so draws of that type are
		/// serialized on the slot's mutex, which is released in `finally` even if drawing throws.
		/// Smoothing is turned off for the draw and reset to the caller's value afterward.
		/// </summary>
		AdornmentFlags IAdornment.Draw(AdornmentItem id, IGraphicsEx igx, ref Rectangle rcParam, ref AdornmentInfo adornmentInfo, ref PaintInfo pi)
		{
			// it is not allowed to have smoothing

			SmoothFlags smFlags = igx.Smooth;
			igx.Smooth = 0;

			// a simple mutex:

			Mutex bitmapMutex = null;
			// File skins (index -1) and slots with no lock take no mutex.
			if (_brokenInternalPainterDib && _imagePainterInfoIndex != -1)
			{
				bitmapMutex = _imagePainterInfo[_imagePainterInfoIndex].Lock;

				if (bitmapMutex != null)
					bitmapMutex.WaitOne();
			}
			
			try
			{
				switch(id)
				{
					case AdornmentItem.Faced:
						DrawOutside (ref adornmentInfo, ref pi, ref rcParam, true);
						break;
					case AdornmentItem.Outside:
						DrawOutside (ref pi, ref rcParam, (DockArea)adornmentInfo.nParam, ref adornmentInfo);
						break;
					case AdornmentItem.Inside:
						// The inner frame is drawn only when the skin declares an internal
						// rectangle.
						if ((_imagePainterFile.Flags & PainterFlags.InternalRect) != 0)
						{
							DrawInside (ref pi, ref rcParam, ref adornmentInfo);
						}
						break;
				}
			}
			finally
			{
				if (bitmapMutex != null)
					bitmapMutex.ReleaseMutex();
			}
			igx.Smooth = smFlags;
			return AdornmentFlags.Order;
		}

		/// <summary>
		/// Layout counterpart of `IAdornment.Draw`. For `Faced`, host elements are refreshed first.
		/// Without `MaskExternal`, `rc2` receives `rc` inset by `BoundsRect`, and `rc` is turned
		/// into the client area only when `nParam` is 0. With `MaskExternal`, that adjustment
		/// happens only when `nParam` is nonzero.
		/// </summary>
		void IAdornment.RecalcLayout(AdornmentItem id, ref Rectangle rc, ref Rectangle rc2, int nParam)
		{
			switch (id)
			{
				case AdornmentItem.Faced:
					if (_host != null && _imagePainterFile.Items != null)
					{
						foreach (AdornmentElementRenderer element in _imagePainterFile.Items)
							element.DrawElement(_host);
					}

					if ((_imagePainterFile.Flags & PainterFlags.MaskExternal) == 0)
					{
						rc2 = _painter.Inset(ref rc, ref _imagePainterFile.BoundsRect);
						if (nParam == 0)
							_painter.TryGetClientRect(ref rc, true, _imagePainterFile);
					}
					else if (nParam != 0)
						_painter.TryGetClientRect(ref rc, true, _imagePainterFile);
					break;
				case AdornmentItem.Outside:
					RecalcOutsideLayout(ref rc, ref rc2, (DockArea)nParam);
					break;
				case AdornmentItem.Inside:
					if ((_imagePainterFile.Flags & PainterFlags.InternalRect) != 0)
						RecalcInsideLayout(ref rc);
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// For left or right docking the offsets come from the shadow rectangle's vertical extents,
		/// otherwise from its horizontal ones.
		/// </summary>
		void IAdornment.GetInternalOffset(IAdornment ia, DockArea da, out int top, out int bottom) 
		{
			if (ChartUtils.IsVertical(da))
			{
				top = _imagePainterFile.ShadowRect.Top;
				bottom = _imagePainterFile.ShadowRect.Height;
			}
			else
			{
				top = _imagePainterFile.ShadowRect.Left;
				bottom = _imagePainterFile.ShadowRect.Width;
			}
		}

		AdornmentFlags IAdornment.Flags
		{
			get
			{
				// `FacedHidden` is always reported; the other flags follow the skin's painter
				// flags.
				AdornmentFlags af = AdornmentFlags.FacedHidden;

				if ((_imagePainterFile.Flags & PainterFlags.AdvancedDib) != 0)
					af |= AdornmentFlags.FacedSmart;

				if ((_imagePainterFile.Flags & PainterFlags.MaskExternal) == 0)
					af |= AdornmentFlags.Outside;

				if ((_imagePainterFile.Flags & PainterFlags.InternalLine) != 0)
					af |= AdornmentFlags.Inside;

				return af;
			}
		}

		IAdornmentHost IAdornment.Host
		{
			get
			{
				return this._host;
			}
			// The value is dereferenced, so it must not be null. The host's ambient feeds the
			// renderer's colors, and element info is then reported to the new host.
			set
			{
				this._host = value;
				_painter.FrameAmbient = value.FrameAmbient;
				UpdateElementInfo();
			}
		}

		/// <summary>
		/// Reports the skin's face color element to the host only when every `MyElementColor` bit
		/// is set, and 0 otherwise. Without a host nothing is reported, which is why the host
		/// setter calls this again.
		/// </summary>
		void UpdateElementInfo()
		{
			if (this._host == null)
				return;

			ElementColor vect = 0;
			if ((_imagePainterFile.Flags & PainterFlags.MyElementColor) == PainterFlags.MyElementColor)
				vect = _imagePainterFile.ColorElement;

			this._host.SetElementInfo(AdornmentElement.ElementColorFace, vect);
		}

		#region Draw Helpers
		/// <summary>
		/// Draws a full frame from one `RenderState`: the top strip uses `Style`, `Width` and
		/// `Height`, the left and right sides use `Offset` and `Anchor`, and the bottom strip uses
		/// `Padding`, `Margin` and `Spacing`. For example, with a fitted height 100, a top-left
		/// piece 10 tall and a bottom-left piece 12 tall, the left side starts at `pos.Top+10` and
		/// is 78 tall.
		/// </summary>
		void DrawPieces(ref PaintInfo pi, ref Rectangle pos, ref RenderState layout)
		{
			Rectangle rc = new Rectangle(0, 0, 0, 0);
			int topadorn, bottomadorn;

			_painter.FitToContent(ref pos, _imagePainterFile);

			DrawExternalImage(ref pi, ref pos, ref layout, layout.Style, layout.Width, layout.Height, out topadorn, out bottomadorn);
			// The taller top corner sets `layout.Count`, the lowest start for the bottom strip's
			// shadow pieces.
			layout.Count = Math.Max(topadorn, bottomadorn);

			rc.X = pos.Left;
			rc.Y = pos.Top + topadorn;
			rc.Height = pos.Height - (topadorn + _painter.MeasureSide(layout.Padding).Height);
			int nLeft = DrawInternalImage(ref pi, ref rc, topadorn, layout.Offset, ref layout);

			rc.X = pos.Right;
			rc.Y = pos.Top + bottomadorn;
			rc.Height = pos.Height - (bottomadorn + _painter.MeasureSide(layout.Spacing).Height);
			DrawInternalImage(ref pi, ref rc, topadorn, layout.Anchor, ref layout);

			topadorn += nLeft;
			// `layout.Y` records the top corner plus left side height; `layout.X` becomes the
			// bottom edge that the bottom strip is aligned to.
			layout.Y = topadorn;
			layout.X = pos.Bottom;

			DrawExternalImage(ref pi, ref pos, ref layout, layout.Padding, layout.Margin, layout.Spacing, out topadorn, out bottomadorn);
			layout.Index = Math.Max(topadorn, bottomadorn);
		}

		/// <summary>
		/// Faced frame. The steps run in order: gradient cells, tint, fitting `pos` to the skin,
		/// external margins and corners, the background, the frame pieces, host elements, then
		/// shrinking `pos` to the client area. `demandDrawing` is false when called for a masked
		/// panel, which skips host elements.
		/// </summary>
		void DrawOutside(ref AdornmentInfo ai, ref PaintInfo pi, ref Rectangle pos, bool demandDrawing)
		{
			Rectangle rOuter = pos;
			IGraphicsEx gx = pi.gx;

			if ((_imagePainterFile.Flags & PainterFlags.GradientList) != 0)
			{
				Rectangle[] rs = _painter.LayoutCells(_imagePainterFile.Edges, pos);
				if (rs != null)
				{
					Color colorStart;
					// The gradient starts at the base color, or at the ambient's element color
					// when no base color is set.
					if (_painter.BaseColor.IsEmpty)
						colorStart = _painter.FrameAmbient.GetElementColor(_imagePainterFile.ColorElement);
					else
						colorStart = _painter.BaseColor;

					Color colorEnd = _painter.FrameAmbient.GetElementColor(_imagePainterFile.GradientElement);
					Brush gradient = new LinearGradientBrush(rOuter, colorStart, colorEnd, _imagePainterFile.GradientMode);
					pi.gx.FillRectangles(gradient, rs);
					gradient.Dispose();
				}
			}

			_painter.UpdateTint(_imagePainterFile, ai.clrExternal);
			_painter.FitToContent(ref pos, _imagePainterFile);

			// How much `FitToContent` shrank the area. The bottom and right margins are widened by
			// it, e.g. `rOuter` 200 wide, `pos` 190 and a right margin of 4 fills 14 pixels at
			// `Right-14`.
			int dx = rOuter.Width - pos.Width;
			int dy = rOuter.Height - pos.Height;

			// A transparent external color skips the margin fill and the external corners.
			if (ai.clrExternal != Color.Transparent)
			{
				Brush pBorder = new SolidBrush(ai.clrExternal);
				Rectangle rMargin = _imagePainterFile.OuterRect;

				if (rMargin.Top != 0)
					gx.FillRectangle(pBorder, new Rectangle(rOuter.Left, rOuter.Top, rOuter.Width, rMargin.Top));

				if (rMargin.Left != 0)
					gx.FillRectangle(pBorder, new Rectangle(rOuter.Left, rOuter.Top, rMargin.Left, rOuter.Height));

				if (rMargin.Height != 0)
					gx.FillRectangle(pBorder, new Rectangle(rOuter.Left, rOuter.Bottom - rMargin.Height - dy, rOuter.Width, rMargin.Height + dy));

				if (rMargin.Width != 0)
					gx.FillRectangle(pBorder, new Rectangle(rOuter.Right - rMargin.Width - dx, rOuter.Top, rMargin.Width + dx, rOuter.Height));

				pBorder.Dispose();

				if ((_imagePainterFile.Flags & PainterFlags.ExternalCorners) != 0)
					_painter.Paint(ref pi, ref rOuter);
			}

			// The area inside the skin's bounds is kept in `ai.rBack` so the docked-panel pass can
			// extend and consume it.
			Rectangle rBack = _painter.Inset(ref pos, ref _imagePainterFile.BoundsRect);

			if (!ai.bNoBack)
			{
				// With one background adornment the area is filled once. Otherwise the first call,
				// with `ai.adornmentBack`, runs unless the color is fully opaque, and the second,
				// with `pi.adornmentBack`, runs unless the color is fully transparent.
				if (ai.adornmentBack == pi.adornmentBack)
					AdornmentHelper.DrawAdornmentOrFill(ref pi, ref rBack, pi.adornmentBack, ai.clrBack);
				else
				{
					if (ai.clrBack.A != 255)
						AdornmentHelper.DrawAdornmentOrFill(ref pi, ref rBack, ai.adornmentBack, ai.clrBack);

					if (ai.clrBack.A != 0)
						AdornmentHelper.DrawAdornmentOrFill(ref pi, ref rBack, pi.adornmentBack, ai.clrBack);
				}
			}

			ai.rBack = rBack;

			// The frame starts at the fitted top, and each field picks the skin piece for one part
			// of the frame.
			RenderState layout = new RenderState();
			layout.X = pos.Top;
			layout.FillColor = ai.clrBack;
			layout.BorderColor = ai.clrExternal;
			layout.Style = RenderOption.Alpha;
			layout.Width = RenderOption.Antialias;
			layout.Height = RenderOption.Arrow;
			layout.Padding = RenderOption.Axis;
			layout.Margin = RenderOption.Align;
			layout.Spacing = RenderOption.Ascend;
			layout.Offset = RenderOption.Angled;
			layout.Anchor = RenderOption.Anchored;

			DrawPieces(ref pi, ref pos, ref layout);

			if (demandDrawing && ai.host != null && _imagePainterFile.Items != null)
			{
				foreach (AdornmentElementRenderer element in _imagePainterFile.Items)
					element.DrawElementInBounds(ai.host, pi.gx, ref pos);
			}

			// Leaves `pos` at the client area for the caller.
			_painter.TryGetClientRect(ref pos, false, _imagePainterFile);
		}

		/// <summary>
		/// Border for a docked panel. With `MaskExternal`, a strip `Thickness` wide (left/right) or
		/// `Spacing` tall (top/bottom) is cut from the side of `pos` away from the dock edge and
		/// filled with the external color, e.g. a Left panel loses its right strip. The rest is
		/// then drawn as a faced frame without host elements.
		/// </summary>
		void DrawOutside(ref PaintInfo pi, ref Rectangle pos, DockArea panelPosition, ref AdornmentInfo ai)
		{
			if ((_imagePainterFile.Flags & PainterFlags.MaskExternal) != 0)
			{
				int size, start;
				Rectangle rExternal;

				if (ChartUtils.IsVertical(panelPosition))
				{
					size = _imagePainterFile.Thickness;
					pos.Width -= size;

					if (panelPosition != DockArea.Right)
						start = pos.Right;
					else
					{
						start = pos.X;
						pos.X += size;
					}

					rExternal = new Rectangle(start, pos.Y, size, pos.Height);
				}
				else
				{
					size = _imagePainterFile.Spacing;
					pos.Height -= size;

					if (panelPosition != DockArea.Bottom)
						start = pos.Bottom;
					else
					{
						start = pos.Y;
						pos.Y += size;
					}

					rExternal = new Rectangle(pos.X, start, pos.Width, size);
				}

				AdornmentHelper.DrawAdornmentOrFill(ref pi, ref rExternal, null, ai.clrExternal);
				DrawOutside(ref ai, ref pi, ref pos, false);
				return;
			}

			// Extends the background from `ai.rBack` across the panel and removes that extent from
			// `ai.rBack` for later panels. For example, for Left with `InternalLine`, `rBack.Left`
			// 5 and `pos` from 5 to 45, `rc.Width` is 40 and `rBack` moves 40 right and loses 40
			// in width.
			Rectangle rc = ai.rBack;
			int nExtent;

			if (ChartUtils.IsVertical(panelPosition))
			{
				if (panelPosition == DockArea.Left)
				{
					if ((_imagePainterFile.Flags & PainterFlags.InternalLine) != 0)
					{
						rc.Width = pos.Left - rc.Left + pos.Width;
						nExtent = rc.Width;
					}
					else
					{
						rc.Width = rc.Left - pos.Left + pos.Width;
						rc.Width += _imagePainterFile.PaddingRect.Left;
						nExtent = rc.Width + _imagePainterFile.ClientRect.Left;
					}

					ai.rBack.X += nExtent;
				}
				else
				{
					rc.Width = rc.Right - pos.Right + pos.Width - _imagePainterFile.PaddingRect.Width;
					rc.X = ai.rBack.Right - rc.Width;
					nExtent = rc.Width + _imagePainterFile.ClientRect.Width;
				}

				ai.rBack.Width -= nExtent;
			}
			else
			{
				if (panelPosition == DockArea.Top)
				{
					if ((_imagePainterFile.Flags & PainterFlags.InternalLine) != 0)
					{
						rc.Height = pos.Top - rc.Top + pos.Height;
						nExtent = rc.Height;
					}
					else
					{
						rc.Height = rc.Top - pos.Top + pos.Height;
						rc.Height += _imagePainterFile.PaddingRect.Top;
						nExtent = rc.Height + _imagePainterFile.ClientRect.Top;
					}

					ai.rBack.Y += nExtent;
				}
				else
				{
					rc.Height = rc.Bottom - pos.Bottom + pos.Height - _imagePainterFile.PaddingRect.Height;
					rc.Y = ai.rBack.Bottom - rc.Height;
					nExtent = rc.Height + _imagePainterFile.ClientRect.Height;
				}

				ai.rBack.Height -= nExtent;
			}

			if (!ai.bNoBack)
				AdornmentHelper.DrawAdornmentOrFill(ref pi, ref rc, pi.adornmentBack, ai.clrBack);

			rc = pos;

			// Draws the separator beside the panel: a cap, a repeated middle and a cap, stretched
			// beyond `pos` by the shadow rectangle's top and height. For example, `pos.Height`
			// 100, shadow extents 3 and 4 and caps 8 tall each give a middle 91 tall.
			if (ChartUtils.IsVertical(panelPosition))
			{
				if (!ai.bNoAdornment)
				{
					Size szTop = _painter.MeasureSide(RenderOption.Attach);
					Size szBottom = _painter.MeasureSide(RenderOption.Available);

					if (panelPosition != DockArea.Left)
						rc.X += _imagePainterFile.ShadowRect.Left;
					else
						rc.X = rc.Right - _imagePainterFile.Thickness;

					rc.Y -= _imagePainterFile.ShadowRect.Top;
					rc.Size = szTop;
					_painter.DrawEdge(pi.gx, RenderOption.Attach, ref rc);

					rc.Y += szTop.Height;
					rc.Height = pos.Height + _imagePainterFile.ShadowRect.Top + _imagePainterFile.ShadowRect.Height - (szTop.Height + szBottom.Height);
					rc.Width = _painter.MeasureSide(RenderOption.Auto).Width;
					_painter.DrawEdgeRepeated(pi.gx, RenderOption.Auto, ref rc, _imagePainterFile.ContentRect.Left, false);

					rc.Y = pos.Bottom - szBottom.Height + _imagePainterFile.ShadowRect.Height;
					rc.Size = szBottom;
					_painter.DrawEdge(pi.gx, RenderOption.Available, ref rc);
				}

				// Removes the shadow width from the panel; Right panels also move right so the
				// shadow stays outside `pos`.
				int nShadow = _imagePainterFile.ShadowRect.Width;
				if (panelPosition == DockArea.Right)
					pos.X += nShadow;

				pos.Width -= nShadow;
			}
			else
			{
				// Horizontal counterpart: caps and middle run left to right and are stretched
				// beyond `pos` by the text rectangle's left and width.
				if (!ai.bNoAdornment)
				{
					Size szLeft = _painter.MeasureSide(RenderOption.Bevel);
					Size szRight = _painter.MeasureSide(RenderOption.Blur);

					if (panelPosition != DockArea.Top)
						rc.Y += _imagePainterFile.TextRect.Top;
					else
						rc.Y = rc.Bottom - _imagePainterFile.Spacing;

					rc.X -= _imagePainterFile.TextRect.Left;
					rc.Size = szLeft;
					_painter.DrawEdge(pi.gx, RenderOption.Bevel, ref rc);

					rc.X += szLeft.Width;
					rc.Width = pos.Width + _imagePainterFile.TextRect.Left + _imagePainterFile.TextRect.Width - (szLeft.Width + szRight.Width);
					rc.Height = _painter.MeasureSide(RenderOption.Blend).Height;
					_painter.DrawEdgeRepeated(pi.gx, RenderOption.Blend, ref rc, _imagePainterFile.ContentRect.Left, true);

					rc.X = pos.Right - szRight.Width + _imagePainterFile.TextRect.Width;
					rc.Size = szRight;
					_painter.DrawEdge(pi.gx, RenderOption.Blur, ref rc);
				}

				// Removes the text rectangle height from the panel; Bottom panels also move down.
				int nText = _imagePainterFile.TextRect.Height;
				if (panelPosition == DockArea.Bottom)
					pos.Y += nText;

				pos.Height -= nText;
			}
		}

		/// <summary>
		/// Inner frame. A nested adornment on the renderer takes over, with the display color
		/// passed as the external color and the caller's value restored after. Otherwise
		/// `InternalRectExtra` selects dedicated pieces; without it the sides reuse the separator
		/// pieces.
		/// </summary>
		void DrawInside(ref PaintInfo pi, ref Rectangle pos, ref AdornmentInfo ai)
		{
			IAdornment adornment = _painter.Adornment;
			if (adornment != null)
			{
				Color oldExtColor = ai.clrExternal;
				ai.clrExternal = _painter.DisplayColor;
				adornment.Draw(AdornmentItem.Faced, pi.gx, ref pos, ref ai, ref pi);
				ai.clrExternal = oldExtColor;
				return;
			}

			_painter.FitToContent(ref pos, _imagePainterFile);

			RenderOption topMiddle, bottomMiddle, leftMiddle, rightMiddle;
			if ((_imagePainterFile.Flags & PainterFlags.InternalRectExtra) != 0)
			{
				topMiddle = RenderOption.Bitmap;
				leftMiddle = RenderOption.Button;
				rightMiddle = RenderOption.Bubble;
				bottomMiddle = RenderOption.Bump;
			}
			else
			{
				topMiddle = RenderOption.Blend;
				leftMiddle = RenderOption.Auto;
				rightMiddle = RenderOption.Auto;
				bottomMiddle = RenderOption.Blend;
			}

			RenderState layout = new RenderState();
			layout.Gradient = ColorSide.Start;

			// The background is filled only when it differs from the border color and is not
			// transparent; `ColorSide.End` then lets `DrawExternalImage` record the corner widths.
			bool bFill = ai.clrBack != ai.clrExternal && ai.clrBack != Color.Transparent;
			if (bFill)
				layout.Gradient |= ColorSide.End;

			layout.X = pos.Top;
			layout.FillColor = ai.clrBack;
			layout.BorderColor = ai.clrExternal;
			layout.Style = RenderOption.Bounds;
			layout.Width = topMiddle;
			layout.Height = RenderOption.BorderStyle;
			layout.Padding = RenderOption.Brush;
			layout.Margin = bottomMiddle;
			layout.Spacing = RenderOption.Buffer;
			layout.Offset = leftMiddle;
			layout.Anchor = rightMiddle;

			if (bFill)
			{
				Rectangle[] rs = _painter.LayoutCells(_imagePainterFile.Segments, pos);
				if (rs != null)
				{
					SolidBrush brush = new SolidBrush(ai.clrBack);
					pi.gx.FillRectangles(brush, rs);
					brush.Dispose();
				}
			}

			DrawPieces(ref pi, ref pos, ref layout);
			// Leaves `pos` at the inner area, the same result as `RecalcInsideLayout`.
			RecalcInsideLayout(ref pos);
		}
		#endregion

		#region Layout Helpers
        /// <summary>
        /// Layout counterpart of the docked-panel draw, and it must cut the same sizes. `rc` loses
        /// the mask strip, or else the shadow width or text height, and `rc2` loses the client
        /// rectangle's side. For Right or Bottom both also move their origin, e.g. shadow width 6
        /// on Right gives `rc.X += 6` and `rc.Width -= 6`.
        /// </summary>
        void RecalcOutsideLayout(ref Rectangle rc, ref Rectangle rc2, DockArea dockArea)
		{
			bool bMask = (_imagePainterFile.Flags & PainterFlags.MaskExternal) != 0;
			int size;
			int clientSize;

			if (bMask)
				_painter.TryGetClientRect(ref rc, true, _imagePainterFile);

			if (ChartUtils.IsVertical(dockArea))
			{
				size = bMask ? _imagePainterFile.Thickness : _imagePainterFile.ShadowRect.Width;

				if (dockArea == DockArea.Right)
				{
					clientSize = _imagePainterFile.ClientRect.Width;
					rc.X += size;
					rc2.X += clientSize;
				}
				else
					clientSize = _imagePainterFile.ClientRect.Left;

				rc.Width -= size;
				rc2.Width -= clientSize;
			}
			else
			{
				size = bMask ? _imagePainterFile.Spacing : _imagePainterFile.TextRect.Height;

				if (dockArea == DockArea.Bottom)
				{
					clientSize = _imagePainterFile.ClientRect.Height;
					rc.Y += size;
					rc2.Y += clientSize;
				}
				else
					clientSize = _imagePainterFile.ClientRect.Top;

				rc.Height -= size;
				rc2.Height -= clientSize;
			}
		}

		/// <summary>
		/// A nested adornment computes the faced layout, with the second rectangle discarded;
		/// otherwise `rc` is inset by the skin's margin rectangle.
		/// </summary>
		void RecalcInsideLayout(ref Rectangle rc)
		{
			IAdornment adornment = _painter.Adornment;
			if (adornment != null)
			{
				Rectangle rc2 = rc;
				adornment.RecalcLayout(AdornmentItem.Faced, ref rc, ref rc2, 0);
				return;
			}

			rc = _painter.Inset(ref rc, ref _imagePainterFile.MarginRect);
		}
		#endregion
    }
}
