/*
 * Implements the bar gallery. It reports which layout flags a bar chart needs and paints one bar
 * per point through a shared paint context. Paint centres the bar in its category slot and narrows
 * it to one lane when several series sit side by side. For stacked 3D bars it also picks which
 * faces to draw, then hands off to DrawBar, which turns pixel positions into box corners and calls
 * the 3D engine for the chosen shape. Paint leaves the bar's centre in the context for point
 * positioning. The Overlap setting feeds back into the property flags and triggers a repaint.
 */
using System;

using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Windows.Forms;
using Internal=DravoTec.WinForms.Internal;
using Adornments=DravoTec.WinForms.Adornments;

namespace DravoTec.WinForms.Galleries
{
	/// <summary> 
	/// Internal class
	/// </summary>
	[DesignerSerializer("DravoTec.Designer.GalleryObjSerializer,DravoTec.Designer, Version=7.0.2755.19355", typeof(System.ComponentModel.Design.Serialization.CodeDomSerializer))]
	public sealed class Bar : Internal.IGalleryType, Internal.IRequiresAmbient, Internal.IPersistable
	{		
		private Internal.IAmbient ambient;
		/// <summary>
		/// Text received through the DesignString attribute; when set, ToString returns it instead
		/// of "Bar".
		/// </summary>
		private string designString;
		private bool overlap = false;
		
		public Bar()
		{
		}

		void Internal.IRequiresAmbient.SetAmbient(Internal.IAmbient ambient)
		{
			this.ambient = ambient;
		}

		void Internal.IPersistable.Serialize(bool bInit, Internal.IPersistBase persist)
		{
			persist.Serialize("Overlap", ref overlap, false);
		}

		void Internal.IGalleryType.Reset()
		{}

		int Internal.IGalleryType.GetNumSeries(int index)
		{
			return 1;
		}

		Internal.GalleryProp Internal.IGalleryType.GetProperties(int index)
		{
			// Indices other than 2, 12 and 20 get no variant flags, though SideBySide may still be
			// added below.
			Internal.GalleryProp properties = 0;

			switch (index)
			{
				case 2:
				{
					properties = Internal.GalleryProp.Stacked | 
						Internal.GalleryProp.Horz | 
						Internal.GalleryProp.Cylinder | 
						Internal.GalleryProp.Axis |
						Internal.GalleryProp.UseIniValues;
					break;
				}
				case 12:
				{
					properties = Internal.GalleryProp.Horz | 
						Internal.GalleryProp.Cylinder | 
						Internal.GalleryProp.Axis;
					break;
				}
				case 20:
				{
					properties = Internal.GalleryProp.Stacked | 
							Internal.GalleryProp.Horz | 
							Internal.GalleryProp.Cylinder | 
							Internal.GalleryProp.Axis |
							Internal.GalleryProp.UseIniValues |
							Internal.GalleryProp.AlwaysHorz;
					break;
				}
			}

			// Every variant gets SideBySide unless Overlap is set.
			if (!overlap)
				properties |= Internal.GalleryProp.SideBySide;

			return properties;
		}

		object Internal.IGalleryType.GetAttr(int index, Internal.GalleryAttribute ga, object oArgIn, Internal.PaintMarkBase pmb)
		{
			switch (ga)
			{
				case Internal.GalleryAttribute.Highlight:
					// Highlight resolves point attributes as a plain bar gallery; DesignString and
					// NumSeriesPaint fall through to return null.
					return Chart.ResolvePointAttributes(Gallery.Bar, oArgIn);
				case Internal.GalleryAttribute.DesignString:
				{
					designString = oArgIn as string;
					break;
				}
				case Internal.GalleryAttribute.NumSeriesPaint:
					break;
			}
			return null;
		}
	
