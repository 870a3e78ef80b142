/*
 * Sizes, paints and hit-tests a chart gadget in a sidebar, and bridges chart settings persistence
 * and gauge styling to the data layer. SidebarPresenter derives its content height from the
 * attached chart info. It paints either a placeholder, the chart face, or a composite that uses a
 * colour-keyed transparency mask, and it draws and hit-tests a capsule-shaped button bar.
 * RefreshMask builds the mask state that PaintSidebar reads later, so it should run again after
 * the chart info, expansion or snapshot settings change. MaskedBitmap pairs a rendered bitmap with
 * the background colour it was filled with. PersistWrapper forwards serialization calls and
 * encrypts or decrypts secure strings, while GaugeStyle swaps a gauge's back colour and font and
 * restores them.
 */
using System;
using System.IO;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Collections.Generic;
using System.Windows.Forms;
using ValnoVo.Data;

namespace ValnoVo
{
	/// <summary>
	/// Holds the layout and mask state for one gadget. m_originalHeight is recomputed whenever the
	/// chart info or expansion changes, and the temp bitmaps and mask file live until
	/// DisposeResources or the next RefreshMask.
	/// </summary>
	internal class SidebarPresenter
	{

		/// <summary>
		/// Fallback height, used when no chart info is attached or when the computed height comes
		/// out as zero.
		/// </summary>
		private const int RequestedMinimumSize = 120;
		/// <summary>
		/// Extra height added to m_originalHeight while the button bar is expanded.
		/// </summary>
		internal const int ExpandedOffset = 20;

		/// <summary>
		/// Taken off the height when the gadget is expanded, both for the mask area and for the
		/// painted size when masked.
		/// </summary>
		internal const int InsetSize = 8;
		/// <summary>
		/// Used by DrawControlBar as both the left shift and the corner radius of the bar.
		/// </summary>
		internal const int BarHeight = 10;
		/// <summary>
		/// Distance from the bottom of the gadget to the top of the button bar.
		/// </summary>
		internal const int BottomMargin = 24;

		/// <summary>
		/// While true, PaintSidebar returns at once and PaintGadget draws only the placeholder.
		/// </summary>
		private bool _dataMissing = true;
		/// <summary>
		/// Last painted size. While expanded, its height is replaced with the computed content
		/// height.
		/// </summary>
		private Size m_size;
		private bool m_buttonbar;
		/// <summary>
		/// Path of the temp PNG that RefreshMask saves. DisposeResources deletes the file and
		/// clears the path.
		/// </summary>
		private string m_maskImage;
		/// <summary>
		/// Set only by RefreshMask when the chart is transparent in the sidebar. It switches
		/// PaintSidebar to the masked composite path.
		/// </summary>
		private bool m_tmpImageMasked;
		private BaseInfo m_baseInfo;
		/// <summary>
		/// Clone of the magenta-background render after ApplyGlowEffect has processed it. It is
		/// drawn beneath the composite image.
		/// </summary>
		private Bitmap _tempImageNormal;

		/// <summary>
		/// Points produced by ApplyGlowEffect. PaintSidebar clears these pixels in the composite
		/// image before drawing it.
		/// </summary>
		private List<Point> _hotSpots;
		private bool m_maskValid;
		/// <summary>
		/// Computed height plus ExpandedOffset while expanded. BottomAnchor and the mask gadget
		/// bounds are based on it.
		/// </summary>
		private int m_originalHeight;
		private ChartCustomizer m_customizer;
		/// <summary>
		/// Top-left corner where the gadget image was last drawn.
		/// </summary>
		private Point _referencePoint;
		private bool m_keepSnapshot;
		/// <summary>
		/// Mask bitmap kept after RefreshMask only when KeepSnapshot is set. It is drawn first
		/// under the gadget.
		/// </summary>
		private Bitmap _backgroundImage;
		/// <summary>
		/// While set, any attempt to change IsExpanded leaves the bar collapsed.
		/// </summary>
		private bool m_locked;
		/// <summary>
		/// Makes ComputeHeight use the snapshot height even when there are several charts.
		/// </summary>
		private bool m_forceFullHeight;
		private bool m_hovered;
		/// <summary>
		/// While set, RefreshMask does nothing and keeps the existing mask resources.
		/// </summary>
		private bool m_frozen;

		internal static Color TransparencyKey
		{
			get { return s_transparentColor; }
		}

