/*
 * Holds the display state of one gadget in a sidebar and paints it as a content area, an optional
 * border and a rounded bar of small vector buttons. CalculateHeight derives the panel height from
 * the gadget's info, and SetInfo and SetExpanded store that height, adding one row while the panel
 * is expanded. UpdateSnapshot renders the gadget twice against two key colors, then keeps a
 * thumbnail, a list of points to clear and, for gadgets transparent in the sidebar, a PNG temp
 * file. Paint later combines those cached images with live painting. InvalidateContent throws away
 * the cached images and the file, so UpdateSnapshot has to run again before cached output can
 * reappear.
 */
namespace ValnoVo
{
	using System;
	using System.Collections.Generic;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.Drawing.Imaging;
	using System.IO;
	using System.Windows.Forms;

	class GadgetPanel
	{
		/// <summary>
		/// Fallback height, used when there is no gadget or when the computed maximum comes out as
		/// zero.
		/// </summary>
		private const int DefaultGadgetSidebarHeight = 120;
		/// <summary>
		/// Extra height added to the stored panel height while the panel is expanded.
		/// </summary>
		internal const int RowHeight = 20;
		/// <summary>
		/// Subtracted from the content height in UpdateSnapshot when expanded, and in Paint when a
		/// transparent snapshot exists.
		/// </summary>
		internal const int SeparatorHeight = 8;
		/// <summary>
		/// Top and bottom inset of the framed content rectangle in Paint.
		/// </summary>
		internal const int PanelInset = 10;
		/// <summary>
		/// Distance from the panel bottom to the button bar, used by GetHeaderPoint and by the
		/// frame Paint draws while expanded.
		/// </summary>
		internal const int HeaderHeight = 24;
		private bool placeholderEnabled;
		private Size displaySize;
		private bool expanded;
		/// <summary>
		/// Path of the PNG that UpdateSnapshot writes; InvalidateContent deletes the file and
		/// resets this field to null.
		/// </summary>
		private string sharedThumbnailFilename;
		/// <summary>
		/// Set only by UpdateSnapshot for gadgets transparent in the sidebar; it switches Paint to
		/// the unframed, masked layout.
		/// </summary>
		private bool transparentSnapshot;
		private BaseInfo gadget;
		private Bitmap thumbnail;
		/// <summary>
		/// Pixel positions passed to AppHelpers.CompareBitmaps and later to
		/// AppHelpers.ClearPixelsAt on the composed image; the list is created once and kept across
		/// invalidations.
		/// </summary>
		private List<Point> clearPoints;
		/// <summary>
		/// True after UpdateSnapshot built cached images for an expanded or transparent gadget, and
		/// false after it skipped building them.
		/// </summary>
		private bool layoutPending;
		/// <summary>
		/// Cached panel height, recomputed by the constructor, SetInfo and SetExpanded; Paint reads
		/// CalculateHeight directly instead.
		/// </summary>
		private int gadgetSidebarHeight;
		private IToolbarState overlay;
		private Point displayLocation;
		private bool highlighted;
		/// <summary>
		/// Holds the transparent snapshot bitmap when the panel was highlighted during
		/// UpdateSnapshot; Paint draws it first, beneath the content.
		/// </summary>
		private Bitmap screenshot;
		private bool hovered;
		private bool locked;
		private bool selected;
		private bool visible;

		public GadgetPanel()
		{
			// With the placeholder on, Paint returns before drawing anything.
			this.placeholderEnabled = true;
			// No gadget is set yet, so this yields the 120 pixel default.
			this.gadgetSidebarHeight = this.CalculateHeight();
		}

