/*
 * Draws a scroll bar that keeps a data grid's row position in step with its own thumb, for a grid
 * that cannot show all its rows at once. Position lives in curScroll, a fractional row index from
 * 0 to maxScroll, where maxScroll is TotalItems minus ItemsPerPage. OnPaint turns curScroll into
 * the thumb rectangle, and mouse hit tests use that rectangle. Mouse drags and key presses change
 * curScroll and raise Scroll. GridScrollBinder passes the new Value to the grid, reads the grid's
 * position back, and recounts rows whenever the grid's data source changes.
 */
namespace DravoTec.Wizard
{
	using System;
	using System.Collections;
	using System.ComponentModel;
	using System.Data;
	using System.Drawing;
	using System.Windows.Forms;

	using DravoTec;
	using DravoTec.Designer;

	[ToolboxItem(false)]
	public sealed class EmbeddedScrollBar : Control
	{
		const int MIN_THUMB_SIZE2 = 500;
		const int GRID_SIZE = 100;

		Rectangle			viewInner;
		Rectangle			scrollBtn;
		int					scrollSize;
		int					totalItems;
		int					itemsPerPage;
		int					maxScroll;
        double				curScroll;
		bool				horizontal;
		bool				captureMouse;
		bool				showFocus;
		double				ptScrollBtn;
		Point				ptMouse;
		Bitmap				scrollVert;
		Bitmap				scrollVertDown;

		// Ctor
		public EmbeddedScrollBar()
		{
			// Flags
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
			// Both thumb images come from embedded resources found relative to this type's
			// namespace; the control owns them and frees them in Dispose.
			scrollVert = new Bitmap(GetType(), "Res.ScrollThumb.png");
			scrollVertDown = new Bitmap(GetType(), "Res.ScrollThumbDown.png");
			// The thumb's length along the track is the bitmap's width, so the thumb has a fixed
			// size and does not scale with the page ratio.
			scrollSize = scrollVert.Width;
			Cursor = Cursors.Hand;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing) 
			{
				scrollVert.Dispose();
				scrollVertDown.Dispose();
			}
			base.Dispose(disposing);
		}

		public int Value 
		{ 
			// Rounds the fractional position to the nearest row, so 2.5 reads as 3 and 2.4 reads
			// as 2.
			get { return (int)(curScroll + 0.5); }
			set 
			{
				// Negative values become 0. This setter does not raise Scroll, so the binder can
				// push the grid's position here without it being sent straight back to the grid.
				if (value > 0)
					curScroll = value;
				else
					curScroll = 0;
				Invalidate();
			}
		}

		public int TotalItems 
		{
			get { return totalItems; }
			set 
			{
				totalItems = value; 
				// maxScroll is recomputed whenever either count changes, so the order these two
				// properties are set in does not matter; for example, 30 items with 10 per page
				// gives 20.
				maxScroll = totalItems - itemsPerPage;
				Invalidate();
			}
		}

		public int ItemsPerPage 
		{
			get { return itemsPerPage; }
			set 
			{ 
				itemsPerPage = value;
				maxScroll = totalItems - itemsPerPage;
				Invalidate();
			}
		}

		public bool Horizontal { get { return horizontal; } set { horizontal = value; Invalidate(); } }

		private EventHandler scrollHandler;
		public event EventHandler Scroll 
		{
			add 
			{
				scrollHandler += value;
			}
			remove 
			{
				scrollHandler -= value;
			}
		}

		// Events

		void OnScroll(EventArgs e)
		{
			if (scrollHandler != null)
				scrollHandler.Invoke(this, e);
		}
		
		// Helpers

		bool IsActive { get { return totalItems > 0 && Visible; } }

		static Pen MakePen(Color clr, float width)
		{
			return new Pen(clr, width);
		}

		// Overrides