		/// <summary>
		/// Colour key used as the transparent background of the mask render and by MakeTransparent
		/// in the composite.
		/// </summary>
		private static Color s_transparentColor = Color.Magenta;


		public SidebarPresenter()
		{
			_dataMissing = true;
			// No chart info is attached yet, so this always yields RequestedMinimumSize (120).
			m_originalHeight = this.ComputeHeight();
		}

		/// <summary>
		/// For one chart, or when forced, the height is the snapshot height. Otherwise it is the
		/// largest item MarginHeight, but any item with zero stops the scan with 0. For example,
		/// items 90 and 140 give 140, while items 90 and 0 fall back to 120. An empty item list
		/// also gives 120.
		/// </summary>
		internal int ComputeHeight()
		{
			if (m_baseInfo == null)
			{
				return RequestedMinimumSize;
			}
			GlobalInfo globalInfo = m_baseInfo.GlobalInfo;

			int minHeight = 0;
			if (this.m_forceFullHeight || globalInfo == null || globalInfo.NumCharts <= 1)
			{
				minHeight = m_baseInfo.SnapshotHeight;
			}
			else
			{
				foreach (ChartItem item in globalInfo.Items)
				{
					int itemMinHeight = item.MarginHeight;
					if (itemMinHeight == 0)
					{
						minHeight = itemMinHeight;
						break;
					}
					minHeight = Math.Max(minHeight, itemMinHeight);
				}
			}

			if (minHeight == 0)
			{
				return RequestedMinimumSize;
			}
			return minHeight;
		}

		public ChartCustomizer Style
		{
			get { return this.m_customizer; }
			set { this.m_customizer = value; }
		}

		public BaseInfo ChartInfo
		{
			get { return m_baseInfo; }
			set
			{
				m_baseInfo = value;
				// Keeps the stored height consistent with the new info, including the expanded
				// offset.
				m_originalHeight = this.ComputeHeight();
				if (m_buttonbar)
				{
					m_originalHeight += ExpandedOffset;
				}
			}
		}

		public bool ShowPlaceholder
		{
			get { return _dataMissing; }
			set { _dataMissing = value; }
		}

		public bool KeepSnapshot
		{
			get { return m_keepSnapshot; }
			set { m_keepSnapshot = value; }
		}

		public bool IsFrozen
		{
			get { return this.m_frozen; }
			set { this.m_frozen = value; }
		}

		public Point LastLocation
		{
			get { return _referencePoint; }
		}

		public bool IsExpanded
		{
			get { return m_buttonbar; }
			set
			{
				// Work is done only on an actual change. While locked, the bar is forced closed
				// and the height is not recomputed.
				if (m_buttonbar != value)
				{
					if (m_locked)
					{
						m_buttonbar = false;
						return;
					}
					else
					{
						m_originalHeight = this.ComputeHeight();
						if (value)
						{
							m_originalHeight += SidebarPresenter.ExpandedOffset;
						}
						m_buttonbar = value;
					}
				}
			}
		}

		public bool IsLocked
		{
			get { return m_locked; }
			set { m_locked = value; }
		}

		public bool IsHovered
		{
			get { return this.m_hovered; }
			set { this.m_hovered = value; }
		}

		public bool HasMask
		{
			get { return this.m_maskValid; }
		}

		public Point BottomAnchor
		{
			// For example, a height of 140 gives y = 116, which is the top of the expanded button
			// bar.
			get { return new Point(0, m_originalHeight - BottomMargin); }
		}

		public string TempFilePath
		{
			get { return m_maskImage; }
		}

		public int ContentHeight
		{
			get { return m_originalHeight; }
		}

		public Size CurrentSize
		{
			get { return m_size; }
		}

		public bool ForceFullHeight
		{
			get { return m_forceFullHeight; }
			set { m_forceFullHeight = value; }
		}

		public void ClearResources()
		{
			this.DisposeResources();
		}

		/// <summary>
		/// Shared by ClearResources and ReleaseResources. It also clears the masked flag, so
		/// PaintSidebar falls back to the unmasked paths until RefreshMask runs again.
		/// </summary>
		private void DisposeResources()
		{
			if (m_maskImage != null)
			{
				Helpers.DeleteFileSafe( m_maskImage );
				m_maskImage = null;
			}

			m_tmpImageMasked = false;

			if (_tempImageNormal != null)
			{
				_tempImageNormal.Dispose();
				_tempImageNormal = null;
			}

			if (_backgroundImage != null)
			{
				_backgroundImage.Dispose();
				_backgroundImage = null;
			}
		}

