namespace DravoTec.WinForms.Galleries
{
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using DravoTec.WinForms.Internal;

	/// <summary>
	/// Draws one series as a polyline or step line, one call per point, joining each point to the
	/// previous visible point.
	/// </summary>
	public sealed class Line:IGalleryType
	{
		/// <summary>
		/// Position of the last visible point; it is the start of the next segment.
		/// </summary>
		int x, y;
		string m_DesignString = null;
		bool m_hasFirstPoint = false;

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
			switch(A_0)
			{
				case 8:
					return GalleryProp.NeedPen|GalleryProp.Connected|GalleryProp.Horz|GalleryProp.Marker|GalleryProp.XY|GalleryProp.Centered|GalleryProp.Axis|GalleryProp.ClipStraight;

				case 1:
					return GalleryProp.NeedPen|GalleryProp.Connected|GalleryProp.Horz|GalleryProp.Marker|GalleryProp.XY|GalleryProp.Centered|GalleryProp.Axis;

				default:
					return GalleryProp.NeedPen|GalleryProp.Connected|GalleryProp.Horz|GalleryProp.Marker|GalleryProp.XY|GalleryProp.Centered|GalleryProp.Axis;
			}
		}

		object IGalleryType.GetAttr(int A_0,GalleryAttribute A_1,object A_2,PaintMarkBase A_3)
		{
			switch(A_1)
			{
				case GalleryAttribute.Highlight:
					return Chart.ResolvePointAttributes(Gallery.Lines,A_2);

				case GalleryAttribute.NumSeriesPaint:
					return null;

				case GalleryAttribute.DesignString:
					m_DesignString = A_2 as string;
					return null;
			}
			return null;
		}