		protected override void OnPaint(PaintEventArgs e)
		{
			// The parent's client area is mapped into this control's coordinates, so the
			// background brush is built for the parent's area rather than for this small strip.
			Rectangle clientCli = RectangleToClient(Parent.RectangleToScreen(Parent.ClientRectangle));

			using (Brush bgBr = ShadowedForm.CreateBackgroundBrush(clientCli))
				e.Graphics.FillRectangle(bgBr, e.ClipRectangle);

			if (IsActive)
			{
                double ratio = itemsPerPage / (double)totalItems;

				Graphics g = e.Graphics;

	            int sizeArea;
				if (horizontal)
					sizeArea = viewInner.Width;
				else
					sizeArea = viewInner.Height;
				// Maps the position onto the free track length; for example, a 200 px track, a 16
				// px thumb, curScroll 10 and maxScroll 20 gives 184 * 10 / 20 = 92 px.
				int ptBtn = (int)(((sizeArea - scrollSize) * curScroll) / maxScroll);
				if (horizontal)
					scrollBtn = new Rectangle(viewInner.X + ptBtn, viewInner.Y + 2, scrollSize, viewInner.Height - 3);
				else
	                scrollBtn = new Rectangle(viewInner.X + 2, viewInner.Top + ptBtn, viewInner.Width - 3, scrollSize);

				if (horizontal)
				{
					// The groove is four one-pixel lines whose alpha fades 192, 160, 128, 96; the
					// middle two are one pixel longer at each end, and the fourth returns to the
					// first one's length.
					Rectangle cli = new Rectangle(viewInner.X + 1, (viewInner.Y + viewInner.Bottom - 4) / 2 + 1, viewInner.Width - 2, 1);
					for (int i = 0; i < 4; i ++)
					{
						using (Brush brSep = new SolidBrush(Utils.ApplyAlphaToColor(SystemColors.ControlDark, 192 - i * 0x20)))
							g.FillRectangle(brSep, cli);
						cli.Y ++;
						if (i == 0)
						{
							cli.X -= 1;
							cli.Width += 2;
						}
						else if (i == 2)
						{
							cli.X += 1;
							cli.Width -= 2;
						}
					}
				}
				else
				{
					Rectangle cli = new Rectangle((viewInner.X + viewInner.Right - 4) / 2 + 1, viewInner.Y + 1, 1, viewInner.Height - 2);
					for (int i = 0; i < 4; i ++)
					{
						using (Brush brSep = new SolidBrush(Utils.ApplyAlphaToColor(SystemColors.ControlDark, 192 - i * 0x20)))
							g.FillRectangle(brSep, cli);
						cli.X ++;
						if (i == 0)
						{
							cli.Y -= 1;
							cli.Height += 2;
						}
						else if (i == 2)
						{
							cli.Y += 1;
							cli.Height -= 2;
						}
					}
				}

				Bitmap img = scrollVert;
				if (captureMouse)
				{
					img = scrollVertDown;
				}

				// Centres the image across the thumb rectangle using the normal image's width,
				// since both images are drawn at the same place.
				g.DrawImage(img, (scrollBtn.X + scrollBtn.Right - scrollVert.Width) / 2, scrollBtn.Y);

				// The focus rectangle appears only when the system's UI cues ask for focus cues
				// and the control holds focus.
				if (showFocus && Focused)
					ControlPaint.DrawFocusRectangle(e.Graphics, scrollBtn);
			}
		}