		/// <summary>
		/// An unlocked gadget with more than one chart takes the largest item Version as its
		/// height; otherwise the gadget's SnapshotHeight is used. Examples: versions 40, 90 and 60
		/// give 90, while 40 then 0 gives 120. An empty item list also ends at 0 and therefore at
		/// 120.
		/// </summary>
		internal int CalculateHeight()
		{
			if (this.gadget == null)
				return DefaultGadgetSidebarHeight;
			GlobalInfo globalInfo = this.gadget.GlobalInfo;
			int maximum = 0;
			if (!this.locked && globalInfo != null && globalInfo.NumCharts > 1)
			{
				foreach (DataItem item in globalInfo.Items)
				{
					int itemHeight = item.Version;
					// A single zero item stops the scan and forces the fallback, whatever heights
					// came before it.
					if (itemHeight == 0)
					{
						maximum = itemHeight;
						break;
					}
					// Starting from 0 means negative values are ignored; if every value is
					// negative the result is the default.
					maximum = Math.Max(maximum, itemHeight);
				}
			}
			else
				maximum = this.gadget.SnapshotHeight;
			if (maximum != 0)
				return maximum;
			return DefaultGadgetSidebarHeight;
		}

		internal static Color GetTransparentColor()
		{
			return MaskColor;
		}

		public IToolbarState GetOverlay()
		{
			return this.overlay;
		}

		public void SetOverlay(IToolbarState value)
		{
			this.overlay = value;
		}

		public BaseInfo GetInfo()
		{
			return this.gadget;
		}

		public void SetInfo(BaseInfo value)
		{
			this.gadget = value;
			// The extra row is added after the recomputation, because CalculateHeight never
			// includes it.
			this.gadgetSidebarHeight = this.CalculateHeight();
			if (this.expanded)
				this.gadgetSidebarHeight += RowHeight;
		}

		public bool GetShowPlaceholder()
		{
			return this.placeholderEnabled;
		}

		public void SetShowPlaceholder(bool value)
		{
			this.placeholderEnabled = value;
		}

		public bool GetHighlighted()
		{
			return this.highlighted;
		}

		public void SetHighlighted(bool value)
		{
			this.highlighted = value;
		}

		public bool GetVisible()
		{
			return this.visible;
		}

		public void SetVisible(bool value)
		{
			this.visible = value;
		}

		public Point GetLocation()
		{
			return this.displayLocation;
		}

		public bool IsExpanded()
		{
			return this.expanded;
		}

		/// <summary>
		/// While hovered, expanding is refused and the flag is forced to false. The height is then
		/// recomputed without the extra row.
		/// </summary>
		public void SetExpanded(bool value)
		{
			// Setting the current value again changes nothing and does not recompute the height.
			if (this.expanded == value)
				return;
			if (this.hovered)
			{
				this.expanded = false;
				this.gadgetSidebarHeight = this.CalculateHeight();
				return;
			}
			// Expanding a 120 pixel panel gives 140; collapsing it drops back to 120.
			this.gadgetSidebarHeight = this.CalculateHeight();
			if (value)
				this.gadgetSidebarHeight += RowHeight;
			this.expanded = value;
		}

		public bool GetHovered()
		{
			return this.hovered;
		}

		public void SetHovered(bool value)
		{
			this.hovered = value;
		}

		public bool GetSelected()
		{
			return this.selected;
		}

		public void SetSelected(bool value)
		{
			this.selected = value;
		}

		public bool IsLayoutPending()
		{
			return this.layoutPending;
		}

		public Point GetHeaderPoint()
		{
			// With a height of 140 this is (0, 116), the top of the button bar.
			return new Point(0, this.gadgetSidebarHeight - HeaderHeight);
		}

		public string GetTempImagePath()
		{
			return this.sharedThumbnailFilename;
		}

		public int GetHeight()
		{
			return this.gadgetSidebarHeight;
		}

		public Size GetPanelSize()
		{
			return this.displaySize;
		}

		public void ClearCache()
		{
			this.InvalidateContent();
		}

		private void InvalidateContent()
		{
			// The file is deleted before the name is cleared, so the path is not lost while the
			// file still exists.
			if (this.sharedThumbnailFilename != null)
			{
				// Only the images and the file are discarded; clearPoints, layoutPending and the
				// height stay as they are.
				AppHelpers.DeleteFileQuietly(this.sharedThumbnailFilename);
				this.sharedThumbnailFilename = null;
			}
			this.transparentSnapshot = false;
			if (this.thumbnail != null)
			{
				this.thumbnail.Dispose();
				this.thumbnail = null;
			}
			if (this.screenshot != null)
			{
				this.screenshot.Dispose();
				this.screenshot = null;
			}
		}

