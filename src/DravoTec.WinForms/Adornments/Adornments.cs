/*
 * Builds the tile bitmaps a border adornment paints with, and provides the shared layout and tint
 * logic for border painters. ReadExtraData loads a border bitmap and a mask bitmap, each with its
 * rectangle table, into two BorderTileSets. For stock shapes, the constructor splices a shared
 * round or square BorderSkin into both sets, then either renders every option's tile into its own
 * bitmap or pre-tiles only the edge strips whose ContentRect side is non-zero. BorderTileSet
 * indexes rectangles and bitmaps by the low five bits of a RenderOption. BorderPainterBase maps
 * ContentAlignment to options, fits and insets rectangles, and caches a color-matrix tint.
 */
namespace DravoTec.WinForms.Adornments
{
	using System;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.Drawing.Imaging;
	using System.Globalization;
	using System.Resources;
	using DravoTec.WinForms;
	using DravoTec.WinForms.Internal;
	using Rectangle = System.Drawing.Rectangle;

	internal sealed class StockBorderAdornment : AdornmentPainter, IDisposable
	{
		// fields

		internal BorderTileSet BorderTiles;
		internal BorderTileSet MaskTiles;
		private static BorderSkin roundSkin;
		private static BorderSkin squareSkin;

		// construction/destruction

		public StockBorderAdornment(IImageResolver resources, IImageResolver shapeResources, IImageResolver edgeResources, string str, string strA, Bitmap imgA)
		{
			CultureInfo cultureInfo = CultureInfo.InvariantCulture;
			Deserialize(edgeResources, str, strA);

			// InternalRectObj is tested first, so when it is set the stock skins are neither
			// loaded nor applied, even if StockShapes is also set.
			if ((Flags & PainterFlags.InternalRectObj) != 0)
				Flags |= PainterFlags.PreparedBitmaps;
			else if ((Flags & PainterFlags.StockShapes) != 0)
			{
				// The skins are static, so every instance shares them, and each construction with
				// StockShapes reassigns them.
				LoadStockSkins();
				Flags |= PainterFlags.PreparedBitmaps;

				BorderSkin skin;
				if ((Flags & PainterFlags.RoundedRectStock) != 0)
					skin = roundSkin;
				else
					skin = squareSkin;

				// Both sets get the same skin regions, but the border set draws from the skin's
				// border image and the mask set from its mask image.
				BorderTiles.ApplySkin(skin, false);
				MaskTiles.ApplySkin(skin, true);
			}

			if ((Flags & PainterFlags.ExtractBitmaps) != 0)
			{
				// Walks option values from Normal up to 25 and copies each slot into its own
				// bitmap at its own size. Slots with no rectangle or image are left alone, because
				// RenderTile returns early when the indexer gives a null image.
				for (RenderOption option = RenderOption.Normal; (int) option < 26; option++)
				{
					BorderTiles.RenderTile(option, false);
					MaskTiles.RenderTile(option, false);
				}
			}
			else
			{
				// Each non-zero ContentRect side pre-tiles its matching strip: Left the
				// middle-left edge, Right the middle-right, Top the top centre, Bottom the bottom
				// centre (see TranslateCA).
				if (ContentRect.Left != 0)
					this.ExtractTile(RenderOption.Angled);
				if (ContentRect.Right != 0)
					this.ExtractTile(RenderOption.Anchored);
				if (ContentRect.Top != 0)
					this.ExtractTile(RenderOption.Antialias);
				if (ContentRect.Bottom != 0)
					this.ExtractTile(RenderOption.Align);
			}
		}

		// ! helpers

		private void ExtractTile(RenderOption option)
		{
			BorderTiles.RenderTile(option, true);
			// Without MaskScale the mask keeps its original untiled rectangle for this option.
			if ((Flags & PainterFlags.MaskScale) != 0)
				MaskTiles.RenderTile(option, true);
		}

		protected override void ReadExtraData(IImageResolver resources)
		{
			// The border's rectangle table is read before the mask's from the same resolver, so
			// the order of the two CreateTileSet calls must match the data.
			Bitmap border = (Bitmap) resources.LoadImage("ImgBorder.bmp");
			Bitmap mask = (Bitmap) resources.LoadImage("ImgMask.bmp");
			mask.MakeTransparent(System.Drawing.Color.Black);

			BorderTiles = BorderTileSet.CreateTileSet(resources, border);
			// A table count of -1 gives no tile set; an empty set keeps rects null, so IsEmpty is
			// true and the indexer returns empty regions.
			if (BorderTiles == null)
				BorderTiles = new BorderTileSet();

			MaskTiles = BorderTileSet.CreateTileSet(resources, mask);
			// Without its own table, the mask reuses a copy of the border rectangles, so later
			// RenderTile changes to one set do not move the other's rectangles.
			if (MaskTiles == null)
				MaskTiles = new BorderTileSet(BorderTiles, mask);
		}

