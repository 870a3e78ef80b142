/*
 * Connects the chart control to its inner parts. The host interfaces that adornments, data, the
 * docked-bar frame and the container call back on either forward to hitTestRoot, the inner window
 * that invalidates and hit-tests, or turn the request into pending repaint flags through
 * ApplyRepaintFlags. Keyboard and mouse-wheel input scroll AxisX and AxisY and raise OnUserScroll,
 * unless a keyboard extension consumes the event or highlighting is active. ShowHighlight and
 * ReleaseHighlight work as a pair, sharing the isLoaded flag and a lock count on the highlight
 * manager. OnPaint recalculates the layout only when the Window flag is pending, then lets the
 * frame paint. Export sends the chart to a stream or to the clipboard.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Design;
using System.IO;
using System.Runtime.Serialization;
using System.Security;
using System.Text;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using IList = System.Collections.IList;
using IDictionary = System.Collections.IDictionary;
using DravoTec.WinForms.Internal;
using DravoTec.WinForms.Internal.Highlight;
using DravoTec.WinForms.Adornments;

namespace DravoTec.WinForms
{
	/// <summary>
	/// Chart object
	/// </summary>
	public partial class Chart : Control, 
		IDeserializationCallback,
		IFrameClient, 
		IAdornmentHost, 
		IContainerX, 
		IDualData, 
		IDataAmbient, 
		IPaintDCHost, 
		IPersistable,
		ISerializable,
		ISupportInitialize,
		IChartControl
	{
		#region Private

		/// <summary>
		/// Returns a static PointAttributes for the gallery, created on first use and then shared
		/// by every chart, so changing a returned object changes it for all callers. Any gallery
		/// other than Lines, Bar and Pie gets null.
		/// </summary>
		internal static PointAttributes ResolvePointAttributes(Gallery gallery, object highlightManager)
		{
			bool highlightable = false;
			IHighlightManager manager = null;
			switch (gallery)
			{
				case Gallery.Lines:
					if (Chart.sharedLineAttributes == null)
					{
						sharedLineAttributes = new PointAttributes();
						sharedLineAttributes.Line.Width = 2;
						sharedLineAttributes.MarkerSize = 4;
					}
					return Chart.sharedLineAttributes;

				case Gallery.Bar:
					if (Chart.sharedBarAttributes == null)
					{
						sharedBarAttributes = new PointAttributes();
					}
					return Chart.sharedBarAttributes;

				// For Pie the choice depends on highlightManager. If highlightManager is an IHighlightManager that reports
				// series highlighting as anything but Highlightable.No, the bordered variant
				// without BetweenSegments is returned. A null highlightManager, or one that is not a manager,
				// falls through to the variant with borders between segments.
				case Gallery.Pie:
					highlightable = false;
					manager = highlightManager as IHighlightManager;
					if (manager != null)
					{
						highlightable = manager.CanHighlight(HighlightType.Series, new SeriesPointInfo()) != Highlightable.No;
					}
					if (highlightable)
					{
						if (Chart.sharedHighlightPieAttributes == null)
						{
							sharedHighlightPieAttributes = new PointAttributes();
							sharedHighlightPieAttributes.Border.Width = 2;
						}
						return Chart.sharedHighlightPieAttributes;
					}
					if (Chart.sharedPieAttributes == null)
					{
						sharedPieAttributes = new PointAttributes();
						sharedPieAttributes.Border.BetweenSegments = true;
						sharedPieAttributes.Border.Width = 2;
					}
					return Chart.sharedPieAttributes;
			}
			return null;
		}
		
		/// <summary>
		/// Does nothing when highlighting is disabled. Otherwise it highlights uiObject, sets isLoaded,
		/// takes one lock on the manager and suppresses commandRouter, in that order.
		/// </summary>
		internal void ShowHighlight(IUIObject uiObject)
		{
			IHighlightManager hm = this.highlightAttributes;
			if (!this.highlightAttributes.Enabled) return;
			hm.ShowHighlightedObject(uiObject ,MouseButtons.Right);
			this.isLoaded = true;
			hm.Lock(1);
			this.commandRouter.Suppressed = true;
		}

		/// <summary>
		/// The isLoaded guard makes Lock(-1) run once per ShowHighlight, so a release without a
		/// show, or a second release, leaves the lock count alone. clearCurrent true also clears the current
		/// highlight.
		/// </summary>
		internal void ReleaseHighlight(bool clearCurrent)
		{
			IHighlightManager hm = null;
			if ( this.isLoaded ) 
			{
				this.isLoaded = false;
				hm = this.highlightAttributes;
				hm.Lock(-1);
				if ( clearCurrent ) 
				{
					hm.ClearHighlight(null);
				}
			}
		}

		/// <summary>
		/// Each call creates a new Graphics for the control and wraps it in GraphicsEx.
		/// </summary>
		private IGraphicsEx CreateGraphicsEx()
		{
			return new GraphicsEx(this.CreateGraphics());
		}

		#region Anonymous IAmbientDisplay

		void IAmbientDisplay.ShowContextMenu(Point location, IUIObject uiObject, bool screenCoordinates)
		{
			this.hitTestRoot.ShowContextMenu(location, uiObject, screenCoordinates);
		}
		
		#endregion
		#region Anonymous IAmbient

		void IAmbient.SetFocus()
		{
			this.Focus();
		}

		#endregion
		#region Anonymous IDataAmbient
		
		/// <summary>
		/// After repainting the point through hitTestRoot, a visible dataGrid bar is repainted too,
		/// so it is redrawn together with the plot.
		/// </summary>
		void IDataAmbient.InvalidatePoint(int series, GalleryProp galleryProp, bool all, bool erase, int point)
		{
			this.hitTestRoot.InvalidatePoint(series, galleryProp, all, erase, point);
			if (ChartCommands.IsBarVisible(this.dataGrid))
			{
				this.dataGrid.Repaint();
			}
		}
		void IDataAmbient.ScrollPlotArea(int position, bool horizontal, bool repaint)
		{
			this.hitTestRoot.ScrollPlotArea(position, horizontal, repaint);
		}
		/// <summary>
		/// Has three outcomes: null when no DataSource is set, an empty collection when a source is
		/// set but no provider resolves for it, and the provider's item properties otherwise.
		/// </summary>
		PropertyDescriptorCollection IDataAmbient.CurrentDataSourceColumns
		{
			get
			{
				if (this.DataSource == null)
					return null;

				IDataProvider dp = this.DataSourceSettings.ResolveDataProvider();
				if (dp == null)
					return new PropertyDescriptorCollection(new PropertyDescriptor[0]);

				return dp.GetItemProperties();
			}
		}

		/// <summary>
		/// Detects a provider for any object dataSource, not the chart's own DataSource. When no provider
		/// is found it returns null rather than an empty collection.
		/// </summary>
		PropertyDescriptorCollection IDataAmbient.GetDataSourceColumns(object dataSource)
		{
			IDataProvider dp = DravoTec.WinForms.DataSourceSettings.DetectDataProvider(dataSource, this);
			if (dp == null)
				return null;

			return dp.GetItemProperties();
		}

		#endregion
		#region Anonymous IAdornmentHost
		/// <summary>
		/// recalcLayout true asks for a layout-level update, which is Layout when fullLayout is also true and
		/// Window otherwise. recalcLayout false asks only for Repaint, which OnPaint does not treat as a
		/// layout request.
		/// </summary>
		void IAdornmentHost.OnAdornmentDirty(bool recalcLayout, bool fullLayout)
		{
			if (recalcLayout)
			{
				this.ApplyRepaintFlags(fullLayout ? RepaintFlags.Layout : RepaintFlags.Window);
				return;
			}
			this.ApplyRepaintFlags(RepaintFlags.Repaint);
		}
		
		void IAdornmentHost.RecalcLayout(bool fullLayout)
		{
			this.ApplyRepaintFlags(fullLayout ? RepaintFlags.Layout : RepaintFlags.Window);
		}

		#endregion
		#region Anonymous IContainerX

		Graphics IContainerX.CreateGraphics()
		{
			if ( this.hitTestRoot != null ) 
			{
				return this.hitTestRoot.CreateGraphics();
			}
			return null;
		}

		/// <summary>
		/// Ignored while RepaintDeferred is set. An empty rectangle invalidates the whole
		/// hitTestRoot window. After invalidating, Paint is recorded in scaleInfo.m_pendingUpdates.
		/// </summary>
		void IContainerX.Invalidate(Rectangle rect)
		{
			if ( (this.internalFlags & ChartFlags.RepaintDeferred) != 0 ) 
			{
				return;
			}
			if ( !rect.IsEmpty ) 
			{
				this.hitTestRoot.Invalidate(rect);
			}
			else
			{
				this.hitTestRoot.Invalidate();
			}
			this.scaleInfo.m_pendingUpdates |= RepaintFlags.Paint;
		}

		object IContainerX.Window
		{
			get
			{
				return this.hitTestRoot;
			}
		}

		#endregion
		#region Anonymous IFrameClient

		/// <summary>
		/// Handles each layout stage. PreLayoutPaint rebuilds the algorithm and runs PaintLayout,
		/// telling it whether the Print flag is set and passing args.m_rect by reference. PreLayout
		/// requests Recalc. Layout moves hitTestRoot to the rectangle in args and requests a legend
		/// rebuild. LayoutPaint only requests an algorithm rebuild. Any other state is ignored.
		/// </summary>
		void IFrameClient.LayoutClient(BarLayoutEventArgs args, LayoutClientState state)
		{
			switch (state)
			{
				case LayoutClientState.PreLayoutPaint:
					this.ApplyRepaintFlags(RepaintFlags.RebuildAlgorthim);
					this.PaintLayout(args.m_gx, ((args.m_flags & LayoutFlag.Print) != 0), ref args.m_rect);
					return;
				case LayoutClientState.PreLayout:
					this.ApplyRepaintFlags(RepaintFlags.Recalc);
					return;
				case LayoutClientState.Layout:
					this.hitTestRoot.SetBounds(args.m_rect.X, args.m_rect.Y, args.m_rect.Width, args.m_rect.Height);
					this.ApplyRepaintFlags(RepaintFlags.RebuildLegend);
					return;
				case LayoutClientState.LayoutPaint:
					this.ApplyRepaintFlags(RepaintFlags.RebuildAlgorthim);
					return;
			}
		}

		#endregion
		#region Anonymous IChartControl

		/// <summary>
		/// Routes hit-tested mouse events through the control's own protected On methods, so
		/// overrides and event subscribers receive them as the chart's events.
		/// </summary>
		void IChartControl.MouseDown(HitTestEventArgs e)
		{
			this.OnMouseDown(e);
		}

		void IChartControl.MouseUp(HitTestEventArgs e)
		{
			this.OnMouseUp(e);
		}

		void IChartControl.MouseMove(HitTestEventArgs e)
		{
			this.OnMouseMove(e);
		}

		void IChartControl.MouseClick(HitTestEventArgs e)
		{
			this.OnMouseClick(e);
		}

		void IChartControl.MouseDoubleClick(HitTestEventArgs e)
		{
			this.OnMouseDoubleClick(e);
		}

		#endregion
		
		#region Events
		/// <summary>
		/// Follows the parent's BackColor. It falls back to white when there is no parent or when
		/// reading the parent throws SecurityException.
		/// </summary>
		private Color DefaultPageColor
		{
			get
			{
				Color color;
				try
				{
					if (this.Parent != null)
					{
						color = this.Parent.BackColor;
					}
					else
					{
						color = Color.White;
					}
				}
				catch (SecurityException)
				{
					color = Color.White;
				}
				return color;
			}
		}
		
		/// <summary>
		/// Notifies user after the mouse cursor enters the Chart object.
		/// </summary>
		/// <param name="e">A <see cref="EventArgs"/> that contains the event's data. </param>
		protected internal void OnMouseEnter(EventArgs e)
		{
			base.OnMouseEnter(e);
		}

		/// <summary>
		/// Notifies user after the mouse cursor leaves the Chart object.
		/// </summary>
		/// <param name="e">A <see cref="EventArgs"/> that contains the event's data. </param>
		protected internal void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
		}

		/// <summary>
		/// Notifies user the chart has received the focus.
		/// </summary>
		/// <param name="e">A <see cref="EventArgs"/> that contains the event's data.</param>
		protected override void OnGotFocus(EventArgs e)
		{
			// A keyboard extension that reports handling SetFocus (passed true on gaining focus)
			// stops base.OnGotFocus, so GotFocus subscribers are not notified.
			if (this.extensionItems != null && this.extensionItems.CallMethod(ExtensionTarget.Keyboard, IKeyboardXMethod.SetFocus, new object[]
			{
				true
			}))
			{
				return;
			}
			base.OnGotFocus(e);
		}

		/// <summary>
		/// Notifies user the chart has lost the focus.
		/// </summary>
		/// <param name="e">A <see cref="EventArgs"/> that contains the event's data.</param>
		protected override void OnLostFocus(EventArgs e)
		{
			// Same as OnGotFocus with false: an extension that handles the loss of focus stops
			// base.OnLostFocus.
			if (this.extensionItems != null && this.extensionItems.CallMethod(ExtensionTarget.Keyboard, IKeyboardXMethod.SetFocus, new object[]
			{
				false
			}))
			{
				return;
			}
			base.OnLostFocus(e);
		}

		/// <summary>
		/// Notifies user the mouse scroll hweel changed.
		/// </summary>
		/// <param name="e">A <see cref="MouseEventArgs"/> that contains the event's data.</param>
		protected override void OnMouseWheel(MouseEventArgs e)
		{
			// Windows reports wheel movement in steps of 120 per notch, so the integer division
			// counts notches: a Delta of 240 moves two positions, and a partial Delta of 60 moves
			// none. On a non-horizontal chart a forward notch lowers AxisX.ScrollPosition by 1; on
			// a horizontal chart it raises it.
			base.OnMouseWheel(e);
			if (this.scaleInfo.m_bHorizontal)
			{
				this.AxisX.ScrollPosition += e.Delta / 120;
			}
			else
			{
				this.AxisX.ScrollPosition -= e.Delta / 120;
			}
			// Raised after every wheel event, including those whose delta divided to zero.
			this.OnUserScroll(new AxisEventArgs(this.AxisX));
		}
		
		/// <summary>
		/// Notifies user a key was pressed.
		/// </summary>
		/// <param name="e">A <see cref="KeyEventArgs"/> that contains the event's data.</param>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			#region KeyboardHookMethods
			// Extensions get the first look at the key. When one reports handling it, neither base
			// processing nor scrolling runs.
			if (this.extensionItems != null && this.extensionItems.CallMethod(ExtensionTarget.Keyboard, IKeyboardXMethod.KeyDown, new object[]
			{
				e
			}))
			{
				return;
			}
			#endregion
			base.OnKeyDown(e);

			int dx = 0;
			int dy = 0;
			// A KeyDown subscriber that sets Handled turns off the built-in highlight and scroll
			// keys for that press.
			if (e.Handled)
			{
				return;
			}

			#region Highlight
			// While highlighting is active, keys drive the highlight manager instead of scrolling.
			if (this.highlightAttributes.IsHighlighting)
			{
				this.highlightAttributes.HandleKey(true, e, this.hitTestRoot);
				return;
			}
			#endregion

			switch (e.KeyCode)
			{
				// End moves to ScrollSize. For example, with ScrollSize 50 and position 12, dx is
				// 38. Page keys move by m_nNumMark / CurrentStep truncated to int, so 10 marks
				// with a step of 2 gives 5.
				case Keys.End:
					dx = this.AxisX.ScrollSize - this.AxisX.ScrollPosition;
					break;
				case Keys.Prior:
					dx = -(int)(this.scaleInfo.m_nNumMark / this.AxisX.CurrentStep);
					break;
				case Keys.Next:
					dx = (int)(this.scaleInfo.m_nNumMark / this.AxisX.CurrentStep);
					break;
				case Keys.Home:
					dx = -this.AxisX.ScrollPosition;
					break;
				case Keys.Left:
					dx = -1;
					break;
				// Up and Down produce a Y delta and Left and Right an X delta, before the swap
				// below.
				case Keys.Up:
					dy = 1;
					break;
				case Keys.Right:
					dx = 1;
					break;
				case Keys.Down:
					dy = -1;
					break;
			}
			// On a horizontal chart the deltas are exchanged. Up then adds 1 to
			// AxisX.ScrollPosition, and Right adds 1 to AxisY.ScrollPosition.
			if (this.scaleInfo.m_bHorizontal)
			{
				ChartUtils.Swap(ref dx, ref dy);
			}
			// Only an axis with a non-zero delta moves and raises its own OnUserScroll. Keys not
			// listed above leave both deltas at zero and raise nothing.
			if (dx != 0)
			{
				this.AxisX.ScrollPosition += dx;
				this.OnUserScroll(new AxisEventArgs(this.AxisX));
			}
			if (dy != 0)
			{
				this.AxisY.ScrollPosition += dy;
				this.OnUserScroll(new AxisEventArgs(this.AxisY));
			}
		}
		
		/// <summary>
		/// Notifies user a pressed key was released.
		/// </summary>
		/// <param name="e">A <see cref="KeyEventArgs"/> that contains the event's data.</param>
		protected override void OnKeyUp(KeyEventArgs e)
		{
			#region KeyboardHookMethods
			// Like OnKeyDown, an extension can consume the release. Otherwise base KeyUp runs and,
			// while highlighting, the release goes to the highlight manager. e.Handled is not
			// consulted here.
			if (this.extensionItems != null && this.extensionItems.CallMethod(ExtensionTarget.Keyboard, IKeyboardXMethod.KeyUp, new object[]
			{
				e
			}))
			{
				return;
			}
			#endregion
			base.OnKeyUp(e);
			#region Highlight
			if (this.highlightAttributes.IsHighlighting)
			{
				this.highlightAttributes.HandleKey(false, e, this.hitTestRoot);
			}
			#endregion
		}

		/// <summary>
		/// Notifies user the window handle is being destroyed.
		/// </summary>
		/// <param name="e">A <see cref="EventArgs"/> that contains the event's data.</param>
		protected override void OnHandleDestroyed(EventArgs e)
		{
			// Saves personalization only when the handle is destroyed outside disposal, the chart
			// is Dirty and AutoSave is on.
			if (!base.Disposing && this.Dirty && this.personalizeAttributes.AutoSave)
			{
				this.personalizeAttributes.Save();
			}
			base.OnHandleDestroyed(e);
		}
		
		/// <summary>
		/// Handles the resizing of the Chart object.
		/// </summary>
		/// <param name="e">A System.EventArgs that contains the event's data.</param>
		protected override void OnResize(EventArgs e)
		{
			// Marks the frame as sized and requests Window, so the next OnPaint recalculates the
			// layout for the new client size.
			this.frame.HasSize = true;
			base.OnResize(e);
			this.ApplyRepaintFlags(RepaintFlags.Window);
		}
			
		/// <summary>
		/// Notifies user the Chart object has become visible and requires painting.
		/// </summary>
		/// <param name="e">A <see cref="PaintEventArgs"/> that contains the event's data.
		/// </param>
		protected override void OnPaint(PaintEventArgs e)
		{
			// Skips painting entirely while serializing.
			if (IsSerializing) return;
			
			IGraphicsEx gx = new GraphicsEx(e.Graphics);
			Rectangle rect =  ClientRectangle;
			// The layout is recomputed only when a Window bit is pending. RecalculateLayout
			// receives true only when all the Layout bits are pending as well. The frame then
			// paints over the full ClientRectangle.
			if ((this.scaleInfo.m_pendingUpdates & RepaintFlags.Window) != 0)
			{
				this.RecalculateLayout(gx, ((this.scaleInfo.m_pendingUpdates & RepaintFlags.Layout) == RepaintFlags.Layout));
			}
			// Back: the frame fills its background (around the bars and the plot) itself.
			frame.Paint(gx, ref rect, PaintBar.Layout | PaintBar.Back);
		}

		private void InvalidateOnBackColorChange(object sender, EventArgs e)
		{
			this.Invalidate();
		}

		/// <summary>
		/// Clients that inherit Control can override this method to add code
		/// to execute when the value of the Parent property changes.
		/// </summary>
		/// <param name="e">A System.EventArgs that contains the event's data.</param>
		protected override void OnParentChanged(EventArgs e)
		{
			try
			{
				if (this.Parent != null)
				{
					// The handler is created once and reused, so the -= below removes the same
					// delegate that was added.
					if (this.backColorChangedHandler == null)
					{
						this.backColorChangedHandler = new EventHandler(this.InvalidateOnBackColorChange);
					}
					this.Parent.BackColorChanged += this.backColorChangedHandler;
					// backColorSource remembers the parent, so the subscription can be removed
					// from it once Parent becomes null.
					this.backColorSource = this.Parent;
				}
				else if (this.backColorSource != null)
				{
					this.backColorSource.BackColorChanged -= this.backColorChangedHandler;
					this.backColorSource = null;
				}
				this.Invalidate();
			}
			catch (SecurityException)
			{
			}
			base.OnParentChanged(e);
		}

		#endregion
		#region Personalization

		/// <summary>
		/// Runs at most once per chart, because RestoreRequested is set at the end and ends later
		/// calls; in design mode it never runs. When nothing can be restored yet and restoring is
		/// enabled, the current settings become the default.
		/// </summary>
		internal void EnsurePersonalizeDefaults()
		{
			if (this.DesignMode || (this.internalFlags & ChartFlags.RestoreRequested) != 0)
			{
				return;
			}
			if (!this.personalizeAttributes.CanRestore)
			{
				if (this.personalizeAttributes.EnableRestore)
				{
					this.personalizeAttributes.SetAsDefault();
				}
			}
			this.internalFlags |= ChartFlags.RestoreRequested;
		}

		internal void ClearStateFlag()
		{
			// Clears only StateChanged and leaves the other internalFlags bits, such as
			// RestoreRequested, as they are.
			this.internalFlags &= ~ChartFlags.StateChanged;
		}

		#endregion

		#endregion
		#region Public


		#region Overrides

		/// <summary>
		/// Returns a string representation of the Chart object.
		/// </summary>
		/// <returns>The control's name followed by the text within it.</returns>
		public override string ToString()
		{
			return this.Name;
		}

		#endregion

		#region Exporting
		
		
		/// <summary>
		/// Reads and writes lastSize directly, with no checks. It is hidden from the property
		/// browser and not written by the designer.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
		public Size ExportImageSize { get { return this.lastSize; } set { this.lastSize = value; } }

		/// <summary>
		/// Writes through ExportToStream to the caller's stream, which this method does not close.
		/// </summary>
		public void Export(FileFormat format, Stream stream)
		{
			this.ExportToStream(format, stream);
		}

		public void Export(FileFormat format)
		{
			// Each clipboard format calls SetDataObject with copy set to true, so the data stays
			// on the clipboard after the application exits. Any other format throws
			// InvalidEnumArgumentException, with the message formatted using the chart's Culture.
			switch (format)
			{
				case FileFormat.Text:
					// Copy to the clipboard in Unicode text format
					{
						MemoryStream ms = new MemoryStream();
						// SaveSmall writes little-endian UTF-16 without a byte-order mark, which
						// matches the Encoding.Unicode used to decode the buffer.
						SaveSmall(ms, new UnicodeEncoding(false, false));
						// Only the written bytes: GetBuffer also holds the stream's unused capacity.
						char[] chars = Encoding.Unicode.GetChars(ms.GetBuffer(), 0, (int)ms.Length);
						StringBuilder text = new StringBuilder(chars.Length);
						text.Append(chars);
						Clipboard.SetDataObject(new DataObject(DataFormats.UnicodeText, text.ToString()), true);
						ms.Close();
					}
					break;
				
				case FileFormat.Bitmap:
					// Copy to the clipboard in bitmap format
					Bitmap img = this.CreateBitmap(null);
					System.Windows.Forms.DataObject data = new System.Windows.Forms.DataObject(System.Windows.Forms.DataFormats.Bitmap, img);
					Clipboard.SetDataObject(data, true);
					img.Dispose();
					break;

			case FileFormat.Metafile:
				// Copy to the clipboard in EMF format
				Metafile emf = this.CreateMetafile(null);
				// Instead of going through DataObject, the metafile handle from GetHenhmetafile is
				// passed to ChartUtils.SetClipboardData with format 14.
				ChartUtils.SetClipboardData(this, 14, emf.GetHenhmetafile());
				break;

			default:
				throw new InvalidEnumArgumentException(
					string.Format(this.Culture, 
						   "Format not supported for the Clipboard ({0})", format.ToString()));
			}		
		}

		#endregion

		#endregion
	}
}