		private void PaintContent(Graphics gfx, Rectangle rect, bool grayedOut, bool dataWindow)
		{
			// The overlay is applied before the gadget paints, so the gadget draws under the
			// toolbar state it sets.
			if (this.overlay != null)
				this.overlay.Apply();
			// Requires a gadget; there is no null check here.
			this.gadget.PaintToGraphics(gfx, rect, grayedOut, dataWindow);
		}

		private void PaintContent(Graphics gfx, Rectangle rect, bool dataWindow)
		{
			if (this.placeholderEnabled)
			{
				Image placeHolder = global::ValnoVo.Resources.PlaceHolder;
				// Centers the resource image in rect without scaling it.
				gfx.DrawImageUnscaled(global::ValnoVo.Resources.PlaceHolder, rect.X + (rect.Width - placeHolder.Width) / 2, rect.Y + (rect.Height - placeHolder.Height) / 2);
			}
			else
			{
				// Renders the gadget at the origin of an off-screen bitmap the size of rect, then
				// copies that bitmap to rect's position. The gadget is called with the grayed flag
				// false and the caller's flag as the last argument.
				Bitmap image = new Bitmap(rect.Width, rect.Height);
				Graphics graphics = Graphics.FromImage(image);
				this.PaintContent(graphics, new Rectangle(0, 0, rect.Width, rect.Height), false, dataWindow);
				graphics.Dispose();
				gfx.DrawImageUnscaled(image, rect.X, rect.Y);
				image.Dispose();
			}
		}

		public void Invalidate()
		{
			this.InvalidateContent();
		}

		private static int PaintButtonBar(Graphics graphics, Brush buttonBrush, int x, int y)
		{
			SmoothingMode smoothingMode = graphics.SmoothingMode;
			// Antialiasing is turned off so the 2×7 bar keeps sharp edges; the caller's mode is
			// restored afterwards.
			graphics.SmoothingMode = SmoothingMode.None;
			graphics.FillRectangle(buttonBrush, x, y + 7, 2, 7);
			graphics.SmoothingMode = smoothingMode;
			// The returned x is the next drawing position: the bar's 2 pixels plus a 1 pixel gap.
			return x + 3;
		}

		/// <summary>
		/// Fills a triangle 6 pixels wide and 8 tall with its tip at y+10, pointing left or right,
		/// and returns x+8 for the next glyph.
		/// </summary>
		private static int PaintButtonArrow(Graphics graphics, Brush buttonBrush, int x, int y, bool pointLeft)
		{
			Point[] points = new Point[3];
			if (pointLeft)
			{
				points[0] = new Point(x, y + 10);
				points[1] = new Point(x + 6, y + 6);
				points[2] = new Point(x + 6, y + 14);
			}
			else
			{
				points[0] = new Point(x + 6, y + 10);
				points[1] = new Point(x, y + 6);
				points[2] = new Point(x, y + 14);
			}
			graphics.FillPolygon(buttonBrush, points);
			return x + 8;
		}

		private static void PaintButtonHighlight(Graphics graphics, Pen pen, int x, int y)
		{
			// The translucent white disc is 14 pixels across, starting 3 pixels below the bar top,
			// and is outlined with the frame pen.
			y += 3;
			Brush brush = new SolidBrush(Color.FromArgb(48, byte.MaxValue, byte.MaxValue, byte.MaxValue));
			graphics.FillEllipse(brush, x, y, 14, 14);
			brush.Dispose();
			graphics.DrawEllipse(pen, x, y, 14, 14);
		}

		public void DrawCell(
		  Graphics graphics,
		  int x,
		  int y,
		  int endX,
		  bool grayTab,
		  int actionFlags)
		{
			// Widens the frame by 10 pixels on each side of the caller's span and draws a filled
			// bar with no pixelated style.
			this.DrawCellFrame(graphics, x - 10, y, endX + 20, 10, false, grayTab, actionFlags, false);
		}