		private static void LoadStockSkins()
		{
			IImageResolver manager = new ResourceFolder("Res.", "Stock");
			if (manager.Exists("Stock.txt"))
			{
				roundSkin = new BorderSkin(manager, "Round");
				squareSkin = new BorderSkin(manager, "Square");
				manager.ReadCount();
			}
			// The resolver is disposed whether or not Stock.txt was found; if it is missing, the
			// static skins keep their previous values.
			manager.Dispose();
		}

		// ! IDisposable

		public override void Dispose()
		{
		}

		void IDisposable.Dispose()
		{
			this.Dispose();
		}

		// !<Object> methods

		public override BorderPainterBase BuildRenderer()
		{
			ImagePainter renderer = new ImagePainter(this);
			// An empty Color leaves BaseColor unset, so DisplayColor falls back to the ambient
			// element color.
			if (!this.Color.IsEmpty)
				renderer.BaseColor = this.Color;
			return renderer;
		}
	}

	internal sealed class BorderSkin
	{
		// fields

		internal Bitmap BorderImage;
		internal Bitmap MaskImage;
		internal Rectangle[] Regions;

		public BorderSkin(IImageResolver resources, string strID)
		{
			// strID picks the files, so "Round" loads ImgBorderRound.bmp and ImgMaskRound.bmp; the
			// region table is read after both images.
			this.BorderImage = (Bitmap) resources.LoadImage(string.Format("ImgBorder{0}.bmp", strID));
			this.MaskImage = (Bitmap) resources.LoadImage(string.Format("ImgMask{0}.bmp", strID));
			this.MaskImage.MakeTransparent(Color.Black);

			this.Regions = BorderTileSet.LoadRects(resources);
		}
	}

	internal sealed class BorderTileSet
	{
		// fields

		private Rectangle[] rects;
		private Bitmap[] bitmaps;
		private Bitmap bitmapFixed;
		private Bitmap bitmap;

		// construction/destruction

		private BorderTileSet(Rectangle[] rects, Bitmap bitmap)
		{
			this.rects = rects;
			this.bitmapFixed = this.bitmap = bitmap;
		}

		public BorderTileSet()
		{
		}

		public BorderTileSet(BorderTileSet other, Bitmap bitmap) :
			this((Rectangle[]) other.rects.Clone(), bitmap)
		{
		}

		public static Rectangle[] LoadRects(IImageResolver resources)
		{
			Rectangle[] rectArray;
			int count, entries, index, i, j;
			int x, y, width, height;

			// Data layout: slot count (-1 means none), entry count, then for each entry a slot
			// index and x, y, width, height. Skipped slots and trailing slots are Empty. Example:
			// count 5 with entries at 1 and 3 gives [Empty, r1, Empty, r3, Empty]. An index below
			// the current position just fills the next slot.
			count = resources.ReadInt32();
			if (count == -1)
				return null;

			rectArray = new Rectangle[count];
			entries = resources.ReadInt32();
			for (i = j = 0; j < entries; j++)
			{
				index = resources.ReadInt32();
				while (i < index)
					rectArray[i++] = Rectangle.Empty;

				x = resources.ReadInt32();
				y = resources.ReadInt32();
				width = resources.ReadInt32();
				height = resources.ReadInt32();
				rectArray[i++] = new Rectangle(x, y, width, height);
			}
			return rectArray;
		}

		public static BorderTileSet CreateTileSet(IImageResolver resources, Bitmap bitmap)
		{
			Rectangle[] rects = LoadRects(resources);
			if (rects == null)
				return null;
			return new BorderTileSet(rects, bitmap);
		}

		// !<-> properties

		public bool IsEmpty
		{
			get { return this.rects == null; }
		}

		public void ApplySkin(BorderSkin skin, bool mask)
		{
			// The result has 23 slots: existing rectangles come first, and skin regions go in from
			// slot 15 on, overwriting anything there. Options whose slot is 23 or more then read
			// as empty.
			Rectangle[] rects = new Rectangle[23];
			Array.Copy(this.rects, 0, rects, 0, this.rects.Length);
			Array.Copy(skin.Regions, 0, rects, 15, skin.Regions.Length);
			// bitmapFixed is kept, so slots outside the skin range still draw from the original
			// image.
			this.bitmap = (mask) ? skin.MaskImage : skin.BorderImage;
			this.rects = rects;
		}

