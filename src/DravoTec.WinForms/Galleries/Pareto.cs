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

		int IGalleryType.GetNumSeries(int A_0)
		{
			return 1;
		}

		GalleryProp IGalleryType.GetProperties(int A_0)
		{
			return	GalleryProp.NeedPen|GalleryProp.MustCluster|GalleryProp.Marker|
				GalleryProp.Axis|GalleryProp.No3DView|GalleryProp.Percentage|
				GalleryProp.AcumScale|GalleryProp.NoCrossTab|GalleryProp.AcumSeries;

		}

		object IGalleryType.GetAttr(int A_0,GalleryAttribute A_1,object A_2,PaintMarkBase A_3)
		{
			return null;
		}

		void IGalleryType.Paint(int A_0,PaintMarkBase A_1,out int A_2,out int A_3)
		{
			// Bars are centered in their slot: a 100 pixel slot with 60 pixel bars starts at index
			// + 20.
			int px=A_1.m_xyIndex+(A_1.m_xyDist-A_1.m_xyWidth)/2;
			int py=A_1.m_xyValue;
			if(A_1.m_currentPoint == A_1.m_firstPoint)
				y = 0;
			if(A_1.m_bPaint)
			{
				Bar.DrawBar(A_1,px,py,A_1.m_xyWidth,A_1.m_minYPix,A_1.m_p3DMarker.z,A_1.m_zWidth,Face.All);
				// In 2D the line point sits at the bar's right edge.
				if(!A_1.IsFlag(AttributesFlags.Show3D))
					px += A_1.m_xyWidth;
				if(!A_1.m_bDetecting && A_1.m_currentPoint != A_1.m_firstPoint && A_1.m_dTotalSeries > 0)
				{
					// Cumulative share mapped to pixels: with total 200, y 50 and a 300 pixel axis
					// range, the point is 75 pixels above the minimum.
					int py1=A_1.m_minYPix-(int)(y*(A_1.m_minYPix-A_1.m_maxYPix)/A_1.m_dTotalSeries);
					int py2=A_1.m_minYPix-(int)((y+A_1.m_dMarkerValue)*(A_1.m_minYPix-A_1.m_maxYPix)/A_1.m_dTotalSeries);
					Line.DrawSegmentFace(A_1,px,py2,x,py1);
					Line.PaintPointMarker(A_1, x, py1, px, py2,!A_1.IsFlag(AttributesFlags.Show3D));
				}
			}
			y += A_1.m_dMarkerValue;
			x = px;
			// Moves to the next slot by half a slot width in the axis direction, then refreshes
			// the point position.
			A_1.m_xyIndex += A_1.m_scaleInfo.m_xSign*A_1.m_xyDist/2;
			A_1.GetPointPos();
			A_2 = 0;
			A_3 = 1;

		}

		public override string ToString()
		{
			return "Pareto";
		}
		#endregion
	}
}