		private void DrawCellFrame(
		  Graphics graphics,
		  int x,
		  int y,
		  int tabWidth,
		  int tabHeight,
		  bool usePixelate,
		  bool grayTab,
		  int iconFlags,
		  bool transparentInSidebar)
		{
			// Passes the selected flag as valid, so the search glyph is drawn only while
			// unselected; the overlay is half-transparent white and buttons sit 22 pixels apart.
			DrawCellFrame(graphics, x, y, tabWidth, tabHeight, usePixelate, grayTab, iconFlags, transparentInSidebar, this.selected, Color.FromArgb(128, byte.MaxValue, byte.MaxValue, byte.MaxValue), 22);
		}

		internal static void DrawCellFrame(Graphics graphics, int x, int y, int tabWidth, int tabHeight, bool usePixelate, bool grayTab,
		  int iconFlags, bool transparentInSidebar, bool valid, Color overlayColor, int iconOffset)
		{
			// The bar is a capsule whose end caps have radius tabHeight. Example: x 0, width 130,
			// tabHeight 10 gives diameter 20, left 20, right 110 and bottom 20, with caps centered
			// on left and right.
			int diameter = tabHeight * 2;
			int left = x + diameter;
			tabWidth -= diameter;
			int right = x + tabWidth;
			int bottom = y + diameter;
			SmoothingMode smoothingMode = graphics.SmoothingMode;
			graphics.SmoothingMode = SmoothingMode.AntiAlias;
			Pen pen;
			if (usePixelate)
				pen = new Pen(Color.Black);
			else
				pen = new Pen(overlayColor);
			// In the pixelated style, used for mask rendering, the capsule is filled and outlined
			// in solid black and no buttons are drawn.
			if (!transparentInSidebar)
			{
				Brush fillbrush;
				if (usePixelate)
					fillbrush = new SolidBrush(Color.Black);
				else
					fillbrush = new SolidBrush(Color.FromArgb(200, 64, 64, 64));
				GraphicsPath path = new GraphicsPath();
				path.AddLine(left, y, right, y);
				path.AddArc(right - tabHeight, y, diameter, diameter, -90f, 180f);
				path.AddLine(right, bottom, left, bottom);
				path.AddArc(left - tabHeight, y, diameter, diameter, 90f, 180f);
				path.CloseFigure();
				graphics.FillPath(fillbrush, path);
				graphics.DrawPath(pen, path);
				path.Dispose();
				fillbrush.Dispose();
			}
			if (!usePixelate)
			{
				Brush normalBrush = new SolidBrush(overlayColor);
				Brush highlightBrush = null;
				// The opaque highlight brush exists only when some icon may be highlighted; with
				// -1 it stays null and no branch below selects it.
				if (iconFlags != -1)
					highlightBrush = new SolidBrush(Color.FromArgb(byte.MaxValue, overlayColor));
				Brush backBrush = normalBrush;
				// iconFlags picks the highlighted button: 0, 1 and 2 are the three buttons spaced
				// iconOffset apart, and 3 is the search glyph.
				if (iconFlags == 0)
				{
					PaintButtonHighlight(graphics, pen, left - 3, y);
					backBrush = highlightBrush;
				}
				int nextLeft = PaintButtonBar(graphics, backBrush, left, y) - 1;
				PaintButtonArrow(graphics, backBrush, nextLeft, y, true);
				Brush middleBrush = normalBrush;
				if (iconFlags == 1)
				{
					PaintButtonHighlight(graphics, pen, left + iconOffset - 2, y);
					middleBrush = highlightBrush;
				}
				// The middle button is drawn as two bars when grayTab is set, and as a right arrow
				// otherwise.
				if (grayTab)
				{
					int barLeft = PaintButtonBar(graphics, middleBrush, left + iconOffset + 3, y);
					PaintButtonBar(graphics, middleBrush, barLeft, y);
				}
				else
					PaintButtonArrow(graphics, middleBrush, left + iconOffset + 3, y, false);
				Brush nextBrush = normalBrush;
				if (iconFlags == 2)
				{
					PaintButtonHighlight(graphics, pen, left + 2 * iconOffset - 1, y);
					nextBrush = highlightBrush;
				}
				nextLeft = PaintButtonArrow(graphics, nextBrush, left + 2 * iconOffset + 2, y, false);
				PaintButtonBar(graphics, nextBrush, nextLeft - 1, y);
				if (!valid)
				{
					// Divider at left+68, followed by a magnifier glyph near left+80. It is drawn
					// at full alpha when highlighted and at half alpha otherwise.
					graphics.DrawLine(pen, left + 68, y + 4, left + 68, bottom - 4);
					if (iconFlags == 3)
						PaintButtonHighlight(graphics, pen, left + 75, y);
					int alpha = iconFlags == 3 ? 255 : 128;
					Pen glassPen = new Pen(Color.FromArgb(alpha, 255, 255, 255), 1.7f);
					graphics.DrawEllipse(glassPen, left + 80, y + 6, 6, 6);
					graphics.DrawLine(glassPen, left + 81, y + 11, left + 77, y + 15);
					glassPen.Dispose();
				}
				normalBrush.Dispose();
				if (highlightBrush != null)
					highlightBrush.Dispose();
			}
			pen.Dispose();
			graphics.SmoothingMode = smoothingMode;
		}