		void IGalleryType.Paint(int A_0,PaintMarkBase A_1,out int A_2,out int A_3)
		{
			int px = A_1.m_p3DMarker.x;
			int py = A_1.m_p3DMarker.y;
			// A new pass over the series starts with no previous point, so no segment is drawn to
			// the first point.
			if(A_1.m_currentPoint == A_1.m_firstPoint)
				m_hasFirstPoint = false;
			if(A_1.m_bPaint)
			{
				// Clipped points still get a segment unless the gallery is plain Lines.
				if(A_1.m_clippedFlags == 0 || A_1.m_attributesThis.gallery != Gallery.Lines)
					DrawSegment(A_1,px,py,x,y);
			}
			PaintPointMarker(A_1,x,y,px,py,!A_1.IsFlag(AttributesFlags.Show3D));
			// Hidden points do not become the anchor, so the next visible point connects across
			// the gap.
			if(!A_1.m_hidden)
			{
				x = px;
				y = py;
				m_hasFirstPoint = true;
			}
			A_2 = 0;
			A_3 = 1;
		}
		private void DrawSegment(PaintMarkBase A_0,int x1,int y1,int x0,int y0)
		{
			if(!m_hasFirstPoint)
				return;
			if(A_0.m_attributesThis.gallery != Gallery.Step)
			{
				DrawSegmentFace(A_0,x1,y1,x0,y0);
				return;
			}
			// A step goes horizontal then vertical, or the reverse, by travel direction; each leg
			// is skipped when it has zero length or its end is clipped.
			if(x1 < x0)
			{
				if(y0 != y1 && (A_0.m_clippedFlagsLast & Outside.Right) == 0)
					DrawSegmentFace(A_0,x0,y1,x0,y0);
				if(x0 != x1 && (A_0.m_clippedFlags & Outside.Vertical) == 0)
					DrawSegmentFace(A_0,x1,y1,x0,y1);
			}
			else
			{
				if(x0 != x1 && (A_0.m_clippedFlagsLast & Outside.Vertical) == 0)
					DrawSegmentFace(A_0,x1,y0,x0,y0);
				if(y0 != y1 && (A_0.m_clippedFlags & Outside.Right) == 0)
					DrawSegmentFace(A_0,x1,y1,x1,y0);
			}
		}
		internal static void DrawSegmentFace(PaintMarkBase A_0,int x1,int y1,int x2,int y2)
		{
			if(A_0.IsFlag(AttributesFlags.Show3D))
			{
				// In 3D the endpoints are ordered so x1 is the larger x, keeping the face winding
				// the same in both directions.
				if(x2 > x1)
				{
					ChartUtils.Swap(ref x2, ref x1);
					ChartUtils.Swap(ref y2, ref y1);
				}
				Point3D[] aFace = new Point3D[4];
				// The face spans the series depth, from the marker z to z plus m_zWidth.
				aFace[3].z = aFace[0].z = A_0.m_p3DMarker.z;
				aFace[1].z = aFace[2].z = A_0.m_p3DMarker.z+A_0.m_zWidth;
				aFace[2].x = aFace[3].x = x1;
				aFace[2].y = aFace[3].y = y1;
				aFace[0].x = aFace[1].x = x2;
				aFace[0].y = aFace[1].y = y2;
				Pen aPen=null;
				if(A_0.m_bBorders)
					aPen=A_0.m_penMarker;
				A_0.m_engine3D.Plane(A_0.m_gx,aFace,4,A_0.m_brushFill,aPen);
			}
			else
			{
				// A zero-length line is not drawn in 2D.
				if (x1 == x2 && y1 == y2)
					return;
				A_0.m_gx.DrawLine(A_0.m_penBorder,x2,y2,x1,y1);
			}
		}
		internal static void PaintPointMarker(PaintMarkBase A_0,int A_1,int A_2,int A_3,int A_4,bool is3D)
		{
			if(A_0.m_bDetecting)
				return;
			// Markers and labels trail one call behind: this call paints the previous point (A_1,
			// A_2), after its segment is drawn.
			if(A_0.m_currentPoint != A_0.m_firstPoint)
			{
				if((A_0.m_flags&(PaintMarkFlags.HighlightPoint | PaintMarkFlags.HighlightMarker))!= 0)
				{
					if(A_0.SelectPoint(A_0.m_currentSeries,A_0.m_previousPoint,false))
						A_0.CreateGDIObjects(false);
				}
				if(!A_0.m_hiddenLast && A_0.m_clippedFlagsLast == 0)
				{
					if(is3D && A_0.m_nOriginalMarkerShape != MarkerShape.None)
						A_0.DrawMarker(A_1,A_2,A_0.m_p3DMarker.z);
					Point3D aPoint3D=new Point3D();
					aPoint3D.x = A_1;
					aPoint3D.y = A_2;
					aPoint3D.z = A_0.m_p3DMarker.z;
					Point aPoint=A_0.m_engine3D.Project(ref aPoint3D);
					A_0.PaintCurrentPointLabel(aPoint,true);
				}
			}
			if(A_0.m_currentPoint == A_0.m_lastPoint)
			{
				// The last point has no later call, so it is painted here at (A_3, A_4) with the
				// original marker shape.
				A_0.m_attributesThis.markerShape = A_0.m_nOriginalMarkerShape;
				if(A_0.SelectPoint(A_0.m_currentSeries,A_0.m_currentPoint,false))
					A_0.CreateGDIObjects(true);
				if(!A_0.m_hidden && A_0.m_clippedFlags == 0)
				{
					if(is3D && A_0.m_attributesThis.markerShape != MarkerShape.None)
						A_0.DrawMarker(A_3,A_4,A_0.m_p3DMarker.z);
					Point aPoint = A_0.m_engine3D.Project(ref A_0.m_p3DMarker);
					A_0.PaintCurrentPointLabel(aPoint,false);
				}
			}
		}
		public override string ToString()
		{
			if(m_DesignString != null)
				return m_DesignString;
			return "Line";
		}

		#endregion
	}

}