		public TileRegion this[RenderOption option]
		{
			get
			{
				Bitmap bitmap;
				int idx;

				// The low five bits select the slot; the other bits of option are tested as flags
				// here and in RenderTile.
				idx = (int) option & 0x1F;
				if (this.rects == null || idx >= this.rects.Length)
					return new TileRegion(Rectangle.Empty, null);

				// Once RenderTile has created per-slot bitmaps, they decide the image and
				// ShowLegend no longer has any effect.
				if (this.bitmaps != null)
					bitmap = this.bitmaps[idx];
				else if ((option & RenderOption.ShowLegend) != 0)
					bitmap = this.bitmap;
				else
					bitmap = this.bitmapFixed;

				return new TileRegion(this.rects[idx], bitmap);
			}
		}

		/// <summary>
		/// Copies the source rectangle pixel by pixel into pool, stepping one tile along the chosen
		/// axis until pool is filled. With an untiled pool of the same size as the tile, this is a
		/// single pass.
		/// </summary>
		private void TileImage(Bitmap source, Rectangle rectangle, Bitmap pool, bool horizontal)
		{
			int w, h, x, y, xT, yT, i, j;
			Color color;

			w = rectangle.Width;
			h = rectangle.Height;
			x = rectangle.X;
			y = rectangle.Y;

			i = j = 0;
			do
			{
				for (xT = 0; xT < w; xT++)
				{
					for (yT = 0; yT < h; yT++)
					{
						color = source.GetPixel(xT + x, yT + y);
						pool.SetPixel(i + xT, j + yT, color);
					}
				}

				if (horizontal)
					i += w;
				else
					j += h;
			}
			while (horizontal ? i < pool.Width : j < pool.Height);
		}

		public bool RenderTile(RenderOption option, bool tiled)
		{
			Size size, sizeAligned;
			TileRegion region;
			int idx, i;
			Bitmap bitmap;

			region = this[option];
			if (region.Image == null)
				return true;

			sizeAligned = region.Bounds.Size;
			size = sizeAligned;
			if (tiled)
			{
				// Rounds the strip up to a whole number of tiles past 200. Width 30: 200 % 30 =
				// 20, so 200 + 30 - 20 = 210 = 7 tiles; width 40 gives 240.
				if ((option & RenderOption.ShowGrid) != 0)
					sizeAligned.Width = 200 + size.Width - 200 % size.Width;
				else if ((option & RenderOption.ShowIcon) != 0)
					sizeAligned.Height = 200 + size.Height - 200 % size.Height;
				else
					return false;
			}

			bitmap = new Bitmap(sizeAligned.Width, sizeAligned.Height);
			this.TileImage(region.Image, region.Bounds, bitmap, (option & RenderOption.ShowGrid) != 0);

			if (this.bitmaps == null)
			{
				// Created on first use; slots 15–22, where skins place their regions, start with
				// the current bitmap and the rest with the original one.
				this.bitmaps = new Bitmap[this.rects.Length];
				for (i = 0; i < this.bitmaps.Length; i++)
					this.bitmaps[i] = (i >= 15 && i <= 22) ? this.bitmap : this.bitmapFixed;
			}

			idx = (int) option & 0x1F;
			// The new bitmap holds only this tile, so its rectangle becomes the whole bitmap at
			// the origin.
			this.rects[idx] = new Rectangle(0, 0, sizeAligned.Width, sizeAligned.Height);
			this.bitmaps[idx] = bitmap;

			return true;
		}
	}

	internal struct TileRegion
	{
		/// <summary>
		/// A null Image means there is nothing to draw for this option.
		/// </summary>
		internal Rectangle Bounds;
		internal Bitmap Image;

		public TileRegion(Rectangle rectangle, Bitmap image)
		{
			this.Bounds = rectangle;
			this.Image = image;
		}
	}

	internal abstract class BorderPainterBase : DravoTec.WinForms.Internal.IBorderPainter
	{
		// fields