		public int ComputeLabelWidth(int x, int y)
		{
			int buttonY;
			// The expanded bar sits at the header point; the collapsed bar sits at 68, the same
			// offset Paint uses for its flag 2 frame.
			if (this.IsExpanded())
			{
				Point buttonLocation = this.GetHeaderPoint();
				buttonY = buttonLocation.Y;
			}
			else
				buttonY = 68;
			return GadgetPanel.MeasureText(x, 16, y, buttonY);
		}

		public static int MeasureText(int x, int buttonsX, int y, int buttonsY)
		{
			return GadgetPanel.ComputeFittedWidth(x, buttonsX, y, buttonsY, 22);
		}

		public static int ComputeFittedWidth(
		  int x,
		  int buttonsX,
		  int y,
		  int buttonsY,
		  int iconOffset)
		{
			// Hit-tests the button bar rather than measuring. It returns 0 to 2 for the three
			// buttons, 3 for the 80 to 100 strip, and -1 for misses, including y outside buttonsY
			// to buttonsY+20.
			x -= buttonsX;
			int buttonsBottom = buttonsY + 20;
			if (y < buttonsY)
				return -1;
			if (y > buttonsBottom)
				return -1;
			if (x >= 0 && x <= 3 * iconOffset)
			{
				// Each slot is iconOffset wide, and only its first 15 pixels count. With offset
				// 22, x 30 gives slot 1 and 30 ≤ 37, so 1 is returned; x 40 fails the check and
				// gives -1; x 66 gives slot 3 and therefore -1.
				int index = x / iconOffset;
				if (index < 0)
					return -1;
				if (index > 2)
					return -1;
				if (x <= index * iconOffset + 15)
					return index;
				return -1;
			}
			if (x < 80)
				return -1;
			if (x > 100)
				return -1;
			return 3;
		}

