/*
 * Draws a scrolling grid of image tiles, one per stored ItemComparer, and tracks one selected
 * index. Setting the size, item size or margin recomputes the columns and rows, the spare spacing
 * spread between cells, and the scroll range. Painting and hit-testing share that layout and the
 * scroll bar's value, which counts in rows. A mouse click moves the selection and raises
 * SelectionChanged. SelectByText may first reorder the list, which changes every index.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;


namespace DravoTec.Wizard
{
	internal sealed class PagedItemView : Control
	{
		#region Fields
		private Image factoryImage;
		private EmbeddedScrollBar scrollBar;

		private ArrayList factories;
		/// <summary>
		/// Leftover client space divided evenly per cell, added to every cell's size.
		/// </summary>
		private Point delta;
		/// <summary>
		/// Padding from the control edge to the first cell. It is also used as the gap between
		/// cells when counting columns and rows.
		/// </summary>
		private Point nextPos;

		private int columns;
		private int rows;

		private Point imagePos;
		private Point framePos;

		private int selectedItem;

		/// <summary>
		/// Cleared whenever the list changes, so that SelectByText sorts it again before searching.
		/// </summary>
		private bool sorted;

		/// <summary>
		/// When true, the selection frame is drawn 1 pixel wide instead of 2.
		/// </summary>
		private bool selectInvisible;

		private bool binarySearch;

		private Size buttonSize = Size.Empty;
		private Size buttonMargin;
		#endregion

		#region Constructors and destructor
		public PagedItemView() 
		{
			this.SetStyle(ControlStyles.UserPaint|ControlStyles.ResizeRedraw|ControlStyles.SupportsTransparentBackColor|ControlStyles.AllPaintingInWmPaint|ControlStyles.OptimizedDoubleBuffer,true);
			factories = new ArrayList();

			scrollBar = new EmbeddedScrollBar();
			int width = SystemInformation.VerticalScrollBarWidth;
			scrollBar.Left = this.Left + this.Width - width;
			scrollBar.Width = width;
			scrollBar.Top = this.Top;
			scrollBar.Height = this.Height;
			scrollBar.Scroll += new EventHandler(this.OnScrollBarMoved);
			scrollBar.Anchor = AnchorStyles.Top|AnchorStyles.Bottom|AnchorStyles.Right;
			scrollBar.ItemsPerPage = 1;

			// -1 means nothing is selected.
			selectedItem = -1;
			nextPos = new Point(5,5);

			this.Controls.Add(scrollBar);
		}
		#endregion

		#region Methods
		public int ItemsPerPage
		{
			get
			{
				return scrollBar.ItemsPerPage;
			}
			set
			{
				scrollBar.ItemsPerPage = value;
			}
		}

		/// <summary>
		/// PerformLayout reaches OnLayout, which updates the scroll range for the new count.
		/// </summary>
		public void AddItem(ItemComparer factory) 
		{
			factories.Add(factory);
			PerformLayout();

			sorted = false;
		}

		public int Count
		{
			get
			{
				return factories.Count;
			}
		}

		public void Clear() 
		{
			factories.Clear();
			scrollBar.TotalItems = 0;
			selectedItem = -1;

			PerformLayout();

			sorted = false;
		}

		public bool ThinBorder
		{
			get
			{
				return selectInvisible;
			}
			set
			{
				selectInvisible = value;
			}
		}

		public void SetAnchors(Point imgPos, Point firstItemPos)
		{
			this.imagePos = imgPos;
			this.framePos = firstItemPos;
		}

		#endregion

		#region Properties
		
		public int SelectedIndex 
		{
			get 
			{
				return selectedItem;
			}
			// Requires a completed layout: columns is zero until an item size fits, and dividing
			// by zero throws. Scrolls so the selected row is on top. For example, index 7 with 3
			// columns gives scroll value 2.
			set 
			{
				selectedItem = value;
				scrollBar.Value = selectedItem/columns;
			}
		}

		public ItemComparer SelectedItem 
		{
			get 
			{
				if(factories.Count == 0 || selectedItem < 0)
				{
					return null;
				}
				return (ItemComparer)factories[selectedItem];
			}
		}

		public bool BinarySearchEnabled
		{
			get
			{
				return binarySearch;
			}
			set
			{
				binarySearch = value;
			}
		}

		/// <summary>
		/// When BinarySearchEnabled is true, no sort happens here, so the items must already be in
		/// this comparer's descending order. Otherwise the search result is meaningless. Only the
		/// index is stored: no event is raised and no repaint is requested.
		/// </summary>
		public bool SelectByText(string id)
		{
			if(factories.Count == 0)
			{
				return false;
			}

			if(!sorted && !binarySearch)
			{
				// The selection follows its item to the item's new place.
				object selected = SelectedItem;
				factories.Sort(new ItemComparer());
				selectedItem = factories.IndexOf(selected);
				sorted = true;
			}

			// A negative result means no match, and the same item stays selected.
			int factoryID = factories.BinarySearch(new ItemComparer(null, id, null, false, null, 0), new ItemComparer());
			if(factoryID < 0)
			{
				return false;
			}

			selectedItem = factoryID;
			return true;
		}

		public IEnumerable Items
		{
			get
			{
				return factories;
			}
		}

		public int ItemCount 
		{
			get
			{
				return factories.Count;
			}
		}

		public Image ItemImage 
		{
			get
			{
				return factoryImage;
			}
			set
			{
				factoryImage = value;
			}
		}

		public Size ItemSize
		{
			get
			{
				return buttonSize;
			}
			set
			{
				buttonSize = value;
				computeDimensions();
			}
		}

		public Size ItemMargin
		{
			get
			{
				return buttonMargin;
			}
			set
			{
				this.buttonMargin = value;
				computeDimensions();
			}
		}

		public Point ContentOffset
		{
			get
			{
				return nextPos;
			}
			set
			{
				nextPos = value;
			}
		}
		#endregion

		#region Painting
		protected override void OnSizeChanged (EventArgs e)
		{
			base.OnSizeChanged (e);
			computeDimensions();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics graphics = e.Graphics;

			Size realSize = getMargins();

			int itemCount = factories.Count;			

			int nextItemY = nextPos.Y;

			// The scroll value counts rows, so value 2 with 3 columns starts at item 6.
			int startItem = scrollBar.Value*columns;

			Brush fontBrush = new SolidBrush(ForeColor);
			StringFormat format = new StringFormat(StringFormatFlags.NoClip);
			format.LineAlignment = StringAlignment.Center;
			format.Alignment = StringAlignment.Center;
			Font font = Font;

			graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;

			int stringHeight = font.Height*2;
			for(int r=0; r<rows; r++) 
			{
				int nextItemX = nextPos.X;

				for(int c=0; c<columns; c++) 
				{
					if(startItem>=itemCount) 
					{
						break;
					}				

					ItemComparer factory = (ItemComparer)factories[startItem];

					Rectangle rc = new Rectangle(nextItemX, nextItemY, realSize.Width, realSize.Height);								
					rc.Width -= scrollBar.Visible ? scrollBar.Width : 0;

					if(startItem==selectedItem) 
					{
						// The inset is 2 here plus 3 below, which equals the unselected inset of
						// 5, so the image lands in the same place either way.
						rc.Inflate(-2,-2);
						Brush b = new SolidBrush(Utils.HighLightBackgroundColor);
						try
						{
							graphics.FillRectangle(b, rc);
						}
						finally
						{
							if(b != null)
								((IDisposable)b).Dispose();
						}
						Pen p = new Pen(Utils.HighlightColor, selectInvisible ? 1:2);
						try
						{
							graphics.DrawRectangle(p, rc.X,rc.Y, rc.Width-1, rc.Height-1);
						}
						finally
						{
							if(p != null)
								((IDisposable)p).Dispose();
						}
						rc.Inflate(-3,-3);
					} 
					else rc.Inflate(-5,-5);

					if(factory.IsEnabled) 
					{
						// Reserves two font lines below the image for the caption.
						rc.Height -= stringHeight;
					}
					
					// This is rc.X + (rc.Width - width) / 2, which centers the image in the
					// remaining rectangle.
					Point imagePos = new Point((rc.X+rc.Right-buttonSize.Width)/2, (rc.Y+rc.Bottom-buttonSize.Height)/2);					
					// Takes one tile-sized slice of the shared strip. For example, a 32-pixel
					// width and Rank 3 read from x = 96.
					graphics.DrawImage(factoryImage, imagePos.X, imagePos.Y, 
									   new Rectangle(buttonSize.Width*factory.Rank, 0, buttonSize.Width, buttonSize.Height),
									   GraphicsUnit.Pixel);

					if (factory.IsEnabled) 
					{
						rc = new Rectangle(rc.X, imagePos.Y+buttonSize.Height, rc.Width, rc.Height-buttonSize.Height+stringHeight-buttonMargin.Height);
						graphics.DrawString(factory.Text, font, fontBrush, rc, format);
					}	
					nextItemX+=realSize.Width;
					startItem++;
				}
				nextItemY+=realSize.Height;				
			}
			format.Dispose();
			fontBrush.Dispose();
		}

		public event EventHandler SelectionChanged;
		#endregion

		#region Misc events
		protected override void OnMouseDown(MouseEventArgs e) 
		{
			 
			base.OnMouseDown (e);

			// Clicks past the last item are ignored, and so are clicks on the current selection.
			int hit;
			hit = getFactoryAt(e.X, e.Y);


			if(hit == selectedItem) 
			{
				return;
			} 
			else if(hit >=factories.Count)
			{
				return;
			}

			// The old and new cells are invalidated before selectedItem changes, so that both
			// frames are redrawn.
			Invalidate(getBoundsOfItem(selectedItem));
			Invalidate(getBoundsOfItem(hit));
			selectedItem = hit;
			OnSelectionChanged(EventArgs.Empty);			
		}

		protected override void OnLayout(LayoutEventArgs e) 
		{
			base.OnLayout (e);
			computeDimensions();
			Invalidate();
		}

		#endregion

		#region Utilities
		private Size getMargins() 
		{
			// One cell is the button plus a margin on each side, plus the spare spacing.
			return new Size(buttonSize.Width+buttonMargin.Width*2+delta.X, buttonSize.Height+buttonMargin.Height*2+delta.Y);
		}
		
		/// <summary>
		/// Worked example: a 300x200 control, padding 5, a 64x64 button and a margin of 4 give a
		/// 290x190 client area and 72x72 items. That yields 290/77 = 3 columns and 190/77 = 2 rows,
		/// with delta = (74/3, 46/2) = (24, 23).
		/// </summary>
		private void computeDimensions() 
		{
			Size actualSize = this.Size;
			Size correctButtonSize = new Size(Utils.LogicalToPhysical(buttonSize.Width), Utils.LogicalToPhysical(buttonSize.Height));

			// If the size is empty, the previous columns and rows are kept.
			if(correctButtonSize.IsEmpty) 
			{
				return;
			}

			int clientWidth = actualSize.Width-nextPos.X*2;
			int clientHeight = actualSize.Height-nextPos.Y*2;

			int itemRealWidth = correctButtonSize.Width+buttonMargin.Width*2;
			int itemRealHeight = correctButtonSize.Height+buttonMargin.Height*2;

			columns = clientWidth/(itemRealWidth+nextPos.X);
			rows = clientHeight/(itemRealHeight+nextPos.Y);

			if(rows == 0 || columns == 0)
			{
				return;
			}
			
			delta = new Point((clientWidth-columns*itemRealWidth)/columns, (clientHeight-rows*itemRealHeight)/rows);

			itemsLayout();

		}

		private void itemsLayout() 
		{
			int total = factories.Count;
			if(total == 0)
			{
				return;
			}

			int itemsOnPage = columns*rows;
			// Counts rows beyond the first page. The check below makes a partial extra row still
			// count. For example, 7 items on a 3x2 page give (7-6)/3 = 0, which is then raised to
			// 1.
			int pages = Math.Max(0, (total-itemsOnPage)/columns);
			if(pages == 0 && total > itemsOnPage)
			{
				pages++;
			}

			scrollBar.Visible = (pages!=0);
			// The scroll range is given in whole rows: 10 items in 3 columns give 3.
			scrollBar.TotalItems = total/columns;
		}

		private void OnScrollBarMoved(object sender, EventArgs e) 
		{
			Invalidate();
		}

		/// <summary>
		/// Converts a point to an item index by dividing by the cell size and adding the scrolled
		/// rows. For example, y = 150 with 95-pixel cells is row 1, and with scroll value 2, 3
		/// columns and column 0 the result is item 9.
		/// </summary>
		private int getFactoryAt(int x, int y) 
		{
			Rectangle rc = this.ClientRectangle;
			Size realSize = getMargins();
			y = (y-rc.Top-nextPos.Y)/realSize.Height;
			x = (x-rc.Left-nextPos.X)/realSize.Width;
			return (scrollBar.Value+y)*columns+x;
		}		

		/// <summary>
		/// The inverse of getFactoryAt: it finds the item's row relative to the top of the page,
		/// then its column.
		/// </summary>
		private Rectangle getBoundsOfItem(int item) 
		{			
			int y = (item-scrollBar.Value*columns)/columns;
			int x = (item-(scrollBar.Value+y)*columns);
			Size realSize = getMargins();
			return new Rectangle(new Point(nextPos.X+x*realSize.Width, nextPos.Y+y*realSize.Height), realSize);
		}

		#endregion

		internal void OnSelectionChanged(EventArgs e) 
		{
			if(SelectionChanged != null) 
			{
				SelectionChanged(this, e);
			}
		}
	}
}
