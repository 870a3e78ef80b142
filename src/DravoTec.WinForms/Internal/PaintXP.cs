/*
 * Paints command items (toolbar buttons, list and menu rows, separators and combo parts) and
 * measures them for layout. SetImage supplies a horizontal image strip of cells m_wImage wide, and
 * the button size and text indent are derived from it and the gap. Paint is the central routine:
 * it fills a list's image column, draws separators for null commands, then the background and
 * frame for selected or checked items, then the image or check glyph, an optional drop-down
 * selector and the text. OnDrawItem goes through Paint using the shared static s_paintMenuCommand.
 * Brushes, pens, bitmaps and ImageAttributes are created lazily, cached on the instance and
 * released by Dispose; drawing calls SyncSystem first when m_synced is false or the menu brush is
 * null.
 */
namespace DravoTec.WinForms.Internal
{
	using System;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.Drawing.Text;
	using System.Drawing.Imaging;
	using System.Windows.Forms;

	/// <summary>
	/// Defines and implements command paint class.
	/// </summary>
	public sealed partial class PaintXP : ICommandPaint, IUIPaint
	{
		/// <summary>
		/// Logical pixel width of the selector strip and base of the IndentText offset; doubled and
		/// scaled it gives the default 22-logical-pixel button used until SetImage is called.
		/// </summary>
		const int kSizeSmall = 11;
		/// <summary>
		/// Bit masks tested against CommandStates cast to int; in Paint, Disabled and Bold are
		/// tested together so that bold items never get the disabled text brush.
		/// </summary>
		const int kStateChecked = 1;
		const int kStateDisabled = 2;
		const int kStateBold = 4;
		const int kStateDropDown = 16;
		/// <summary>
		/// Tested against the OR of the paint style and the command style, so either one can force
		/// text-only drawing.
		/// </summary>
		const int kStyleTextOnly = 512;
		/// <summary>
		/// Also the default paint style set by the constructor; when this bit is clear, DrawImage
		/// turns a Ghosted request into Normal.
		/// </summary>
		const int kPaintStyleGhostImages = 1;

		readonly int m_wGap;
		readonly int m_wGapSep;
		/// <summary>
		/// Cache indexed by ImageVariant value (0 Normal, 1 Ghosted, 2 Grayscale); slot 0 carries
		/// no color matrix and is also used for the second pass of Ghosted drawing.
		/// </summary>
		readonly ImageAttributes[] m_imageAttrib = new ImageAttributes[3];
		readonly ColorScheme m_colorScheme;
		int m_wButton;
		int m_hButton;
		/// <summary>
		/// Width of the left image column in list mode; text starts after it, and it is kept at
		/// button width plus 2.
		/// </summary>
		int m_wIndentText;
		int m_wImage;
		int m_hImage;
		/// <summary>
		/// Lazily built color-keyed copy of the image strip; discarded by SetImage and Dispose
		/// because it depends on the current strip.
		/// </summary>
		Bitmap m_pictImageDisabled;
		Image m_pictImage;
		internal Bitmap CheckBitmap;
		Font m_fontText;
		CommandPaintStyle m_commandPaintStyle;
		Brush m_brushBack;
		Brush m_brushMenu;
		Brush m_brushMenuBar;
		Color m_colorBorder;
		Color m_colorSelectedBegin;
		Color m_colorSelectedMiddle;
		Color m_colorSelectedEnd;
		Color m_colorPushedBegin;
		Color m_colorPushedMiddle;
		Color m_colorPushedEnd;
		Color m_colorMenuBarBegin;
		Color m_colorMenuBarMiddle;
		Color m_colorMenuBarEnd;
		Color m_colorChecked;
		Pen m_penSel;
		/// <summary>
		/// Cleared by DeleteBrushes so that the next hot or checked PaintImage call runs SyncSystem
		/// again.
		/// </summary>
		bool m_synced;
		/// <summary>
		/// Shared by all instances and created on first use by the text-drawing branches of Paint.
		/// </summary>
		static StringFormat s_formatToolbar;
		static StringFormat s_formatToolbarVert;
		static StringFormat s_formatText;
		/// <summary>
		/// Paint settings used by OnDrawItem for every owner-drawn item; separator pens created by
		/// Paint are stored in it and reused by later calls.
		/// </summary>
		static CommandPaint s_paintMenuCommand;
		static int s_wArrow;
		/// <summary>
		/// Supplies the menu font when no font has been assigned; OnMeasureItem reads it only in
		/// that case.
		/// </summary>
		internal static ICommandUI CommandUi;

		/// <summary>
		/// Destroys instance of command paint class.
		/// </summary>
		public void Dispose()
		{
			// Releases the ghost copy, the check glyph bitmap, then the cached attributes, brushes
			// and pen.
			DelImageDisabled();
			if (CheckBitmap != null)
			{
				CheckBitmap.Dispose();
				CheckBitmap = null;
			}
			DeleteBrushes();
		}

