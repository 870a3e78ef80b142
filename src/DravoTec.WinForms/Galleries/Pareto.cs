/*
 * Paints a Pareto series. Each Paint call draws the point's bar, then a cumulative line segment
 * from the previous bar's edge to this one. y sums marker values across calls and resets at the
 * first point, and x keeps the previous segment end.
 */
namespace DravoTec.WinForms.Galleries
{
	using DravoTec.WinForms.Internal;

	public sealed class Pareto : IGalleryType
	{
		int x;
		double y;

		#region IGalleryType Members

		void IGalleryType.Reset()
		{
		}

		int IGalleryType.GetNumSeries(int gallerySubType)
		{
			return 1;
		}

		GalleryProp IGalleryType.GetProperties(int gallerySubType)
		{
			return	GalleryProp.NeedPen|GalleryProp.MustCluster|GalleryProp.Marker|
				GalleryProp.Axis|GalleryProp.No3DView|GalleryProp.Percentage|
				GalleryProp.AcumScale|GalleryProp.NoCrossTab|GalleryProp.AcumSeries;

		}

		object IGalleryType.GetAttr(int gallerySubType,GalleryAttribute attribute,object defaultValue,PaintMarkBase pmb)
		{
			return null;
		}

		void IGalleryType.Paint(int gallerySubType,PaintMarkBase pmb,out int firstSeries,out int seriesDepth)
		{
			int px=pmb.m_xyIndex+(pmb.m_xyDist-pmb.m_xyWidth)/2;
			int py=pmb.m_xyValue;
			if(pmb.m_currentPoint == pmb.m_firstPoint)
				y = 0;
			if(pmb.m_bPaint)
			{
				Bar.DrawBar(pmb,px,py,pmb.m_xyWidth,pmb.m_minYPix,pmb.m_p3DMarker.z,pmb.m_zWidth,Face.All);
				if(!pmb.IsFlag(AttributesFlags.Show3D))
					px += pmb.m_xyWidth;
				if(!pmb.m_bDetecting && pmb.m_currentPoint != pmb.m_firstPoint && pmb.m_dTotalSeries > 0)
				{
					// Cumulative totals scale linearly from m_minYPix to m_maxYPix. Example: min
					// 400, max 100, total 200, y 50 and value 50 give py1 325 and py2 250.
					int py1=pmb.m_minYPix-(int)(y*(pmb.m_minYPix-pmb.m_maxYPix)/pmb.m_dTotalSeries);
					int py2=pmb.m_minYPix-(int)((y+pmb.m_dMarkerValue)*(pmb.m_minYPix-pmb.m_maxYPix)/pmb.m_dTotalSeries);
					Line.DrawSegmentFace(pmb,px,py2,x,py1);
					Line.PaintPointMarker(pmb, x, py1, px, py2,!pmb.IsFlag(AttributesFlags.Show3D));
				}
			}
			y += pmb.m_dMarkerValue;
			x = px;
			// Moves m_xyIndex by half a slot in the axis direction before GetPointPos.
			pmb.m_xyIndex += pmb.m_scaleInfo.m_xSign*pmb.m_xyDist/2;
			pmb.GetPointPos();
			firstSeries = 0;
			seriesDepth = 1;

		}

		public override string ToString()
		{
			return "Pareto";
		}
		#endregion
	}
}
