/*
 * Paints a small scroll bar inside a rectangle given by its owner and turns mouse input into a
 * scroll position between zero and Size. Initialize sets the range, the thumb length and the
 * paging step, Paint stores the bounds and recomputes the thumb rectangle, and the hit tests use
 * the rectangles from that last paint. A mouse down on the thumb starts a drag that maps pixel
 * movement to position. A mouse down on an arrow or on the track beside the thumb steps the
 * position and starts a timer that repeats the step. Each change calls the owner's
 * UpdateScrollPosition, or with DelayMove a thumb drag calls it only once, when the drag ends.
 */
namespace DravoTec.WinForms.Internal
{
	using System;
	using System.Drawing;
	using System.Drawing.Drawing2D;


	/// <summary>
	/// A <b>ScrollBar</b> sub-component painted inside a rectangular box.
	/// </summary>
	public sealed class EmbeddedScrollBar : IDisposable
	{
		/// <summary>
		/// The width of the scrollbar in pixels.
		/// </summary>
		/// <value>
		/// This value is a constant and return eight pixels.
		/// </value>
		public const int SizeInPixels = 8;

		/// <summary>
		/// The first repeat fires after this delay in milliseconds; AutorepeatTimer then switches
		/// the timer to AUTOREPEAT_INTERVAL.
		/// </summary>
		private const int AUTOREPEAT_DELAY = 500;
		private const int AUTOREPEAT_INTERVAL = 100;

		/// <summary>
		/// Bounds passed to the last Paint call; thumb placement and arrow hit areas are measured
		/// from this rectangle.
		/// </summary>
		private Rectangle box;
		/// <summary>
		/// Thumb rectangle computed by Draw; it stays empty until the first active paint, so IsHit
		/// cannot hit the thumb before then.
		/// </summary>
		private Rectangle thumbRect;
		/// <summary>
		/// Thumb length in pixels, set by Initialize and raised to at least SizeInPixels by Draw.
		/// </summary>
		private int sbSize;
		private int size;
		/// <summary>
		/// Amount one click on the track beside the thumb moves the position; zero when the whole
		/// content fits in the window.
		/// </summary>
		private int autoscrollSizeInc;
		/// <summary>
		/// Current position, kept between 0 and size by Track and Autoscroll but not by the
		/// Position setter.
		/// </summary>
		private int trackSize;
		private Flags scrollFlags;
		private double visibilityFactor;
		private IScrollBarContainer ownerObject;
		private bool isTracking;
		/// <summary>
		/// Position captured at BeginTrack; drag offsets are added to it, and CancelTrack restores
		/// it.
		/// </summary>
		private int trackBeginSize;
		/// <summary>
		/// Mouse-down point; drags measure from it, and the repeat timer checks whether the thumb
		/// has reached it.
		/// </summary>
		private Point start;
		/// <summary>
		/// Arrow found by the last IsHit, or null when the thumb was hit, which is how the tracking
		/// methods tell stepping from dragging.
		/// </summary>
		private ArrowButton button;
		/// <summary>
		/// Exists only during an arrow or track press; EndTrack stops and disposes it.
		/// </summary>
		private System.Windows.Forms.Timer autorepeatTimer;

		/// <summary>
		/// Specifies some style flags related to the visual appearance and behavior of the ScrollBar.
		/// </summary>
		[Flags]
		public enum Flags
		{
			/// <summary>
			/// Default value.
			/// </summary>
			None,
			/// <summary>
			/// Horizontal scrollbar.
			/// </summary>
			Horz = 0x01,
			/// <summary>
			/// Draws a rectangle around the scrollbar.
			/// </summary>
			DrawBox = 0x02,
			/// <summary>
			/// Positions the thumb from top to bottom if <b>true</b>, otherwise
			/// from bottom to top.
			/// </summary>
			Top2Bottom = 0x04,
			/// <summary>
			/// Hides the scrollbar if <b>true</b>, otherwise the scrollbar is visible and
			/// thumb is active if the scrollbar size is greater than zero.
			/// </summary>
			Hidden = 0x08,
			/// <summary>
			/// Thumb moves only after the dragging has finished if <b>true</b>.
			/// </summary>
			DelayMove = 0x10,
			// Names the maps extension uses; the bar always has its arrows and thumb. The maps
			// mark their bottom bar with AutoRepaint alone, and keep Horizontal where the bar has it.
			Horizontal = Horz,
			HasLine = DrawBox,
			HasArrows = None,
			HasThumb = None,
			AutoRepaint = Horz,
			// Names the statistical extension uses.
			VScroll = None,
			NonAxis = None,
		}