		public void Paint(
		  Graphics graphics,
		  Rectangle clientRect,
		  int actionFlags,
		  bool grayTab,
		  int iconFlags)
		{
			if (this.placeholderEnabled)
				return;
			// The stored display size follows the client rectangle, except that its height is
			// replaced by the computed content height while expanded.
			this.displaySize = clientRect.Size;
			int clientWidth = clientRect.Width;
			int height = clientRect.Height;
			if (this.expanded)
			{
				int contentHeight = this.CalculateHeight();
				if (this.transparentSnapshot)
					this.displaySize.Height = contentHeight - SeparatorHeight;
				else
					this.displaySize.Height = contentHeight;
			}
			// Bit 1 draws the content, bit 4 fills the whole client area without a frame, and bit
			// 2 draws the collapsed button bar.
			if ((actionFlags & 1) != 0)
			{
				if (this.highlighted && this.screenshot != null)
					graphics.DrawImageUnscaled(this.screenshot, clientRect.Location);
				int topInset = PanelInset;
				int bottomInset = PanelInset;
				bool framed = true;
				int contentX = clientRect.X + 4;
				int contentY = clientRect.Y + topInset + 4;
				// Framed content is inset 4 pixels and then topInset+4 pixels down. Example: a
				// 130×120 display gives a 120×90 rectangle at (X+4, Y+14).
				Size contentSize = new Size(this.displaySize.Width - 10, this.displaySize.Height - 10 - (topInset + bottomInset));
				bool fullSize = (actionFlags & 4) != 0;
				if (this.transparentSnapshot || fullSize)
				{
					framed = false;
					contentX = clientRect.X;
					contentY = clientRect.Y;
					contentSize = this.displaySize;
				}
				Rectangle rect = new Rectangle(contentX, contentY, contentSize.Width, contentSize.Height);
				bool grayed = false;
				Point errorLocation = Point.Empty;
				if (this.gadget.LastReadError != null)
				{
					grayed = true;
					errorLocation = this.gadget.ErrorLocation(this.expanded, this.gadgetSidebarHeight);
				}
				// Expanded or transparent panels are composed through a key-colored bitmap, unless
				// full-size painting was requested.
				if ((this.transparentSnapshot || this.expanded) && !fullSize)
				{
					Bitmap maskImage = new Bitmap(clientWidth, height, PixelFormat.Format24bppRgb);
					Graphics gfx = Graphics.FromImage(maskImage);
					Brush brush = new SolidBrush(MaskColor);
					gfx.FillRectangle(brush, 0, 0, clientWidth, height);
					brush.Dispose();
					// The cached thumbnail goes straight onto the target graphics, not into the
					// mask bitmap.
					if (this.thumbnail != null)
						graphics.DrawImageUnscaled(this.thumbnail, clientRect.X, clientRect.Y);
					if (this.transparentSnapshot)
					{
						this.PaintContent(gfx, new Rectangle(new Point(0, 0), rect.Size), true, grayed);
						if (grayed)
							gfx.DrawImageUnscaled(global::ValnoVo.Resources.DataErrorFlat, errorLocation.X, errorLocation.Y);
					}
					else
					{
						contentX = clientRect.X;
						contentY = clientRect.Y;
					}
					gfx.Dispose();
					// Every pixel left in the key color becomes transparent, so only what the
					// gadget painted survives.
					maskImage.MakeTransparent(MaskColor);
					// The masked 24-bit image is copied into a new bitmap of default format, so
					// the transparency is kept when it is drawn onto the target.
					Bitmap image = new Bitmap(clientWidth, height);
					gfx = Graphics.FromImage(image);
					gfx.DrawImageUnscaled(maskImage, 0, 0);
					if (this.transparentSnapshot && this.expanded)
						this.DrawCellFrame(gfx, clientRect.X, clientRect.Y + height - HeaderHeight, clientWidth, 10, false, grayTab, iconFlags, !this.transparentSnapshot);
					gfx.Dispose();
					AppHelpers.ClearPixelsAt(image, this.clearPoints);
					graphics.DrawImageUnscaled(image, contentX, contentY);
					if (this.transparentSnapshot)
						this.displayLocation = new Point(contentX, contentY);
					else
					{
						// Opaque expanded panels are painted live into rect after the masked
						// image.
						this.PaintContent(graphics, rect, grayed);
						this.displayLocation = rect.Location;
					}
					image.Dispose();
					maskImage.Dispose();
				}
				else
				{
					this.PaintContent(graphics, rect, grayed);
					this.displayLocation = rect.Location;
				}
				if (framed)
				{
					// The border image starts at the top inset, and the error icon is positioned
					// relative to it.
					int borderY = clientRect.Y + topInset;
					graphics.DrawImageUnscaled(global::ValnoVo.Resources.Border5, clientRect.X, borderY);
					if (grayed)
						graphics.DrawImageUnscaled(global::ValnoVo.Resources.DataErrorFlat, errorLocation.X + clientRect.X, errorLocation.Y + borderY);
					if (this.expanded)
						this.DrawCellFrame(graphics, clientRect.X, clientRect.Y + height - HeaderHeight, clientWidth, 10, false, grayTab, iconFlags, true);
				}
			}
			if ((actionFlags & 2) != 0 && !this.expanded)
				this.DrawCellFrame(graphics, clientRect.X - 2, clientRect.Y + 68, clientWidth - 2, 10, false, grayTab, iconFlags, false);
		}