		void DelImageDisabled()
		{
			if (m_pictImageDisabled != null)
			{
				m_pictImageDisabled.Dispose();
				m_pictImageDisabled = null;
			}
		}
		void DeleteBrushes()
		{
			// Each slot is nulled after disposal so that DrawImage rebuilds it if painting
			// continues after DeleteBrushes.
			for (int i = 0; i < 3; ++i)
				if (m_imageAttrib[i] != null)
				{
					m_imageAttrib[i].Dispose();
					m_imageAttrib[i] = null;
				}
			if (m_brushBack != null) m_brushBack.Dispose();
			if (m_brushMenu != null) m_brushMenu.Dispose();
			if (m_brushMenuBar != null) m_brushMenuBar.Dispose();
			if (m_penSel != null) m_penSel.Dispose();
			m_brushBack = null;
			m_brushMenu = null;
			m_brushMenuBar = null;
			m_penSel = null;
			m_synced = false;
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		public PaintXP()
		{
			// Gaps are converted from logical to screen pixels once here and are not recomputed
			// later.
			m_wGap = ScaleInfoBase.LogicalToScreen(2);
			m_wGapSep = ScaleInfoBase.LogicalToScreen(4);
			// At 100% scale this gives 22×22 pixel buttons and a text indent of 24.
			m_wButton = m_hButton = ScaleInfoBase.LogicalToScreen(kSizeSmall * 2);
			m_wIndentText = m_wButton + 2;
			m_commandPaintStyle = (CommandPaintStyle)kPaintStyleGhostImages;
			m_colorScheme = ColorScheme.Professional;
		}
		#region ICommandPaint Members

		Font ICommandPaint.Font
		{
			get { return m_fontText; }
			set { m_fontText = value; }
		}

		CommandPaintStyle ICommandPaint.Style
		{
			get { return m_commandPaintStyle; }
			set { m_commandPaintStyle = value; }
		}

		/// <summary>
		/// Draws one image cell with its own hot, pushed or checked background, grayscale when
		/// disabled, plus the drop-down arrow when the command state has the drop-down bit.
		/// </summary>
		void IUIPaint.PaintImage(IGraphicsEx gx, int iImage, HiliteFlags hiLiteFlags, CommandStates state, 
			ref Rectangle r, ref CommandPaint paint)
		{
			bool hot = ((hiLiteFlags & HiliteFlags.On) != 0);
			bool pushed = ((hiLiteFlags & HiliteFlags.Pushed) != 0);
			bool checked_ = (((int)state & kStateChecked) != 0);
			bool disabled = (((int)state & kStateDisabled) != 0);

			// Hot or checked cells get this class's highlight; a plain Off hilite restores the
			// owner's background instead.
			if (hot || checked_)
			{
				if (!m_synced)
					SyncSystem(false, CommandStyles.None);
				DrawBackground(gx, r.X, r.Y, r.Width, r.Height, hot, pushed, false);
			}
			else if ((hiLiteFlags & HiliteFlags.Off) != 0)
			{
				// The rectangle grows by one pixel while the owner background is drawn, because a
				// frame drawn with DrawRectangle(x, y, w, h) reaches x+w and y+h; it is restored
				// before the image is placed.
				++r.Width;
				++r.Height;
				paint.DrawBackground(gx, r);
				--r.Width;
				--r.Height;
			}

			// An index of -1 means background only.
			if (iImage == -1)
				return;

			// A negative imageGap selects the default gap; the image sits gap+1 pixels in, e.g.
			// gap 2 places it at r.X+3, r.Y+3.
			int dxImage = paint.imageGap;
			if (dxImage < 0) dxImage = m_wGap;

			Rectangle rImage = new Rectangle(r.X + dxImage + 1, r.Y + dxImage + 1, m_wImage, m_hImage);
			// Source x within the horizontal strip: with 16-pixel cells, image 3 starts at 48.
			int xImage = iImage * m_wImage;

			ImageVariant variant;
			if (disabled)
				variant = ImageVariant.Grayscale;
			else
				variant = ImageVariant.Normal;

			DrawImage(gx, ref rImage, xImage, variant);
			if (((int)state & kStateDropDown) != 0)
				DrawSelector(gx, r.X, r.Y, r.Width, r.Height, hot, disabled);
		}

		/// <summary>
		/// A negative width selects the default gap, which is already in screen pixels; other
		/// values are logical and get scaled.
		/// </summary>
		Size IUIPaint.CalcSize(int wImg)
		{
			if (wImg < 0) wImg = m_wGap;
			else wImg = ScaleInfoBase.LogicalToScreen(wImg);
			return CalcSize(wImg);
		}

		/// <summary>
		/// Image size plus the gap on both sides plus 2 for the frame; e.g. a 16×16 image with gap
		/// 2 at 100% scale gives 22×22.
		/// </summary>
		Size CalcSize(int wImg)
		{
			return new Size(ScaleInfoBase.LogicalToScreen(m_wImage) + 2 * wImg + 2, ScaleInfoBase.LogicalToScreen(m_hImage) + 2 * wImg + 2);
		}

		/// <summary>
		/// Must be called before any image is drawn, since DrawImage reads m_pictImage and the cell
		/// size; it also recomputes button size and text indent.
		/// </summary>
		public void SetImage(Image img, int wImg, int hImg)
		{
			m_pictImage = img;
			m_wImage = wImg;
			m_hImage = hImg;
			Size sizeImg = CalcSize(m_wGap);
			m_wButton = sizeImg.Width;
			m_hButton = sizeImg.Height;
			m_wIndentText = m_wButton + 2;
			DelImageDisabled();
		}

		/// <summary>
		/// Fills and frames a highlight rectangle. With a non-default scheme the colors are chosen
		/// as pushed, then selected, then checked; pushed and selected draw a vertical gradient,
		/// checked a solid fill.
		/// </summary>
		void DrawBackground(IGraphicsEx gfx, int x, int y, int w, int h, bool bSelected, bool bPressed,
			bool bNoFrame)
		{
			Brush brush;
			bool disposeBrush = false;

			if (m_colorScheme != default(ColorScheme))
			{
				Color colorStart, colorMiddle, colorEnd;

				if (bPressed)
				{
					colorStart = m_colorPushedBegin;
					colorMiddle = m_colorPushedMiddle;
					colorEnd = m_colorPushedEnd;
				}
				else if (bSelected)
				{
					colorStart = m_colorSelectedBegin;
					colorMiddle = m_colorSelectedMiddle;
					colorEnd = m_colorSelectedEnd;
				}
				else
				{
					colorStart = m_colorChecked;
					colorMiddle = Color.Empty;
					colorEnd = Color.Empty;
				}

				// Brushes made here are disposed at the end; the cached instance brushes used in
				// the other branches are not.
				disposeBrush = true;
				if (!colorEnd.IsEmpty)
					brush = CreateGradBrush(true, x, y, w, h, colorStart, colorMiddle, colorEnd);
				else
					brush = new SolidBrush(colorStart);
			}
			else if (bSelected)
			{
				if (bPressed)
					brush = m_brushMenu;
				else
					brush = m_brushBack;
			}
			else
				brush = m_brushMenuBar;

			gfx.FillRectangle(brush, x, y, w, h);
			// Combo parts pass bNoFrame, so only the fill is drawn for them.
			if (!bNoFrame)
				gfx.DrawRectangle(m_penSel, x, y, w, h);
			if (disposeBrush)
				brush.Dispose();
		}

		void DrawSelector(IGraphicsEx gfx, int x, int y, int w, int h, bool drawSeparator, bool disabled)
		{
			// The selector takes the rightmost kSizeSmall pixels, e.g. x=0 and w=40 give x2=29.
			int x2 = x + w - kSizeSmall;

			DrawCheck(gfx, IconKind.Arrow, x2, y, kSizeSmall, h, disabled);

			// paint separator between button and selector
			if (drawSeparator)
				gfx.DrawLine(m_penSel, x2, y, x2, y + h);
		}

		/// <summary>
		/// Draws a dark line and, in the Professional scheme, a light line offset one pixel right
		/// and down, giving an etched look.
		/// </summary>
		void DrawSeparator(IGraphicsEx gfx, int x1, int y, int x2, int y2, ref CommandPaint paint)
		{
			gfx.DrawLine(paint.penSeparatorDark, x1, y, x2, y2);
			if (m_colorScheme == ColorScheme.Professional)
			{
				++x1; ++x2;
				++y; ++y2;
				gfx.DrawLine(paint.penSeparatorLight, x1, y, x2, y2);
			}
		}

		/// <summary>
		/// Called when command should paint itself.
		/// </summary>
		/// <param name="cmds">A <see cref="ICommandCollection"/> reference.</param>
		/// <param name="gx">A <see cref="IGraphicsEx"/> reference.</param>
		/// <param name="r">A <see cref="Rectangle"/> value.</param>
		/// <param name="flags">One or more <see cref="CommandPaintFlags"/> value.</param>
		/// <param name="cmd">A <see cref="ICommand"/> reference.</param>
		/// <param name="hiliteFlags">One or more <see cref="HiliteFlags"/> value.</param>
		/// <param name="cmdPaint">A <see cref="CommandPaint"/> reference.</param>
		/// <param name="nCmd">Command number.</param>
		/// <param name="nExtra">Extra value passed to owner-drawn items.</param>
		public void Paint(ICommandCollection cmds, IGraphicsEx gx, ref Rectangle r,
			CommandPaintFlags flags, ICommand cmd, HiliteFlags hiliteFlags, ref CommandPaint cmdPaint,
			int nCmd, int nExtra)
		{
			// Local copies let the list adjustments below move x and w while r keeps the caller's
			// bounds for the Off background and the text.
			int x = r.X, y = r.Y, w = r.Width, h = r.Height;
			bool bList = (flags & CommandPaintFlags.List) != 0;
			bool bCombo = (flags & CommandPaintFlags.Combo) != 0;
			bool bComboEdit = (flags & CommandPaintFlags.ComboEdit) != 0;

			if (bList)
			{
				int h2 = m_wIndentText;
				Brush backBrush;
				bool disposeBrush = false;

				// With MenuFixes, the item is shifted 4 pixels left and widened, and the column
				// width h2 becomes w+1, so the fill covers the whole row.
				if ((flags & CommandPaintFlags.MenuFixes) != 0)
				{
					x -= 4;
					w += 4;
					h2 = w + 1;
				}

				// Menu bars get a horizontal gradient over the column in a non-default scheme, the
				// system control color otherwise.
				if ((flags & CommandPaintFlags.MenuBar) != 0)
				{
					if (m_colorScheme != default(ColorScheme))
					{
						disposeBrush = true;
						backBrush = CreateGradBrush(false, x, y, h2, h, m_colorMenuBarBegin,
							m_colorMenuBarMiddle,
							m_colorMenuBarEnd);
					}
					else
					{
						backBrush = SystemBrushes.Control;
					}
				}
				else
				{
					backBrush = cmdPaint.brushBack;
				}
				gx.FillRectangle(backBrush, x, y, h2, h);
				if (disposeBrush)
					backBrush.Dispose();
			}

			// A null command is a separator. Pens are created once and stored in cmdPaint; the
			// light pen is only made in a non-default scheme, and DrawSeparator reads it only for
			// Professional.
			if (cmd == null)
			{
				if (cmdPaint.penSeparatorDark == null)
				{
					if (m_colorScheme != default(ColorScheme))
					{
						cmdPaint.penSeparatorDark = new Pen(System.Windows.Forms.ProfessionalColors.SeparatorDark);
						cmdPaint.penSeparatorLight = new Pen(System.Windows.Forms.ProfessionalColors.SeparatorLight);
					}
					else
					{
						cmdPaint.penSeparatorDark = new Pen(SystemColors.ControlDark);
					}
				}

				// In lists the text area is refilled, and with the Text flag a line runs from
				// xGapText to the right edge.
				if (bList)
				{
					int xText = x + m_wIndentText;
					Rectangle rIcon = new Rectangle(xText, y, w - m_wIndentText + 1, h + 1);
					gx.FillRectangle(cmdPaint.brushBack, rIcon);
					if ((flags & CommandPaintFlags.Text) != 0)
						gx.DrawLine(cmdPaint.penSeparatorDark, x + cmdPaint.xGapText, y, r.Right, y);
				}
				else if ((flags & CommandPaintFlags.Horz) != 0)
				{
					// On horizontal toolbars a vertical line is centered in the separator gap,
					// inset 3 pixels at the top and 5 at the bottom; e.g. a 4-pixel gap puts it at
					// x+2.
					int x1 = x + m_wGapSep / 2;
					DrawSeparator(gx, x1, y + 3, x1, y + m_hButton - 5, ref cmdPaint);
				}
				else
				{
					int y1 = y + m_wGapSep / 2;
					DrawSeparator(gx, x, y1, x + m_wButton, y1, ref cmdPaint);
				}
				return;
			}

			// Non-combo items get their highlight drawn 2 pixels shorter than the rectangle.
			if (!bCombo)
				h -= 2;

			CommandStyles cmdStyle = cmd.Style;
			CommandStates state = cmd.State;
			ISubCommandList subCmds = cmd.SubCommands;
			// NoCheck and ForceDisabled flags override the command's own state bits.
			bool checked_ = ((int)state & kStateChecked) != 0 && (flags & CommandPaintFlags.NoCheck) == 0;
			bool disabled = ((int)state & kStateDisabled) != 0 || (flags & CommandPaintFlags.ForceDisabled) != 0;
			bool selected = (hiliteFlags & HiliteFlags.On) != 0;
			bool pushed = (hiliteFlags & HiliteFlags.Pushed) != 0;
			bool hasSelector = (cmdStyle & CommandStyles.Selector) != 0 && (flags & CommandPaintFlags.NoSelector) == 0;

			// Disabled items are never drawn highlighted.
			if (disabled)
				selected = false;

			// fill bk
			// paint frame
			if (selected || checked_)
			{
				if (m_brushMenu == null)
					SyncSystem(false, CommandStyles.None);

				// For checked list rows, the row is highlighted if selected and otherwise only its
				// text area is refilled; then a square of side min(w, h) at the left marks the
				// checked state.
				if (checked_ && bList)
				{
					if (selected)
						DrawBackground(gx, x, y, w, h, true, false, bCombo);
					else
						gx.FillRectangle(cmdPaint.brushBack, x + m_wIndentText, y, w + 1 - m_wIndentText, h + 1);
					DrawBackground(gx, x, y, Math.Min(w, h), h, selected, false, bCombo);
				}
				else
				{
					cmdPaint.DrawBackground(gx, r);
					DrawBackground(gx, x, y, w, h, selected, pushed, bCombo);
				}
			}
			else if ((hiliteFlags & HiliteFlags.Off) != 0)
			{
				// Off restores the background one pixel wider; in lists the image column is
				// skipped because it was already filled above.
				Rectangle rBack = new Rectangle(x, y, r.Width + 1, r.Height);
				if (bList)
				{
					rBack.X += m_wIndentText;
					rBack.Width -= m_wIndentText;
				}
				cmdPaint.DrawBackground(gx, rBack);
			}

			bool hasText = (flags & CommandPaintFlags.Text) != 0;
			// Text-only style skips owner drawing, the image and the first selector pass.
			if ((((int)cmdPaint.cmdStyle | (int)cmdStyle) & kStyleTextOnly) != 0)
			{
				hasText = true;
			}
			else
			{
				// Owner-drawn items are painted by the collection. ChildImage passes the entry
				// that the selected sub-command index maps to, and a virtual list in combo-edit
				// passes the selected index unless NoListSel is set.
				if ((cmdStyle & CommandStyles.OwnerDraw) != 0 || (flags & CommandPaintFlags.ForceOwnerDraw) != 0)
				{
					// draw item
					int iSel = nCmd;
					DrawItemCmdState itemState = DrawItemCmdState.Default;

					if (selected)
						itemState |= DrawItemCmdState.Selected;
					if ((flags & CommandPaintFlags.Toolbar) != 0)
						itemState |= DrawItemCmdState.Toolbar;

					if ((cmdStyle & CommandStyles.ChildImage) != 0)
					{
						iSel = subCmds[subCmds.SelectedIndex];
					}
					else if ((cmdStyle & CommandStyles.VirtualList) != 0 && bComboEdit)
					{
						if ((flags & CommandPaintFlags.NoListSel) == 0)
							iSel = subCmds.SelectedIndex;
						itemState |= DrawItemCmdState.ComboBoxEdit;
					}

					if (disabled)
						itemState |= DrawItemCmdState.Disabled;

					// The width shrinks only for the call so owner drawing leaves the selector box
					// free.
					if (hasSelector)
						w -= kSizeSmall;
					cmds.OnDrawItem(gx.Graphics, cmdPaint.fontText, cmd.ID, iSel, x, y, w, h, itemState, nExtra);
					if (hasSelector)
						w += kSizeSmall;
				}

				int iImage = cmd.ImageIndex;
				if ((flags & CommandPaintFlags.NoImage) != 0)
					iImage = -1;

				if (iImage != -1)
				{
					int xImage = iImage * m_wImage;
					int xImg, yImg;
					// Combo images use fixed offsets, 1 in the edit part and 3 otherwise, at the
					// top; other items use gap+1 on both axes.
					if (bCombo)
					{
						if (bComboEdit)
							xImg = 1;
						else
							xImg = 3;
						yImg = 0;
					}
					else
					{
						xImg = m_wGap + 1;
						yImg = m_wGap + 1;
					}
					Rectangle r2 = new Rectangle(x + xImg, y + yImg, m_wImage, m_hImage);

					ImageVariant variant;
					if (disabled)
						variant = ImageVariant.Grayscale;
					else
						variant = ImageVariant.Normal;

					DrawImage(gx, ref r2, xImage, variant);
				}
				else
				{
					// Without an image, checked list rows show the check glyph in a button-sized
					// box, and items that are not owner-drawn fall back to text.
					if (bList && checked_)
						DrawCheck(gx, IconKind.Check, x, y, m_wButton, m_hButton, disabled);
					if ((cmdStyle & CommandStyles.OwnerDraw) == 0)
						hasText = true;
				}

				if (hasSelector)
					DrawSelector(gx, x, y, w, h, selected, disabled);
			}

			if (hasText)
			{
				string text = cmd.Text;
				// True only when disabled and not bold, so bold items keep the normal text brush.
				bool fDisabled = ((int)state & (kStateDisabled | kStateBold)) == kStateDisabled;
				Brush textBrush = fDisabled ? cmdPaint.brushTextDisabled : cmdPaint.brushText;

				if (bList)
				{
					Font font;
					int xIndent;

					// Created once and shared; HotkeyPrefix.Show renders '&' prefixes as
					// underlined mnemonics.
					if (s_formatText == null)
					{
						s_formatText = new StringFormat();
						s_formatText.LineAlignment = StringAlignment.Center;
						s_formatText.HotkeyPrefix = HotkeyPrefix.Show;
					}

					// Combo text uses fixed indents of 20 or 21 pixels, menu bars use xGapText,
					// and other lists start after the image column.
					if (bCombo)
					{
						if (bComboEdit)
							xIndent = 20;
						else
							xIndent = 21;
					}
					else if ((flags & CommandPaintFlags.MenuBar) != 0)
					{
						xIndent = cmdPaint.xGapText;
					}
					else
					{
						xIndent = m_wIndentText;
					}

					// IndentText adds kSizeSmall+1 = 12 pixels, unscaled.
					if ((flags & CommandPaintFlags.IndentText) != 0)
						xIndent += kSizeSmall + 1;

					// Bold state creates a temporary font that is disposed after drawing; the font
					// from cmdPaint is never disposed here.
					font = cmdPaint.fontText;
					if (((int)state & kStateBold) != 0)
						font = new Font(font, FontStyle.Bold);

					// The point's y is the vertical center of the caller's rectangle, and
					// LineAlignment.Center centers the text on it.
					gx.DrawString(text, font, textBrush, x + xIndent,
						y + r.Height / 2, s_formatText);

					if (((int)state & kStateBold) != 0)
						font.Dispose();
				}
				else
				{
					if (s_formatToolbar == null)
					{
						s_formatToolbar = new StringFormat();
						s_formatToolbar.LineAlignment = StringAlignment.Center;
						s_formatToolbar.Alignment = StringAlignment.Center;
						s_formatToolbar.HotkeyPrefix = HotkeyPrefix.Show;
						// A copy with DirectionVertical is used when the Horz flag is absent.
						s_formatToolbarVert = new StringFormat(s_formatToolbar);
						s_formatToolbarVert.FormatFlags |= StringFormatFlags.DirectionVertical;
					}

					RectangleF rText = r;
					gx.DrawString(text, cmdPaint.fontText, textBrush, rText,
						(flags & CommandPaintFlags.Horz) != 0 ? s_formatToolbar : s_formatToolbarVert);

					// Drawn after the text so the arrow stays on top of it.
					if (hasSelector)
						DrawSelector(gx, x, y, w, h, selected, disabled);
				}
			}

			// Runs last for every non-null command.
			Draw(cmds, gx, cmd, r, hasSelector);
		}

		void Draw(ICommandCollection commands, IGraphicsEx gx, ICommand cmd, Rectangle bounds, bool hasSelector)
		{
			if (commands.Interactive)
			{
				// The selector box is excluded, so only the button part of the bounds is passed to
				// RenderToolBarCommand.
				if (hasSelector)
					bounds.Width -= SelectorBox;

				gx.RenderToolBarCommand(cmd.ID, null, bounds);
				gx.FillRectangle(Brushes.Transparent, bounds);
				gx.CurrentObject = null;
			}
		}

		/// <summary>
		/// Notificates command that information for item should be retrieved.
		/// </summary>
		/// <param name="cmds">A <see cref="ICommandCollection"/> reference.</param>
		/// <param name="e">A <see cref="MeasureItemCmdEventArgs"/> reference.</param>
		/// <param name="flags">One or more <see cref="CommandPaintFlags"/> value.</param>
		/// <param name="cmd">A <see cref="ICommand"/> reference.</param>
		/// <param name="nCmd">Command number.</param>
		public void OnMeasureItem(ICommandCollection cmds, MeasureItemCmdEventArgs e, CommandPaintFlags flags, ICommand cmd,
			int nCmd)
		{
			Size size;

			// CommandUi must be set when no font has been assigned.
			e.itemFont = m_fontText ?? CommandUi.MenuFont;

			if (cmd == null)
			{
				// Separators measure 3×3 logical pixels.
				e.ItemHeight = e.ItemWidth = ScaleInfoBase.LogicalToScreen(3);
				return;
			}

			// Text items are one pixel taller than a button and as wide as their indent plus the
			// measured text; e.g. on a menu bar with indent 24 and a 16-pixel image, the base
			// width is 24+8+12 = 44 at 100% scale.
			if ((flags & CommandPaintFlags.Text) != 0)
			{
				e.ItemHeight = m_hButton + 1;

				if ((flags & CommandPaintFlags.MenuBar) != 0)
				{
					e.ItemWidth = ListGapText;
					e.ItemWidth += ScaleInfoBase.LogicalToScreen(12);
				}
				else
					e.ItemWidth = m_wIndentText;

				SizeF sizeTxt = e.Graphics.MeasureString(cmd.Text, e.Font);
				e.ItemWidth += (int)sizeTxt.Width;
				return;
			}

			// Owner-drawn items take their size from the collection, and others use the button
			// size; the width then loses s_wArrow+4.
			if ((cmd.Style & CommandStyles.OwnerDraw) != 0)
			{
				cmds.OnMeasureItem(e);
				size = new Size(e.ItemWidth, e.ItemHeight);
			}
			else
				size = new Size(m_wButton, m_hButton);

			e.ItemWidth = size.Width - s_wArrow - 4;
			e.ItemHeight = size.Height;
		}

		/// <summary>
		/// Notificates command that item should be drawn.
		/// </summary>
		/// <param name="cmds">A <see cref="ICommandCollection"/> reference.</param>
		/// <param name="e">A <see cref="DrawItemCmdEventArgs"/> reference.</param>
		/// <param name="flags">One or more <see cref="CommandPaintFlags"/> value.</param>
		/// <param name="cmd">A <see cref="ICommand"/> reference.</param>
		/// <param name="nCmd">Command number.</param>
		public void OnDrawItem(ICommandCollection cmds, DrawItemCmdEventArgs e, CommandPaintFlags flags, ICommand cmd,
			int nCmd)
		{
			Rectangle rBounds = e.Bounds;
			HiliteFlags hbounds;

			// Maps the item's Selected state onto the On or Off hilite that Paint expects.
			if ((e.State & DrawItemCmdState.Selected) == 0)
				hbounds = HiliteFlags.Off;
			else
				hbounds = HiliteFlags.On;

			// Non-combo widths lose one pixel because DrawRectangle frames reach x+w.
			if ((flags & CommandPaintFlags.Combo) == 0)
				rBounds.Width -= 1;

			// A null back brush on the shared paint settings triggers SyncSystem(true) before
			// painting.
			if (s_paintMenuCommand.brushBack == null)
				SyncSystem(true, CommandStyles.None);

			// The wrapper is disposed after painting.
			using (IGraphicsEx gfx = new GraphicsEx(e.Graphics, false)) 
				Paint(cmds, gfx, ref rBounds, flags, cmd, hbounds, ref s_paintMenuCommand, nCmd, 0);
		}
		#endregion
		/// <summary>
		/// Width of text in list.
		/// </summary>
		public int ListGapText { get { return m_wIndentText + m_wImage / 2; } }
		/// <summary>
		/// Size of full bitmap.
		/// </summary>
		public System.Drawing.Size SizeFull { get { return new Size(m_wButton, m_hButton); } }
		/// <summary>
		/// Size of gap, between bitmap and border.
		/// </summary>
		public System.Drawing.Size SizeGap { get { return new Size(m_wGap, m_wGap); } }
		/// <summary>
		/// Gap between separators.
		/// </summary>
		public int SeparatorGap { get { return m_wGapSep; } }
		/// <summary>
		/// size of selector box.
		/// </summary>
		public int SelectorBox { get { return kSizeSmall; } }

		#region Implementation
		/// <summary>
		/// Draws a 7×6 glyph from a strip indexed by IconKind, centered in the box. When disabled,
		/// row 4 of the color matrix adds the GrayText components to every pixel, so black glyph
		/// pixels take the GrayText color.
		/// </summary>
		void DrawCheck(IGraphicsEx gfx, IconKind iImage, int x, int y, int w, int h, bool disabled)
		{
			// Loaded once from a resource and kept until Dispose.
			if (CheckBitmap == null)
				CheckBitmap = new Bitmap(typeof(Chart), "Res.Check.png");

			if (disabled)
			{
				ImageAttributes ia = new ImageAttributes();
				ColorMatrix cm = new ColorMatrix();
				Color color = SystemColors.GrayText;
				cm.Matrix40 = color.R / 255f;
				cm.Matrix41 = color.G / 255f;
				cm.Matrix42 = color.B / 255f;
				ia.SetColorMatrix(cm, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
				gfx.DrawImage(CheckBitmap, 
					new Rectangle(x + (w - 7) / 2, y + (h- 6) / 2, 7, 6),
					7 * (int)iImage, 0, 7, 6, GraphicsUnit.Pixel, ia);
				ia.Dispose();
			}
			else
				gfx.DrawImage(CheckBitmap, x + (w - 7) / 2, y + (h - 6) / 2, new Rectangle(7 * (int)iImage, 0, 7, 6));
		}

		/// <summary>
		/// The parameters named right and bottom are passed as the rectangle's width and height. A
		/// non-empty middle color adds a three-stop blend at 0, 0.5 and 1; otherwise the brush is a
		/// plain two-color gradient.
		/// </summary>
		static Brush CreateGradBrush(
			bool vertical,
			int left,
			int top,
			int right,
			int bottom,
			Color colorStart,
			Color colorMiddle,
			Color colorEnd)
		{
			LinearGradientBrush brush;

			brush = new LinearGradientBrush(new Rectangle(left, top, right, bottom), colorStart, colorEnd, vertical ? LinearGradientMode.Vertical : LinearGradientMode.Horizontal);
			if (!colorMiddle.IsEmpty)
			{
				ColorBlend blend = new ColorBlend(3);

				blend.Colors = new Color[]{
											  colorStart, 
											  colorMiddle, 
											  colorEnd
										  };
				blend.Positions = new float[]{0, 0.5f, 1};
				brush.InterpolationColors = blend;
			}
			return brush;
		}

		static Brush SolidBrush(Color a_color, int iLevel)
		{
			return new SolidBrush(Lighten(a_color, iLevel));
		}

		/// <summary>
		/// Copies only the RGB components, so the result is fully opaque.
		/// </summary>
		static Color GetColor(Color color)
		{
			int r = color.R;
			int g = color.G;
			int b = color.B;
			return Color.FromArgb(r, g, b);
		}

		/// <summary>
		/// Redraws the full strip (m_pictImage width, m_hImage high) through the attributes into a
		/// new bitmap, which the caller owns.
		/// </summary>
		Bitmap TwistImage(Image imageSrc, ImageAttributes iia)
		{
			int imgWidth = m_pictImage.Size.Width;
			Rectangle rect = new Rectangle(0, 0, imgWidth, m_hImage);
			Bitmap bitmap = new Bitmap(imgWidth, m_hImage);
			Graphics g = Graphics.FromImage(bitmap);
			g.DrawImage(imageSrc, rect, 0, 0, imgWidth, m_hImage, GraphicsUnit.Pixel, iia);
			g.Dispose();
			return bitmap;
		}

		/// <summary>
		/// SetRemapTable replaces any earlier table with this single mapping.
		/// </summary>
		static void AddBackColor(ImageAttributes iia, Color oldColor, Color newColor)
		{
			ColorMap[] cm = new ColorMap[1];

			cm[0] = new ColorMap();
			cm[0].OldColor = oldColor;
			cm[0].NewColor = newColor;
			iia.SetRemapTable(cm);
		}

		void DrawImage(IGraphicsEx gfx, ref Rectangle r, int xSrc, ImageVariant variant)
		{
			// Ghosted drawing falls back to Normal when the paint style lacks the ghost bit.
			if (variant == ImageVariant.Ghosted && ((int)m_commandPaintStyle & kPaintStyleGhostImages) == 0)
				variant = ImageVariant.Normal;

			ImageAttributes iia = m_imageAttrib[(int)variant];
			if (iia == null)
			{
				ColorMatrix cm = null;
				iia = new ImageAttributes();

				// Ghosted keeps the colors at 0.75 alpha; Grayscale mixes the channels with
				// weights 0.3, 0.59 and 0.11 at 0.5 alpha.
				switch (variant)
				{
					case ImageVariant.Ghosted:
						cm = new ColorMatrix();
						cm.Matrix00 = 1f;
						cm.Matrix11 = 1f;
						cm.Matrix22 = 1f;
						cm.Matrix33 = 0.75f;
						cm.Matrix44 = 1f;
						break;
					case ImageVariant.Grayscale:
						cm = new ColorMatrix(new float[][]{
							new float[]{0.3f, 0.3f, 0.3f, 0f, 0f},
							new float[]{0.59f, 0.59f, 0.59f, 0f, 0f},
							new float[]{0.11f, 0.11f, 0.11f, 0f, 0f},
							new float[]{0f, 0f, 0f, 1f, 0f, 0f},
							new float[]{0f, 0f, 0f, 0f, 1f, 0f},
							new float[]{0f, 0f, 0f, 0f, 0f, 1f}
						});
						cm.Matrix33 = 0.5f;
						break;
				}

				if (cm != null)
				{
					iia.SetColorMatrix(cm, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
					// Any matrix variant also ensures the plain slot 0 exists, because the Ghosted
					// overlay draws with it.
					if (m_imageAttrib[0] == null)
						m_imageAttrib[0] = new ImageAttributes();
				}
				m_imageAttrib[(int)variant] = iia;
			}

			Rectangle rDest = r;
			// Only the destination is scaled; the source cell stays m_wImage×m_hImage pixels, so
			// the image stretches when the scale is not 100%.
			rDest.Width = ScaleInfoBase.LogicalToScreen(r.Width);
			rDest.Height = ScaleInfoBase.LogicalToScreen(r.Height);
			gfx.DrawImage(m_pictImage, rDest, xSrc, 0, m_wImage, m_hImage, GraphicsUnit.Pixel, iia);

			// Ghosted adds a second pass that draws the color-keyed copy, built once, over the
			// first.
			if (variant == ImageVariant.Ghosted)
			{
				if (m_pictImageDisabled == null)
				{
					ImageAttributes iia2 = new ImageAttributes();
					// SetColorKey makes every color between the two bounds transparent in the
					// copy.
					iia2.SetColorKey(Color.Black, Color.FromArgb(255, 255, 248));
					m_pictImageDisabled = TwistImage(m_pictImage, iia2);
					iia2.Dispose();
				}
				gfx.DrawImage(m_pictImageDisabled, rDest, xSrc, 0, m_wImage, m_hImage, GraphicsUnit.Pixel, m_imageAttrib[0]);
			}
		}

		/// <summary>
		/// Values double as indices into m_imageAttrib.
		/// </summary>
		enum ImageVariant
		{
			Normal = 0,
			Ghosted = 1,
			Grayscale = 2,
			Hovered = 3,
		}
		#endregion
		#region Helpers
		/// <summary>
		/// Blends toward white: level 255 keeps the color and 0 gives white; e.g. R=100 at level
		/// 128 gives 100*128/255 + 127 = 177.
		/// </summary>
		static Color Lighten(Color color, int iLevel)
		{
			int iLevel2 = 255 - iLevel;
			return Color.FromArgb(color.R * iLevel / 255 + iLevel2, color.G * iLevel / 255 + iLevel2,
				color.B * iLevel / 255 + iLevel2);
		}
		#endregion
	}
}
