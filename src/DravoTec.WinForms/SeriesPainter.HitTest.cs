/*
 * Finds the chart element under a mouse position. HitTestSeries first looks for a layout object.
 * If none is found and series detection is requested, it picks one series, or in gallery mode one
 * grid cell, and lays out its pane. It then asks the gallery type to hit test, or re-runs its
 * paint pass with the 3D engine suspended. HitTestMarker checks axes and panes, then a
 * gallery-level hit test, then walks every point through the paint loop and compares the projected
 * marker with a tolerance box. Both methods read painter state such as m_currentSeries,
 * m_currentPoint and m_p3DMarker, which is left by the last loop or paint step, so the returned
 * element reflects that state.
 */
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using DravoTec.WinForms;
using DravoTec.WinForms.Adornments;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms {
	internal sealed partial class SeriesPainter : PaintMarkBase {
		IUIObject HitTestSeries(bool detectSeries,int x,int y)
		{
			// Passing detectSeries as skipTitles means titles are only checked when series
			// detection is off; axes and panes are never checked here.
			IUIObject l_co=GetLayoutObject(detectSeries,x,y,false);
			if(null!=l_co)
				return l_co;
			if(!detectSeries)
				return null;

			int l_series=m_scaleInfo.m_seriesCount;
			if(m_scaleInfo.m_visibleSeriesCount>1 &&
				((m_scaleInfo.m_dwTypeProp & GalleryProp.OneSeries)!=0 || IsMulti(MultiFlag.Gallery)))
			{
				// Example: 6 visible series at depth 1 give 6 cells; with 3 grid columns, l_cols
				// is (6+2)/3=2 rows, and a click in column 1 of row 1 picks cell 1*3+1=4.
				int l_side=m_scaleInfo.m_visibleSeriesCount-m_scaleInfo.m_nDepth + 1;
				int l_xgall=CalculateGridColumns();
				int l_cols=(l_side+l_xgall-1)/l_xgall;
				int l_itemW=(m_scaleInfo.m_rcChart.right-m_scaleInfo.m_rcChart.left)/l_xgall;
				int l_itemH=(m_scaleInfo.m_rcChart.bottom-m_scaleInfo.m_rcChart.top)/l_cols;
				int l_xpick=(x-m_scaleInfo.m_rcChart.left)/l_itemW;
				int l_ypick=(y-m_scaleInfo.m_rcChart.top)/l_itemH;
				int l_serPick=l_ypick*l_xgall+l_xpick;
				if(!IsMulti(MultiFlag.Gallery) && m_scaleInfo.m_visibleSeriesCount==l_series)
				{
					// With every series visible, the cell index maps to a series directly once
					// multiplied by GetReqSeries().
					m_currentSeries=l_serPick*activeAttributes.GetReqSeries();
				}
				else
				{
					// Skip hidden series until the picked visible one is reached
					int l_visible=0;
					int l_xserie=0;
					// Example: series 0 visible, 1 hidden, 2 visible, l_serPick 1: series 0 raises
					// l_visible to 1, series 1 is skipped, and series 2 breaks, giving 2; a pick
					// past the last visible series ends at l_series and returns null below.
					while(l_xserie<l_series)
					{
						SeriesAttributes l_attributes=chart.GetSeriesAttributes(l_xserie);
						if(l_attributes.Visible)
						{
							if(l_visible>=l_serPick)
								break;
							l_visible++;
						}
						l_xserie+=l_attributes.RequiredSeries;
					}
					m_currentSeries=l_xserie;
				}
				m_lastSeries=m_firstSeries=m_currentSeries;
				if(m_currentSeries<0 || m_currentSeries>=l_series)
					return null;
				LayoutPane(l_xgall,l_serPick,activeAttributes.volume);
			}
			else
			{
				// Outside gallery mode the whole series range shares a single pane.
				m_firstSeries=m_currentSeries=m_scaleInfo.m_firstSeries;
				m_lastSeries=m_scaleInfo.m_lastSeries;
				LayoutPane(1,-1,100);
			}

			PrepareSeriesAttributes(m_currentSeries);
			InitPointLabels(true);

			// GalleryProp
			int l_galleryIndex=activeAttributes.galleryIndex;

			// GalleryType
			IGalleryType l_galleryType=activeAttributes.galleryType;

			bool l_bGallery=false;
			IGalleryTypeHitTest l_3D=l_galleryType as IGalleryTypeHitTest;
			IUIObject l_co3D=null;

			if(l_3D!=null)
			{
				if(l_3D.HitTest(l_galleryIndex,this,x,y,out l_co3D))
					l_bGallery=true;
			}
			else
			{
				int l_o1;
				int l_o2;
				m_bAxis=false;
				Suspend3DEngine();
				l_galleryType.Paint(l_galleryIndex,this,out l_o1,out l_o2);
				Restore3DEngine();
				// The paint pass reports a hit when both outputs are zero.
				if(0==l_o1 && 0==l_o2)
					l_bGallery=true;
			}

			if(!l_bGallery)
				return l_co3D;
			// On a paint-path hit, the element is built from the series and point the paint pass
			// left current; a clear InBetween flag marks a direct point hit.
			if(null==l_co3D)
				l_co3D=new PointHitElement(chart,m_currentSeries,m_currentPoint,(m_flags & PaintMarkFlags.InBetween)==0,isSelectedHit);
			return l_co3D;
		}
		IUIObject GetLayoutObject(bool skipTitles,int x,int y,bool includeAxes)
		{ // TITLES+AXES
			// Checks run in order axes, panes, then titles, and the first non-null result wins.
			Rectangle[] l_ext=m_scaleInfo.GetMarginsArray();
			IUIObject l_co=null;
			if(includeAxes && !IsStyle(ChartStyles.OnlyChart))
			{
				l_co=chart.AxesX.HitTestAxes(this,l_ext,x,y,false);
				if(null!=l_co)
					return l_co;
				l_co=chart.Panes.FindUIObject(this,l_ext,x,y,false);
				if(null!=l_co)
					return l_co;
			}
			if(!skipTitles && chart.ShouldSerializeTitles())
			{
				l_co=chart.Titles.HitTest(this,l_ext);
				if(null!=l_co)
					return l_co;
			}
			return null;
		}
		IUIObject GetAxisOrPaneObject(int x,int y,bool enabled)
		{
			Rectangle[] l_ext=m_scaleInfo.GetMarginsArray();
			IUIObject l_bco=null;
			// Same axis and pane check as GetLayoutObject, but passes true as the last argument.
			if(!enabled || IsStyle(ChartStyles.OnlyChart))
				return null;
			if(null!=(l_bco=chart.AxesX.HitTestAxes(this,l_ext,x,y,true)))
				return l_bco;
			if(null!=(l_bco=chart.Panes.FindUIObject(this,l_ext,x,y,true)))
				return l_bco;
			return null;
		}
		IUIObject HitTestMarker(bool detectPoints,int x,int y)
		{
			int l_series=-1;
			int l_point=-1;
			IUIObject l_Object=GetAxisOrPaneObject(x,y,true);
			if(null!=l_Object)
				return l_Object;

			GlobalAttributes l_allSeries=chart.AllSeries;
			IGalleryTypeHitTest l_hitTest=l_allSeries.GalleryType as IGalleryTypeHitTest;
			if(null!=l_hitTest)
			{
				// A false result turns off point detection, but layout objects are still tried; a
				// true result with no object falls through to the point loop.
				if(l_hitTest.HitTest(l_allSeries.GalleryIndex,this,x,y,out l_Object))
				{
					if(null!=l_Object)
						return l_Object;
				}
				else
					detectPoints=false;
			}

			// When stacked, the loop keeps scanning after a detection, so later series replace
			// earlier ones.
			isStacked=(attributes.stacked!=Stacked.No) || m_scaleInfo.m_multiStacked;
			bool l_savedHit=false;
			bool l_hit=false;

			// Points
			if(detectPoints)
			{
				bool l_markerHit=false;
				if((m_dwTypeProp & GalleryProp.NoDetect)!=0)
					m_nValues=0;
				while(m_nValues!=0)
				{
					BeginLoop();

					// Compute marker tolerance
					int l_tolerance;
					// Tolerance is the marker size for centered markers, 2 pixels for connected
					// types and 0 otherwise; e.g. size 4 at (100,50) accepts x 96..104 and y
					// 46..54.
					if((m_dwTypeProp & (GalleryProp.Marker|GalleryProp.Centered))
						==(GalleryProp.Marker|GalleryProp.Centered)
						&& m_attributesThis.markerShape!=MarkerShape.None)
						l_tolerance=m_attributesThis.markerSize;
					else if(m_bConnected)
						l_tolerance=2;
					else
						l_tolerance=0;

					m_bHitMarker=l_hit=false;
					if(0==l_tolerance || m_scaleInfo.m_data.IsHidden(m_currentSeries,m_currentPoint))
					{
						// Zero tolerance or a hidden point counts as a provisional hit only for
						// unconnected types.
						l_hit=!m_bConnected;
					}
					else
					{
						GetPointPos();
						Point l_marker=m_engine3D.Project(ref m_p3DMarker);
						if(x>l_marker.X+l_tolerance || x<l_marker.X-l_tolerance ||
							y>l_marker.Y+l_tolerance || y<l_marker.Y-l_tolerance)
						{
							if(!m_bConnected)
								m_bPaint=false;
						}
						else
							m_bHitMarker=l_hit=true;
					}

					if(m_bPaint && !m_scaleInfo.m_bUseXData)
					{
						Rectangle l_bounds;
						m_bPaint=HitTestMarker(x,y,false,out l_bounds,false);
					}

					int l_first;
					int l_last;
					PaintPointMarker(out l_first,out l_last);
					if(m_bHitMarker || DetectCheck())
					{
						if(!isStacked)
						{
							l_series=m_currentSeriesAttributes;
							l_point=m_currentPoint;
							break;
						}
						// Within one series, a marker hit is not replaced by a later non-marker
						// detection.
						if(l_series!=m_currentSeries || m_bHitMarker || !l_markerHit)
						{
							l_point=m_currentPoint;
							l_savedHit=l_hit;
						}
						l_series=m_currentSeriesAttributes;
						ResetDetect();
						if(m_bHitMarker)
							l_markerHit=true;
					}
					EndLoop(l_first,l_last);
				}
			}

			// Without a detected point, the search falls back to layout objects including axes,
			// skipping titles when points were searched.
			if(l_series<0 || l_point<0)
				return GetLayoutObject(detectPoints,x,y,true);

			if(isStacked)
				l_hit=l_savedHit;
			m_attributesThis.galleryType.Reset();

			// Line/Area
			if(m_bConnected)
			{
				// For lines and areas the first point always counts as hit; otherwise a positive
				// m_pointSign attributes the hit to the previous point.
				l_hit=l_hit || m_currentPoint==m_firstPoint;
				if(!l_hit && m_pointSign>0)
					l_point=m_currentPoint-1;
			}

			PointHitElement l_element=new PointHitElement(chart,l_series,l_point,l_hit,isSelectedHit);
			Rectangle l_rect=Rectangle.Empty;
			if(l_hit)
			{
				Point l_center=m_engine3D.Project(ref m_p3DMarker);
				int l_halfWidth;
				int l_halfHeight;
				if((m_dwTypeProp & (GalleryProp.Marker|GalleryProp.Centered))
					==(GalleryProp.Marker|GalleryProp.Centered))
				{
					l_halfWidth=l_halfHeight=m_attributesThis.markerSize;
				}
				else
				{
					// Example: m_xyWidth 40 with 2 side-by-side series gives a half width of 10,
					// so the box is 20 by 6 pixels.
					l_halfWidth=m_xyWidth/(m_scaleInfo.m_nSideBySide*2);
					l_halfHeight=3;
					if(m_scaleInfo.m_bHorizontal)
						ChartUtils.Swap(ref l_halfWidth,ref l_halfHeight);
				}
				l_rect=new Rectangle(l_center.X-l_halfWidth,l_center.Y-l_halfHeight,l_halfWidth*2,l_halfHeight*2);
			}
			// An empty rectangle is passed when the marker itself was not hit.
			l_element.SetTrackInfo(l_rect,m_dwTypeProp,m_attributesThis.markerSize);
			return l_element;
		}
	}
}