		protected override void OnResize(EventArgs e)
		{
            // The inner view is one pixel smaller than the client area in each direction, so its
            // Right and Bottom still fall on drawable pixels.
            viewInner = ClientRectangle;
            viewInner.Width -= 1;
            viewInner.Height -= 1;
            base.OnResize(e);
            Invalidate();
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			if (!Visible)
				return;
            if (TabStop) 
                Focus();
			// scrollBtn is the rectangle from the last paint, so hit testing matches what the user
			// sees.
			if (ContainsCapture(e.X, e.Y))
			{
				DragStart(e.X, e.Y);
				return;
			}
			if (horizontal)
			{
				if (e.X < scrollBtn.X)
				{
					// A click before or after the thumb is sent through OnKeyDown as Page Up or
					// Page Down, so paging shares its clamping and Scroll raising.
					OnKeyDown(new KeyEventArgs(Keys.Prior));
				}
				else if (e.X > scrollBtn.Right)
				{
					OnKeyDown(new KeyEventArgs(Keys.Next));
				}
			}
			else
			{
				if (e.Y < scrollBtn.Y)
				{
					OnKeyDown(new KeyEventArgs(Keys.Prior));
				}
				else if (e.Y > scrollBtn.Bottom)
				{
					OnKeyDown(new KeyEventArgs(Keys.Next));
				}
			}
		}
		
		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			if (!IsDragging)
				return;
			DragMove(e.X, e.Y);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			if (IsDragging)
				DragStop();
		}

		protected override void OnChangeUICues(UICuesEventArgs e)
		{
			base.OnChangeUICues(e);
			showFocus = e.ShowFocus;
		}

		protected override void OnGotFocus(EventArgs e)
		{
			base.OnGotFocus(e);
			Invalidate();
		}

		protected override void OnLostFocus(EventArgs e)
		{
			base.OnLostFocus(e);
			Invalidate();
		}

		protected override bool IsInputKey(Keys keyData)
		{
			bool baseValue = base.IsInputKey(keyData);
			if (baseValue)
				return true;
			// Claims the paging keys and only the arrow pair for this orientation, so, for
			// example, Up on a horizontal bar is left to dialog navigation.
			if (keyData == Keys.Next)
				return true;
			if (keyData == Keys.Prior)
				return true;
			if (keyData == Keys.End)
				return true;
			if (keyData == Keys.Home)
				return true;
			if (horizontal)
			{
				if (keyData == Keys.Left)
					return true;
				return keyData == Keys.Right;
			}
			else
			{
				if (keyData == Keys.Up)
					return true;
				return keyData == Keys.Down;
			}
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			int hor = 0;
			switch (e.KeyCode)
			{
				case Keys.Prior : 
					hor = - itemsPerPage;
					break;
				case Keys.Next : 
					hor = itemsPerPage;
					break;
				case Keys.End : 
					// The step is taken from the truncated position, while the sum below uses the
					// rounded Value; the clamp below to maxScroll absorbs the difference.
					hor = maxScroll - (int)curScroll;
					break;
				case Keys.Home : 
					// The step is large enough to reach below zero from any position, for example
					// -8 from 7.6 whose Value is 8, and the clamp then settles it at 0.
					hor = - ((int)curScroll + 1);
					break;
				case Keys.Left :
				case Keys.Up :
					hor = -1;
					break;
				case Keys.Right :
				case Keys.Down :
					hor = +1;
					break;
				default :
					return;
			}
			// Clamps to the range 0 to maxScroll; with Value 15, Page Down of 10 and maxScroll 20,
			// this gives 20 rather than 25.
			int nv = Math.Min(Math.Max(Value + hor, 0), maxScroll);
			// Scroll is raised only when the position actually moves, so a key press at either end
			// is silent.
			if (nv != curScroll)
			{
				curScroll = nv;
				Invalidate();
				this.OnScroll(EventArgs.Empty);
			}
		}

		// Mouse capture

		bool ContainsCapture(int x, int y)
		{
			if (scrollBtn.Contains(x, y))
				return true;
			return false;
		}

		void DragStart(int x, int y)
		{
			// Records the position and mouse point at the press, so each move is measured from the
			// start of the drag rather than from the last move.
			ptScrollBtn = this.curScroll;
			captureMouse = true;
			ptMouse = new Point(x, y);
		}

	    void DragMove(int hor, int vert)
		{
			double pt;
			int sizeArea;
			if (horizontal)
			{
				sizeArea = viewInner.Width;
				// Converts pixel movement to rows; on a 200 px track with a 16 px thumb and
				// maxScroll 20, a 90 px move adds 90 * 20 / 184, about 9.78 rows, as the thumb is drawn.
				pt = ptScrollBtn + (double)((hor - ptMouse.X) * maxScroll) / (double)(sizeArea - scrollSize);
			}
			else
			{
				sizeArea = viewInner.Height;
				pt = ptScrollBtn + (double)((vert - ptMouse.Y) * maxScroll) / (double)(sizeArea - scrollSize);
			}

			// Check
			pt = Math.Min(pt, maxScroll);
			pt = Math.Max(pt, 0);
			// Compares rounded rows, so sub-row moves update the drawing but raise Scroll only
			// when Value changes.
			bool changed = (((int)(pt + 0.5)) != ((int)(curScroll + 0.5)));

			// Change
			curScroll = pt;
			if (changed)
				this.OnScroll(EventArgs.Empty);
			Invalidate();
		}

		void DragStop()
		{
			captureMouse = false;
			Invalidate();
		}

		bool DragCheckStop()
		{
			DragStop();
			// Restores the position saved at the start of the drag and reports whether it
			// differed.
			bool changed = curScroll != ptScrollBtn;
			curScroll = ptScrollBtn;
			return changed;
		}

        // Public methods


        bool IsDragging
        {
            get { return this.captureMouse; }
        }

        public bool IsVisible
        {
            get { return TotalItems > ItemsPerPage; }
        }

        // Create a self-hosted instance of the scroll-bar for displaying data grids
        public static EmbeddedScrollBar AttachToDataGrid(WizardDataGrid dataGrid, Control form, int itemsPerPage) 
        {
            int scrollSize = SystemInformation.VerticalScrollBarWidth;

            EmbeddedScrollBar embeddedScroll = new EmbeddedScrollBar();
            // The bar overlays the grid's right edge at the system scroll bar width and matches
            // its height; it starts hidden until the row count shows an overflow.
            embeddedScroll.Left = dataGrid.Left + dataGrid.Width - scrollSize;
            embeddedScroll.Width = scrollSize;
            embeddedScroll.Top = dataGrid.Top;
            embeddedScroll.Height = dataGrid.Height;
            embeddedScroll.Visible = false;
            embeddedScroll.ItemsPerPage = itemsPerPage;
            embeddedScroll.TabStop = false;

            // Link datagrid and scroll bar
            new GridScrollBinder(embeddedScroll, dataGrid);

            form.Controls.Add(embeddedScroll);
            // Brought to the front so it is drawn above the grid it overlaps.
            embeddedScroll.BringToFront();

            return embeddedScroll;
        }

        class GridScrollBinder
        {
            WizardDataGrid dataGrid;
            EmbeddedScrollBar scrollBar;

            public GridScrollBinder(EmbeddedScrollBar sb, WizardDataGrid grid)
            {
                dataGrid = grid;
                scrollBar = sb;

                // The binder is kept alive by these event subscriptions, since no field holds it.
                grid.Scroll += new EventHandler(this.dataGrid_Scroll);
                sb.Scroll += new EventHandler(this.scrollBar_Scroll);
                grid.DataSourceChanged += new EventHandler(this.dataGrid_DataSourceChanged);
                // Init
                this.dataGrid_DataSourceChanged(this, EventArgs.Empty);
            }

            void dataGrid_DataSourceChanged(object sender, System.EventArgs e)
            {
                int count = 0;
                // The count comes from a DataTable's rows, any ICollection, or the first table of
                // a DataSet, tried in that order; any other source counts as zero.
                DataTable tbl = dataGrid.DataSource as DataTable;
                ICollection c = dataGrid.DataSource as ICollection;
                DataSet ds = dataGrid.DataSource as DataSet;
                if (tbl != null)
                    count = tbl.Rows.Count;
                else if (c != null)
                    count = c.Count;
                else if (ds != null)
                    count = ds.Tables[0].Rows.Count;

                scrollBar.TotalItems = count;
                scrollBar.Visible = count > scrollBar.ItemsPerPage;
            }

            void scrollBar_Scroll(object sender, System.EventArgs e)
            {
                dataGrid.ScrollPosition = scrollBar.Value;
            }

            void dataGrid_Scroll(object sender, System.EventArgs e)
            {
                // While the thumb is dragged, the grid's position is not copied back, so it cannot
                // pull the thumb away from the mouse.
                if (!scrollBar.IsDragging)
                    scrollBar.Value = dataGrid.ScrollPosition;
            }
        }
	}
}