		void Internal.IGalleryType.Paint(int index, Internal.PaintMarkBase pmb, out int scaleCount, out int bDetectMarkers)
		{			
			int xyValue;
			int xyPoint;
			int xyOffset;
			int xyRangeWidth;
			
			xyValue = pmb.m_xyValue;

			// Centres the bar in its slot: with a slot distance of 20 and a bar width of 12, the
			// offset is (20 - 12 + 1) / 2 = 4 pixels, applied in the axis direction given by
			// m_xSign.
			xyOffset = (pmb.m_xyDist - pmb.m_xyWidth + 1)/2;
			xyPoint = pmb.m_xyIndex + pmb.m_scaleInfo.m_xSign*xyOffset;

			if (pmb.m_nSideBySide > 1)
			{
				// This series' lane starts at the offset for m_nSide and ends where lane m_nSide +
				// 1 starts, so the lane width is the gap between the two offsets.
				int nextX = xyPoint + pmb.m_scaleInfo.m_xSign*ChartUtils.GetSideOffset(pmb.m_nSide + 1, pmb.m_xyWidth, pmb.m_nSideBySide);
				xyPoint += pmb.m_scaleInfo.m_xSign*ChartUtils.GetSideOffset(pmb.m_nSide, pmb.m_xyWidth, pmb.m_nSideBySide);
				xyRangeWidth = System.Math.Abs(nextX - xyPoint);
			}
			else
				xyRangeWidth = System.Math.Max(pmb.m_xyWidth / pmb.m_nSideBySide, 1);

			if (pmb.m_bPaint)
			{
				Internal.Face faces;

				// Unstacked or 2D bars draw all faces; stacked 3D bars start with the four side
				// faces, and caps are added only while painting or for the last series during
				// detection.
				if (pmb.m_attributesThis.stacked == Stacked.No || !pmb.IsFlag(Internal.AttributesFlags.Show3D))
					faces = Internal.Face.All;
				else 
				{
					faces = Internal.Face.Front|Internal.Face.Back|
						Internal.Face.Right|Internal.Face.Left;

					if (!pmb.m_bDetecting || pmb.m_currentSeries == pmb.m_lastSeries)
					{
						bool baseSegment;

						// A segment is the stack base when its marker value equals its value
						// (multi-stacked) or when it is the first series. The base gets both caps;
						// other segments get the top cap if value times pixels-per-unit is
						// positive, else the bottom.
						if (pmb.m_scaleInfo.m_multiStacked)
							baseSegment = (pmb.m_dMarkerValue == pmb.m_dValue);
						else
							baseSegment = (pmb.m_currentSeries == pmb.m_firstSeries);

						if (baseSegment)
							faces |= Internal.Face.Top | Internal.Face.Bottom;
						else if (pmb.m_dValue * pmb.m_axisY.PixelsPerUnit > 0)
							faces |= Internal.Face.Top;
						else
							faces |= Internal.Face.Bottom;
					}
				}

				// Border effect faces are added only outside hit detection.
				if (!pmb.m_bDetecting)
					faces |= (Internal.Face)pmb.m_attributesThis.borderEffect;

				DrawBar(pmb, xyPoint, xyValue, xyRangeWidth, pmb.m_xyZero, pmb.m_p3DMarker.z, pmb.m_zWidth, faces);
			}

			// Moves m_xyIndex to the middle of the lane before GetPointPos, so the point position
			// follows the drawn bar's centre.
			pmb.m_xyIndex = xyPoint + pmb.m_scaleInfo.m_xSign * xyRangeWidth/2;
			pmb.GetPointPos();

			// Unstacked bars that are clustered or 2D return scaleCount 0 and request marker
			// detection; all other cases return 1 and 0.
			if ((pmb.IsFlag(Internal.AttributesFlags.Cluster) || !pmb.IsFlag(Internal.AttributesFlags.Show3D)) &&
				pmb.m_attributesThis.stacked == Stacked.No && !pmb.m_scaleInfo.m_multiStacked)
			{
				scaleCount = 0;
				bDetectMarkers = 1;
			}
			else
			{
				scaleCount = 1;
				bDetectMarkers = 0;
			}
		}