		internal Color TintColor;
		/// <summary>
		/// Cached attributes built from TintColor; disposing them and setting them to null makes
		/// the next UpdateTint rebuild them.
		/// </summary>
		internal ImageAttributes TintAttributes;
		internal Color BaseColor;
		internal DravoTec.WinForms.Internal.IAdornment Adornment;
		internal DravoTec.WinForms.Internal.IFrameAmbient FrameAmbient;
		private AdornmentPainter painter;

		public abstract void DrawEdge(DravoTec.WinForms.Internal.IGraphicsEx gdi, RenderOption element, ref Rectangle rect);
		public abstract void DrawEdgeRepeated(DravoTec.WinForms.Internal.IGraphicsEx gdi, RenderOption element, ref Rectangle rect, int opacity, bool align);

		public abstract Size MeasureSide(RenderOption element);

		public abstract void Paint(ref DravoTec.WinForms.Internal.PaintInfo paintInfo, ref Rectangle intRect);

		// construction/destruction

		public BorderPainterBase(AdornmentPainter painter)
		{
			this.painter = painter;
		}

		// ! helpers

		public virtual void ResetTint()
		{
			if (this.TintAttributes != null)
			{
				this.TintAttributes.Dispose();
				this.TintAttributes = null;
			}
		}

		public void SetSimpleBorder(SimpleBorderType type)
		{
			this.Adornment = new SimpleBorder(type);
		}

		internal void FitToContent(ref Rectangle rectRef, AdornmentPainter painter)
		{
			int xT, yT;

			// Trims width so the span between the top corners is a whole multiple of
			// ContentRect.Top. Example: width 100, corners 10 and 12 leave 78; Top 20 gives 78 %
			// 20 = 18, so the width becomes 82 and the span 60.
			if (painter.ContentRect.Top > 0)
			{
				xT = rectRef.Width - MeasureSide(RenderOption.Alpha).Width - MeasureSide(RenderOption.Arrow).Width;
				rectRef.Width -= xT % painter.ContentRect.Top;
			}
			if (painter.ContentRect.Left > 0)
			{
				yT = rectRef.Height - MeasureSide(RenderOption.Alpha).Height - MeasureSide(RenderOption.Axis).Height;
				rectRef.Height -= yT % painter.ContentRect.Left;
			}
		}

		internal Rectangle Inset(ref Rectangle rectRef, ref Rectangle borders)
		{
			// borders holds left, top, right and bottom thicknesses in Left, Top, Width and
			// Height. Example: (0,0,100,50) inset by (4,3,5,6) gives (4,3,91,41).
			return new Rectangle(rectRef.Left + borders.Left, rectRef.Y + borders.Y, ((rectRef.Width - borders.Left) - borders.Width), ((rectRef.Height - borders.Top) - borders.Height));
		}

		/// <summary>
		/// Places each item inside rect. With FlagTop, X is offset from the left and the width is
		/// either Right or, with FlagLeft, stretched to Right short of rect's right edge. Without
		/// FlagTop, the item is anchored to the right edge. Vertical placement works the same way
		/// with FlagBottom, FlagRight, Top and Bottom.
		/// </summary>
		internal Rectangle[] LayoutCells(BoundsInfo[] items, Rectangle rect)
		{
			int i, N;
			Rectangle[] rectRet;

			if (items == null)
				return null;

			N = items.Length;
			if (N == 0)
				return null;

			rectRet = new Rectangle[N];
			for (i = 0; i < N; i++)
			{
				if ((items[i].Placement & ScanFlags.FlagTop) != 0)
				{
					rectRet[i].X = items[i].Left + rect.X;
					if ((items[i].Placement & ScanFlags.FlagLeft) != 0)
						rectRet[i].Width = rect.Right - items[i].Right - rectRet[i].X;
					else
						rectRet[i].Width = items[i].Right;
				}
				else
				{
					// Example: rect.Right 100, Left 10, Right 5 gives X 85 and width 10.
					rectRet[i].X = rect.Right - items[i].Right - items[i].Left;
					rectRet[i].Width = items[i].Left;
				}

				if ((items[i].Placement & ScanFlags.FlagBottom) != 0)
				{
					rectRet[i].Y = items[i].Top + rect.Y;
					if ((items[i].Placement & ScanFlags.FlagRight) != 0)
						rectRet[i].Height = rect.Bottom - items[i].Bottom - rectRet[i].Y;
					else
						rectRet[i].Height = items[i].Bottom;
				}
				else
				{
					rectRet[i].Y = rect.Bottom - items[i].Bottom - items[i].Top;
					rectRet[i].Height = items[i].Top;
				}
			}
			return rectRet;
		}

