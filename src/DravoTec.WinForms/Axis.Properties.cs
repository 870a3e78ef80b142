/*
 * Lets a chart legend list the points along this axis, and exposes the axis's scale, label,
 * scrolling and style settings. A legend calls BeforeLoop to set the first, last and current point
 * and the step direction on a PaintMarkBase. It then calls NextItem until the current point
 * reaches the last one; each call yields the text and key for one point. GetTextExtent sizes
 * legend entries using the same order of sources as NextItem: labels, shared X values, key labels,
 * then a numbered default. Most property setters store a field and call Repaint with flags naming
 * what must be recalculated, and the label collections and DataFormat are created on first read.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Drawing;

using DravoTec.WinForms.Internal;
using DravoTec.WinForms.Internal.Highlight;

namespace DravoTec.WinForms
{
	public abstract partial class Axis : AxisSectionBase, IPersistable, ILegendItemCollection, IScrollBarContainer,
		IUIObjPaint, IUIObjectTrack, IHighlightObject, IRequiresAmbient, IRequiresIndex, IDisposable
	{
		/// <summary>
		/// True only when the scale's X data holds values and is marked shared; legend text and
		/// sizing then fall back to formatted X values when there are no labels.
		/// </summary>
		private static bool HasSharedXData( ScaleInfoBase scaleInfo )
		{
			return ( scaleInfo.m_data.X.HasData && scaleInfo.m_data.X.Shared );
		}

		#region ILegendItemCollection Members

		bool ILegendItemCollection.ShowInLegend
		{
			get 
			{
				// Precedence: a CustomLegend gallery hides the axis from the legend, OneSeries or
				// EachBar forces it in, and otherwise it shows only when key labels exist and are
				// not empty.
				if ( ( Ambient.ScaleInfo.m_dwTypeProp & GalleryProp.CustomLegend ) != 0 )
					return false;
				else if ( ( Ambient.ScaleInfo.m_dwTypeProp & GalleryProp.OneSeries ) != 0
					|| Ambient.ScaleInfo.IsFlag( AttributesFlags.EachBar ) )
					return true;
				else if ( keyLabelItems == null )
					return false;
				return ( keyLabelItems.Count > 0 ) ;
			}
		}

		int ILegendItemCollection.CountVisible()
		{
			int count = 0 ;
			bool calc = false;
			if ( this.labelItems == null )
			{
				calc = false;
			}
			else
			{
				// calc is true only when some labels are empty, since CountNotEmpty then differs
				// from Count.
				calc = this.labelItems.CountNotEmpty != this.labelItems.Count;
			}

			// When fewer marks are visible than there are points, only the window starting at
			// scrollBarPosition is counted. For example, with m_nNumMark 5 and two empty labels in
			// that window, the result is 3.
			if ( calc && Ambient.ScaleInfo.m_nNumMark != Ambient.ScaleInfo.m_pointCount )
			{
				count = Ambient.ScaleInfo.m_nNumMark;
				for ( int i = 0; i < Ambient.ScaleInfo.m_nNumMark; i ++ )
					if ( this.labelItems[ scrollBarPosition + i ].Length == 0 )
						count --;
				return count ;
			}
			else if ( calc )
			{
				// Every point is visible, so the collection's own count of non-empty labels is the
				// answer.
				return this.labelItems.CountNotEmpty;
			}

			// With no labels, or no empty ones, every visible mark counts.
			return Ambient.ScaleInfo.m_nNumMark;
		}

		bool ILegendItemCollection.HasKeyLegends
		{
			get
			{
				return this.HasKeyLegends;
			}
		}

		/// <summary>
		/// Checks both null and Count, because Labels and KeyLabels can create empty collections on
		/// read.
		/// </summary>
		private bool HasLegends
		{
			get
			{
				return this.labelItems != null && this.labelItems.Count != 0;
			}
		}

		private bool HasKeyLegends
		{
			get
			{
				return this.keyLabelItems != null &&
					keyLabelItems.Count != 0;
			}
		}

		bool ILegendItemCollection.DrawLine( PaintMarkBase m )
		{
			// A line sample is drawn only for gallery types that need a pen and only when the
			// chart is not 3D.
			return ( ( m.m_dwTypeProp & GalleryProp.NeedPen ) != 0
				&& !m.IsFlag( AttributesFlags.Show3D ) );
		}

		void ILegendItemCollection.BeforeLoop( PaintMarkBase m, 
			bool dropped, bool reversed, ref bool skipPaintObject )
		{
			PaintMarkBase pm = m;

			// Reversed walks from the scroll position to m_nNumMark - 1; otherwise it walks every
			// point from 0 to m_pointCount - 1.
			if ( reversed )
			{
				m.m_firstPoint = Ambient.ScaleInfo.m_nScrollPos;
				m.m_lastPoint = Ambient.ScaleInfo.m_nNumMark - 1;
			}
			else
			{
				m.m_firstPoint = 0;
				m.m_lastPoint = m.m_scaleInfo.m_pointCount - 1;
			}

			// Dropped swaps the ends and steps by -1, so the walk runs from the last point back to
			// the first.
			if ( dropped )
				ChartUtils.Swap( ref m.m_firstPoint, ref m.m_lastPoint );

			pm.m_pointSign = dropped ? -1 : 1;

			// Starts one step before the first point so that the first NextItem increment lands on
			// it. Forward from 0, current starts at -1 and yields 0 first; dropped with 10 points,
			// current starts at 10 and yields 9 first.
			m.m_currentPoint = m.m_firstPoint - m.m_pointSign;
		}

		void ILegendItemCollection.AfterLoop( PaintMarkBase m )
		{
		}

		Size ILegendItemCollection.GetTextExtent( IGraphicsEx g, 
			Font font, out bool rectangular, out Size size )
		{
			System.Drawing.SizeF tSize;
			string maxString;

			// This block only sets the out size: the key-label extent, Empty when labels or shared
			// X data exist, or the measured integer currentValue.
			if ( HasKeyLegends )
			{
				size = keyLabelItems.GetTextExtent( g, font, true, out rectangular );
			}
			else if ( HasLegends || HasSharedXData( Ambient.ScaleInfo ) )
			{
				size = Size.Empty;
			}
			else
			{
				rectangular = true;

				maxString = ((int)currentValue).ToString( Ambient.Culture );
				tSize = g.MeasureString( maxString, font );
				size = tSize.ToSize();
			}

			// The returned size uses the same order of sources, and every branch sets rectangular.
			// The shared-X case measures the label area and reports a non-rectangular extent.
			if ( HasLegends )
			{
				return labelItems.GetTextExtent( g, font, true, out rectangular );
			}
			else if ( HasSharedXData( Ambient.ScaleInfo ) )
			{
				rectangular = false;

				return MeasureLabelArea( g, font, true );
			}
			else
			{
				rectangular = true;

				maxString = string.Format( Ambient.Culture,
					Ambient.GetStringFromTable( "LegMask.Values" ),
					(int)currentValue );
				tSize = g.MeasureString( maxString, font );
				
				return tSize.ToSize();
			}
		}

		bool ILegendItemCollection.NextItem( PaintMarkBase m, bool international,
			out string key, out string txt, out ILegendBoxItem li, out int index )
		{
			key = txt = null;
			li = null;
			index = -1;

			// The range is inclusive: the item at m_lastPoint is returned before this test stops
			// the walk.
			if ( m.m_currentPoint == m.m_lastPoint )
				return false;

			m.m_currentPoint += m.m_pointSign;
			index = m.m_currentPoint;

			// Selecting the point and creating its GDI objects lets the legend swatch use that
			// point's own attributes.
			m.SelectPoint( -1, m.m_currentPoint, false );
			m.CreateGDIObjects( false );

			// Galleries without markers, and 3D charts other than Scatter, get a rectangle swatch.
			if ( ( m.m_dwTypeProp & GalleryProp.Marker ) == 0
				|| ( m.IsFlag( AttributesFlags.Show3D ) && m.m_attributesThis.gallery != Gallery.Scatter ) )
			{
				m.m_attributesThis.markerShape = MarkerShape.Rect;
			}

			// Text comes from the point's label, else its shared X value formatted by the axis
			// value format, else its key label.
			if ( HasLegends )
			{
				txt = labelItems[ m.m_currentPoint ];
			}
			else if ( HasSharedXData( m.m_scaleInfo ) )
			{
				txt = this.GetValueFormat().FormatNumber( 
					m.m_scaleInfo.m_data.X[ m.m_currentPoint ] );
			}

			if ( HasKeyLegends )
				key = keyLabelItems[ m.m_currentPoint ];

			if ( txt == null )
				txt = key;

			// If every source is empty, the "LegMask.Values" mask is filled with the 1-based
			// index, and a missing key becomes that number. Point 2, for example, yields key "3".
			if ( txt == null )
			{
				CultureInfo ci = Ambient.Culture;

				txt = string.Format( ci, 
					Ambient.GetStringFromTable( "LegMask.Values" ),
					m.m_currentPoint + 1);

				if ( key == null )
					key = ( m.m_currentPoint + 1 ).ToString( ci );
			}

			return true;
		}

		bool ILegendItemCollection.GetHighlightArgs( Chart chart, 
			int index, HighlightEventArgs args )
		{
			// Resolves the highlight to point index in series -1 and applies it at once rather
			// than deferred.
			args.Resolver = new SeriesPointResolver(
				chart, -1, index );
			args.Mode |= HighlightModes.Immediate;

			return true;
		}

		ILabelCollection ILegendItemCollection.Labels
		{
			get
			{
				// Prefers the existing labels, then the key labels; only if both are null does it
				// read Labels, which creates an empty collection.
				return ( this.labelItems != null ) ? this.labelItems
					: ( this.keyLabelItems != null ) ? this.keyLabelItems
					: this.Labels;
			}
		}

		#endregion
		/// <summary>
		/// Gets a ValueFormat object that determines how axis values are displayed.
		/// </summary>
		[Browsable( false )]
		[ DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden ) ]
		public ValueFormat DataFormat
		{
			get
			{
				// Created on first read, bound to the current Ambient.
				if ( dataFormat == null )
					dataFormat = new ValueFormat( Ambient );
				return dataFormat;
			}
		}

		/// <summary>
		/// Gets or sets the unit of the axis scale.
		/// </summary>
		[NotifyParentProperty( true )]
		[ DefaultValue( 1.0 ) ]
		[ EldevexDescription( "Axis.ScaleUnit" ) ]
		public double ScaleUnit
		{
			get
			{
				return roundingOffset;
			}
			set
			{
				// A zero unit is replaced with 1.
				roundingOffset = value != 0 ? value : 1;
				Repaint( repaintFlags | RepaintFlags.RecalcValues | RepaintFlags.ScaleInfo );
			}
		}

		/// <summary>
		/// Gets or sets the interval between major tick marks.
		/// </summary>
		[ EldevexDescription( "Axis.Step" ) ]
		[ NotifyParentProperty( true ) ]
		[ DefaultValue( 0.0 ) ]
		public double Step
		{
			get
			{
				// In design mode with an automatic step, this reports 0, matching DefaultValue,
				// instead of the computed step.
				return ( IsAutoStep && Ambient != null
					&& Ambient.DesignMode ) ? 0.0 : step;
			}
			set
			{
				step = value;
				// Negative values are stored but trigger no repaint.
				if ( value >= 0.0 )
					Repaint( RepaintFlags.RecalcValues | RepaintFlags.ScaleInfo );
			}
		}


		/// <summary>
		/// Gets or sets the distance between minor tick intervals.
		/// </summary>
		[ EldevexDescription( "Axis.MinorStep" ) ]
		[ DefaultValue( 0.0 ) ]
		[ NotifyParentProperty( true ) ]
		public double MinorStep
		{
			get
			{
				// In design mode, a non-positive minor step is reported as 0.
				return ( minorStep <= 0 && Ambient != null
					&& Ambient.DesignMode ) ? 0.0 : minorStep;
			}
			set
			{
				minorStep = value;
				Repaint( RepaintFlags.RecalcValues | RepaintFlags.ScaleInfo );
			}
		}

		/// <summary>
		/// Gets or sets the logarithmic base.
		/// </summary>
		[ EldevexDescription( "Axis.LogBase" ) ]
		[ NotifyParentProperty( true ) ]
		[ DefaultValue( 0.0 ) ]
		public double LogBase
		{
			get
			{
				return logBase;
			}
			set
			{
				logBase = value;
				// A base change also recalculates the chart, beyond values and scale info.
				Repaint( repaintFlags | RepaintFlags.RecalcChart | RepaintFlags.RecalcValues | RepaintFlags.ScaleInfo );
			}
		}

		/// <summary>
		/// Sets or gets the axis' font attributes.
		/// </summary>
		[ EldevexDescription( "Axis.Font" ) ]
		[ NotifyParentProperty( true ) ]
		public Font Font
		{
			get
			{
				// The stored font is resolved against Ambient, so it can come from the ambient
				// settings.
				return ambientFont.Get( this.Ambient );
			}
			set
			{
				ambientFont.Set( value );
				Repaint( repaintFlags | RepaintFlags.ScaleInfo );
			}
		}

		/// <summary>
		/// Gets or sets the axis label display style.
		/// </summary>
		[ Browsable( false ) ]
		[ DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden ) ]
		public AxisStyles Style
		{
			get
			{
				return axisStyles;
			}
			set
			{
				axisStyles = value;
				Repaint( repaintFlags | RepaintFlags.RecalcValues | RepaintFlags.ScaleInfo | RepaintFlags.RecalcPoints );
			}
		}

		/// <summary>
		/// Gets or sets the number of pixels per axis unit.
		/// </summary>
		[ Browsable( false ) ]
		[ DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden ) ]
		public double PixelsPerUnit
		{
			get 
			{
				return pixelOffset;
			}
			set
			{
				// The setter writes autoScrollExtent, the field AutoScroll reads, so any nonzero
				// value makes AutoScroll true; the getter reads pixelOffset.
				autoScrollExtent = value;
				Repaint( RepaintFlags.RecalcValues | RepaintFlags.ScaleInfo );
			}
		}

		/// <summary>
		/// Gets or sets whether the axis scrolls automatically.
		/// </summary>
		[ EldevexDescription( "Axis.AutoScroll" ) ]
		[ NotifyParentProperty( true ) ]
		[ DefaultValue( false ) ]
		public bool AutoScroll
		{
			get
			{
				return autoScrollExtent != 0;
			}
			set
			{
				// Enabling keeps an existing nonzero extent or starts at 40; disabling sets the
				// extent to 0.
				if ( value )
				{
					if ( autoScrollExtent == 0 )
						autoScrollExtent = 40;
				}
				else
					autoScrollExtent = 0;
				Repaint( repaintFlags | RepaintFlags.ScaleInfo );
			}
		}

		/// <summary>
		/// Gets or sets the the unit at which label coordinate values are spaced.
		/// </summary>
		[ EldevexDescription( "Axis.LabelValue" ) ]
		[ NotifyParentProperty( true ) ]
		[ DefaultValue( 1.0 ) ]
		public double LabelValue
		{
			get
			{
				return labelValue;
			}
			set
			{
				// A zero spacing is replaced with 1.
				labelValue = value != 0 ? value : 1;
				Repaint( repaintFlags | RepaintFlags.RecalcValues | RepaintFlags.ScaleInfo );
			}
		}

		/// <summary>
		/// Gets the collection of axis labels.
		/// </summary>
		[ Browsable( false ) ]
		[ DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden ) ]
		public LabelCollection Labels
		{
			get
			{
				// Created lazily through CreateLabelCollection on first access.
				if ( this.labelItems == null )
					this.labelItems = CreateLabelCollection();
				return (LabelCollection)this.labelItems;
			}
		}

		/// <summary>
		/// Gets the collection of axis key labels.
		/// </summary>
		[ Browsable( false ) ]
		[ DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden ) ]
		public LabelCollection KeyLabels
		{
			get
			{
				if ( this.keyLabelItems == null )
					this.keyLabelItems = CreateLabelCollection();
				return (LabelCollection)this.keyLabelItems;
			}
		}

		/// <summary>
		/// Gets or sets the rotation angle in degrees for this axis' labels.
		/// </summary>
		[ NotifyParentProperty( true ) ]
		[ EldevexDescription( "Axis.LabelAngle" ) ]
		public short LabelAngle
		{
			get 
			{ 
				return labelAngle;
			}
			set
			{
				labelAngle = value;
				// The angle is normalized, and the Layout90 style flag is cleared whenever an
				// explicit angle is set.
				GeometryMath.NormalizeAngle( ref labelAngle );
				axisStyles &= ~AxisStyles.Layout90;
				Repaint( repaintFlags | RepaintFlags.ScaleInfo | RepaintFlags.RecalcPoints );
			}
		}

		/// <summary>
		/// Gets or sets whether this axis is scaled automatically.
		/// </summary>
		[ Browsable( false ) ]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		public bool AutoScale
		{
			get
			{
				return HasStyle( AxisStyles.AutoScale );
			}
			set
			{ 
				SetStyle( AxisStyles.AutoScale, value );
			}
		}

		/// <summary>
		/// Gets or sets whether this axis sends notifications.
		/// </summary>
		[ EldevexDescription( "Axis.Notify" ) ]
		[ NotifyParentProperty( true ) ]
		[ DefaultValue( false ) ]
		public bool Notify
		{
			get
			{
				return HasStyle( AxisStyles.Notify );
			}
			set
			{
				SetStyle( AxisStyles.Notify, value );
				// Repaints with no extra flags, since only the notify style changes.
				Repaint();
			}
		}

		/// <summary>
		/// Gets or sets the first label of the axis.
		/// </summary>
		[ EldevexDescription( "Axis.FirstLabel" ) ]
		[ NotifyParentProperty( true ) ]
		[ DefaultValue( 0 ) ]
		public int FirstLabel
		{
			get
			{
				return firstLabel;
			}
			set
			{
				firstLabel = value;
				Repaint( RepaintFlags.ScaleInfo );
			}
		}

		/// <summary>
		/// Gets or sets whether axis labels have their text staggered or not.
		/// </summary>
		[ NotifyParentProperty( true ) ]
		[ EldevexDescription( "Axis.Staggered" ) ]
		public bool Staggered
		{
			get
			{
				return HasStyle( AxisStyles.Show2Levels );
			}
			set
			{
				SetStyle( AxisStyles.Show2Levels, value );
				axisStyles &= ~AxisStyles.Layout90;
				Repaint( repaintFlags | RepaintFlags.RecalcValues | RepaintFlags.ScaleInfo | RepaintFlags.RecalcPoints );
			}
		}

		/// <summary>
		/// Gets or sets whether the minimum and maximum axis values will be flipped.
		/// </summary>
		[ EldevexDescription( "Axis.Inverted" ) ]
		[ NotifyParentProperty( true ) ]
		[ DefaultValue( false ) ]
		public bool Inverted
		{
			get
			{
				return HasStyle( AxisStyles.Inverted );
			}
			set
			{
				// scaleMinimum at double.MaxValue skips the swap. Otherwise min and max are
				// swapped when their order disagrees with the requested state: with min 0 and max
				// 10, setting true swaps them to 10 and 0.
				if ( scaleMinimum != double.MaxValue
					&& ( ( value && ( scaleMinimum < scaleMaximum ) )
					|| ( !value && ( scaleMinimum > scaleMaximum ) ) ) )
				{
					SwapMinMax();
				}

				SetStyle( AxisStyles.Inverted, value );
				Repaint( (RepaintFlags)0x80002F );
			}
		}
        
		/// <summary>
		/// Gets or sets the separation between axis labels.
		/// </summary>
		[ Browsable( false ) ]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		public int Separation
		{
			get
			{
				// Backed by labelCount.
				return labelCount;
			}
			set
			{
				labelCount = value;
				Repaint( repaintFlags | RepaintFlags.ScaleInfo );
			}
		}

		/// <summary>
		/// Gets this axis' line attributes.
		/// </summary>
		[ DesignerSerializationVisibility( DesignerSerializationVisibility.Content ) ]
		[ EldevexDescription( "Axis.Line" ) ]
		[ NotifyParentProperty( true ) ]
		public Line Line
		{
			get
			{
				return axisLine;
			}
		}

		/// <summary>
		/// Gets or sets the current scroll position.
		/// </summary>
		[ Browsable( false ) ]
		[ DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden ) ]
		public int ScrollPosition
		{
			get
			{
				return scrollBarPosition;
			}
			set
			{
				int tmp = value;
				// Negative positions clamp to 0. There is no upper clamp here, and setting the
				// same value does nothing.
				if ( tmp < 0 )
					tmp = 0;

				if ( tmp != scrollBarPosition )
				{
					scrollBarPosition = tmp;

					// While repainting is disabled, only the position is stored; the detected
					// range and repaint wait.
					if ( this.RepaintDisable == 0 )
					{
						this.UpdateDetectedRange( Ambient.ScaleInfo );
						Repaint( RepaintFlags.RecalcValues | RepaintFlags.ScaleInfo );
					}
				}
			}
		}

		/// <summary>
		/// Gets the size of the scrollable range. This value is calculated by the chart and 
		/// cannot be set.
		/// </summary>
		[ Browsable( false ) ]
		[ DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden ) ]
		public int ScrollSize
		{
			get
			{
				// Refreshes scale info first so that scrollBarSteps is current when read.
				Ambient.UpdateScaleInfo( null, false, Rectangle.Empty );
				return scrollBarSteps;
			}
		}

		/// <summary>
		/// Gets if the axis is horizontal or vertical.
		/// </summary>
		[ Browsable( false ) ]
		[ DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool Horizontal
		{
			get
			{
				// Without an Ambient, there is no scale info, so orientation follows only whether
				// this is a Y axis.
				if ( this.Ambient == null )
					return !IsYAxis;
				return IsHorizontal( this.Ambient.ScaleInfo );
			}
		}
	}
}