		private enum ArrowDirection
		{
			Up,
			Down,
			Left,
			Right
		}

		/// <summary>
		/// Initializes a new instance of the ScrollBar class.
		/// </summary>
		/// <param name="owner">The owner of this object.
		/// </param>
		public EmbeddedScrollBar(IScrollBarContainer owner)
		{
			ownerObject = owner;
		}

		/// <summary>
		/// Releases any resources used by specified object.
		/// </summary>
		public void Dispose()
		{
			if (autorepeatTimer != null)
				autorepeatTimer.Dispose();
		}

		/// <summary>
		/// Checks whether the specified position is over the ScrollBar thumb or one of its buttons.
		/// </summary>
		/// <remarks>
		/// If the position is over an arrow button or the track beside it, the
		/// <see cref="DravoTec.WinForms.Internal.EmbeddedScrollBar"/> object internally stores that button.
		/// </remarks>
		/// <param name="x">The x-coordinate of the position.</param>
		/// <param name="y">The y-coordinate of the position.</param>
		/// <returns>
		/// true if the specified position is over the ScrollBar; otherwise, false.
		/// </returns>
		public bool IsHit(int x, int y)
		{
			// Cleared first so that a thumb hit leaves no arrow behind from an earlier press and
			// is treated as a drag.
			this.button = null;
			if (thumbRect.Contains(x, y))
				return true;

			// The arrows are rebuilt from the current box and thumbRect, so their hit areas follow
			// the thumb as it moves.
			ArrowButton[] arr = LineUpDown();
			for (int i = 0; i < arr.Length; i++)
			{
				ArrowButton arrow = arr[i];
				if (arrow.HitTest(x, y))
				{
					this.button = arrow;
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Handles mouse down by checking whether ScrollBar needs dragging.
		/// </summary>
		/// <param name="x">The x-coordinate of the position.</param>
		/// <param name="y">The y-coordinate of the position.</param>
		/// <returns>
		/// <b>true</b> if the ScrollBar dragging has been started, <b>false</b> otherwise.
		/// </returns>
		public bool OnMouseDown(int x, int y)
		{
			if (!Visible)
				return false;
			// IsHit also records which arrow was hit, and BeginTrack relies on that value.
			if (!IsHit(x, y))
				return false;
			BeginTrack(x, y);
			return true;
		}

		/// <summary>
		/// Handles mouse moving by checking whether ScrollBar needs dragging.
		/// </summary>
		/// <param name="x">The x-coordinate of the position.</param>
		/// <param name="y">The y-coordinate of the position.</param>
		/// <returns>
		/// <b>true</b> if the ScrollBar is being dragged, <b>false</b> otherwise.
		/// </returns>
		public bool OnMouseMove(int x, int y)
		{
			if (this.isTracking)
			{
				Track(x, y);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Handles mouse up by checking whether ScrollBar needs dragging.
		/// </summary>
		/// <returns>
		/// <b>true</b> if the ScrollBar dragging has been finished, <b>false</b> otherwise.
		/// </returns>
		public bool OnMouseUp()
		{
			if (this.isTracking)
			{
				EndTrack();
				this.isTracking = false;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Timer tick: repeats the step while the mouse stays down. Paging on the track stops once
		/// the thumb covers the mouse-down point, so the thumb stops under the pointer.
		/// </summary>
		private void AutorepeatTimer(object sender, EventArgs e)
		{
			if (this.button == null)
				return;
			if (this.button.WasInGutter && thumbRect.Contains(this.start))
				return;
			Autoscroll();
			// After the first tick at the longer delay, later ticks come at the shorter interval.
			autorepeatTimer.Interval = AUTOREPEAT_INTERVAL;
		}

		/// <summary>
		/// Initiates a session in which a ScrollBar is being dragged by the user.
		/// </summary>
		/// <remarks>
		/// This method should be called from <b>mouse down</b> handler.
		/// </remarks>
		/// <param name="x">The x-coordinate of the position.</param>
		/// <param name="y">The y-coordinate of the position.</param>
		/// <returns>
		/// An <see cref="UITrackDirection"/> value.
		/// </returns>
		public UITrackDirection BeginTrack(int x, int y)
		{
			// The start position and point are saved before any stepping, so CancelTrack and the
			// DelayMove check in EndTrack compare against the position at press time.
			trackBeginSize = trackSize;
			this.isTracking = true;
			this.start = new Point(x, y);

			// Arrow or track press: one step is taken at once, and the timer repeats it until
			// EndTrack.
			if (this.button != null)
			{
				autorepeatTimer = new System.Windows.Forms.Timer();
				autorepeatTimer.Interval = AUTOREPEAT_DELAY;
				autorepeatTimer.Tick += new System.EventHandler(AutorepeatTimer);
				Autoscroll();
				autorepeatTimer.Start();
				return UITrackDirection.All;
			}

			// For a thumb drag the result is Vertical for a horizontal bar and Horizontal for a
			// vertical bar.
			if (Horizontal)
				return UITrackDirection.Vertical;
			return UITrackDirection.Horizontal;
		}

		/// <summary>
		/// Handles the dragging of a ScrollBar thumb.
		/// </summary>
		/// <param name="x">The x-coordinate of the position.</param>
		/// <param name="y">The y-coordinate of the position.</param>
		public void Track(int x, int y)
		{
			// Arrow and track presses are driven by the timer, so mouse movement is ignored for
			// them.
			if (this.button != null)
				return;

			bool horizontal = (scrollFlags & Flags.Horz) != Flags.None;
			int length = horizontal ? box.Width : box.Height;
			int num;
			if (horizontal)
			{
				// Pixels moved are scaled to the range over the free travel length. Example: width
				// 100, sbSize 20, size 60 gives a divisor of 60, so a 10-pixel move right adds 10;
				// integer division truncates toward zero.
				num = trackBeginSize + (x - start.X) * size / Math.Max(length - 2 * ArrowButton.ArrowSize - 2 - sbSize, 1);
			}
			else
			{
				// Screen y grows downward, so moving up raises the position; with Top2Bottom the
				// sign flips so moving down raises it.
				int delta = start.Y - y;
				if ((scrollFlags & Flags.Top2Bottom) != Flags.None)
					delta = -delta;
				num = trackBeginSize + delta * size / Math.Max(length - 2 * ArrowButton.ArrowSize - 2 - sbSize, 1);
			}

			// The position is clamped to 0..size so that a drag past either end stops at the
			// limit.
			num = Math.Min(num, size);
			num = Math.Max(num, 0);
			bool changed = num != trackSize;
			trackSize = num;

			// With DelayMove only the position changes here; EndTrack tells the owner once at the
			// end.
			if (changed && (scrollFlags & Flags.DelayMove) == Flags.None)
				ownerObject.UpdateScrollPosition(this);
		}

		/// <summary>
		/// Ends the track.
		/// </summary>
		/// <remarks>
		/// This method should be called from <b>mouse up</b> handler.
		/// </remarks>
		public void EndTrack()
		{
			// Under DelayMove the owner hears of a drag only if the final position differs from
			// the start.
			if ((scrollFlags & Flags.DelayMove) != Flags.None && trackSize != trackBeginSize)
				ownerObject.UpdateScrollPosition(this);

			this.isTracking = false;

			if (autorepeatTimer != null)
			{
				autorepeatTimer.Stop();
				autorepeatTimer.Dispose();
				autorepeatTimer = null;
			}
		}

		/// <summary>
		/// Cancels the track.
		/// </summary>
		/// <remarks>The scroll position is changed to the position
		/// at the time the tracking begun.</remarks>
		/// <returns><b>true</b> if the position of the ScrollBar thumb
		/// has changed due to this cancelation, <b>false</b> otherwise.</returns>
		public bool CancelTrack()
		{
			// EndTrack runs first, so under DelayMove the owner may already see the dragged value;
			// the position is then reset to the start value and the owner is not called again
			// here.
			EndTrack();
			bool b = trackSize != trackBeginSize;
			trackSize = trackBeginSize;
			return b;
		}

		/// <summary>
		/// Gets a value specifying whether the ScrollBar is being dragged.
		/// </summary>
		/// <value>
		/// <b>true</b> if the ScrollBar is being dragged, <b>false</b> otherwise.
		/// </value>
		public bool IsTracking()
		{
			return this.isTracking;
		}

		private void Autoscroll()
		{
			if (this.button == null)
				return;

			// Step direction comes from the arrow and the Top2Bottom flag; a track press
			// multiplies it by the paging step, while an arrow moves by one unit.
			int delta = this.button.GetStepSign((scrollFlags & Flags.Top2Bottom) != Flags.None);
			if (this.button.WasInGutter)
				delta *= autoscrollSizeInc;

			// The position is clamped to 0..size after stepping. Example: at position 95 with size
			// 100 and a paging step of 10, a forward track press leaves it at 100.
			trackSize += delta;
			trackSize = Math.Max(trackSize, 0);
			trackSize = Math.Min(trackSize, size);

			// The owner is not notified when none was given.
			if (ownerObject == null)
				return;
			ownerObject.UpdateScrollPosition(this);
		}

		/// <summary>
		/// Gets or sets the position of the scrollbar thumb.
		/// </summary>
		/// <value>
		/// The position of the scrollbar thumb.
		/// </value>
		public int Position
		{
			get
			{
				return this.trackSize;
			}
			set
			{
				// The value is stored without clamping or owner notification; Initialize clamps it
				// only from above.
				this.trackSize = value;
			}
		}

		/// <summary>
		/// Gets the maximum value of the scroll bar.
		/// </summary>
		/// <value>
		/// The maximum value of the scroll bar.
		/// </value>
		/// <remarks>
		/// The value of the <see cref="Size"/> property is a difference between
		/// the maximum and the minimum of the scroll bar.
		/// </remarks>
		public int Size
		{
			get
			{
				return this.size;
			}
		}

		/// <summary>
		/// Gets the size of the scroll bar thumb relative to the track length.
		/// </summary>
		/// <value>
		///	The size of the scroll bar thumb.
		/// </value>
		public double ViewPercentage
		{
			get
			{
				return this.visibilityFactor;
			}
		}

		/// <summary>
		/// Gets the scrollbar bounds.
		/// </summary>
		/// <value>
		/// The scrollbar bounds.
		/// </value>
		public Rectangle Box
		{
			get
			{
				return this.box;
			}
		}

		/// <summary>
		/// Gets a value specifying whether the scroll bar is the horizontal one.
		/// </summary>
		/// <value>
		/// <b>true</b> id the scroll bar is horizontal, <b>false</b> otherwise.
		/// </value>
		public bool Horizontal
		{
			get
			{
				return (scrollFlags & Flags.Horz) != Flags.None;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the scroll bar is displayed.
		/// </summary>
		/// <value>
		/// <b>true</b> if the control is displayed, <b>false</b> otherwise.
		/// </value>
		public bool Visible
		{
			get
			{
				return (scrollFlags & Flags.Hidden) == Flags.None;
			}
			set
			{
				if (value)
				{
					scrollFlags &= ~Flags.Hidden;
				}
				else
				{
					scrollFlags |= Flags.Hidden;
				}
			}
		}

		/// <summary>
		/// Gets a value indicating whether the scroll bar is active.
		/// </summary>
		/// <value>
		/// <b>true</b> if the scroll bar is active, <b>false</b> otherwise.
		/// </value>
		public bool IsActive
		{
			get
			{
				// A zero or negative range makes the bar inactive, which also keeps Draw from
				// dividing by size.
				return size > 0 && Visible;
			}
		}

		/// <summary>
		/// Gets or sets the scroll bar style flags.
		/// </summary>
		/// <value>The scroll bar style flags.</value>
		public Flags ScrollFlags
		{
			get
			{
				return this.scrollFlags;
			}
			set
			{
				this.scrollFlags = value;
			}
		}
		
		/// <summary>
		/// Lays out the thumb for the current box and position, then paints the optional box, the
		/// thumb and both arrows; it draws nothing when inactive.
		/// </summary>
		private void Draw(IGraphicsEx gx, Color colorBox, Color colorThumb)
		{
			if (!IsActive)
				return;

			bool horizontal = (scrollFlags & Flags.Horz) != Flags.None;
			bool top2bottom = (scrollFlags & Flags.Top2Bottom) != Flags.None;

			if (sbSize < SizeInPixels)
				sbSize = SizeInPixels;

			// The thumb travel starts this many pixels from the box edge and has a length of the
			// box size minus both arrows and 2 pixels. Example: width 100 gives 100-18-2=80; with
			// sbSize 20, trackSize 30 and size 60, pos = 10+60*30/60 = 40.
			int sbarHeight = 10;
			if (horizontal)
			{
				int sbarPos = box.Width - 2 * ArrowButton.ArrowSize - 2;
				int pos = sbarHeight + (sbarPos - sbSize) * trackSize / size;
				thumbRect = new Rectangle(box.X + pos, box.Y + 2, sbSize, 5);
			}
			else
			{
				int sbarPos = box.Height - 2 * ArrowButton.ArrowSize - 2;
				int offset = sbarHeight + (sbarPos - sbSize) * trackSize / size;
				int pos;
				if (top2bottom)
					pos = box.Top + offset;
				else
					pos = box.Bottom - sbSize - offset;
				thumbRect = new Rectangle(box.X + 2, pos, 5, sbSize);
			}

			SmoothFlags smooth = gx.Smooth;
			// Smoothing is off for the rectangles so they fill whole pixels; the caller's setting
			// is restored before the arrows are drawn.
			gx.Smooth = SmoothFlags.None;

			if ((scrollFlags & Flags.DrawBox) != Flags.None)
			{
				using (Brush brushBox = new SolidBrush(colorBox))
				{
					gx.FillRectangle(brushBox, box.X, box.Y, box.Width, box.Height);
				}
				// The box outline uses the thumb color, not the box color.
				using (Pen penBox = CreatePen(colorThumb, 1))
				{
					gx.DrawRectangle(penBox, box.X, box.Y, box.Width, box.Height);
				}
			}

			Brush brush = new SolidBrush(colorThumb);
			gx.FillRectangle(brush, thumbRect.X, thumbRect.Y, thumbRect.Width, thumbRect.Height);
			gx.Smooth = smooth;

			ArrowButton[] arr = LineUpDown();
			for (int i = 0; i < arr.Length; i++)
				arr[i].Draw(gx, brush);

			brush.Dispose();
		}

		/// <summary>
		/// Paints the scroll bar.
		/// </summary>
		/// <param name="gx">The graphics object.</param>
		/// <param name="colorBox">The scroll bar box color.</param>
		/// <param name="colorThumb">The scroll bar thumb color.</param>
		/// <param name="rBox">The scroll bar box bounds.</param>
		public void Paint(IGraphicsEx gx, Color colorBox, Color colorThumb, ref Rectangle rBox)
		{
			// The bounds are stored before drawing because Draw and later hit tests read them from
			// this field.
			this.box = rBox;
			Draw(gx, colorBox, colorThumb);
		}

		/// <summary>
		/// Initializes the scroll bar by specifying the scroll bar size and style flags.
		/// </summary>
		/// <param name="windowSize">The length of the scroll bar window.
		/// The value must be positive.</param>
		/// <param name="viewPercentage">The percentage of the scroll bar length that is visible.</param>
		/// <param name="scrollSize">The scroll bar maximum range value.</param>
		/// <param name="flags">The scroll bar style flags.</param>
		public void Initialize(int windowSize, double viewPercentage, int scrollSize, Flags flags)
		{
			// Only an upper clamp is applied, so a position above the new range is pulled down,
			// but a negative value set through Position stays as it is.
			this.size = scrollSize;
			this.trackSize = Math.Min(this.size, this.trackSize);
			this.visibilityFactor = viewPercentage;
			this.scrollFlags = flags;

			// The window length divided by the visible fraction gives the full content length in
			// pixels. The window is then reduced by two SizeInPixels for the arrow areas.
			int num = (int) (windowSize / this.visibilityFactor);
			windowSize -= 2 * SizeInPixels;

			if (num <= windowSize)
				this.autoscrollSizeInc = 0;
			else
				this.autoscrollSizeInc = windowSize * this.size / (num - windowSize);

			// Thumb length is the visible fraction of the reduced window, capped at that window.
			this.sbSize = (int) (this.visibilityFactor * windowSize);
			if (this.sbSize > windowSize)
				this.sbSize = windowSize;
		}

		/// <summary>
		/// Builds the two arrows for the current orientation: Up and Down for vertical, Left and
		/// Right for horizontal.
		/// </summary>
		private ArrowButton[] LineUpDown()
		{
			ArrowButton[] arr = new ArrowButton[2];
			if ((scrollFlags & Flags.Horz) == Flags.None)
			{
				arr[0] = new ArrowButton(box, thumbRect, ArrowDirection.Up);
				arr[1] = new ArrowButton(box, thumbRect, ArrowDirection.Down);
			}
			else
			{
				arr[0] = new ArrowButton(box, thumbRect, ArrowDirection.Left);
				arr[1] = new ArrowButton(box, thumbRect, ArrowDirection.Right);
			}
			return arr;
		}

		private static Pen CreatePen(Color color, float width)
		{
			return new Pen(color, width);
		}

		/// <summary>
		/// One arrow of the bar, together with the track area between it and the thumb; it is
		/// rebuilt whenever the bar hit-tests or paints.
		/// </summary>
		private class ArrowButton
		{
			public const int ArrowSize = 9;
			private Rectangle button;
			private Rectangle trackRect;
			private ArrowDirection id;
			private bool over;

			/// <summary>
			/// The callers pass the scroll bar box as thumbBox and the thumb rectangle as
			/// trackRect. The track part runs from the arrow end of the box to within about 2
			/// pixels of the thumb, and it gets zero or negative length when the thumb lies next to
			/// the arrow, so it then contains no points.
			/// </summary>
			public ArrowButton(Rectangle thumbBox, Rectangle trackRect, ArrowDirection id)
			{
				this.id = id;
			
				switch (this.id)
				{
					case ArrowDirection.Down:
						this.button = new Rectangle(thumbBox.X + 1, thumbBox.Bottom - 8 + 1, 6, 6);
						this.trackRect = new Rectangle(trackRect.X, trackRect.Bottom + 1, trackRect.Width, thumbBox.Bottom - 9 - trackRect.Bottom - 2);
						break;
					case ArrowDirection.Up:
						this.button = new Rectangle(thumbBox.X + 1, thumbBox.Y   + 1, 6, 6);
						this.trackRect = new Rectangle(trackRect.X, thumbBox.Y   + 9 + 1, trackRect.Width, trackRect.Y - (thumbBox.Y + 9) - 2);
						break;
												   
					case ArrowDirection.Left:		
						this.button = new Rectangle(thumbBox.X + 1, thumbBox.Y + 1, 5, 6);
						this.trackRect = new Rectangle(thumbBox.X + 9 + 1, trackRect.Y, trackRect.X - (thumbBox.X + 9) - 2, trackRect.Height);
						break;
					case ArrowDirection.Right:									 
						this.button = new Rectangle(thumbBox.Right - 8 + 2, thumbBox.Y + 1, 6, 6);
						this.trackRect = new Rectangle(trackRect.Right + 1, trackRect.Y, thumbBox.Right  - 9 - trackRect.Right - 2, trackRect.Height);
						break;

				}

			}

			public ArrowDirection Direction
			{
				get
				{
					return id;
				}
			}

			/// <summary>
			/// Up and Right give +1 and Left and Down give -1. With inverse, the vertical signs
			/// swap, so Up gives -1 and Down gives +1, which matches the Top2Bottom layout.
			/// </summary>
			public int GetStepSign(bool inverse)
			{
				int delta = 1;

				if (inverse && (id == ArrowDirection.Up || id == ArrowDirection.Down))
					delta = -1;

				if (id == ArrowDirection.Left || id == ArrowDirection.Down)
					delta = -delta;

				return delta;
			}

			public void Draw(IGraphicsEx gx, Brush brush)
			{
				// Each case builds a triangle pointing away from the track and a 1-pixel separator
				// line SizeInPixels long between the arrow and the track.
				Point[] pts = null;
				Rectangle r = Rectangle.Empty;

				switch (this.id)
				{
				case ArrowDirection.Up:
					pts = new Point[3];
					pts[0] = new Point((button.X + button.Right) / 2, button.Y);
					pts[1] = new Point(button.Right, button.Bottom);
					pts[2] = new Point(button.X, button.Bottom);
					r = new Rectangle(button.X, button.Bottom + 1, SizeInPixels, 1);
					break;
				case ArrowDirection.Down:
					pts = new Point[3];
					pts[0] = new Point((button.X + button.Right) / 2, button.Bottom);
					pts[1] = new Point(button.Right, button.Y);
					pts[2] = new Point(button.X, button.Y);
					r = new Rectangle(button.X, button.Y - 2, SizeInPixels, 1);
					break;
				case ArrowDirection.Left:
					pts = new Point[3];
					pts[0] = new Point(button.X, (button.Y + button.Bottom) / 2);
					pts[1] = new Point(button.Right, button.Y);
					pts[2] = new Point(button.Right, button.Bottom);
					r = new Rectangle(button.Right + 1, button.Y, 1, SizeInPixels);
					break;
				case ArrowDirection.Right:
					pts = new Point[3];
					pts[0] = new Point(button.Right, (button.Y + button.Bottom) / 2);
					pts[1] = new Point(button.X, button.Y);
					pts[2] = new Point(button.X, button.Bottom);
					r = new Rectangle(button.X - 2, button.Y, 1, SizeInPixels);
					break;
				}

				SmoothFlags smooth = gx.Smooth;
				// The separator is drawn with smoothing off, and the triangle is drawn with the
				// caller's setting.
				gx.Smooth = SmoothFlags.None;
				gx.FillRectangle(brush, r);
				gx.Smooth = smooth;
				gx.FillPolygon(brush, pts);
			}

			public bool HitTest(int x, int y)
			{
				// over records whether the hit fell on the track rather than the arrow itself; it
				// is reset on every test so that WasInGutter reflects only the latest one.
				over = false;
				if (button.Contains(x, y))
					return true;
				over = trackRect.Contains(x, y);
				return over;
			}

			public Rectangle ButtonBounds
			{
				get
				{
					return button;
				}
			}

			public Rectangle TrackBounds
			{
				get
				{
					return trackRect;
				}
			}

			public bool WasInGutter
			{
				get
				{
					return over;
				}
			}
		}

	}

}
