/*
 * Draws a preview icon framed by thin strips on each visible side, with one strip per partition,
 * and turns clicks or arrow keys into a chosen side and slot. The strip rectangles are built
 * lazily by CacheSelectionAreas on the first paint after VisibleAnchors, Partitions or Icon
 * changes, because those setters drop the cache. OnMouseDown hit-tests that same cache, so clicks
 * do nothing until a paint has built it. OnKeyDown steps through the slots and wraps onto the next
 * visible side. Both paths update the current anchor and partition and raise SelectionChanged.
 */
namespace DravoTec.Wizard
{
	using DravoTec.Designer;
	using DravoTec.WinForms;
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;

	/// <include file='doc\DockedSelector.uex' path='docs/doc[@for="DockedSelector"]/*'/>
	[ToolboxItem(false)]
	public sealed class DockedSelector : Control
	{
		/// <summary>
		/// Thickness of each strip, which is also the margin the strips take around the icon and
		/// the offset before the first strip.
		/// </summary>
		const int triangleMinMargin = 8;
		int partitions;
		/// <summary>
		/// One entry per clickable strip, ordered by side and then by partition. Null means it must
		/// be rebuilt, and it stays null when no side is visible or partitions is zero.
		/// </summary>
		DockSlot[] cachedSelectionAreas;
		/// <summary>
		/// Set by OnChangeUICues. The focus rectangle is drawn only while keyboard cues are
		/// reported as shown.
		/// </summary>
		bool showFocusCues;