		/// <summary>
		/// Draws one bar from pixels: startX and width span the category direction, startY to endY
		/// the value direction, and z and depth the third axis. The engine receives two opposite
		/// corners.
		/// </summary>
		internal static void DrawBar(Internal.PaintMarkBase pmb, int startX, int startY, int width, 
			int endY, int z, int depth, Internal.Face faces)
		{
			bool isCube;
			int cubeY;
			int correctionHcor;
			Internal.Point3D p = new Internal.Point3D();
			Internal.Point3D p2 = new Internal.Point3D();
			Brush pnt;
			Internal.Flag3D flags;
			int totalY = 0;
			int size = 0;
			double total;

			z = System.Math.Max(z, 0);
			width = System.Math.Max(width, 1);

			// A zero-height flat bar without borders is stretched by one pixel so it still shows.
			if (startY == endY && !pmb.IsFlag(Internal.AttributesFlags.Show3D) && !pmb.m_bBorders)
				endY++;

			isCube = (pmb.m_attributesThis.gallery == Gallery.Cube);

			if (endY < startY)
				correctionHcor = -width;
			else
				correctionHcor = width;

			// Cubes replace the value end with the last value plus the bar width in the bar's
			// direction, then clamp it between m_minYPix and m_maxYPix. A cube left with zero
			// height is not drawn.
			cubeY = pmb.m_xyLastValue + correctionHcor;

			if (isCube)
			{
				endY = System.Math.Min(cubeY, pmb.m_minYPix);
				endY = System.Math.Max(endY, pmb.m_maxYPix);

				if (endY == startY)
					return;
			}

			// Horizontal charts exchange roles: width becomes the value extent and startY the far
			// slot edge at startX + m_xSign * (width - 1). Then startX and endY are swapped, and
			// both y ends shift by one pixel.
			if (pmb.m_scaleInfo.m_bHorizontal)
			{
				int lastX = width - 1;

				width = startY - endY;
				startY = startX + pmb.m_scaleInfo.m_xSign * lastX;
				ChartUtils.Swap(ref startX, ref endY);
				startY--;
				endY--;
			}

			p.x = startX;
			p.y = startY;
			p.z = z;
			
			p2.x = startX + width;
			p2.y = endY;
			p2.z = depth + z;

			if (pmb.m_clippedFlags != 0)
				pnt = pmb.m_brushClipped;
			else
				pnt = null;

			flags = Internal.Flag3D.None;

			if (pmb.m_scaleInfo.m_bHorizontal)
				flags |= Internal.Flag3D.Horizontal;

			if (pmb.IsFlag(Internal.AttributesFlags.InternalBorder))
				flags |= Internal.Flag3D.InternalBorder;

			switch (pmb.m_attributesThis.barShape)
			{
				case BarShape.Rectangle:
				{
					pmb.m_engine3D.Cuboid(pmb.m_gx, p, p2, pmb.m_brushFill, pmb.m_penBorder, pnt, faces, flags);
					break;
				}
				case BarShape.Cylinder:
				{
					pmb.m_engine3D.Cylinder(pmb.m_gx, p, p2, pmb.m_brushFill, pmb.m_penBorder, pnt, faces, flags);
					break;
				}
				case BarShape.Cone:
				case BarShape.Pyramid:
				{
					// Stacked cones and pyramids also get the pixel height of the whole stack and
					// of this segment. The total is 1 or 100 for 100% stacks, depending on
					// percentage labels, otherwise the negative or positive total by the value's
					// sign; unstacked shapes pass 0.
					if (pmb.m_attributesThis.stacked != Stacked.No)
					{
						if (pmb.m_attributesThis.stacked == Stacked.Stacked100)
							total = pmb.m_axisY.LabelsFormat.IsPercentage ? 1 : 100;
						else
							total = (pmb.m_dValue < 0) ? pmb.m_dTotalValueN : pmb.m_dTotalValueP;

						totalY = pmb.m_axisY.DistanceToPixel(total);
						size = pmb.m_axisY.DistanceToPixel(pmb.m_dValue - pmb.m_dMarkerValue);
					}

					if (pmb.m_attributesThis.barShape == BarShape.Cone)
						pmb.m_engine3D.Cone(pmb.m_gx, p, p2, pmb.m_brushFill, pmb.m_penBorder, pnt, faces, flags, totalY, size);
					else
						pmb.m_engine3D.Pyramid(pmb.m_gx, p, p2, pmb.m_brushFill, pmb.m_penBorder, pnt, faces, flags, totalY, size, 4);
					break;
				}
			}
		}

		public override string ToString()
		{
			return designString != null ? designString : "Bar";
		}

		#region designer properties (overlap - public)
		/// <summary>
        /// Determines whether bars are drawn overlapping in a Bar gallery as opposed to "side by side" which
		/// is the default behaviour.
		/// </summary>
		[DefaultValue(false)]
		[NotifyParentProperty(true)]
		[Internal.EldevexDescription("Bar.Overlap")]
		public bool Overlap 
		{
			get { return overlap; }
			// GetProperties reads overlap, so the global flags for the current gallery are
			// recomputed and the chart repaints with data re-acquisition; without an ambient only
			// the field changes.
			set 
			{
                overlap = value;

				if (ambient != null)
				{
					Internal.AttributesBase ab = ambient.GlobalAttributes;
					ab.typeProp = ab.galleryType.GetProperties((int)ab.gallery);
					ambient.Repaint( Internal.RepaintFlags.AcquiresData | Internal.RepaintFlags.FullRepaint | Internal.RepaintFlags.TemplateChanged );
				}
			}
		}
		#endregion
	}
}