		internal static ImageAttributes CreateTintAttributes(Color color)
		{
			ImageAttributes attributes = new ImageAttributes();
			ColorMatrix newColorMatrix = new ColorMatrix();
			// Scales each channel by the color's component, so white leaves the image unchanged;
			// Tile wrap suits repeated strips.
			newColorMatrix.Matrix00 = color.R/ 255f;
			newColorMatrix.Matrix11 = color.G/ 255f;
			newColorMatrix.Matrix22 = color.B/ 255f;
			newColorMatrix.Matrix33 = color.A/ 255f;
			attributes.SetWrapMode(WrapMode.Tile);
			attributes.SetColorMatrix(newColorMatrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
			return attributes;
		}

		internal void UpdateTint(AdornmentPainter painterRef, Color color)
		{
			Color value;

			// Priority: MaskExternal uses the passed color; otherwise the ambient element color
			// when BaseColor is empty; otherwise BaseColor.
			if (painterRef != null && (painterRef.Flags & PainterFlags.MaskExternal) != 0)
				value = color;
			else if (painterRef != null && this.FrameAmbient != null && this.BaseColor.IsEmpty)
				value = this.FrameAmbient.GetElementColor(painterRef.ColorElement);
			else
				value = this.BaseColor;

			// The attributes are rebuilt only when the chosen color differs from the cached one or
			// none exist.
			if (value != this.TintColor && this.TintAttributes != null)
			{
				this.TintAttributes.Dispose();
				this.TintAttributes = null;
			}
			if (this.TintAttributes == null)
			{
				this.TintColor = value;
				this.TintAttributes = CreateTintAttributes(value);
			}
		}

		public virtual bool TryGetClientRect(ref Rectangle rect, bool fit, AdornmentPainter painter)
		{
			if (fit)
				FitToContent(ref rect, painter);

			// A zero InnerRect width means there is no client area; rect may already have been
			// trimmed when fit is true.
			if (painter.InnerRect.Width == 0)
				return false;

			rect = Inset(ref rect, ref painter.InnerRect);
			return true;
		}

		public virtual Color DisplayColor
		{
			get
			{
				if (this.FrameAmbient != null && this.BaseColor.IsEmpty)
					return this.FrameAmbient.GetElementColor(this.painter.ColorElement);
				return this.BaseColor;
			}
			set
			{
				this.BaseColor = value;
				// Dropping the cache makes the next UpdateTint rebuild the attributes for the new
				// color.
				if (this.TintAttributes != null)
					this.TintAttributes.Dispose();
				if (this.Adornment != null)
					this.Adornment.Color = value;
				this.TintAttributes = null;
			}
		}

		void IBorderPainter.DrawCorner(System.Drawing.Graphics gr, Point point, ContentAlignment ca)
		{
			RenderOption element;
			Rectangle rect;

			element = TranslateCA(ca);
			rect = new Rectangle(point, MeasureSide(element));
			DrawEdge(new DravoTec.WinForms.Internal.GraphicsEx(gr), element, ref rect);
		}

		void IBorderPainter.DrawMiddle(System.Drawing.Graphics gr, Rectangle rect, ContentAlignment ca)
		{
			bool align;

			// Top and bottom centre are horizontal strips; every strip is drawn with opacity 1.
			align = ca == ContentAlignment.TopCenter || ca == ContentAlignment.BottomCenter;
			DrawEdgeRepeated(new DravoTec.WinForms.Internal.GraphicsEx(gr), TranslateCA(ca), ref rect, 1, align);
		}

		Size IBorderPainter.GetSize(ContentAlignment ca)
		{
			return MeasureSide(TranslateCA(ca));
		}

		private RenderOption TranslateCA(ContentAlignment buildArray)
		{
			switch (buildArray)
			{
			case ContentAlignment.TopLeft:
				return RenderOption.Alpha;
			case ContentAlignment.TopCenter:
				return RenderOption.Antialias;
			case ContentAlignment.TopRight:
				return RenderOption.Arrow;
			case ContentAlignment.MiddleLeft:
				return RenderOption.Angled;
			case ContentAlignment.MiddleRight:
				return RenderOption.Anchored;
			case ContentAlignment.BottomLeft:
				return RenderOption.Axis;
			case ContentAlignment.BottomCenter:
				return RenderOption.Align;
			case ContentAlignment.BottomRight:
				return RenderOption.Ascend;
			}
			// Unmapped alignments such as MiddleCenter fall back to the default option.
			return default(RenderOption);
		}
	}
}