		/// <summary>
		/// Lets the customizer prepare before the chart info paints itself. m_baseInfo must be set.
		/// </summary>
		private void PaintGadgetFace(Graphics g, Rectangle gadgetBounds, bool disableInteraction, bool mayMask)
		{
			if (m_customizer != null)
			{
				m_customizer.Prepare();
			}

			m_baseInfo.PaintToGraphics( g, gadgetBounds, disableInteraction, mayMask );
		}

		/// <summary>
		/// Paint the gadget face, or the placeholder while data is missing.
		/// </summary>
		private void PaintGadget(Graphics g, Rectangle bounds, bool mayMask)
		{
			// Centres the placeholder. For example, 130x140 bounds with a 32x32 image put it at
			// offset (49, 54).
			if (this._dataMissing)
			{
				Image placeHolder = PresenterResources.PlaceHolder;
				int x = bounds.X + ((bounds.Width - placeHolder.Width) / 2);
				int y = bounds.Y + ((bounds.Height - placeHolder.Height) / 2);
				g.DrawImageUnscaled(PresenterResources.PlaceHolder, x, y);
			}
			else
			{
				// Renders the face at the origin of an offscreen bitmap of the same size, then
				// copies it unscaled to the bounds.
				Bitmap image = new Bitmap(bounds.Width, bounds.Height);
				Graphics gr = Graphics.FromImage(image);
				this.PaintGadgetFace(gr, new Rectangle(0, 0, bounds.Width, bounds.Height), false, mayMask);
				gr.Dispose();
				g.DrawImageUnscaled(image, bounds.X, bounds.Y);
				image.Dispose();
			}
		}

		/// <summary>
		/// Dispose the temp image for the mask.
		/// </summary>
		public void ReleaseResources()
		{
			this.DisposeResources();
		}

		/// <summary>
		/// Draws a 2x7 bar starting 7 px below y with antialiasing off for crisp edges. It returns
		/// x+3 as the next drawing position.
		/// </summary>
		private static int DrawBarButton(Graphics g, Brush brush, int x, int y)
		{
			SmoothingMode smoothingMode = g.SmoothingMode;
			g.SmoothingMode = SmoothingMode.None;
			g.FillRectangle(brush, x, y + 7, 2, 7);
			g.SmoothingMode = smoothingMode;
			return x + 3;
		}

		/// <summary>
		/// Draws a 6-px-wide triangle spanning y+6 to y+14 with its tip at y+10, pointing left or
		/// right. It returns x+8 as the next position.
		/// </summary>
		private static int DrawTriangleButton(Graphics g, Brush brush, int x, int y, bool left)
		{
			Point[] points = new Point[3];
			if (left)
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

			g.FillPolygon(brush, points);

			return x + 8;
		}

		/// <summary>
		/// Draws a 14 px translucent white halo with an outline, marking the hovered button.
		/// </summary>
		private static void DrawCircleButton(Graphics g, Pen pen, int x, int y)
		{
			y += 3;
			Brush brush = new SolidBrush(Color.FromArgb(48, 255, 255, 255));
			g.FillEllipse(brush, x, y, 14, 14);
			brush.Dispose();
			g.DrawEllipse(pen, x, y, 14, 14);
		}

		public void DrawControlBar(Graphics g, int x, int y, int width, bool minimized, int hoveredButton)
		{
			// Shifts the bar left by BarHeight and widens it by 20, using BarHeight as the corner
			// radius. The background is drawn.
			DrawGadgetButtons(g, x - BarHeight, y, width + 20, BarHeight, false, minimized, hoveredButton, false);
		}

		private void DrawGadgetButtons(Graphics g, int x, int y, int width, int margin, bool forMask, bool minimized, int hoveredButton, bool noBackground)
		{
			// The search button is hidden while the gadget is hovered. Buttons are spaced 22 px
			// apart in half-transparent white.
			DrawSliderBar(g, x, y, width, margin, forMask, minimized, hoveredButton, noBackground, this.m_hovered, Color.FromArgb(128, 255, 255, 255), 22);
		}

