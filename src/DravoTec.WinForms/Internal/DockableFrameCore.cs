/*
 * Keeps an ordered list of docked bars around a client area, works out the space they take, and
 * hands the remaining inside rectangle to the frame client. RecalcLayoutCore runs the layout: the
 * border adornment first shrinks the outside rectangle, then each visible bar takes its share, and
 * the result updates the origin, the inside rectangle and the draw and background rectangles that
 * Paint later uses. The flags in m_state link the passes: layout waits until Size is set, and
 * HasBorder and FullBorder decide how the background and border are painted. Output to a graphics
 * surface, bitmap or metafile always calls BeginPaint, DoPaint and EndPaint in that order.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using DravoTec.WinForms.Adornments;

namespace DravoTec.WinForms.Internal {
	/// <summary>
	/// Implements common, independent of the windows of frame-bar behavior. Windows/WinCE/CF specific 
	/// layout is delegated to the client.
	/// </summary>
	public abstract class DockableFrameCore : IPersistable, IFrame {
		/// <summary>
		/// Receives layout and paint callbacks and supplies adornment info; m_adornmentHost is the
		/// same object cast, and is null if the client does not implement IAdornmentHost.
		/// </summary>
		private IFrameClient m_frameClient;
		/// <summary>
		/// Per side, the external gap of the last visible bar docked there; RecalcGaps rebuilds it
		/// on each layout pass.
		/// </summary>
		private RECT m_Gaps;
		private IAdornmentHost m_adornmentHost;
		private IAdornment m_adornmentBorder;
		private IAdornment m_adornmentBack;
		private IAdornment m_adornmentBuiltin;
		private Rectangle m_rOutsideBack;
		/// <summary>
		/// The background and draw rectangles set by RecalcLayoutCore, which Paint uses to fill the
		/// background and place the border.
		/// </summary>
		private Rectangle m_rOutsideDraw;
		private Point m_ptOrigin = new Point(0, 0);
		/// <summary>
		/// Size allows layout; LayoutPending remembers a full layout asked for before that;
		/// HasBorder comes from the border adornment; FullBorder means Paint draws the border
		/// rather than PaintInClient.
		/// </summary>
		private DockFlags m_state;
		private Rectangle m_rectInside;
		/// <summary>
		/// While this is nonzero, RecalcLayoutCore returns at once.
		/// </summary>
		private int m_nIgnoreLayout;
		/// <summary>
		/// Kept in ZOrder sequence by Add, and used as the layout and paint order; null entries are
		/// skipped.
		/// </summary>
		private System.Collections.ArrayList m_arrBars = new System.Collections.ArrayList();
		private Title m_objTitle;

		public abstract Rectangle OutsideRectangle { get; set; }
		public abstract void PostAdd(IDockableBar bar);

		/// <summary>
		/// m_adornmentHost stays null when the client is not an IAdornmentHost, and the Border
		/// setter dereferences it.
		/// </summary>
		protected DockableFrameCore(IFrameClient frameClient) : base() {
			m_frameClient = frameClient;
			m_adornmentHost = frameClient as IAdornmentHost;
		}

		public void Dispose() {
			// Raising the counter first makes every later RecalcLayoutCore return at once, so no
			// layout runs against the released adornments.
			IgnoreLayout++;
			if (m_adornmentBorder != null) {
				m_adornmentBorder.Dispose();
				m_adornmentBorder = null;
			}
			if (m_adornmentBack != null) {
				m_adornmentBack.Dispose();
				m_adornmentBack = null;
			}
			if (m_adornmentBuiltin != null) {
				m_adornmentBuiltin.Dispose();
				m_adornmentBuiltin = null;
			}
		}

		public IAdornment Border {
			get { return m_adornmentBorder; }
			set {
				// Attaches the host, refreshes the HasBorder flag (a null border clears it), then
				// asks the host for a full relayout.
				m_adornmentBorder = value;
				if(m_adornmentBorder != null)
					m_adornmentBorder.Host = m_adornmentHost;
				GetAdornmentInfo(m_adornmentBorder);
				m_adornmentHost.RecalcLayout(true);
			}
		}

		public IAdornment Background {
			get { return m_adornmentBack; }
			set {
				m_adornmentBack = value;
				if (m_adornmentBack != null) {
					// Places the background against the last computed draw rectangle right away;
					// no relayout is requested.
					m_adornmentBack.RecalcLayout(AdornmentItem.Border, ref m_rOutsideDraw, ref m_rOutsideBack, 0);
				}
			}
		}

		public IFrameAmbient Ambient {
			get { return m_frameClient; }
		}
		
		public bool FullBorder {
			get { return (m_state & DockFlags.FullBorder) != 0; }
		}

		public bool HasSize {
			get { return (m_state & DockFlags.Size) != 0; }
			set {
					// While this is false, RecalcLayoutCore only records a full layout request as
					// pending.
					if(value)
						m_state |= DockFlags.Size;
					else
						m_state &= ~DockFlags.Size;
				}
		}

		public int IgnoreLayout {
			get { return m_nIgnoreLayout; }
			set { m_nIgnoreLayout = value; }
		}
		
		public Point Origin {
			get { return m_ptOrigin; }
		}
		
		public Rectangle InsideRectangle {
			get { return m_rectInside; }
		}
		
		public RECT Gaps {
			get { return m_Gaps; }
		}
		
		public IAdornment GetAdornmentInfo(ref AdornmentInfo info) {
			// Returns the stored border, never the SimpleBorder that printing swaps in.
			m_frameClient.GetAdornmentInfo(ref info);
			return m_adornmentBorder;
		}

		public void RecalcLayout(IGraphicsEx gx, LayoutFlag flags) {
			Rectangle r = OutsideRectangle;
			RecalcLayoutCore(gx, flags, ref r);
		}

		internal void RecalcLayoutCore(IGraphicsEx gx, LayoutFlag flags, ref Rectangle rectOutside) {
			
            // Guard order matters: a pass before sizing must still get to the Size check to record
            // a pending layout, and an empty rectangle aborts without touching state.
            if(m_nIgnoreLayout != 0)
				return;
			IAdornment adornment = m_adornmentBorder;

			if ((m_state & DockFlags.Size) == 0) {
				if ((flags & LayoutFlag.FullLayout) != 0)
					m_state |= DockFlags.LayoutPending;
				return;
			}
			if (rectOutside.Width == 0 || rectOutside.Height == 0)
				return;

			// The built-in border is used for this pass only, and a full layout is forced so
			// HasBorder reflects it; m_adornmentBorder is left unchanged.
			if ((flags & LayoutFlag.BuiltinBorder) != 0) {
				adornment = CreateBorder();
				flags |= LayoutFlag.FullLayout;
			}
			if ((flags & LayoutFlag.FullLayout) != 0 || (m_state & DockFlags.LayoutPending) != 0) {
				m_state &= ~DockFlags.LayoutPending;
				GetAdornmentInfo(adornment);
			}

            // The old gaps are kept so the client gets PreLayout only when a bar's gap has
            // changed.
            RECT	oldGaps = m_Gaps;
			RecalcGaps(); // recalc the docked sizes
			// When the border reports its own border, bPaint starts true, so no bar can replace
			// the draw rectangle.
			bool	bBack = (m_state & DockFlags.HasBorder) != 0;
			bool	bPaint = bBack;
			
			// Both rectangles start as the full outside area; the adornment then shrinks
			// rectOutside to its interior and sets the background rectangle.
			m_rOutsideDraw = m_rOutsideBack = rectOutside;

			if (adornment != null)
				adornment.RecalcLayout(AdornmentItem.Adornment, ref rectOutside, ref m_rOutsideBack, 0);
			
			BarLayoutEventArgs args = new BarLayoutEventArgs(adornment, m_adornmentHost, ref rectOutside, gx, flags);
			args.m_rectBack = m_rOutsideBack;
			if (bBack)
				args.m_bFixDraw = false;

			if (!m_Gaps.Equals(oldGaps))
				m_frameClient.LayoutClient(args, LayoutClientState.PreLayout);

			if ((flags & LayoutFlag.IgnoreBars) == 0) {
				// Each bar takes its share of args in list order; the first bar after which
				// m_bCalcDraw reads false supplies the draw rectangle.
				foreach (IDockableBar barImpl in m_arrBars) {
					if (barImpl == null || !barImpl.Visible || !barImpl.PaintTest(flags))
						continue;
					barImpl.RecalcLayout(args);
					if (!bPaint && !args.m_bCalcDraw) {
						bPaint = true;
						m_rOutsideDraw = args.m_rectDraw;
					}
				}
			}

			// If no bar settled the draw rectangle, UpdateLayout computes it from the final
			// layout.
			if (!bBack && args.m_bCalcDraw) {
				args.UpdateLayout();
				bPaint = true;
				m_rOutsideDraw = args.m_rectDraw;
			}

			// In a print-like pass where nothing chose a draw rectangle, the draw rectangle is the
			// remaining area and the adornment is laid out again in mode 1 against it.
			if ((flags & LayoutFlag.PrintLike) != 0 && !bBack && !bPaint) {
				Rectangle r = args.m_rect;
				m_rOutsideDraw = args.m_rect;
				if (adornment != null)
					adornment.RecalcLayout(AdornmentItem.Adornment, ref args.m_rect, ref r, 1);
			}

			// FullBorder makes Paint draw the border around m_rOutsideDraw; without it,
			// PaintInClient draws it inside the client rectangle.
			if (bPaint)
				m_state |= DockFlags.FullBorder;
			else
				m_state &= ~DockFlags.FullBorder;

			if(m_adornmentBack != null) { // install back rectangle
				m_adornmentBack.RecalcLayout(AdornmentItem.Border, ref m_rOutsideDraw, ref m_rOutsideBack, 0);
			}

			m_ptOrigin = args.m_rect.Location;

			// On screen only the inside size is kept and its location stays; a NoVisible pass
			// stores the whole rectangle so painting uses the target surface's coordinates.
			if((flags & LayoutFlag.NoVisible) == 0) {
				m_frameClient.LayoutClient(args, LayoutClientState.Layout);
				m_frameClient.Repaint();
				m_rectInside.Size = args.m_rect.Size;
			}
			else {
				m_frameClient.LayoutClient(args, LayoutClientState.LayoutPaint);
				m_rectInside = args.m_rect;
			}

		}

		/// <summary>
		/// Paints the owner with our stuff.
		/// </summary>
		/// <param name="r">The r.</param>
		/// <param name="paintBarBase">Hosting paintbar.</param>
		/// <returns>The current paintbar state for painting subsequent elements (not this one!).</returns>
		public PaintBar Paint(IGraphicsEx gx, ref Rectangle r, PaintBar paintBarBase) {
			PaintInfo pi = new PaintInfo();
			pi.gx = gx;
			pi.rMain = m_rectInside;
			bool bBack = (m_state & DockFlags.HasBorder) != 0;
			IAdornment adornment = m_adornmentBorder;

			// For image or metafile output before the borders are painted, a border without
			// UseClientImage is replaced by a SimpleBorder that owns the background, matching
			// BuiltinBorder in BeginPaint.
			if ((paintBarBase & PaintBar.AfterBorders) == 0 &&
				(paintBarBase & (PaintBar.PaintImage | PaintBar.CliqMetafile)) != 0 &&
				adornment != null && (adornment.Flags & AdornmentFlags.UseClientImage) == 0) {
				adornment = CreateBorder();
				bBack = true;
			}

			// Bars see BackGround whenever Back is set, but the returned flags drop it so later
			// elements do not repaint the background.
			if ((paintBarBase & PaintBar.Back) != 0)
				paintBarBase |= PaintBar.BackGround;

			PaintBar paintBar = paintBarBase;
			pi.adornment = adornment;
			m_frameClient.GetAdornmentInfo(ref pi.adornmentInfo);
			Color color = pi.adornmentInfo.clrBack;	// No DockWindow support yet
			IAdornment adornmentBack = pi.adornmentInfo.adornmentBack;
			pi.adornmentBack = adornmentBack;

			if ((paintBarBase & PaintBar.Back) != 0) {
				paintBar &= ~PaintBar.BackGround;
				pi.paintBar = paintBarBase | PaintBar.Title;
				// Clears the title's Accept and PaintIt flags and forgets it before the background
				// is drawn.
				if (m_objTitle != null)
					ReleaseTitle(true);
				// Without a border the background fills m_rOutsideBack; with a border that owns
				// its background, the background rectangle is first recomputed from r in mode 1
				// and its location becomes the paint offset.
				if (adornment == null) {
					ChartUtils.DrawBackground(ref pi, ref m_rOutsideBack, m_adornmentBack, color);
				}
				else if (bBack) {
					pi.adornmentInfo.rBack = r;
					Rectangle rectBack = r;
					adornment.RecalcLayout(AdornmentItem.Adornment, ref rectBack, ref pi.adornmentInfo.rBack, 1);
					pi.adornmentInfo.ptOffset = pi.adornmentInfo.rBack.Location;
					pi.paintBar = pi.paintBar | PaintBar.BackImage | PaintBar.AfterBarsUpper;
					ChartUtils.DrawBackground(ref pi, ref m_rOutsideBack, m_adornmentBack, color);
					pi.paintBar = pi.paintBar & ~(PaintBar.BackImage | PaintBar.Draw);
				}
			}

			// DoPaint always passes BuiltIn, so output always draws the border. r becomes the draw
			// rectangle the bars paint against, and bNoBack tells the adornment the background is
			// already done.
			if ((m_state & DockFlags.FullBorder) != 0 || (paintBarBase & PaintBar.BuiltIn) != 0) {
				pi.adornmentInfo.clrBack = color;
				pi.adornmentInfo.bNoBack = bBack;
				if (bBack)
					pi.adornmentInfo.adornmentBack = adornmentBack;
				pi.adornmentInfo.dockBorder = DockBorder.None;
				r = m_rOutsideDraw;
				if (adornment != null)
					adornment.Draw(AdornmentItem.Adornment, pi.gx, ref r, ref pi.adornmentInfo, ref pi);
			}

			if (m_objTitle != null)
				ReleaseTitle(false);

			pi.paintBar = paintBarBase | PaintBar.Title | PaintBar.AfterBorders;
			if (bBack)
				pi.paintBar = pi.paintBar | PaintBar.AfterBarsUpper;

			pi.r = r;
			PaintToolbar(paintBarBase, ref pi);
			// r goes back to the caller as the inside rectangle for client painting.
			r = m_rectInside;
			return paintBar;
		}

		
		/// <summary>
		/// Paints the bars.
		/// </summary>
		/// <param name="paint">The paint.</param>
		/// <param name="pi">The pi.</param>
		private void PaintToolbar(PaintBar paint, ref PaintInfo pi) {
            // PaintTest checks the caller's flags, but bars paint with pi.paintBar, which carries
            // Title, AfterBorders and maybe AfterBarsUpper.
            if ((paint & PaintBar.NoBars) != 0)
                return;
            foreach (IDockableBar barImpl in m_arrBars) {
				if(barImpl == null || !barImpl.Visible || !barImpl.PaintTest(paint))
					continue;
				barImpl.Paint(pi.paintBar, ref pi);
			}
		}

		/// <summary>
		/// Sends a bar event.
		/// Os used to inform bars about events they are not aware of
		/// </summary>
		/// <param name="barEvent">The nevent.</param>
		/// <param name="objParam">The obj param.</param>
		public void SendBarEvent(BarEvent barEvent, object objParam) {
			foreach (object obj in m_arrBars) {
				// A null entry fails the cast and is skipped.
				IDockableBar barImpl = obj as IDockableBar;
				if(barImpl != null)
					barImpl.BarEvent(barEvent, objParam);
			}
		}

		/// <summary>
		/// Add a bar to the model
		/// </summary>
		public virtual void Add(IDockableBar bar, bool designMode) {
			// The ambient is set before the ZOrder lookup; unlike RemoveBar, no layout pass runs.
			AmbientUtils.SetFrameAmbient(bar, m_frameClient);
			int n = GetBarPosition(bar);
			if (n != -1)
				m_arrBars.Insert(n, bar);
			else
				m_arrBars.Add(bar);
			bar.AddToFrame(this);
		}

		/// <summary>
		/// Removes the specified bar.
		/// Happens if bar is removed from container collection: no dispose operations
		/// </summary>
		/// <param name="barImpl">The bar impl.</param>
		public virtual void RemoveBar(IDockableBar barImpl) {
			// Removes only the first match, then runs a full layout so gaps and inside rectangle
			// reflect the change.
			m_arrBars.Remove(barImpl);
			RecalcLayout(null, LayoutFlag.FullLayout);
		}

		/// <summary>
		/// Deletes all bars but bar order does not matter if bars are disposed of.
		/// </summary>
		/// <param name="disposing">Disposing flag from owning controls dispose method.</param>
		public virtual void DeleteAll(bool disposing, object controlMain) {
			m_arrBars.Clear();
			RecalcLayout(null, LayoutFlag.FullLayout);
		}

		/// <summary>
		/// Paints inside the client content
		/// </summary>
		public virtual PaintBar PaintInClient(IGraphicsEx gx, ref Rectangle r, PaintBar paint) {
			// Acts only when layout chose no draw rectangle and a border exists; the border is
			// drawn into the caller's r.
			if ((m_state & DockFlags.FullBorder) != 0 || m_adornmentBorder == null)
				return paint;
			PaintInfo pi = new PaintInfo();
			pi.gx = gx;
			pi.paintBar = paint | PaintBar.BackImage;
			GetAdornmentInfo(ref pi.adornmentInfo);
			if (m_objTitle != null)
				ReleaseTitle(true);
			m_adornmentBorder.Draw(AdornmentItem.Adornment, gx, ref r, ref pi.adornmentInfo, ref pi);
			return paint;
		}

		void IPersistable.Serialize(bool bWrite, IPersistBase serializer) {
			// Stream format: for each non-null bar a "_Pos" of 1 then its contents, ended by a
			// "_Pos" of 0. Reading loops until 0 and adds each bar through Add, so ZOrder ordering
			// applies again.
			short s = 1;
			if (bWrite) {
				foreach (IDockableBar objBar in m_arrBars) {
					if (objBar == null)
						continue;
					serializer.Serialize("_Pos", ref s, 0);
					serializer.Serialize("_Contents", objBar, null, ObjFlags.Root);
				}
				s = 0;
				serializer.Serialize("_Pos", ref s, 0);
			}
			else {
				for (;;) {
					serializer.Serialize("_Pos", ref s, 0);
					if (s == 0)
						break;
					IDockableBar objBar = (IDockableBar)serializer.Serialize("_Contents", null, null, ObjFlags.Root);
					Add(objBar, false);
				}
			}
			m_adornmentBorder = (IAdornment) serializer.Serialize("_Adornment", m_adornmentBorder, null, ObjFlags.Root);
			m_adornmentBack = (IAdornment) serializer.Serialize("_AdornmentBack", m_adornmentBack, null, ObjFlags.Root);
			// After reading, the border is reattached to the host and HasBorder refreshed, but no
			// relayout is requested.
			if (!bWrite) {
				if (m_adornmentBorder != null)
					m_adornmentBorder.Host = m_adornmentHost;
				GetAdornmentInfo(m_adornmentBorder);
			}
		}

		/// <summary>
		/// Begins Print.
		/// The caller will first send Begin, Paint all Client stuff and then call
		/// End unlocking layouting until next command send.
		/// </summary>
		public void BeginPaint(IGraphicsEx gx, ref Rectangle r, PaintBar paintBar, out LayoutFlag layoutPaint, out LayoutFlag layoutReset) {
			// NoVisible makes layout store the full inside rectangle and send LayoutPaint;
			// PrintLike enables the draw rectangle fallback; PaintImage also adds Print.
			layoutPaint = LayoutFlag.NoVisible | LayoutFlag.ClientImage | LayoutFlag.PrintLike;
			layoutReset = LayoutFlag.NoVisible;
			if ((paintBar & PaintBar.PaintImage) != 0) {
				layoutPaint |= LayoutFlag.Print; // switch from preview to print
			}

			// When the built-in border may be used, layoutReset gets FullLayout so EndPaint
			// refreshes HasBorder from the stored border.
			if ((paintBar & PaintBar.AfterBorders) == 0 && (paintBar & (PaintBar.PaintImage | PaintBar.CliqMetafile)) != 0) {
				if (m_adornmentBorder != null && (m_adornmentBorder.Flags & AdornmentFlags.UseClientImage) == 0) {
					layoutPaint |= LayoutFlag.BuiltinBorder; // Mode 2 border
				}
				layoutReset |= LayoutFlag.FullLayout;
			}
			// Layout runs on a copy, so the caller's r is unchanged; the client then gets
			// PreLayoutPaint with the new inside rectangle.
			Rectangle r2 = r;
			RecalcLayoutCore(gx, layoutPaint, ref r2);
			BarLayoutEventArgs bee = new BarLayoutEventArgs(m_adornmentBorder, m_adornmentHost, ref m_rectInside,
				gx, layoutPaint);
			m_frameClient.LayoutClient(bee, LayoutClientState.PreLayoutPaint);
		}

		public void DoPaint(IGraphicsEx gx, ref Rectangle r, PaintBar paintBar, LayoutFlag layoutPaint) {
			// Draw and BuiltIn force the border to be painted; the client then paints into the
			// inside rectangle.
			PaintBar p = Paint(gx, ref r, paintBar | PaintBar.Draw | PaintBar.BuiltIn);
			m_frameClient.PaintClient(p, gx, ref m_rectInside);
		}

		public void EndPaint(IGraphicsEx gx, LayoutFlag layoutReset) {
			// Lays out again against OutsideRectangle rather than the output rectangle.
			RecalcLayout(gx, layoutReset);
		}

		public void AddObjectToShow(object objToShow) {
			// Any object that is not a Title clears the reference.
			m_objTitle = objToShow as DravoTec.WinForms.Title;
		}

		public System.Collections.IEnumerable Bars {
			get { return this.m_arrBars; }
		}

		internal IAdornment CreateBorder() {
			// The border is made on the first call, attached to the host and reused; callers use
			// it only for the current pass.
			if (m_adornmentBuiltin == null) {
				m_adornmentBuiltin = new SimpleBorder();
				m_adornmentBuiltin.Host = this.m_adornmentHost;
			}
			return m_adornmentBuiltin;
		}

		/// <summary>
		/// Expects m_objTitle to be set; every caller checks it first.
		/// </summary>
		internal void ReleaseTitle(bool f) {
			if (f) {
				this.m_objTitle.Flags &= ~(DravoTec.WinForms.AdornmentFlags2.Accept | DravoTec.WinForms.AdornmentFlags2.PaintIt);
				this.m_objTitle = null;
			}
			else
				this.m_objTitle.Flags &= ~DravoTec.WinForms.AdornmentFlags2.PaintIt;
		}

		protected void RecalcGaps() {
			// Not a sum: the last visible bar on a side wins. Two top bars with gaps 4 then 6 give
			// top = 6; other dock areas are ignored.
			this.m_Gaps.left = this.m_Gaps.top = this.m_Gaps.right = this.m_Gaps.bottom = 0;
			foreach(IDockableBar barImpl in this.m_arrBars) {
				if(barImpl == null || barImpl.Visible == false)
					continue;
				DockArea pos = barImpl.Dock;
				int gap = barImpl.ExternalGap;
				switch(pos) {
				case DockArea.Left:
					m_Gaps.left = gap;
					break;
				case DockArea.Top:
					m_Gaps.top = gap;
					break;
				case DockArea.Right:
					m_Gaps.right = gap;
					break;
				case DockArea.Bottom:
					m_Gaps.bottom = gap;
					break;
				}
			} // foreach
		} // RecalcGaps

		protected void GetAdornmentInfo(IAdornment adornment) {
			// HasBorder is set only for a non-null adornment whose flags include HasBorder.
			if (adornment == null || (adornment.Flags & AdornmentFlags.HasBorder) == 0) {
				m_state &= ~DockFlags.HasBorder;
				return;
			}
			m_state |= DockFlags.HasBorder;
		}

		/// <summary>
		/// Returns the insert position within the bars collection
		/// </summary>
		/// <param name="barNew"></param>
		/// <returns>-1 means append</returns>
		protected int GetBarPosition(IDockableBar barNew) {
			// ZOrder 0 appends. Otherwise the bar goes before the first bar with a larger ZOrder:
			// with ZOrders 1, 3, 5, a new 3 goes at index 2, after the existing 3. A null entry
			// stops the scan and inserts there.
			int nPos = barNew.ZOrder;
			if (nPos == 0)
				return -1;
			int iLast = 0;
			foreach(IDockableBar barImpl in m_arrBars) {
				if (barImpl == null)
					break;
				if (barImpl.ZOrder > nPos)
					return iLast;
				++iLast;
			}
			return iLast;
		}

		/// <summary>
		/// Paints to a graphics object according to rMetafile area.
		/// </summary>
		/// <param name="gx">Graphics to paint into.</param>
		/// <param name="r">Rectangle that includes all of the drawing (frame, client areas, ...).</param>
		/// <param name="paintBar">DockFrame paint control flags.</param>
		public void PaintToGraphics(IGraphicsEx gx, ref Rectangle r, PaintBar paintBar) {
			// Setting HasSize lets layout run even if the control was never sized.
			HasSize = true;
			LayoutFlag layoutPaint, layoutReset;
			BeginPaint(gx, ref r, paintBar, out layoutPaint, out layoutReset);
			DoPaint(gx, ref r, paintBar, layoutPaint);
			EndPaint(gx, layoutReset);
		}

		/// <summary>
		/// Paints to a bitmap image.
		/// </summary>
		/// <param name="size">Area to paint.</param>
		/// <param name="paintBar">Paint flags.</param>
		/// <returns>Generated <see cref="Bitmap"/>.</returns>
		public Bitmap PaintToBitmap(Size size, PaintBar paintBar) {
            GraphicsBuffer gxBuffer = new BitmapGraphicsBuffer();
			Rectangle totalRect = new Rectangle(0, 0, size.Width, size.Height);
			Graphics g = gxBuffer.RequestBuffer(null, size.Width, size.Height);
			GraphicsEx gxEx = new GraphicsEx(g);
			PaintToGraphics(gxEx, ref totalRect, paintBar);
			// The bitmap is taken from the buffer before the graphics wrapper and buffer are
			// released.
			Bitmap b = gxBuffer.PaintBuffer(true);
			gxEx.Dispose();
			gxBuffer.Dispose();
			return b;
		}

		/// <summary>
		/// Paints to <see cref="Metafile"/>.
		/// </summary>
		/// <param name="mf">Destination metafile.</param>
		/// <param name="size">Size.</param>
		public void PaintToMetafile(Metafile mf, Size size) {
			Graphics gxScreen = Graphics.FromImage(mf);
			GraphicsEx gx2 = new GraphicsEx(gxScreen);
			Rectangle totalRect = new Rectangle(0, 0, size.Width, size.Height);
			// Clears one pixel past the size to transparent. AfterBorders in the fixed flags skips
			// the built-in border swap.
			gx2.FillRectangle(Brushes.Transparent, 0, 0, size.Width + 1, size.Height + 1);
			PaintToGraphics(gx2, ref totalRect, PaintBar.Back | PaintBar.AfterBorders | PaintBar.TopMost | PaintBar.CliqMetafile);
			gx2.Dispose();
		}
	}
}