		private ColoredImage CreateMaskImage(
			Rectangle imageRect,
			Rectangle paddedRect,
			Color colorToMaskOut,
			Control metadata,
			bool grayFlag,
			Point errorLocation)
		{
			// Fills the bitmap with the key color, then has the gadget paint for the mask;
			// untouched pixels keep that color.
			Bitmap image = new Bitmap(imageRect.Width, imageRect.Height);
			Graphics gfx = Graphics.FromImage(image);
			Brush brush = new SolidBrush(colorToMaskOut);
			gfx.FillRectangle(brush, imageRect);
			brush.Dispose();
			this.gadget.PaintForMask(gfx, paddedRect, metadata, colorToMaskOut, grayFlag);
			if (grayFlag)
				gfx.DrawImageUnscaled(global::ValnoVo.Resources.DataError, errorLocation);
			if (this.expanded)
				this.DrawCellFrame(gfx, 0, this.gadgetSidebarHeight - HeaderHeight, 130, 10, true, false, -1, !this.gadget.TransparentInSidebar);
			gfx.Dispose();
			return new ColoredImage(image, colorToMaskOut);
		}

		public bool GetLocked()
		{
			return this.locked;
		}

		public void SetLocked(bool value)
		{
			this.locked = value;
		}

		public void UpdateSnapshot()
		{
			// Nothing is rebuilt while the visible flag is set, and the old cache is kept.
			if (this.visible)
				return;
			this.InvalidateContent();
			bool transparentInSidebar = this.gadget.TransparentInSidebar;
			this.layoutPending = false;
			if (!transparentInSidebar && !this.expanded)
				return;
			this.layoutPending = true;
			// Example: expanded with a computed height of 120 gives a 130×140 image and a 130×112
			// padded area.
			int contentHeight = this.CalculateHeight();
			if (this.expanded)
				contentHeight -= SeparatorHeight;
			Rectangle imageRect = new Rectangle(0, 0, 130, this.gadgetSidebarHeight);
			Rectangle paddedRect = new Rectangle(0, 0, 130, contentHeight);
			bool grayed = this.gadget.LastReadError != null;
			Point errorLocation = Point.Empty;
			if (grayed)
				errorLocation = this.gadget.ErrorLocation(this.expanded, this.gadgetSidebarHeight);
			Control metadata;
			// The same prepared metadata and cookie are shared by both renderings; the metadata is
			// disposed only after both are done.
			Cookie cookie = this.gadget.PrepareForPaintMask(paddedRect, out metadata);
			ColoredImage maskImage = this.CreateMaskImage(imageRect, paddedRect, MaskColor, metadata, grayed, errorLocation);
			// A second rendering against green gives CompareBitmaps a reference to set against the
			// magenta one.
			ColoredImage compareImage = this.CreateMaskImage(imageRect, paddedRect, Color.Green, metadata, grayed, errorLocation);
			if (metadata != null)
				metadata.Dispose();
			Bitmap snapshot = maskImage.GetImage();
			if (this.clearPoints == null)
				this.clearPoints = new List<Point>();
			// The thumbnail is a clone, so it stays independent of the mask image released below.
			this.thumbnail = (Bitmap)snapshot.Clone();
			AppHelpers.CompareBitmaps(maskImage, this.thumbnail, this.clearPoints, cookie, compareImage);
			// Opaque expanded panels keep only the thumbnail and clear points. They release the
			// mask images and return here without a temp file or a transparent snapshot.
			if (!transparentInSidebar)
			{
				maskImage.ReleaseImage();
				compareImage.ReleaseImage();
				return;
			}
			this.transparentSnapshot = true;
			try
			{
				// Failures creating or writing the file are swallowed, so the filename field may
				// be null or point at an incomplete file.
				this.sharedThumbnailFilename = Path.GetTempFileName();
				snapshot.Save(this.sharedThumbnailFilename, ImageFormat.Png);
			}
			catch
			{
			}
			if (this.highlighted)
			{
				// The screenshot takes the snapshot bitmap itself, and the mask's reference is set
				// to null before both renderings are released.
				this.screenshot = snapshot;
				maskImage.SetImage(null);
			}
			maskImage.ReleaseImage();
			compareImage.ReleaseImage();
		}

		/// <summary>
		/// Key color shared by Paint and UpdateSnapshot; GetTransparentColor exposes it to other
		/// code.
		/// </summary>
		private static Color MaskColor = Color.Magenta;
	}
}