		/// <summary>
		/// Draws a capsule running from x+radius to x+width-radius, with a height of twice the
		/// radius. For example, x=0, width=130 and radius=10 give straight edges from 20 to 110 and
		/// a bottom at y+20. For the mask, the pen and fill are solid black and no glyphs are
		/// drawn. hoveredButton uses 0 to 2 for the media buttons, 3 for search and -1 for none.
		/// </summary>
		internal static void DrawSliderBar(Graphics g, int x, int y, int width, int radius, bool forMask, bool minimized, int hoveredButton, bool noBackground, bool hideSearch, Color color, int spacing)
		{
			int diameter = radius * 2;
			int left = x + diameter;
			width -= diameter;
			int right = x + width;
			int bottom = y + diameter;

			SmoothingMode smoothingMode = g.SmoothingMode;
			g.SmoothingMode = SmoothingMode.AntiAlias;

			Pen pen;
			if (forMask)
			{
				pen = new Pen(Color.Black);
			}
			else
			{
				pen = new Pen(color);
			}

			if (!noBackground)
			{
				Brush background;
				if (forMask)
				{
					background = new SolidBrush(Color.Black);
				}
				else
				{
					background = new SolidBrush(Color.FromArgb(200, 64, 64, 64));
				}

				GraphicsPath path = new GraphicsPath();
				path.AddLine(left, y, right, y);
				path.AddArc(right - radius, y, diameter, diameter, -90f, 180f);
				path.AddLine(right, bottom, left, bottom);
				path.AddArc(left - radius, y, diameter, diameter, 90f, 180f);
				path.CloseFigure();
				g.FillPath(background, path);
				g.DrawPath(pen, path);
				path.Dispose();
				background.Dispose();
			}

			if (!forMask)
			{
				Brush normalBrush = new SolidBrush(color);
				Brush hotBrush = null;
				if (hoveredButton != -1)
				{
					// The hot brush is the bar colour at full opacity.
					hotBrush = new SolidBrush(Color.FromArgb(255, color));
				}

				// previous
				Brush brush = normalBrush;
				if (hoveredButton == 0)
				{
					DrawCircleButton(g, pen, left - 3, y);
					brush = hotBrush;
				}
				int next = DrawBarButton(g, brush, left, y) - 1;
				DrawTriangleButton(g, brush, next, y, true);

				// play / pause
				brush = normalBrush;
				if (hoveredButton == 1)
				{
					DrawCircleButton(g, pen, left + spacing - 2, y);
					brush = hotBrush;
				}
				if (minimized)
				{
					next = DrawBarButton(g, brush, left + spacing + 3, y);
					DrawBarButton(g, brush, next, y);
				}
				else
				{
					DrawTriangleButton(g, brush, left + spacing + 3, y, false);
				}

				// next
				brush = normalBrush;
				if (hoveredButton == 2)
				{
					DrawCircleButton(g, pen, left + 2 * spacing - 1, y);
					brush = hotBrush;
				}
				next = DrawTriangleButton(g, brush, left + 2 * spacing + 2, y, false);
				DrawBarButton(g, brush, next - 1, y);

				// Draws the separator at left+68 and the magnifier glyph near left+80, the same x
				// range that HitTestSegment maps to index 3.
				if (!hideSearch)
				{
					g.DrawLine(pen, left + 68, y + 4, left + 68, bottom - 4);
					if (hoveredButton == 3)
					{
						DrawCircleButton(g, pen, left + 75, y);
					}

					Pen searchPen = new Pen(Color.FromArgb(hoveredButton == 3 ? 255 : 128, 255, 255, 255), 1.7f);
					g.DrawEllipse(searchPen, left + 80, y + 6, 6, 6);
					g.DrawLine(searchPen, left + 81, y + 11, left + 77, y + 15);
					searchPen.Dispose();
				}

				normalBrush.Dispose();
				if (hotBrush != null)
				{
					hotBrush.Dispose();
				}
			}

			pen.Dispose();
			g.SmoothingMode = smoothingMode;
		}

		public int HitTestSlider(int x, int y)
		{
			int top;
			// The expanded bar sits at the bottom anchor. The collapsed bar is at y=68, where
			// PaintSidebar draws it.
			if (this.IsExpanded)
			{
				top = this.BottomAnchor.Y;
			}
			else
			{
				top = 68;
			}
			return HitTest( x, 16, y, top );
		}

		public static int HitTest(int x, int leftMarginX, int y, int topMarginY)
		{
			return HitTestSegment( x, leftMarginX, y, topMarginY, 22 );
		}

