/*
 * Draws an area series point by point, filling the band between each stored previous point and the
 * current one, down to their baselines. Paint keeps the last visible point in a SeriesPointState,
 * one per series when stacking is on, otherwise a single one. It decides which faces of the
 * segment get borders and calls DrawSegment. DrawSegment orders the ends left to right and, on a
 * zero-breaking axis, splits a segment that crosses zero into two trapezoids.
 */
using System.Drawing;
using DravoTec.WinForms;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms.Galleries { public sealed class Area : IGalleryType {
		/// <summary>
		/// These bits are combined into Face values. SegmentFaces is always in a drawn segment's
		/// face, SideBorderFaces is cleared from the start face, and the last two are chosen by the
		/// sign of a stacked value.
		/// </summary>
		private const int SegmentFaces = 0x30000;
		private const int SideBorderFaces = 0x6000000;
		private const int PositiveFace = 0x100000;
		private const int NegativeFace = 0x200000;
		void IGalleryType.Reset(){
		}
		int IGalleryType.GetNumSeries(int series){
			return 1;
		}
		GalleryProp IGalleryType.GetProperties(int series){
			return GalleryProp.Connected | GalleryProp.MustCluster | GalleryProp.Stacked | GalleryProp.XY | GalleryProp.Centered | GalleryProp.Axis | GalleryProp.UseIniValues;
		}
		/// <summary>
		/// Only Highlight is answered. Every other attribute returns null, so BuildGalleryCommands
		/// adds nothing for this type.
		/// </summary>
		object IGalleryType.GetAttr(int series, GalleryAttribute attribute, object value, PaintMarkBase paint){
			GalleryAttribute requested = attribute;
			if (requested == GalleryAttribute.Highlight) {
				return Chart.ResolvePointAttributes(Gallery.Lines, value);
			}
			return null;
		}
		private void CreateStates(int count){
			states = new SeriesPointState[count];
			int index = 0;
			while (index < count) {
				states[index] = new SeriesPointState();
				index++;
			}
		}
		void IGalleryType.Paint(int series, PaintMarkBase paint, out int seriesStep, out int pointStep){
			Stacked stacked = paint.m_attributesThis.stacked;
			bool perSeries = stacked != Stacked.No || paint.m_scaleInfo.m_multiStacked;
			SeriesPointState state;
			if (perSeries) {
				// The array is rebuilt whenever the needed size changes, which discards all stored
				// points.
				if (states == null || states.Length != paint.m_scaleInfo.m_seriesCount) {
					CreateStates(paint.m_scaleInfo.m_seriesCount);
				}
				state = states[paint.m_currentSeries];
			}
			else {
				if (states == null || states.Length != 1) {
					CreateStates(1);
				}
				state = states[0];
			}
			int x = paint.m_p3DMarker.x;
			int y = paint.m_p3DMarker.y;
			int zero = paint.m_xyZero;
			Face startFace;
			Face endFace;
			// The start and end faces swap when points are walked with a negative step.
			if (paint.m_pointSign > 0) {
				startFace = Face.Left | Face.LeftBorder;
				endFace = Face.Right | Face.RightBorder;
			}
			else {
				startFace = Face.Right | Face.RightBorder;
				endFace = Face.Left | Face.LeftBorder;
			}
			// The first point resets the state and paints nothing, because a segment needs a
			// previous point.
			if (paint.m_currentPoint == paint.m_firstPoint) {
				paint.m_bPaint = false;
				state.IsActive = state.IsMarked = false;
				state.IsHidden = state.WasHidden = false;
			}
			bool interpolate = paint.m_scaleInfo.m_data.InterpolateHidden;
			if (state.IsHidden && !interpolate) {
				paint.m_bPaint = false;
			}
			// Closes the area at the stored point with a zero-width segment carrying the end
			// faces. This happens once a hidden point has followed it, or when the last point is
			// hidden.
			if (state.IsActive && (state.IsMarked || (paint.m_hidden && paint.m_currentPoint == paint.m_lastPoint))) {
				if ((!paint.m_hidden && !interpolate) || paint.m_currentPoint == paint.m_lastPoint) {
					DrawSegment(paint, state.X, state.Y, state.X, state.Y, state.BaseY, state.BaseY, (Face)((int)endFace | (int)paint.m_attributesThis.borderEffect));
				}
			}
			// A segment is drawn only from an active previous point to a different pixel, unless
			// 3D is shown.
			if (state.IsActive && paint.m_bPaint && (x != state.X || y != state.Y || paint.IsFlag(AttributesFlags.Show3D))) {
				if (paint.m_currentPoint == paint.m_firstPoint) {
					if (paint.m_firstPoint == paint.m_lastPoint) {
						DrawSegment(paint, x, y, x + 1, y, zero, zero, Face.All);
					}
				}
				else {
					Face face = (Face)(SegmentFaces | (int)paint.m_attributesThis.borderEffect);
					if (paint.IsFlag(AttributesFlags.InternalBorder)) {
						if (paint.m_dValue == double.MaxValue) {
							face |= Face.NoSideBorders | Face.LeftBorder;
						}
						else if (state.Value == double.MaxValue) {
							face |= Face.NoSideBorders;
							startFace &= (Face)~SideBorderFaces;
						}
					}
					else {
						face |= Face.NoSideBorders;
					}
					// The second point of the walk, or the first point after a hidden gap that is
					// not interpolated, gets the start faces, so each visible run has its own
					// starting edge.
					if (paint.m_currentPoint == paint.m_firstPoint + paint.m_pointSign || (state.WasHidden && !interpolate)) {
						face |= startFace;
					}
					if (paint.m_currentPoint == paint.m_lastPoint) {
						face |= endFace;
					}
					if (stacked == Stacked.No) {
						face |= Face.Top | Face.Bottom;
					}
					else if (!paint.m_bDetecting || paint.m_currentSeries == paint.m_lastSeries) {
						if (paint.m_currentSeries == paint.m_firstSeries) {
							face |= Face.Top | Face.Bottom;
						}
						else {
							// For example, a value of 5 on an axis with negative pixels per unit
							// gets NegativeFace.
							face |= (Face)(paint.m_dValue * paint.m_axisY.PixelsPerUnit >= 0d ? PositiveFace : NegativeFace);
						}
					}
					DrawSegment(paint, state.X, state.Y, x, y, state.BaseY, zero, face);
				}
			}
			// A hidden point only marks the state for the closing segment above. A visible point
			// becomes the start of the next segment.
			if (paint.m_dValue != double.MaxValue) {
				if (paint.m_hidden) {
					state.IsMarked = true;
				}
				else {
					state.X = x;
					state.Y = y;
					state.BaseY = zero;
					state.Value = paint.m_dValue;
					state.IsActive = true;
					state.IsMarked = false;
				}
				state.WasHidden = state.IsHidden;
				state.IsHidden = paint.m_hidden;
			}
			// Per-series painting moves on to the next series at the same point. Otherwise
			// painting moves along one series.
			if (perSeries) {
				paint.m_clippedFlags = Outside.None;
				seriesStep = 1;
				pointStep = 0;
				return;
			}
			seriesStep = 0;
			pointStep = 1;
		}
		private static void DrawSegment(PaintMarkBase paint, int x1, int y1, int x2, int y2, int base1, int base2, Face face){
			// All three pairs are swapped together so the segment runs left to right.
			if (x1 > x2) {
				ChartUtils.Swap(ref x1, ref x2);
				ChartUtils.Swap(ref y1, ref y2);
				ChartUtils.Swap(ref base1, ref base2);
			}
			Point3D start = new Point3D();
			Point3D end = new Point3D();
			start.z = paint.m_p3DMarker.z;
			end.z = paint.m_p3DMarker.z + paint.m_zWidth;
			Brush clipBrush = paint.m_clippedFlags != Outside.None ? paint.m_brushClipped : null;
			int zeroPixel = paint.m_axisY.ValueToPixel(paint.m_scaleInfo, paint.m_fZero);
			bool splitAtZero = (paint.m_axisY.Style & AxisStyles.BreakZero) != 0 && paint.m_minY <= 0d && paint.m_maxY >= 0d && x2 != x1 && !paint.m_scaleInfo.m_data.YFrom.HasData
				&& ((y1 > zeroPixel && y2 < zeroPixel) || (y1 < zeroPixel && y2 > zeroPixel));
			if (!splitAtZero) {
				start.x = x1;
				start.y = y1;
				end.x = x2;
				end.y = base2;
				paint.m_engine3D.Trapezoid(paint.m_gx, start, end, paint.m_brushFill, paint.m_penBorder, clipBrush, face, Flag3D.CubeExactBorder, base1 - base2, y2 - y1);
			}
			else {
				double slope;
				double offset;
				// The crossing comes from the baseline when the baseline itself crosses zero,
				// otherwise from the top edge. For example, x1 = 0, y1 = 100, x2 = 60 and y2 = 40
				// give a slope of -1 and an offset of 100, so with zeroPixel 70 the crossing is at
				// x 30.
				if ((base1 > zeroPixel && base2 < zeroPixel) || (base1 < zeroPixel && base2 > zeroPixel)) {
					slope = (base2 - base1) / (double)(x2 - x1);
					offset = base1 - slope * x1;
				}
				else {
					slope = (y2 - y1) / (double)(x2 - x1);
					offset = y1 - slope * x1;
				}
				int crossX = (int)((zeroPixel - offset) / slope);
				start.x = x1;
				start.y = y1;
				end.x = crossX;
				end.y = zeroPixel;
				if (y1 >= zeroPixel) {
					paint.m_engine3D.Trapezoid(paint.m_gx, start, end, paint.m_brushFill, paint.m_penBorder, clipBrush, face, Flag3D.None, base1 > zeroPixel ? base1 - zeroPixel : 0, zeroPixel - y1);
				}
				else {
					paint.m_engine3D.Trapezoid(paint.m_gx, start, end, paint.m_brushFill, paint.m_penBorder, clipBrush, face, Flag3D.None, base1 - zeroPixel, zeroPixel - y1);
				}
				start.x = crossX;
				start.y = zeroPixel;
				end.x = x2;
				end.y = y2;
				if (y2 <= zeroPixel) {
					paint.m_engine3D.Trapezoid(paint.m_gx, start, end, paint.m_brushFill, paint.m_penBorder, clipBrush, face, Flag3D.None, zeroPixel - y2, base2 - zeroPixel);
				}
				else {
					paint.m_engine3D.Trapezoid(paint.m_gx, start, end, paint.m_brushFill, paint.m_penBorder, clipBrush, face, Flag3D.None, zeroPixel - y2, base2 > zeroPixel ? base2 - zeroPixel : 0);
				}
			}
			Line.PaintPointMarker(paint, x1, y1, x2, y2, false);
		}
		public override string ToString(){
			return "Area";
		}
		/// <summary>
		/// Kept across Paint calls, sized to the series count or to one.
		/// </summary>
		private SeriesPointState[] states;
		private class SeriesPointState {
			public int X;
			public int Y;
			public int BaseY;
			public bool IsHidden;
			public bool WasHidden;
			public double Value;
			public bool IsActive;
			public bool IsMarked;
		}
	}}