		/// <include file='doc\DockedSelector.uex' path='docs/doc[@for="DockedSelector.CurrentPartition"]/*'/>
		[
		Browsable(false),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public int CurrentPartition
		{
			get
			{
				return currentPartitionIndex;
			}
			set
			{
				// There is no range check, so a value outside 0 to Partitions-1 highlights no
				// strip.
				currentPartitionIndex = value;
				Invalidate();
			}
		}
		int currentPartitionIndex;

		/// <include file='doc\DockedSelector.uex' path='docs/doc[@for="DockedSelector.CurrentAnchor"]/*'/>
		[
		Browsable(false),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public DockArea CurrentAnchor
		{
			get
			{
				return currentAnchor;
			}
			set
			{
				// Only the highlight depends on the anchor, so the strip cache is kept.
				currentAnchor = value;
				Invalidate();
			}
		}
		DockArea currentAnchor;

		/// <include file='doc\DockedSelector.uex' path='docs/doc[@for="DockedSelector.VisibleAnchors"]/*'/>
		public AnchorStyles VisibleAnchors
		{
			get
			{
				return visibleAnchors;
			}
			set
			{
				visibleAnchors = value;
				// Which sides get strips changes the layout, so the cache is dropped and rebuilt
				// on the next paint.
				cachedSelectionAreas = null;
				Invalidate();
			}
		}
		AnchorStyles visibleAnchors;

		/// <include file='doc\DockedSelector.uex' path='docs/doc[@for="DockedSelector.Partitions"]/*'/>
		public int Partitions
		{
			get
			{
				return partitions;
			}
			set
			{
				partitions = value;
				cachedSelectionAreas = null;
				Invalidate();
			}
		}

		/// <include file='doc\DockedSelector.uex' path='docs/doc[@for="DockedSelector.Icon"]/*'/>
		[
		Browsable(false),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public System.Drawing.Image Icon
		{
			get
			{
				return icon;
			}
			set
			{
				icon = value;
				cachedSelectionAreas = null;
				Invalidate();
			}
		}
		System.Drawing.Image icon;

		/// <summary>
		/// Builds cachedSelectionAreas from the icon size, Partitions and VisibleAnchors. OnPaint
		/// calls it whenever the cache is null.
		/// </summary>
		void CacheSelectionAreas()
		{
			cachedSelectionAreas = null;

			if (icon == null)
			{
				// Assigning through the property loads the embedded default image and also clears
				// the cache and invalidates. The rest of this call still runs and refills it.
				Icon = new Bitmap(GetType(), "Res.galleryicon.png");
				if (icon == null)
					return;
			}

			int visibleCount = 0;
			for (DockArea anchor = DockArea.Left; anchor <= DockArea.Bottom; ++anchor)
			{
				if ((AnchorStyleFromDock(anchor) & visibleAnchors) != 0)
					++visibleCount;
			}

			// With no visible side or no partitions there is nothing to lay out, and the cache
			// stays null.
			if (visibleCount * partitions == 0)
				return;

			int triangleWidth = triangleMinMargin;
			int areaThiknessTop = triangleWidth;
			// For a 32x32 icon this is 52x52: the icon, 2 pixels of frame space on each side, and
			// one strip thickness on each side.
			Rectangle trianglesBounds = new Rectangle(0, 0,
				icon.Width + 4 + 2 * triangleWidth,
				icon.Height + 4 + 2 * triangleWidth);

			// Splits the icon plus its 1-pixel frame evenly after taking out the 1-pixel gaps. A
			// 32-pixel icon with 3 partitions gives (34 - 2) / 3 = 10, and any remainder is left
			// unused.
			int stripsWidth = (icon.Width + 2 - (partitions - 1)) / partitions;
			int stripsHeight = (icon.Height + 2 - (partitions - 1)) / partitions;
			cachedSelectionAreas = new DockSlot[visibleCount * partitions];

			int index = 0;
			for (DockArea anchor = DockArea.Left; anchor <= DockArea.Bottom; ++anchor)
			{
				if ((AnchorStyleFromDock(anchor) & visibleAnchors) == 0)
					continue;

				for (int partition = 0; partition < partitions; ++partition)
				{
					cachedSelectionAreas[index].Area = anchor;
					cachedSelectionAreas[index].Partition = partition;
					switch (anchor)
					{
						case DockArea.Top:
							// Strip p starts at 8 + p*10 + p + 1 in the example, so x = 9, 20, 31.
							// This lines up with the frame drawn at 9 in OnPaint and leaves a
							// 1-pixel gap between strips.
							cachedSelectionAreas[index].Bounds = new Rectangle(areaThiknessTop + partition * stripsWidth + partition + 1, 0, stripsWidth, areaThiknessTop);
							break;
						case DockArea.Bottom:
							// The y offset is the outer height minus one thickness, which is 44 in
							// the 52-pixel example and places the strip just below the icon frame.
							cachedSelectionAreas[index].Bounds = new Rectangle(areaThiknessTop + partition * stripsWidth + partition + 1, trianglesBounds.Height - triangleWidth, stripsWidth, areaThiknessTop);
							break;
						case DockArea.Left:
							// Vertical strips use the vertical step stripsHeight for their
							// position and for their size.
							cachedSelectionAreas[index].Bounds = new Rectangle(0, areaThiknessTop + partition * stripsHeight + partition + 1, areaThiknessTop, stripsHeight);
							break;
						case DockArea.Right:
							cachedSelectionAreas[index].Bounds = new Rectangle(trianglesBounds.Width - triangleWidth, areaThiknessTop + partition * stripsHeight + partition + 1, areaThiknessTop, stripsHeight);
							break;
						default:
							break;
					}
					++index;
				}
			}
		}

		/// <include file='doc\DockedSelector.uex' path='docs/doc[@for="DockedSelector.AnchorStyleFromDock"]/*'/>
		static public AnchorStyles AnchorStyleFromDock(DockArea dockArea)
		{
			// Any value other than Top, Left or Right maps to Bottom.
			switch (dockArea)
			{
				case DockArea.Top:
					return AnchorStyles.Top;
				case DockArea.Left:
					return AnchorStyles.Left;
				case DockArea.Right:
					return AnchorStyles.Right;
				default:
					return AnchorStyles.Bottom;
			}
		}

		/// <include file='doc\DockedSelector.uex' path='docs/doc[@for="DockedSelector.SelectionChanged"]/*'/>
		public event EventHandler SelectionChanged;
		void OnSelectionChanged(EventArgs ea)
		{
			if (SelectionChanged != null)
				SelectionChanged(this, ea);
		}

		/// <include file='doc\DockedSelector.uex' path='docs/doc[@for="DockedSelector.OnMouseDown"]/*'/>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			if (cachedSelectionAreas == null)
				return;

			// Stops at the first strip that contains the point. If the clicked slot is already
			// current, no event is raised.
			for (int i = 0; i < cachedSelectionAreas.Length; ++i)
			{
				if (!cachedSelectionAreas[i].Bounds.Contains(e.Location))
					continue;

				DockArea anchor = cachedSelectionAreas[i].Area;
				int partition = cachedSelectionAreas[i].Partition;
				if (anchor != CurrentAnchor || partition != CurrentPartition)
				{
					// Each property assignment invalidates, so the highlight is queued to move
					// before listeners are told.
					CurrentAnchor = anchor;
					CurrentPartition = partition;
					OnSelectionChanged(EventArgs.Empty);
				}
				break;
			}
			// A click anywhere, even outside a strip, takes focus so the arrow keys work next.
			// This is skipped when no cache exists.
			Focus();
		}

		/// <include file='doc\DockedSelector.uex' path='docs/doc[@for="DockedSelector.OnPaint"]/*'/>
		protected override void OnPaint(PaintEventArgs e)
		{
			if (cachedSelectionAreas == null)
				CacheSelectionAreas();

			// Maps the parent's client area into this control's coordinates, so the background
			// brush is built over the parent's area rather than this control's.
			Rectangle window = this.RectangleToClient(this.Parent.RectangleToScreen(
				this.Parent.ClientRectangle));
			using (Brush backBrush = ShadowedForm.CreateBackgroundBrush(window))
				e.Graphics.FillRectangle(backBrush, e.ClipRectangle);

			// The 9-pixel offset is the strip thickness plus one, matching where the first strip
			// starts in CacheSelectionAreas.
			Rectangle rectIcon = new Rectangle(9, 9, icon.Width + 2, icon.Height + 2);

			Graphics g = e.Graphics;
			Pen borderPenForStrips;
			if (Enabled)
				borderPenForStrips = SystemPens.ControlDark;
			else
				borderPenForStrips = SystemPens.InactiveBorder;
			g.DrawRectangle(borderPenForStrips, rectIcon.X, rectIcon.Y, rectIcon.Width - 1, rectIcon.Height - 1);
			// Shrinks past the 1-pixel frame so the image sits inside it.
			rectIcon.Inflate(-1, -1);

			if (Enabled)
				e.Graphics.DrawImageUnscaled(icon, rectIcon);
			else
				Utils.DrawGrayScaleImage(e.Graphics, icon, rectIcon);

			// When no side is visible, only the icon is drawn.
			if (cachedSelectionAreas == null)
				return;

			// When enabled, new GDI objects are created and disposed at the end. When disabled,
			// shared system objects are used, which must not be disposed; hence the matching
			// Enabled check below.
			Pen borderPen;
			if (Enabled)
				borderPen = new System.Drawing.Pen(Utils.HighLightBorderColor, 1);
			else
				borderPen = SystemPens.InactiveBorder;

			Brush selectionBrush;
			if (Enabled)
				selectionBrush = new SolidBrush(Utils.HighLightBackgroundColor);
			else
				selectionBrush = SystemBrushes.ControlDark;

			Rectangle focusRect = Rectangle.Empty;
			for (int i = 0; i < cachedSelectionAreas.Length; ++i)
			{
				Rectangle area = cachedSelectionAreas[i].Bounds;
				g.DrawRectangle(borderPen, area.X, area.Y, area.Width - 1, area.Height - 1);

				if (cachedSelectionAreas[i].Area != currentAnchor)
					continue;
				if (cachedSelectionAreas[i].Partition != currentPartitionIndex)
					continue;

				focusRect = area;
				// Only the strip matching both the current anchor and the current partition
				// reaches here, and it is filled inside its 1-pixel border.
				e.Graphics.FillRectangle(selectionBrush, area.X + 1, area.Y + 1, area.Width - 2, area.Height - 2);
			}

			if (Enabled)
			{
				selectionBrush.Dispose();
				borderPen.Dispose();
			}

			// focusRect stays empty when the current choice has no strip, for example when its
			// side is hidden.
			if (showFocusCues && Focused && !focusRect.IsEmpty)
				ControlPaint.DrawFocusRectangle(e.Graphics, focusRect);
		}

		/// <include file='doc\DockedSelector.uex' path='docs/doc[@for="DockedSelector.OnChangeUICues"]/*'/>
		protected override void OnChangeUICues(UICuesEventArgs e)
		{
			base.OnChangeUICues(e);
			showFocusCues = e.ShowFocus;
		}

		/// <include file='doc\DockedSelector.uex' path='docs/doc[@for="DockedSelector.OnGotFocus"]/*'/>
		protected override void OnGotFocus(EventArgs e)
		{
			base.OnGotFocus(e);
			// Repaints so the focus rectangle appears or disappears.
			this.Invalidate();
		}

		/// <include file='doc\DockedSelector.uex' path='docs/doc[@for="DockedSelector.OnLostFocus"]/*'/>
		protected override void OnLostFocus(EventArgs e)
		{
			base.OnLostFocus(e);
			this.Invalidate();
		}

		/// <include file='doc\DockedSelector.uex' path='docs/doc[@for="DockedSelector.IsInputKey"]/*'/>
		protected override bool IsInputKey(Keys keyData)
		{
			if (base.IsInputKey(keyData))
				return true;
			// Arrow keys would otherwise move focus between controls. Claiming them here sends
			// them to OnKeyDown.
			if (keyData == Keys.Left || keyData == Keys.Up || keyData == Keys.Right || keyData == Keys.Down)
				return true;

			return false;
		}

		/// <include file='doc\DockedSelector.uex' path='docs/doc[@for="DockedSelector.OnKeyDown"]/*'/>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			int offset = 0;
			Keys key = e.KeyCode;
			if (key == Keys.Left || key == Keys.Up)
				--offset;
			else if (key == Keys.Right || key == Keys.Down)
				++offset;
			else
				return;

			// Within a side's range only the partition moves. For example, with 3 partitions,
			// Right from slot 1 goes to slot 2.
			if (this.currentPartitionIndex + offset < this.partitions && this.currentPartitionIndex + offset >= 0)
				this.currentPartitionIndex += offset;
			else
			{
				// Past either end the slot wraps. Right from slot 2 goes to slot 0 of the next
				// side, and Left from slot 0 goes to the last slot of the previous side.
				this.currentPartitionIndex = offset > 0 ? 0 : this.partitions - 1;

				// Adding 3 modulo 4 steps back one side without a negative remainder, treating the
				// anchors as the integers 0 to 3.
				if (offset < 0)
					offset = 3;

				// Skips hidden sides. The 4-step cap ends the loop when no side is visible, which
				// leaves the anchor where it began.
				int steps = 0;
				do
				{
					this.currentAnchor = (DockArea)(((int)currentAnchor + offset) % 4);
					++steps;
				}
				while ((AnchorStyleFromDock(currentAnchor) & visibleAnchors) == 0 && steps < 4);
			}
			// The fields are written directly, so this is the only repaint. The event is raised on
			// every arrow key.
			Invalidate();
			OnSelectionChanged(EventArgs.Empty);
		}

		/// <include file='doc\DockedSelector.uex' path='docs/doc[@for="DockedSelector.Dispose"]/*'/>
		protected override void Dispose(
			bool disposing)
		{
			if (disposing)
			{
				if (components != null)
					components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		void InitializeComponent()
		{
			// 
			// DockedSelector
			// 
			this.Name = "DockedSelector";
		}
		#endregion

		/// <summary>
		/// One clickable strip: its rectangle in client coordinates, plus the side and slot it
		/// selects.
		/// </summary>
		struct DockSlot
		{
			public Rectangle Bounds;
			public DockArea Area;
			public int Partition;
		}

		/// <include file='doc\DockedSelector.uex' path='docs/doc[@for="DockedSelector.DockedSelector"]/*'/>
		public DockedSelector()
		{
			// Enables user painting with double buffering, with all painting done in WM_PAINT.
			SetStyle(
				ControlStyles.OptimizedDoubleBuffer |
				ControlStyles.AllPaintingInWmPaint |
				ControlStyles.SupportsTransparentBackColor |
				ControlStyles.UserPaint, true);
			// Starts with one partition and no visible sides, so no strips exist until
			// VisibleAnchors is set.
			this.partitions = 1;
			this.currentPartitionIndex = 0;
			this.visibleAnchors = AnchorStyles.None;
			InitializeComponent();
		}

		System.ComponentModel.IContainer components;
	}
}