		/// <summary>
		/// Accepts y from top to top+20 inclusive. With riftHeight 22, x offsets 0 to 15 map to 0,
		/// 22 to 37 to 1, and 44 to 59 to 2. Gaps between them, and offset 66, return -1, while
		/// offsets 80 to 100 return 3. For example, offset 30 gives 1 and offset 40 gives -1.
		/// </summary>
		public static int HitTestSegment(int x, int leftMarginX, int y, int topMarginY, int riftHeight)
		{
			int xCoord = x - leftMarginX;
			int bottomMarginY = topMarginY + 20;
			if (y >= topMarginY && y <= bottomMarginY)
			{
				if (xCoord >= 0 && xCoord <= 3*riftHeight)
				{
					int index = xCoord / riftHeight;
					if (index >= 0 && index <= 2)
					{
						if (xCoord > index * riftHeight + 15)
						{
							return -1;
						}
						else
						{
							return index;
						}
					}
					else
					{
						return -1;
					}
				}
				else if (xCoord >= 80 && xCoord <= 100)
				{
					return 3;
				}
			}
			return -1;
		}

		/// <summary>
		/// Bit 1 of viewMode paints the gadget. Bit 4 forces the direct full-bounds path with no
		/// border. Bit 2 draws the collapsed bar. m_baseInfo must be set once data is present.
		/// </summary>
		public void PaintSidebar(Graphics g, Rectangle bounds, int viewMode, bool minimized, int hoveredButton)
		{
			if (_dataMissing)
			{
				return;
			}

			m_size = bounds.Size;

			int width = bounds.Width;
			int height = bounds.Height;

			if (m_buttonbar)
			{
				int min = ComputeHeight();
				if (!m_tmpImageMasked)
				{
					m_size.Height = min;
				}
				else
				{
					m_size.Height = min - InsetSize;
				}
			}

			if ((viewMode & 1) != 0)
			{
				if (m_keepSnapshot && _backgroundImage != null)
				{
					g.DrawImageUnscaled(_backgroundImage, bounds.Location);
				}

				int marginTop = 10;
				int marginBottom = 10;
				bool drawBorder = true;
				int chartOffsetX = bounds.X + 4;
				int chartOffsetY = bounds.Y + marginTop + 4;
				// Unmasked charts sit inside a border. For example, a 130x140 size gives a 120x100
				// chart at bounds offset (4, 14).
				Size chartSize = new Size(m_size.Width - 10, m_size.Height - 10 - (marginTop + marginBottom));
				bool alwaysMask = (viewMode & 4) != 0;
				if (m_tmpImageMasked || alwaysMask)
				{
					drawBorder = false;
					chartOffsetX = bounds.X;
					chartOffsetY = bounds.Y;
					chartSize = m_size;
				}

				Rectangle imageBounds = new Rectangle(chartOffsetX, chartOffsetY, chartSize.Width, chartSize.Height);

				//
				// is image masked and do we need the buttonbar?
				//
				bool showSnapshotError = false;
				Point errorPos = Point.Empty;
				if (m_baseInfo.LastReadError != null)
				{
					showSnapshotError = true;
					errorPos = this.m_baseInfo.ErrorLocation( this.m_buttonbar, this.m_originalHeight );
				}

				// The direct paint is used only when neither masked nor expanded, or when forced
				// by bit 4. Otherwise a composite is built.
				if (!m_tmpImageMasked && !m_buttonbar || alwaysMask)
				{
					this.PaintGadget(g, imageBounds, showSnapshotError);
					this._referencePoint = imageBounds.Location;
				}
				else
				{
					// Starts from a magenta-filled 24-bit canvas, so everything left unpainted
					// becomes transparent after MakeTransparent.
					Bitmap transparentImage = new Bitmap(width, height, PixelFormat.Format24bppRgb);
					Graphics trans = Graphics.FromImage(transparentImage);
					Brush whole = new SolidBrush(s_transparentColor);
					trans.FillRectangle(whole, 0, 0, width, height);
					whole.Dispose();

					if (this._tempImageNormal != null)
					{
						g.DrawImageUnscaled(this._tempImageNormal, bounds.X, bounds.Y);
					}

					if (m_tmpImageMasked)
					{
						this.PaintGadgetFace(trans, new Rectangle(new Point(0, 0), imageBounds.Size), true, showSnapshotError);

						if (showSnapshotError)
						{
							trans.DrawImageUnscaled(PresenterResources.DataErrorFlat, errorPos.X, errorPos.Y);
						}
					}
					else
					{
						// When only expanded, the composite is drawn at the bounds origin and the
						// normal face is painted over it afterwards.
						chartOffsetX = bounds.X;
						chartOffsetY = bounds.Y;
					}
					trans.Dispose();

					transparentImage.MakeTransparent(s_transparentColor);
					// Copies the keyed image into a bitmap with alpha, so the button bar can be
					// blended on top.
					Bitmap image = new Bitmap(width, height);
					trans = Graphics.FromImage(image);
					
					trans.DrawImageUnscaled(transparentImage, 0, 0);
					if (m_tmpImageMasked && m_buttonbar)
					{
						// In this branch the flag is always true, so the bar background is drawn.
						this.DrawGadgetButtons(trans, bounds.X, bounds.Y + height - BottomMargin, width, 10, false, minimized, hoveredButton, !m_tmpImageMasked);
					}
					trans.Dispose();
					transparentImage.Dispose();

					// Clears the glow hot-spot pixels recorded by RefreshMask before the composite
					// is shown.
					Helpers.ClearPixels( image, _hotSpots );
					g.DrawImageUnscaled(image, chartOffsetX, chartOffsetY);
					if (!m_tmpImageMasked)
					{
						this.PaintGadget(g, imageBounds, showSnapshotError);
						this._referencePoint = imageBounds.Location;
					}
					else
					{
						this._referencePoint = new Point(chartOffsetX, chartOffsetY);
					}

					image.Dispose();
				}

				//
				// Draw the buttomBar
				//
				if (drawBorder)
				{
					int posy = bounds.Y + marginTop;
					g.DrawImageUnscaled( PresenterResources.Border5, bounds.X, posy );

					if (showSnapshotError)
					{
						g.DrawImageUnscaled( PresenterResources.DataErrorFlat, errorPos.X + bounds.X, errorPos.Y + posy );
					}

					if (m_buttonbar)
					{
						// Inside the border the buttons are drawn without a capsule background.
						this.DrawGadgetButtons(g, bounds.X, bounds.Y + height - BottomMargin, width, 10, false, minimized, hoveredButton, true);
					}
				}
			}

			if ((viewMode & 2) != 0 && !m_buttonbar)
			{
				this.DrawGadgetButtons(g, bounds.X - 2, bounds.Y + 68, width - 2, 10, false, minimized, hoveredButton, false);
			}
		}

