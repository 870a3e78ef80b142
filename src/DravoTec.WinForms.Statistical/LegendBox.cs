/*
 * Draws a chart legend as a docked bar, with one row per study stacked vertically. Each row can
 * have a colour box, a check mark, a label and the value at the selected series. DoSize measures
 * every row and caches the width and height until m_firstSize is set again by bar events, the Font
 * or ShowValues setters, or Repaint(bool). When the rows are taller than the frame,
 * DoPrepareScrollbar attaches an embedded vertical scroll bar, and its position is the number of
 * leading rows PaintClient skips. Left clicks on a row's box toggle the visibility of interactive
 * studies. Initialize must run before sizing or painting, since it supplies m_legend and
 * m_iAmbient.
 */
namespace DravoTec.WinForms.Statistical
{
	using DravoTec.WinForms.Internal;
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;

	/// <summary>
	/// Class <see cref="LegendBox"/>.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public sealed class LegendBox : DockableBar, IDisposable, IPersistable, IUIObject, IScrollBarContainer, IDockableBarMouse
	{
		/// <summary>
		/// Pixel width kept free at the right edge when rows overflow; it is added to the reported
		/// width and taken off the item area.
		/// </summary>
		private const int _ScrollBarWidth = 8;

		private IAmbient m_iAmbient;
		private Statistics m_legend;
		private AmbientColor m_textColor;
		/// <summary>
		/// True while the cached sizes are stale; DoSize recomputes them and clears the flag.
		/// </summary>
		private bool m_firstSize = true;
		private AmbientFont m_font;
		private Rectangle m_rFrame;
		private Bitmap m_imgCheck;
		/// <summary>
		/// Row pitch of 1.5 font heights, set by DoSize and used for scroll steps and for hit
		/// testing.
		/// </summary>
		private int itemHeight;
		private int _TotalWidth;
		private int currHeight;
		/// <summary>
		/// Index of the first row drawn; it is persisted only in Setup contents and clamped to
		/// m_posMax when the bar is sized.
		/// </summary>
		private int m_scrollPos;
		/// <summary>
		/// Largest scroll position; zero means no scroll bar is shown.
		/// </summary>
		private int m_posMax;
		private double m_visFactor;
		private bool m_showValues = true;
		private EmbeddedScrollBar m_scrollBar;

		/// <summary>
		/// Initializes a new instance of the <see cref="LegendBox"/> object.
		/// </summary>
		public LegendBox() : base( ElementColor.LegendBox )
		{
			base.PlotAreaOnly = false;
			base.Dock = DockArea.Bottom;
			base.AutoSize = true;
			base.Border = DockBorder.Top;
			base.ExternalGap = 12;

			this.m_textColor = new AmbientColor( ElementColor.LegendBoxText );
			this.m_font = new AmbientFont();

			// White is made transparent so the check mark draws over the study colour box.
			this.m_imgCheck = new Bitmap( typeof( Statistics ), "res.check.bmp" );
			this.m_imgCheck.MakeTransparent( Color.White );

			ZOrder = 5;
		}

		internal LegendBox( Statistics legend ) : this()
		{
			this.Initialize( legend );
		}

		/// <summary>
		/// DoSize returns early while m_iAmbient is null, so nothing is measured until this runs.
		/// </summary>
		internal void Initialize( Statistics legend )
		{
			this.m_legend = legend;
			this.m_iAmbient = legend.Ambient;
		}

		internal void FullRepaint()
		{
			base.Repaint();
		}

		public void Dispose()
		{
			if( this.m_imgCheck != null )
			{
				this.m_imgCheck.Dispose();
				this.m_imgCheck = null;
			}

			this.m_font.Dispose();
		}

		void IPersistable.Serialize( bool bRead, IPersistBase persist )
		{
			base.Serialize(bRead, persist);

			FileContents contents = (FileContents)persist.FileContents;

			m_textColor.Serialize( "TextColor", persist );
			m_font.Serialize( "Font", persist );
			persist.Serialize( "ShowValues", ref m_showValues, true );

			// Scroll position is read or written only when the persisted contents include the
			// Setup flag.
			if( (FileContents.Setup & contents) != 0 )
			{
				persist.Serialize( "ScrollPosition", ref m_scrollPos, 0 );
		    }
		}

		/// <summary>
		/// Width is the larger of the widest boxed or valued row plus the widest value, and the
		/// widest plain label. For example, with font height 12, an indented visible study whose
		/// text is 50 wide gives 50+12+12+12=86, plus the widest value.
		/// </summary>
		private void DoSize( IGraphicsEx gx, ref Rectangle rFrame, bool repaint )
		{
			if (this.m_iAmbient == null)
				return;

			if( m_legend.Studies == null )
				return;

			int textHeightMax = 0;
			bool disposeGx;

			if( gx == null )
			{
				gx = this.CreateGraphics();
				disposeGx = true;
			}
			else
			{
				disposeGx = false;
			}

			Font font = this.Font;
			Font fontBold = new Font( font, FontStyle.Bold );

			// Integer arithmetic: a font height of 13 gives 13*3/2 = 19.
			itemHeight = font.Height * 3/2;
			int textHeight = font.Height;

			int textWidthMax = 0;
			int textIndentMax = 0;
			int imageWidthMax = 0;

			int idxSelected = m_legend.SelectedSeries;
			
			foreach( IStudy t in m_legend.Studies )
			{
				int imageWidth = 0, textIndent = 0;

				Font fontCurr = t.Bold ? fontBold : font;

				if( t.Indented )
				{
					textIndent = textHeight;
				}

				if( t.Interactive || t.Visible )
				{
					imageWidth = textHeight;
				}

				SizeF sizeText = gx.MeasureString( t.Text, fontCurr );
				Size textSize = sizeText.ToSize();

				string str = null;
				// Digit count from the Y axis maximum: below 1 it gives 3, and 250 gives
				// (int)Log10(250) = 2.
				double val = ((Axis)m_legend.Chart.AxisY).Max;
				int decimals;
				if( val < 1 )
				{
					decimals = 3;
				} 
				else
				{
					decimals = (int)Math.Log10( val );
				}

				if( m_showValues )
				{
					str = t.GetValue( idxSelected );
				}

				// Rows with neither a value nor a box add only to the plain-label width, not to
				// the value column.
				if( str == null && imageWidth == 0 )
				{
					imageWidthMax = Math.Max( imageWidthMax, textSize.Width + textIndent );
				}
				else
				{
					Size sizeValue = new Size( 0, 0 );

					if( str != null )
					{
						// A value that is only whitespace is measured as zeros. For example, three
						// spaces with decimals 2 become "00000", so the column reserves room for
						// real digits.
						if( str.Length > 0 && str.Trim().Length == 0 )
						{
							str = new string( '0', str.Length + decimals );
						}

						SizeF sizeVal = gx.MeasureString( str, fontCurr );
						sizeValue = sizeVal.ToSize();
					}

					int width = textSize.Width + imageWidth + textIndent + textHeight;
					textWidthMax = Math.Max( textWidthMax, width );
					textIndentMax = Math.Max( textIndentMax, sizeValue.Width );
				}

				// Every row adds one pitch to the height, including plain label rows.
				textHeightMax += itemHeight;
			}

			fontBold.Dispose();

			if( disposeGx )
			{
				((IDisposable)gx).Dispose();
			}

			_TotalWidth = Math.Max( textWidthMax + textIndentMax, imageWidthMax );
			currHeight = textHeightMax;
			m_firstSize = false;
		}

		/// <summary>
		/// Example: currHeight 190, frame 100 and itemHeight 19 give m_posMax = ceil(90/19) = 5 and
		/// m_visFactor ≈ 0.53. Returns the width to add to the bar, or 0 after dropping the scroll
		/// bar and resetting the position.
		/// </summary>
		private int DoPrepareScrollbar( ref Rectangle rFrame )
		{
			if( currHeight > rFrame.Height )
			{
				m_posMax = (int)Math.Ceiling( (double)(currHeight - rFrame.Height) / (double)itemHeight );
				m_scrollPos = Math.Min( m_scrollPos, m_posMax );
				m_visFactor = (double)rFrame.Height / (double)currHeight;

				if( m_scrollBar == null )
				{
					m_scrollBar = new EmbeddedScrollBar( this );
				}

				m_scrollBar.Position = m_scrollPos;
				// Length is one pixel less than the frame, matching the strip drawn in Paint.
				m_scrollBar.Initialize( rFrame.Height - 1, m_visFactor, m_posMax, EmbeddedScrollBar.Flags.VScroll | EmbeddedScrollBar.Flags.NonAxis );

				return _ScrollBarWidth;
			} else
			{
				m_posMax = m_scrollPos = 0;
				m_scrollBar = null;
			}

			return 0;
		}

		/// <summary>
		/// Called by the scroll bar when the user moves it; the new position is the first row
		/// drawn.
		/// </summary>
		void IScrollBarContainer.UpdateScrollPosition( EmbeddedScrollBar lit )
		{
			m_scrollPos = lit.Position;
			this.FullRepaint();
		}

		protected override int OnBarEvent( BarEvent barEvent, object param )
		{
			if( barEvent == BarEvent.ChartLinked )
			{
				// Only a true link invalidates the sizes.
				if( ((bool)param) == true )
				{
					m_firstSize = true;
				}

				return 0;
			} else if( barEvent == BarEvent.ChartSigMajor )
			{
				m_firstSize = true;

				// Sizes are always invalidated; a nonzero parameter also repaints.
				if( ((int)param) != 0 )
				{
					FullRepaint();
				}

				return 0;
			} else if( barEvent == BarEvent.Size )
			{
				BarBestSize bestSize = (BarBestSize)param;
				int width = bestSize.rTotal.Width;
				// The frame height comes from the space the host offers, so the scroll bar
				// decision fits that space.
				Rectangle rFrame = new Rectangle( 0, 0, width, bestSize.sizeAvail.Height );
			
				if( m_firstSize )
				{
					this.DoSize( null, ref rFrame, bestSize.printing );
				}

				bestSize.size.Width = _TotalWidth + this.DoPrepareScrollbar( ref rFrame );
				bestSize.size.Height = currHeight;

				return 0;
			}

			return 0;
		}

		protected override bool PaintClient( PaintBar paint, ref PaintInfo paintInfo )
		{
			if( m_legend.Studies == null )
			{
				return false;
			}

			if( m_legend.Chart == null )
			{
				return false;
			}

			IGraphicsEx gx = paintInfo.gx;
			m_iAmbient.PrepareGraphics( gx );

			bool bPrinting = ((paint & (PaintBar.Print | PaintBar.PrintClip)) != 0);

			// Stale sizes are measured with the paint graphics, so printing and the screen measure
			// text the same way.
			if( m_firstSize )
			{
				this.DoSize( paintInfo.gx, ref paintInfo.rClient, bPrinting );
			}

			m_rFrame = paintInfo.rClient;

			Font font = this.Font;
			Font fontBold = new Font( font, FontStyle.Bold );

			int textHeight = font.Height;

			Rectangle rItems = m_rFrame;
			// Inset top and bottom by a third of the font height each.
			rItems.Inflate( 0, -textHeight/3 );

			if( m_posMax != 0 )
			{
				rItems.Width -= _ScrollBarWidth;
			}

			// Same pitch as itemHeight, so painted rows line up with hit testing and scroll steps.
			int indentOffset = textHeight * 3/2;
			int y = rItems.Y;

			Color colorText = this.TextColor;
			DrawText dt = new DrawText( colorText, StringAlignment.Near, StringAlignment.Near, DrawTextStyles.Prefix | DrawTextStyles.LineLimit );
			DrawText dtVal = new DrawText( colorText, StringAlignment.Far, StringAlignment.Near, DrawTextStyles.Prefix | DrawTextStyles.LineLimit );
			Pen pen = new Pen( colorText );
			int dataIndex = 0;
			int idxSelected = m_legend.SelectedSeries;

			foreach( IStudy t in m_legend.Studies )
			{
				// Skips the first m_scrollPos rows; the counter still counts the skipped ones.
				if( dataIndex++ < m_scrollPos )
				{
					continue;
				}

				int indent = rItems.X;

				if( t.Indented )
				{
					indent += textHeight;
				}

				bool bInteractive = t.Interactive;
				bool bVisible = t.Visible;

				// The outline is drawn for interactive or visible studies, the colour fill only
				// when visible, and the check mark only when both; the text then shifts right by
				// one box width.
				if( bInteractive || bVisible )
				{
					if( bVisible )
					{
						Brush brush = new SolidBrush( t.Color );
						gx.FillRectangle( brush, indent, y + 1, textHeight - 2, textHeight - 2 );
						brush.Dispose();

						if( bInteractive )
						{
							gx.DrawImage( m_imgCheck, indent, y + 1 );
						}
					}

					gx.DrawRectangle( pen, indent, y + 1, textHeight - 2, textHeight - 2 );
					indent += textHeight;
				}

				Font fontCurr = t.Bold ? fontBold : font;

				dt.DrawString( gx, fontCurr, t.Text, new Point( indent, y ) );

				if( m_showValues )
				{
					string str = t.GetValue( idxSelected );
					// Values are right-aligned at the item area's right edge, left of any scroll
					// bar.
					dtVal.DrawString( gx, fontCurr, str, new Point( rItems.Right, y ) );
				}

				y += indentOffset;
			}

			pen.Dispose();
			fontBold.Dispose();
			dt.Dispose();
			dtVal.Dispose();

			if( m_posMax != 0 )
			{
				// The scroll bar is drawn last so it sits over the rows.
				this.Paint( gx, false );
			}

			return true;
		}

		private void Paint( IGraphicsEx g, bool toTip )
		{
			Rectangle r = new Rectangle( m_rFrame.Right - _ScrollBarWidth, m_rFrame.Top, _ScrollBarWidth, m_rFrame.Height - 1 );
			m_scrollBar.Paint( g, BackColor, ((IAmbientDisplay)m_iAmbient).GetElementColor( ElementColor.Tool ), ref r );
		}

		#region IHitTestElement members

		HitType IHitTestElement.HitType
		{
			get
			{
				return HitType.AreaLegendBox;
			}
		}

		object IHitTestElement.ContextData 
		{ 
			get
			{
				return null;
			}
		}

		#endregion

		#region IUIObject members

		int IUIObject.GetCommandMenu()
		{
			// The menu command for the current dock is the TopLegendBox id offset by the Dock
			// value, and it is marked checked.
			CommandId id = ( CommandId.TopLegendBox + (int)base.Dock );
			ICommand command = m_iAmbient.GetCommand( id );
			command.Checked = true;
			return 99;
		}

		void IUIObject.OnCommandEvent( object senderObject, CommandsEventArgs e, ref bool bRedrawn )
		{
			CommandId id = (CommandId)e.nID;
	
			if( id == CommandId.TopLegendBox )
			{
				// The second id carries the dock area to move to.
				base.Dock = (DockArea)e.nID2;

				return;
			}

			if( id == CommandId.FontLegend )
			{
				this.Font = Utilities.SelectFont( this.Font );
			}
		}

		object IUIObject.GetValue( UIValue value )
		{
			if( value == UIValue.obj_Legend )
			{
				return m_legend;
			}

			return null;
		}

		string IUIObject.GetString( UIString which )
		{
			if( which == UIString.String_Legend )
			{
				return "L";
			}

			return null;
		}

		bool IUIObject.MouseTrack( int xPos, int yPos )
		{
			return( false );
		}

		#endregion

		/// <summary>
		/// Maps a point to a study. The row is the y offset from the frame top divided by the
		/// pitch, plus the scroll position. With pitch 19, an offset of 45 and scroll 3, that is
		/// row 2+3 = 5. Only clicks in the box band return a study, and past the last row it
		/// returns null.
		/// </summary>
		private IStudy IndexToSeries( int col, int y )
		{
			y -= m_rFrame.Y;
			int index = y / itemHeight;
			index = index + m_scrollPos;

			if( index >= m_legend.Studies.Count )
			{
				return null;
			}

			IStudy thisSeries = m_legend.Studies[ index ];

			if( thisSeries.Indented )
			{
				// Indented studies take clicks only in the second text-height-wide band, where
				// their box is drawn. Other studies take clicks only in the first band.
				int textHeight = this.Font.Height;
				if( col < textHeight * 2 && col > textHeight )
				{
					return thisSeries;
				}

				return null;
			}

			if( col < itemHeight )
			{
				return thisSeries;
			}

			return null;
		}

		#region IDockableBarMouse members

		/// <summary>
		/// The scroll bar gets the click first. Otherwise a left click on an interactive study's
		/// box flips Visible, notifies the legend owner and repaints. It returns true only when the
		/// scroll bar took the click.
		/// </summary>
		bool IDockableBarMouse.OnMouseDown( MouseEventArgs e )
		{
			if( e.Button != MouseButtons.Left )
			{
				return false;
			}

			if( m_scrollBar != null && m_scrollBar.OnMouseDown( e.X, e.Y ) )
			{
				return true;
			}

			IStudy Series = this.IndexToSeries( e.X, e.Y );

			if( Series != null )
			{
				if( !Series.Interactive )
				{
					return false;
				}

				Series.Visible = ( Series.Visible == false );
				m_legend.OnStudyChanged( new StudyChangedEventArgs( (Study)Series ) );
				this.FullRepaint();
			}

			return false;
		}

		bool IDockableBarMouse.OnMouseMove( MouseEventArgs e )
		{
			if( m_scrollBar != null )
			{
				m_scrollBar.OnMouseMove( e.X, e.Y );
			}

			return false;
		}

		bool IDockableBarMouse.OnMouseUp( MouseEventArgs e )
		{
			if( m_scrollBar != null )
			{
				m_scrollBar.OnMouseUp();
			}

			return false;
		}

		void IDockableBarMouse.OnMouseHover()
		{
		}

		void IDockableBarMouse.OnMouseLeave()
		{
		}

		void IDockableBarMouse.OnMouseEnter()
		{
		}

		/// <summary>
		/// Ends any scroll-bar drag left open by a cancelled mouse operation.
		/// </summary>
		void IDockableBarMouse.OnCancel()
		{
			if( m_scrollBar != null && m_scrollBar.IsTracking() )
			{
				m_scrollBar.EndTrack();
			}
		}

		internal void Repaint( bool repaint )
		{
			// Sizes are invalidated even when no repaint is asked for, so the next size or paint
			// remeasures them.
			m_firstSize = true;
			if( repaint == true )
				FullRepaint();
		}

		#endregion

		protected override DockBorder DefaultDockBorder
		{
			get { return DockBorder.Top; }
		}

		protected override DockArea DefaultDock
		{
			get { return DockArea.Bottom; }
		}

		/// <summary>
		/// Get string representation of LegendBox object.
		/// </summary>
		/// <returns>String representation of LegendBox object</returns>
		public override string ToString()
		{
			return "Legend Box";
		}

		[NotifyParentProperty(true)]
		public Font Font
		{
			get
			{
				// Comes from the ambient display unless set explicitly; ShouldSerializeFont checks
				// the same flag.
				return m_font.Get( (IAmbientDisplay)m_iAmbient );
			}

			set
			{
				m_font.Set( value );
				// Changing the font changes row sizes, so the sizes are invalidated and the frame
				// layout is recomputed. The TextColor setter only repaints.
				this.Repaint( true );
				this.RecalcFrameLayout( true );
			}
		}

		[NotifyParentProperty(true)]
		public Color TextColor
		{
			get
			{
				return m_textColor.Get( (IAmbientDisplay)m_iAmbient );
			}

			set
			{
				m_textColor.Set( value );
				this.FullRepaint();
			}
		}

		[DefaultValue(true)]
		[NotifyParentProperty(true)]
		[Browsable(false)]
		public bool ShowValues
		{
			get
			{
				return m_showValues;
			}

			set
			{
				m_showValues = value;
				this.Repaint( true );
				this.RecalcFrameLayout( true );
			}
		}

		public void SizeToFit()
		{
			// Recomputes the layout from the cached sizes without invalidating them.
			this.RecalcFrameLayout( true );
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeTextColor()
		{
			return( m_textColor.IsFromAmbient == false );
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeFont()
		{
			return( m_font.IsFromAmbient == false );
		}
	}
}
