/*
 * Draws a data series as a smooth curve, optionally filled down to the zero baseline, as a gallery
 * type that is called once per data point. The first walk over the points stores each shown
 * point's pixel position in m_points after m_margin leading slots, and records breaks (hidden
 * points, pen or brush changes) as groups of four ints in m_segmentList. On the last point it
 * fills the slots before and after the range with neighbouring data, computes spline second
 * derivatives when GDI+ curves are not used, and rewinds the current point. The second walk paints
 * each stored piece through PaintSegments and PaintRange, then the markers. Paint calls
 * PreparePaintCurve before ResetState, because ResetState clears the list that PreparePaintCurve
 * creates.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Drawing.Drawing2D;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms.Galleries {
	[DesignerSerializerAttribute( "DravoTec.Designer.GalleryObjSerializer,DravoTec.Designer, Version=7.0.2755.19355", typeof(CodeDomSerializer) )]  
	public sealed class Curve : IGalleryType, IPersistable, IRequiresAmbient {        
		/// <summary>
		/// Bits of the graphics caps: CurveCaps allows native GDI+ curve drawing, and PathCaps
		/// sends that drawing through a GraphicsPath.
		/// </summary>
		private const int CurveCaps = 1;
		private const int PathCaps = 2;
		/// <summary>
		/// Side faces added to the last 3D trapezoid of a painted range; DrawLineSegment picks one
		/// from the drawing direction and the detection mode.
		/// </summary>
		private const Face FirstSideFace = (Face)0x40000;
		private const Face SecondSideFace = (Face)0x80000;
		private const RepaintFlags RedrawFlags = (RepaintFlags)0x1000020;

		/// <summary>
		/// Set through IRequiresAmbient; until then, property changes trigger no repaint.
		/// </summary>
		private IAmbient					m_ambient;
		/// <summary>
		/// Marker position of the previous point in the second walk, passed to
		/// Line.PaintPointMarker together with the current one.
		/// </summary>
		private int							m_x;
		private int							m_y;
		/// <summary>
		/// Next free slot in m_points; it starts at m_margin so the slots before it can hold points
		/// lying before the range.
		/// </summary>
		private int							m_pointIndex;
		/// <summary>
		/// True from the end of the first walk until the last point of the second walk.
		/// </summary>
		private bool						m_bCurveRepaint;
		/// <summary>
		/// Layout: m_margin leading slots, the stored points, then trailing slots for points past
		/// the range; copies of the end points fill any slots left empty.
		/// </summary>
		private Point[]						m_points;
		/// <summary>
		/// Work arrays for the tridiagonal spline system and its solution, sized like m_points.
		/// </summary>
		private double[]					m_diagonal;
		private double[]					m_rightSide;
		private double[]					m_secondDerivatives;
		/// <summary>
		/// Four ints per curve piece: last-piece flag, first data point, first slot, and one past
		/// the last slot in m_points; m_segments is its array form.
		/// </summary>
		private ArrayList					m_segmentList;
		private int[]						m_segments;
		private int							m_segmentStart;
		private int							m_segmentFirstPoint;
		/// <summary>
		/// Offset into m_segments of the next piece to paint in the second walk; it moves in steps
		/// of 4.
		/// </summary>
		private int							m_segmentIndex;
		private bool						m_useNativeCurve;
		private bool						m_drawWithPath;
		/// <summary>
		/// Extra points kept on each side of the range, so the curve ends bend toward the
		/// neighbouring data.
		/// </summary>
		private int							m_margin;
		/// <summary>
		/// Slot of the last stored point; SmoothPoints appends the trailing neighbour points after
		/// it.
		/// </summary>
		private int							m_lastIndex;
		private float						m_tension;
		private bool						m_isNative;
		private string						m_designString;

		public	Curve	() {
			this.m_margin = 2;
			this.m_isNative = true;
			this.m_tension = 0.5F;
		}
		void IPersistable.Serialize( bool loading, IPersistBase persist ) {
			persist.Serialize( "Native", ref this.m_isNative, true );
			persist.Serialize( "Tension", ref this.m_tension, 0.5F );
		}
		void IRequiresAmbient.SetAmbient( IAmbient ambient ) {
			this.m_ambient = ambient;
		}

		void IGalleryType.Reset() {	
			this.ResetState();
		}

		internal void	ResetState() {
			this.m_pointIndex = this.m_margin;
			this.m_bCurveRepaint = false;
			this.m_segmentStart = this.m_margin;
			this.m_segmentList.Clear();
			this.m_segments = null;
			this.m_segmentIndex = 0;
		}
		int IGalleryType.GetNumSeries( int type ) {
			return 1;
		}
		/// <summary>
		/// Type 6 asks for a pen and markers; every other type asks for clustering instead.
		/// </summary>
		GalleryProp IGalleryType.GetProperties( int type ) {
			if ( type == 6 )
				return GalleryProp.NeedPen | GalleryProp.Connected | GalleryProp.Marker |
					GalleryProp.XY | GalleryProp.Centered | GalleryProp.Axis | GalleryProp.NoClip;
			else
				return GalleryProp.Connected | GalleryProp.MustCluster | 
					GalleryProp.XY | GalleryProp.Centered | GalleryProp.Axis | GalleryProp.NoClip;
		}
		object IGalleryType.GetAttr( int type, GalleryAttribute attribute, object value, PaintMarkBase paint ) {
			switch( attribute ) {
				case GalleryAttribute.Highlight:
					// Highlight attributes are resolved as for the Lines gallery.
					return Chart.ResolvePointAttributes( Gallery.Lines, value );
				case GalleryAttribute.NumSeriesPaint:
					break;
				case GalleryAttribute.DesignString:
					this.m_designString = value as string;
					return null;
			}
			return null;
		}
		/// <summary>
		/// Each data point comes through twice: the first walk stores positions and returns, and
		/// the second walk draws. skip stays 0 and advance stays 1 in both walks.
		/// </summary>
		void IGalleryType.Paint( int type, PaintMarkBase paint, out int skip, out int advance ) {
			skip = 0;
			advance = 1;
			if ( paint.m_bFirst ) {
				this.PreparePaintCurve( paint );
				this.ResetState();
				this.m_segmentFirstPoint = paint.m_firstPoint;
			}
			int x = paint.m_p3DMarker.x;
			int y = paint.m_p3DMarker.y;
			if ( this.m_bCurveRepaint ) {
				// second pass: draw the curve pieces stored during the first pass, then the markers
				if ( this.m_segmentIndex < this.m_segments.Length && this.m_segments[this.m_segmentIndex + 1] == paint.m_currentPoint - paint.m_pointSign ) {
					this.PaintSegments( paint, this.m_segmentIndex, this.m_segmentIndex + 4 );
					this.m_segmentIndex += 4;
				}
				// In 3D the marker is never drawn in curve style.
				bool curveMarker = paint.IsFlag( AttributesFlags.Show3D ) ? false : paint.m_attributesThis.gallery == Gallery.Curve;
				Line.PaintPointMarker( paint, this.m_x, this.m_y, x, y, curveMarker );
				if ( paint.m_dValue != double.MaxValue )
					this.m_pointIndex++;
				// Clearing the state here ends the second walk, so the next call with m_bFirst
				// starts a new first walk.
				if ( paint.m_currentPoint == paint.m_lastPoint )
					this.ResetState();
				this.m_x = x;
				this.m_y = y;
				return;
			}

			// first pass: collect the point positions
			if ( paint.m_dValue == double.MaxValue )
				return;
			bool store = true;
			// When the series has hidden values, a point flagged hidden closes the current piece
			// and is not stored; any other point moves the piece start to itself.
			if ( paint.m_hiddenCount != 0 ) {
				bool restart;
				if ( paint.m_hidden ) {
					restart = this.StoreSegment( paint, true );
					store = false;
				}
				else {
					restart = true;
				}
				if ( restart ) {
					this.m_segmentFirstPoint = paint.m_currentPoint;
					this.m_segmentStart = this.m_pointIndex;
				}
			}
			// A new pen or brush closes the piece at the previous point and starts the next piece
			// there too, so both pieces share that point and the curve stays joined.
			if ( ( paint.m_flags & ( PaintMarkFlags.NewBrush | PaintMarkFlags.NewPen ) ) != 0 && this.m_pointIndex != this.m_margin && store && this.StoreSegment( paint, false ) ) {
				this.m_segmentFirstPoint = paint.m_currentPoint - paint.m_pointSign;
				this.m_segmentStart = this.m_pointIndex - 1;
			}
			if ( store ) {
				// X is the marker x and Y is the pixel value from m_xyValue.
				this.m_points[this.m_pointIndex].X = x;
				this.m_points[this.m_pointIndex].Y = paint.m_xyValue;
				this.m_lastIndex = this.m_pointIndex;
				this.m_pointIndex++;
			}
			paint.m_nValues++;
			// On the last point: close the final piece, switch to the second walk, and rewind the
			// current point to one step before the first point so the points are walked again from
			// the start.
			if ( paint.m_currentPoint == paint.m_lastPoint ) {
				this.StoreSegment( paint, true );
				this.m_bCurveRepaint = true;
				this.m_pointIndex = this.m_margin;
				paint.m_currentPoint = paint.m_firstPoint - paint.m_pointSign;
				paint.m_bHitMarker = false;
				this.m_segmentFirstPoint = paint.m_firstPoint;
				// The neighbour points and the spline are computed only here, once every position
				// is known.
				this.SmoothPoints( paint );
			}
			this.m_segmentIndex = 0;
		}

		private void PreparePaintCurve( PaintMarkBase paint ) {
			int neededSize = paint.m_scaleInfo.m_nNumMark;
			// 3D always draws with the spline computed here and leaves m_drawWithPath as it was.
			if ( paint.IsFlag( AttributesFlags.Show3D ) ) {
				this.m_useNativeCurve = false;
			}
			else {
				GraphicsExCaps caps = paint.m_gx.Caps;
				this.m_useNativeCurve = ( ( (int)caps & CurveCaps ) != 0 );
				this.m_drawWithPath = ( ( (int)caps & PathCaps ) != 0 );
			}
			if ( !this.m_isNative )
				this.m_useNativeCurve = false;
			if ( this.m_segmentList == null )
				this.m_segmentList = new ArrayList();
			// For example, 10 marks with a margin of 2 give 14 slots: 2 leading, 10 for data and 2
			// trailing.
			neededSize += this.m_margin * 2;
			// allocate if necessary
			if ( this.m_points == null || this.m_points.Length != neededSize ) {
				this.m_points = new Point[neededSize];
				this.m_diagonal = new double[neededSize];
				this.m_rightSide = new double[neededSize];
				this.m_secondDerivatives = new double[neededSize];
			}
		}

		/// <summary>
		/// Paints the curve between stored points.
		/// </summary>
		/// <param name="paint">The PaintMarkBase instance.</param>
		/// <param name="start">Index of the first stored point.</param>
		/// <param name="maxCount">The number of segments to paint.</param>
		/// <param name="firstPoint">The data point matching the first stored point.</param>
		/// <returns>False if a detection hit was found, true otherwise.</returns>
		private bool PaintRange( PaintMarkBase paint, int start, int maxCount, int firstPoint ) {
			int length = this.m_points.Length;
			if ( start >= length )
				return true;
			// Caps the count so start + count stays inside m_points; for example, length 14, start
			// 12 and maxCount 5 give count 1.
			int count = Math.Min( length - start - 1, maxCount );
			// In hit detection with x data or the computed spline, each segment is tested alone so
			// a hit reports the data point after it; the recursive call with a count of 1 does not
			// recurse again.
			if ( paint.m_bDetecting && ( ( paint.m_flags & PaintMarkFlags.UseXData ) != 0 || !this.m_useNativeCurve ) && count > 1 ) {
				// detect segment by segment
				for ( int i = 0; i < count; i++ ) {
					int nextPoint = firstPoint + paint.m_pointSign;
					if ( !this.PaintRange( paint, start, 1, firstPoint ) ) {
						paint.m_currentPoint = nextPoint;
						return false;
					}
					start++;
					firstPoint = nextPoint;
				}
				return true;
			}

			if ( this.m_useNativeCurve ) {
				// An OutOfMemoryException from the GDI+ calls is swallowed, so the range is simply
				// not drawn.
				try {
					// For a curve area, the path closes the curve with lines down to the zero
					// baseline and back to the start point; that shape is then filled and
					// outlined.
					if ( paint.m_attributesThis.gallery == Gallery.CurveArea ) {
						Point[] corners = new Point[4];
						using ( GraphicsPath path = new GraphicsPath() ) {
							if ( count > 1 || count < this.m_points.Length )
								path.AddCurve( this.m_points, start, count, this.m_tension );
							else
								path.AddLine( this.m_points[start], this.m_points[start + count] );
							corners[0] = this.m_points[start + count];
							corners[1] = new Point( this.m_points[start + count].X, paint.m_xyZero );
							corners[2] = new Point( this.m_points[start].X, paint.m_xyZero );
							corners[3] = this.m_points[start];
							path.AddLines( corners );
							paint.m_gx.FillPath( paint.m_brushFill, path );
							paint.m_gx.DrawPath( paint.m_penBorder, path );
						}
						// InternalBorder adds a vertical line from each point of the range, except
						// the last, down to the baseline.
						if ( paint.IsFlag( AttributesFlags.InternalBorder ) ) {
							for ( int i = start; i < start + count; i++ )
								paint.m_gx.DrawLine( paint.m_penBorder, this.m_points[i].X, this.m_points[i].Y, this.m_points[i].X, paint.m_xyZero );
						}
					}
					else if ( !this.m_drawWithPath ) {
						paint.m_gx.DrawCurve( paint.m_penBorder, this.m_points, start, count, this.m_tension );
					}
					else {
						GraphicsPath path = new GraphicsPath();
						path.AddCurve( this.m_points, start, count, this.m_tension );
						paint.m_gx.DrawPath( paint.m_penBorder, path );
						path.Dispose();
					}
				}
				catch ( OutOfMemoryException ) {
				}
			}
			else {
				// With the computed spline, each segment is drawn from slot start to slot start +
				// 1.
				for ( int i = 0; i < count; i++ ) {
					this.DrawLineSegment( paint, start, i, count, this.m_points[start].X, this.m_points[start].Y, this.m_points[start + 1].X, this.m_points[start + 1].Y );
					start++;
				}
			}

			// Returning false means a hit; PaintSegments then stops painting further pieces.
			if ( !paint.m_bDetecting || !paint.DetectCheck() )
				return true;
			// lastPoint is the data point at the far end of the range, and the current point
			// starts as the lower-numbered of the two ends.
			int lastPoint = firstPoint + maxCount * paint.m_pointSign;
			paint.m_currentPoint = ( paint.m_pointSign > 0 ) ? firstPoint : lastPoint;
			// Without x data, the hit point is estimated from the detect pixel and clamped to the
			// range; for example, firstPoint 3, maxCount 4 and sign 1 give lastPoint 7, and a
			// pixel mapping to 9.4 gives 8, which is clamped to 7.
			if ( ( paint.m_flags & PaintMarkFlags.UseXData ) == 0 && count != 1 ) {
				paint.m_currentPoint = (int)paint.m_axisX.PixelToValue( paint.m_xDetect ) - 1;
				if ( firstPoint > lastPoint )
					ChartUtils.Swap( ref firstPoint, ref lastPoint );
				paint.m_currentPoint = Math.Max( paint.m_currentPoint, firstPoint );
				paint.m_currentPoint = Math.Min( paint.m_currentPoint, lastPoint );
			}
			return false;
		}

		/// <summary>
		/// Stores the positions of the points beyond the visible range, used to shape the curve ends.
		/// </summary>
		/// <returns>The number of points stored.</returns>
		private int BoundPoints( PaintMarkBase paint, int point, int index, int direction ) {
			// Walks outward one data point at a time, skipping hidden values and stopping at the
			// data bounds, and writes up to m_margin positions into the slots beyond index;
			// starting from point 0 going backward it finds none and returns 0.
			int nRetval = 0;
			while ( nRetval < this.m_margin ) {
				point += direction * paint.m_pointSign;
				if ( point < 0 || point >= paint.m_scaleInfo.m_pointCount )
					break;
				double dAt = paint.m_scaleInfo.m_data.Y[paint.m_currentSeries, point];
				if ( DataValues.IsHiddenValue( dAt ) )
					continue;
				index += direction;
				this.m_points[index].Y = paint.m_axisY.ValueToPixel( paint.m_scaleInfo, dAt );
				this.m_points[index].X = paint.GetMarkerPos( paint.m_currentSeries, point, out dAt );	// get marker position
				nRetval++;
			}
			return nRetval;
		}

		/// <summary>
		/// Records the points collected since the last break as one piece of curve.
		/// </summary>
		private bool StoreSegment( PaintMarkBase paint, bool last ) {
			// Fewer than two points since the piece start make no curve, so nothing is recorded
			// and false tells the caller not to restart the piece; for example, start 5 with
			// m_pointIndex 6 holds a single point.
			if ( Math.Abs( this.m_pointIndex - this.m_segmentStart ) <= 1 )
				return false;
			this.m_segmentList.Add( last ? 1 : 0 );
			this.m_segmentList.Add( this.m_segmentFirstPoint );
			this.m_segmentList.Add( this.m_segmentStart );
			this.m_segmentList.Add( this.m_pointIndex );
			return true;
		}

		private void SmoothPoints( PaintMarkBase paint ) {
			// With a margin of 2 and one point found before the range, nDisplaced is 1: slot 1
			// holds that point and slot 0 gets a copy of it. If none is found, slots 0 and 1 both
			// copy the first stored point.
			int nDisplaced = this.m_margin - this.BoundPoints( paint, paint.m_firstPoint, this.m_margin, -1 );
			// repeat the first point over the unused leading entries
			Point stored = this.m_points[nDisplaced];
			for ( int i = nDisplaced - 1; i >= 0; i-- )
				this.m_points[i] = stored;
			// nEnd is the last filled slot, and copies of it fill the rest of the array so every
			// slot holds a position from this walk.
			int nEnd = this.m_lastIndex + this.BoundPoints( paint, paint.m_lastPoint, this.m_lastIndex, 1 );
			// repeat the last point over the unused trailing entries
			if ( nEnd < this.m_points.Length ) {
				stored = this.m_points[nEnd];
				for ( int i = nEnd + 1; i < this.m_points.Length; i++ )
					this.m_points[i] = stored;
			}
			// Native curves do their own smoothing, so the spline is only needed by
			// DrawLineSegment.
			if ( !this.m_useNativeCurve )
				this.CalcSpline( nDisplaced, nEnd );
			this.m_segments = (int[])this.m_segmentList.ToArray( typeof(int) );
		}

		/// <summary>
		/// Clips to m_regionClip, when set, while painting, then switches the clip back to
		/// m_regionFull.
		/// </summary>
		private void PaintSegments( PaintMarkBase paint, int start, int end ) {
			if ( paint.m_regionClip != null )
				paint.m_gx.Clip = paint.m_regionClip;
			end = Math.Min( this.m_segments.Length, end );
			int index = start;
			while ( index < end ) {
				// Steps over the last-piece flag.
				index++;
				int firstPoint = this.m_segments[index++];
				int from = this.m_segments[index++];
				int to = this.m_segments[index++];
				// For example, from 2 and to 6 cover slots 2 to 5, which is four points and three
				// segments.
				int count = Math.Abs( to - from ) - 1;
				if ( count >= 1 && !this.PaintRange( paint, from, count, firstPoint ) )
					break;
			}
			if ( paint.m_regionClip != null )
				paint.m_gx.Clip = paint.m_regionFull;
		}

		/// <summary>
		/// Pixel width from slot index to the next slot; it can be zero or negative.
		/// </summary>
		private double SegmentWidth( int index ) {
			return this.m_points[index + 1].X - this.m_points[index].X;
		}

		/// <summary>
		/// Computes the second derivatives of a natural cubic spline through the stored points.
		/// </summary>
		private void CalcSpline( int first, int last ) {
			int n;
			for ( n = first + 1; n < last; n++ ) {
				this.m_diagonal[n] = 2 * ( this.m_points[n + 1].X - this.m_points[n - 1].X );
				// Zero widths become 1 to avoid dividing by zero where points share an x, as the
				// repeated end copies do.
				if ( this.m_diagonal[n] == 0d )
					this.m_diagonal[n] = 1d;
			}
			for ( n = first + 1; n < last; n++ ) {
				double width = this.SegmentWidth( n );
				if ( width == 0d )
					width = 1d;
				double prevWidth = this.SegmentWidth( n - 1 );
				if ( prevWidth == 0d )
					prevWidth = 1d;
				this.m_rightSide[n] = 6d * ( ( this.m_points[n + 1].Y - this.m_points[n].Y ) / width - ( this.m_points[n].Y - this.m_points[n - 1].Y ) / prevWidth );
			}
			this.m_secondDerivatives[first] = 0d;
			this.m_secondDerivatives[last] = 0d;
			// Forward elimination folds each row into the next one.
			for ( n = first + 1; n < last - 1; n++ ) {
				this.m_rightSide[n + 1] -= this.m_rightSide[n] * this.SegmentWidth( n ) / this.m_diagonal[n];
				this.m_diagonal[n + 1] -= this.SegmentWidth( n ) * this.SegmentWidth( n ) / this.m_diagonal[n];
			}
			// Back substitution, from slot last - 1 down to slot first + 1.
			for ( n = last - 1; n > first; n-- ) {
				this.m_secondDerivatives[n] = ( this.m_rightSide[n] - this.SegmentWidth( n ) * this.m_secondDerivatives[n + 1] ) / this.m_diagonal[n];
			}
		}

		/// <summary>
		/// Draws the curve between two stored points using the computed spline.
		/// </summary>
		/// <param name="paint">The PaintMarkBase instance.</param>
		/// <param name="index">Index of the stored point the segment starts at.</param>
		/// <param name="segment">Number of the segment within the painted range.</param>
		/// <param name="segmentCount">Number of segments in the painted range.</param>
		/// <param name="x1">Start x.</param>
		/// <param name="y1">Start y.</param>
		/// <param name="x2">End x.</param>
		/// <param name="y2">End y.</param>
		private void DrawLineSegment( PaintMarkBase paint, int index, int segment, int segmentCount, int x1, int y1, int x2, int y2 ) {
			// xSign flips the comparisons for a reversed axis; a segment lying wholly left or
			// right of the plot's x range is skipped.
			int xSign = paint.m_scaleInfo.m_xSign;
			if ( x1 * xSign < paint.m_minXPix * xSign && x2 * xSign < paint.m_minXPix * xSign )
				return;
			if ( x1 * xSign > paint.m_maxXPix * xSign && x2 * xSign > paint.m_maxXPix * xSign )
				return;
			IGraphicsEx gx = paint.m_gx;
			bool area = paint.m_attributesThis.gallery == Gallery.CurveArea;
			int x;
			int y;

			if ( !paint.IsFlag( AttributesFlags.Show3D ) ) {
				if ( x1 > x2 )
					ChartUtils.Swap( ref x1, ref x2 );
				x1 = Math.Max( paint.m_minXPix, x1 );
				x2 = Math.Min( paint.m_maxXPix, x2 );
				bool prevClipped = true;
				bool clipped = true;
				int prevX = 0;
				int prevY = 0;
				SmoothFlags smooth = gx.Smooth;
				// Smoothing is off while the per-pixel lines are drawn and is restored afterwards.
				gx.Smooth = 0;
				y = 0;
				for ( x = x1; x <= x2; x++ ) {
					// The two ends use the exact stored y values; the columns between them come
					// from the spline.
					if ( x == x1 )
						y = y1;
					else if ( x == x2 )
						y = y2;
					else
						y = this.LineToY( x, index );
					// handle clipping of y-coordinates
					if ( y > paint.m_minYPix || y < paint.m_maxYPix ) {
						y = Math.Min( y, paint.m_minYPix );
						y = Math.Max( y, paint.m_maxYPix );
						clipped = true;
						paint.m_clippedFlags = Outside.Up;
					}
					else {
						clipped = false;
					}
					if ( x == x1 ) {
						prevX = x;
						prevY = y;
					}
					// A line is drawn unless both this column and the previous one are clipped, so
					// off-area parts do not run along the border.
					if ( !prevClipped || !clipped ) {
						gx.DrawLine( paint.m_penBorder, prevX, prevY, x, y );
						prevX = x;
						prevY = y;
					}
					// A one-pixel-wide column from the curve down to the baseline.
					if ( area )
						gx.FillRectangle( paint.m_brushFill, x, y, 1, paint.m_xyZero - y );
					prevClipped = clipped;
				}
				gx.Smooth = smooth;
				// The area outline adds the baseline, a left edge at the first point, and a right
				// edge at the last x drawn.
				if ( area ) {
					gx.DrawLine( paint.m_penBorder, x1, paint.m_xyZero, x2, paint.m_xyZero );
					if ( paint.m_currentPoint == paint.m_firstPoint + 1 )
						gx.DrawLine( paint.m_penBorder, x1, paint.m_xyZero, x1, y1 );
					if ( paint.m_currentPoint == paint.m_lastPoint || paint.IsFlag( AttributesFlags.InternalBorder ) )
						gx.DrawLine( paint.m_penBorder, x - 1, paint.m_xyZero, x - 1, y );
				}
				return;
			}

			// In 3D the curve is drawn as trapezoids up to 6 pixels wide, spanning zFront to
			// zBack.
			IEngine3D i3d = paint.m_engine3D;
			int zFront = paint.m_p3DMarker.z;
			int zBack = zFront;
			Point3D visiblePoint;
			// The result of IsVisible decides whether the depth is added to the back or to the
			// front.
			if ( i3d.IsVisible( 0, 0, -100, out visiblePoint ) )
				zBack += paint.m_zWidth;
			else
				zFront += paint.m_zWidth;
			int edgeX = paint.m_bDetecting ? x1 : x2;
			Face sideFace;
			if ( x1 <= x2 ) {
				sideFace = paint.m_bDetecting ? SecondSideFace : FirstSideFace;
			}
			else {
				ChartUtils.Swap( ref x1, ref x2 );
				ChartUtils.Swap( ref y1, ref y2 );
				sideFace = paint.m_bDetecting ? FirstSideFace : SecondSideFace;
			}
			// Only the last segment of the range gets a side face, and only on the step that
			// touches edgeX.
			if ( segment != segmentCount - 1 )
				sideFace = 0;
			Face faces;
			if ( area )
				faces = Face.Front | Face.Back | Face.Top | Face.Bottom | Face.NoSideBorders;
			else
				faces = Face.Top | Face.Bottom | Face.NoSideBorders;

			Point3D p1 = default( Point3D );
			Point3D p2 = default( Point3D );
			p1.z = zFront;
			p2.z = zBack;
			y = y1;
			bool bClipped = false;
			x = x1;
			// Each step uses the old point as p1 and a point up to 6 pixels further, capped at x2,
			// as p2, with its y taken from the spline.
			while ( x < x2 ) {
				p1.x = x;
				p1.y = y;
				x += 6;
				x = Math.Min( x, x2 );
				p2.x = x;
				y = this.LineToY( x, index );
				// For an area, the bottom sits on the baseline and the top comes from the clamped
				// y values.
				if ( area ) {
					y = Math.Min( y, paint.m_minYPix );
					y = Math.Max( y, paint.m_maxYPix );
					p1.y = Math.Min( p1.y, paint.m_minYPix );
					p1.y = Math.Max( p1.y, paint.m_maxYPix );
					p2.y = paint.m_xyZero;
					Face drawFaces = faces;
					if ( p1.x == edgeX || p2.x == edgeX )
						drawFaces |= sideFace;
					Brush brushClipped = ( paint.m_clippedFlags != 0 ) ? paint.m_brushClipped : null;
					i3d.Trapezoid( gx, p1, p2, paint.m_brushFill, paint.m_penBorder, brushClipped, drawFaces, Flag3D.None, 0, y - p1.y );
					continue;
				}
				p2.y = y;
				// The line's crossing with the bottom border is found first, then with the top
				// border, by linear interpolation; for example, p1 (10,50), x 16, y 110 and
				// minYPix 100 give a crossing at (15,100).
				if ( bClipped || y > paint.m_minYPix || y < paint.m_maxYPix ) {
					// A flat step is skipped, because it would divide by zero.
					if ( y == p1.y )
						continue;
					// find where the segment crosses the plot area border
					paint.m_clippedFlags = Outside.Up;
					int crossX = (int)( ( paint.m_minYPix - p1.y ) * ( x - p1.x ) / (double)( y - p1.y ) + p1.x );
					int crossY;
					if ( crossX < p1.x || crossX > x ) {
						crossX = (int)( ( paint.m_maxYPix - p1.y ) * ( x - p1.x ) / (double)( y - p1.y ) + p1.x );
						// With no crossing in this step, the line stays clipped and nothing is
						// drawn.
						if ( crossX < p1.x || crossX > x ) {
							bClipped = true;
							continue;
						}
						crossY = paint.m_maxYPix;
					}
					else {
						crossY = paint.m_minYPix;
					}
					// Coming back inside, the line starts at the crossing; going outside, it ends
					// there.
					if ( bClipped ) {
						p1.x = crossX;
						p1.y = crossY;
					}
					else {
						p2.x = crossX;
						p2.y = crossY;
					}
					bClipped = y > paint.m_minYPix || y < paint.m_maxYPix;
				}
				else {
					bClipped = false;
				}
				i3d.Trapezoid( gx, p1, p2, paint.m_brushFill, paint.m_penBorder, null, faces, Flag3D.None, p1.y - p2.y, p2.y - p1.y );
			}
			if ( !area )
				return;
			// The area's left edge is drawn at slot 2 or when InternalBorder is set: up from the
			// baseline at the front, then back to zBack.
			if ( paint.IsFlag( AttributesFlags.InternalBorder ) || index == 2 ) {
				i3d.MoveTo3D( gx, x1, paint.m_xyZero, zFront );
				i3d.LineTo3D( gx, paint.m_penBorder, x1, y1, zFront );
				i3d.LineTo3D( gx, paint.m_penBorder, x1, y1, zBack );
			}
		}
		/// <summary>
		/// t³ - t is zero at t = 0 and t = 1, so the spline correction vanishes at the stored
		/// points.
		/// </summary>
		private static double fx( double t ) {
			return t * t * t - t;
		}
		/// <summary>
		/// For example, width 10, t = 0.5 and both second derivatives 0.4 give fx = -0.375 and a
		/// correction of 100 × (-0.3) / 6 = -5 from the linear y; the cast then truncates toward
		/// zero.
		/// </summary>
		private int LineToY( int x, int index ) {
			double width = this.SegmentWidth( index );
			if ( width == 0d )
				width = 1d;
			double t = ( x - this.m_points[index].X ) / width;
			double linear = t * this.m_points[index + 1].Y + ( 1d - t ) * this.m_points[index].Y;
			double correction = this.SegmentWidth( index ) * this.SegmentWidth( index ) * ( fx( t ) * this.m_secondDerivatives[index + 1] + fx( 1d - t ) * this.m_secondDerivatives[index] ) / 6d;
			return (int)( linear + correction );
		}
		/// <summary>
		/// Does nothing until an ambient has been set.
		/// </summary>
		private void RedrawCurve() {
			if ( this.m_ambient != null ) {
				this.m_ambient.Repaint( RedrawFlags );
			}
		}
		/// <summary>
		/// A design string passed through GetAttr takes precedence over the fixed name.
		/// </summary>
		public override string ToString() {
			if ( this.m_designString != null ) {
				return this.m_designString;
			}
			return "Curve";
		}

		#region Properties
		[EldevexDescription( "Curve.Native" )]
		[NotifyParentProperty( true )]
		[DefaultValue( true )]
		public bool Native {
			get {
				return this.m_isNative;
			}
			// Each setter asks the ambient for a repaint.
			set {
				this.m_isNative = value;
				this.RedrawCurve();
			}
		}

		[DefaultValue( 0.5f )]
		[EldevexDescription( "Curve.Tension" )]
		[NotifyParentProperty( true )]
		public float Tension {
			get {
				return this.m_tension;
			}
			set {
				this.m_tension = value;
				this.RedrawCurve();
			}
		}
		#endregion Properties

	}
}