		/// <summary>
		/// Renders one mask candidate of size gadgetBounds on a solid background. The caller owns
		/// the returned bitmap. The bar is drawn in black for the mask, with its background omitted
		/// unless the chart is transparent in the sidebar.
		/// </summary>
		private MaskedBitmap PrepareForBackgroundImage(Rectangle gadgetBounds, Rectangle imageBounds, Color imageColor, Control ownerControl, bool showSnapshotError, Point errorPos)
		{
			Bitmap image = new Bitmap(gadgetBounds.Width, gadgetBounds.Height);
			Graphics g = Graphics.FromImage(image);

			Brush brush = new SolidBrush(imageColor);
			g.FillRectangle(brush, gadgetBounds);
			brush.Dispose();

			m_baseInfo.PaintForMask(g, imageBounds, ownerControl, imageColor, showSnapshotError);

			if (showSnapshotError)
			{
				g.DrawImageUnscaled(PresenterResources.DataError, errorPos);
			}

			if (m_buttonbar)
			{
				this.DrawGadgetButtons(g, 0, this.m_originalHeight - BottomMargin, 130, 10, true, false, -1, !this.m_baseInfo.TransparentInSidebar);
			}
			g.Dispose();

			return new MaskedBitmap(image, imageColor);
		}

		/// <summary>
		/// This routine updates the transparency mask.
		/// </summary>
		public void RefreshMask()
		{
			// Exits before disposal, so a frozen gadget keeps its previous mask and images.
			if (m_frozen)
			{
				return;
			}

			this.DisposeResources();

			bool hasButtonbarImageMask = this.m_baseInfo.TransparentInSidebar;
			this.m_maskValid = false;
			// Without transparency or an expanded bar, no mask is built and HasMask stays false.
			if (!hasButtonbarImageMask && !m_buttonbar)
			{
				return;
			}

			this.m_maskValid = true;
			int maskHeight = this.ComputeHeight();
			if (m_buttonbar)
			{
				maskHeight -= InsetSize;
			}
			// The mask is always 130 px wide. The gadget area spans the full stored height, while
			// the chart area may be InsetSize shorter.
			Rectangle gadgetBounds = new Rectangle(0, 0, 130, this.m_originalHeight);
			Rectangle imageBounds = new Rectangle(0, 0, 130, maskHeight);
			Control ownerControl;
			bool showSnapshotError = !(this.m_baseInfo.LastReadError == null);
			Point errorLocation = Point.Empty;

			if (showSnapshotError)
			{
				// Determine the position for the error snapshot (drawn directly graphics)

				errorLocation = this.m_baseInfo.ErrorLocation(this.m_buttonbar, this.m_originalHeight);
			}

			// Prepare the charts
			MaskInfo maskInfo = m_baseInfo.PrepareForPaintMask(imageBounds, out ownerControl);

			// Renders twice, identical except for the magenta or green background. Both renders
			// and the clone are passed to ApplyGlowEffect.
			MaskedBitmap transparentBackground = this.PrepareForBackgroundImage(gadgetBounds, imageBounds, s_transparentColor, ownerControl, showSnapshotError, errorLocation);
			MaskedBitmap normalBackground = this.PrepareForBackgroundImage(gadgetBounds, imageBounds, Color.Green, ownerControl, showSnapshotError, errorLocation);

			// The owner control is needed by both renders, so it is disposed only after the second
			// one.
			if (ownerControl != null)
			{
				ownerControl.Dispose();
			}

			Bitmap temp = transparentBackground.Bitmap;
			if (_hotSpots == null)
			{
				_hotSpots = new List<Point>();
			}

			_tempImageNormal = (Bitmap)temp.Clone();
			Helpers.ApplyGlowEffect( transparentBackground, _tempImageNormal, _hotSpots, maskInfo, normalBackground);

			// When only expanded, just the processed clone is kept and the masked flag stays
			// false.
			if (!hasButtonbarImageMask)
			{
				transparentBackground.DisposeBitmap();
				normalBackground.DisposeBitmap();
				return;
			}

			m_tmpImageMasked = true;

			try
			{
				// Exceptions from creating or saving the temp file are caught and ignored, and
				// m_maskImage keeps whatever value it reached.
				m_maskImage = Path.GetTempFileName();
				temp.Save(m_maskImage, System.Drawing.Imaging.ImageFormat.Png);
			}
			catch
			{
			}

			if (this.m_keepSnapshot)
			{
				// Hands the bitmap over to _backgroundImage and detaches it from the wrapper, so
				// DisposeBitmap below skips it.
				this._backgroundImage = temp;
				transparentBackground.Bitmap = null;
			}
			transparentBackground.DisposeBitmap();
			normalBackground.DisposeBitmap();
		}
	}

	/// <summary>
	/// Pairs a bitmap with the colour it was filled with. Replacing Bitmap with null detaches
	/// ownership.
	/// </summary>
	internal class MaskedBitmap
	{
		Bitmap _image;
		Color _color;

		public MaskedBitmap(Bitmap image, Color color)
		{
			this._image = image;
			this._color = color;
		}

		public Bitmap Bitmap
		{
			get { return _image; }
			set { _image = value; }
		}

		public Color MaskColor
		{
			get { return _color; }
		}

		/// <summary>
		/// Disposes the bitmap but keeps the reference.
		/// </summary>
		public void DisposeBitmap()
		{
			if (this._image != null)
			{
				this._image.Dispose();
			}
		}
	}

	/// <summary>
	/// Adapts the data layer's persistence interface to an underlying persist object. The saving
	/// flag decides the direction of secure strings.
	/// </summary>
	internal class PersistWrapper : ValnoVo.Data.IPersistWrapper
	{
		SysaVo.DravoTec.Base.IPersistBase _persistBase;
		ISecureText _secureText;
		bool _saving;
		PersWrapperFlags _flags;

		/// <summary>
		/// Flags start as Default. SecureText must be assigned before SerializeSecure is used.
		/// </summary>
		public PersistWrapper(SysaVo.DravoTec.Base.IPersistBase persistBase, bool saving)
		{
			this._persistBase = persistBase;
			this._saving = saving;
			this._flags = PersWrapperFlags.Default;
		}

		void ValnoVo.Data.IPersistWrapper.Serialize(string name, ref int value, int defValue)
		{
			this._persistBase.Serialize(name, ref value, defValue);
		}

		void ValnoVo.Data.IPersistWrapper.Serialize(string name, ref bool value, bool defValue)
		{
			this._persistBase.Serialize(name, ref value, defValue);
		}

		object ValnoVo.Data.IPersistWrapper.Serialize(string name, Enum value, Enum defValue)
		{
			return this._persistBase.Serialize(name, value, defValue);
		}

		public void Serialize(string name, ref string value)
		{
			this._persistBase.Serialize(name, ref value);
		}

		ValnoVo.Data.PersWrapperFlags IPersistWrapper.Flags
		{
			get
			{
				return this._flags;
			}
			set
			{
				this._flags = value;
			}
		}


		ISecureText IPersistWrapper.SecureText
		{
			get
			{
				return this._secureText;
			}
			set
			{
				this._secureText = value;
			}
		}

		/// <summary>
		/// On save, a ciphertext copy is written and the caller's value is left unchanged. On load,
		/// the stored text is read and then decrypted in place.
		/// </summary>
		void ValnoVo.Data.IPersistWrapper.SerializeSecure(string name, ref string value)
		{
			if (this._saving)
			{
				string val = this._secureText.Encrypt(value);
				this.Serialize(name, ref val);
			}
			else
			{
				this.Serialize(name, ref value);
				value = this._secureText.Decrypt(value);
			}
		}
	}

	/// <summary>
	/// Makes a gauge paint on the transparency key with an enlarged font, and restores the colour
	/// and font captured at construction.
	/// </summary>
	internal class GaugeStyle : ChartCustomizer
	{
		DravoTec.WinForms.Gauge.BaseGauge _gauge;
		Color _backupBackColor;
		DravoTec.WinForms.Gauge.GaugeFont _backupGaugeFont;
		GaugeStyleFlags _lastFontState;
		DravoTec.WinForms.Gauge.GaugeFont _tempFont;
		DravoTec.WinForms.Gauge.GaugeFontSize _tempFontSize;

		public GaugeStyle(DravoTec.WinForms.Gauge.BaseGauge gauge)
		{
			this._gauge = gauge;
			this._backupBackColor = gauge.BackColor;
			this._backupGaugeFont = gauge.Font;
		}

		/// <summary>
		/// The back colour changes only when the font is not overridden. The font size is raised to
		/// XLarge for radial gauges and Medium otherwise. The cached temp font is rebuilt only when
		/// its family or size no longer matches, and the old one is disposed.
		/// </summary>
		public void ApplyStyle(bool needsUpdate)
		{
			if ((this._lastFontState & GaugeStyleFlags.OverridenFont) == 0)
			{
				_gauge.BackColor = SidebarPresenter.TransparencyKey;
			}

			DravoTec.WinForms.Gauge.GaugeFontSize leastFontSize;
			if (this._gauge is DravoTec.WinForms.Gauge.RadialGauge)
			{
				leastFontSize = DravoTec.WinForms.Gauge.GaugeFontSize.XLarge;
			}
			else
			{
				leastFontSize = DravoTec.WinForms.Gauge.GaugeFontSize.Medium;
			}

			if (_tempFont != null)
			{
				if (_tempFont.FontFamily.Name != _backupGaugeFont.FontFamily.Name ||
					_tempFontSize != leastFontSize)
				{
					_tempFont.Dispose();
					_tempFont = null;
				}
			}

			if (_tempFont == null)
			{
				_tempFont = new DravoTec.WinForms.Gauge.GaugeFont(
						_backupGaugeFont.FontFamily,
						leastFontSize,
						_backupGaugeFont.Style);
				_tempFontSize = leastFontSize;
			}
			_gauge.Font = _tempFont;
		}

		/// <summary>
		/// The back colour is always restored. The font is restored, and the temp font disposed,
		/// only when the font is not overridden.
		/// </summary>
		void ChartCustomizer.RestoreDefaultColorsAndFont(bool needsUpdate)
		{
			_gauge.BackColor = _backupBackColor;
			if ((this._lastFontState & GaugeStyleFlags.OverridenFont) == 0)
			{
				_gauge.Font = _backupGaugeFont;
				if (_tempFont != null)
				{
					_tempFont.Dispose();
					_tempFont = null;
				}
			}
		}

		void ChartCustomizer.Prepare()
		{
		}

		GaugeStyleFlags ChartCustomizer.LastFontState
		{
			get
			{
				return _lastFontState;
			}
			set
			{
				_lastFontState = value;
			}
		}
	}
}
