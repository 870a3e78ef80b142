/*
 * Computes the screen rectangle that one data point's marker slot covers and either returns it or
 * tests a point against it. In flat mode the slot spans the whole plot area across the value axis.
 * In 3D mode the eight corners of the slot's slab are projected and their bounding box is taken. A
 * second helper prepares a one-pixel drawing surface for hit detection. A pane enumerator yields
 * each pane's bounds, skipping panes whose proportion is zero.
 */
using System.Drawing;
using System;
using System.Collections;
using System.Collections.Generic;
using DravoTec.WinForms.Internal;
using DravoTec.WinForms.Adornments;

namespace DravoTec.WinForms 
{
	internal sealed partial class SeriesPainter : PaintMarkBase
	{
		public bool HitTestMarker(int x,int y,bool getBounds,out Rectangle bounds,bool useControlArea)
		{
			RECT rc=new RECT();
			RECT rcArea;
			Point pt=new Point();
			int pos;
			int width;
			
			int dist=m_scaleInfo.m_xyDist;
			if(!isLinearX)
			{
				dist=m_axisX.GetDistance(dist,m_currentPoint);
			}
			// The last visible point of a connected gallery has no segment after it, so its slot
			// is only one pixel wide.
			if((m_currentPoint==(m_scaleInfo.m_nScrollPos+m_scaleInfo.m_nNumMark-1))&&((m_dwTypeProp&GalleryProp.Connected)!=GalleryProp.None))
			{
				width=1;
			}
			else
			{
				width=dist+1;
			}
			if((m_dwTypeProp&GalleryProp.Connected)!=GalleryProp.None)
			{
				// For connected galleries, the slot is flipped to the other side of the point for
				// negative points when painting, or for positive points when detecting.
				if((m_pointSign<0&&!m_bDetecting)||(m_pointSign>0&&m_bDetecting))
				{
					width=-width;
				}
			}
			if(useControlArea)
			{
				rcArea=m_scaleInfo.m_rcControl;
			}
			else
			{
				rcArea=m_scaleInfo.m_rcChart;
			}
			// In bounds mode the marker position is recomputed and the depth is reset. Otherwise
			// the position and depth cached by the previous paint are reused.
			if(getBounds)
			{
				m_xyIndex=GetMarkerPos(m_currentSeries,m_currentPoint,out m_dXValue);
				m_p3DMarker.z=0;
				m_zWidth=m_scaleInfo.m_zMax;
			}
			pos=m_xyIndex;
			// Centered, unconnected galleries step back half a slot. For example, with dist 20 and
			// m_xSign 1, pos moves back by 10.
			if(((m_dwTypeProp&GalleryProp.Centered)!=GalleryProp.None)&&((m_dwTypeProp&GalleryProp.Connected)==GalleryProp.None))
			{
				pos-=m_scaleInfo.m_xSign*dist/2;
			}

			if(!IsFlag(AttributesFlags.Show3D))
			{
				if(m_scaleInfo.m_bHorizontal)
				{
					rc.left=rcArea.left;
					rc.right=rcArea.right;
					rc.bottom=pos;
					rc.top=rc.bottom-width;
				}
				else
				{
					rc.left=pos;
					rc.right=pos+width;
					rc.top=rcArea.top;
					rc.bottom=rcArea.bottom;
				}
			}
			else
			{
				Point3D[] points=new Point3D[8];
				// These seed values make the first projected corner within 0..20000 replace both
				// the minimum and the maximum.
				rc.left=20000;
				rc.top=20000;
				rc.right=0;
				rc.bottom=0;

				if(m_scaleInfo.m_bHorizontal)
				{
					points[0].x=rcArea.left;
					points[0].y=pos;
					points[0].z=m_p3DMarker.z;

					points[1].x=points[0].x;
					points[1].y=points[0].y-width;
					points[1].z=points[0].z;

					points[2].x=points[0].x;
					points[2].y=points[0].y;
					points[2].z=points[0].z+m_zWidth;

					points[3].x=points[1].x;
					points[3].y=points[1].y;
					points[3].z=points[2].z;

					points[4].x=rcArea.right;
					points[4].y=points[0].y;
					points[4].z=points[0].z;

					points[5].x=rcArea.right;
					points[5].y=points[1].y;
					points[5].z=points[1].z;

					points[6].x=rcArea.right;
					points[6].y=points[2].y;
					points[6].z=points[2].z;
					
					points[7].x=rcArea.right;
					points[7].y=points[3].y;
					points[7].z=points[3].z;
				}
				else
				{
					points[0].x=pos;
					points[0].y=rcArea.top;
					points[0].z=m_p3DMarker.z;

					points[1].x=points[0].x+width;
					points[1].y=points[0].y;
					points[1].z=points[0].z;

					points[2].x=points[0].x;
					points[2].y=points[0].y;
					points[2].z=points[0].z+m_zWidth;

					points[3].x=points[1].x;
					points[3].y=points[1].y;
					points[3].z=points[2].z;

					points[4].x=points[0].x;
					points[4].y=rcArea.bottom;
					points[4].z=points[0].z;

					points[5].x=points[1].x;
					points[5].y=points[4].y;
					points[5].z=points[1].z;

					points[6].x=points[2].x;
					points[6].y=points[4].y;
					points[6].z=points[2].z;
					
					points[7].x=points[3].x;
					points[7].y=points[4].y;
					points[7].z=points[3].z;
				}
				for(int i=0;i<8;i++)
				{
					pt=m_engine3D.Project(ref points[i]);
					if(pt.X<rc.left)
					{
						rc.left=pt.X;
					}
					if(pt.X>rc.right)
					{
						rc.right=pt.X;
					}
					if(pt.Y<rc.top)
					{
						rc.top=pt.Y;
					}
					if(pt.Y>rc.bottom)
					{
						rc.bottom=pt.Y;
					}
				}
			}
			// Bounds mode always returns false and reports the rectangle through bounds; only test
			// mode returns a hit result.
			if(getBounds)
			{
				bounds=(Rectangle)rc;
				return false;
			}
			bounds=Rectangle.Empty;
			return rc.Contains(x,y);
		}
		private IGraphicsEx CreateDetectGraphics(int x,int y)
		{
			// The single pixel starts white, and the translation below maps the screen point (x,y)
			// onto pixel (0,0).
			m_bitmapDetect=new Bitmap(1,1);

			m_bitmapDetect.SetPixel(0,0,Color.White);
				
			Graphics g=Graphics.FromImage(m_bitmapDetect);
			g.TranslateTransform(-x,-y);

			graphics=m_gxUtil=new GraphicsEx(g);
			graphics.Smooth=SmoothFlags.None;

			// The offset is stored so later detection code knows which screen point the pixel
			// stands for.
			m_xDetect=x;
			m_yDetect=y;
			return graphics;
		}
		private partial class PaneRectangleEnumerator:IEnumerator,IEnumerable
		{
			public PaneRectangleEnumerator(PaneCollection panes,ScaleInfoBase scaleInfo)
			{
				this.panes=panes;
				// A null pane collection is treated as having no panes.
				count=panes==null?0:panes.Count;
				currentBounds=(Rectangle)scaleInfo.m_rcChart;
				this.scaleInfo=scaleInfo;
				Reset();
			}
			public IEnumerator GetEnumerator()
			{
				return this;
			}
			object IEnumerator.Current
			{
				get
				{
					return currentBounds;
				}
			}
			public bool MoveNext()
			{
				// Panes with Proportion 0 are skipped. With no panes, Reset leaves index at -2, so
				// the first call moves it to -1, which is below 0. That call then yields the chart
				// rectangle once, and the next call returns false.
				while(++index<count)
				{
					if(count<=0)
						return true;
					currentPane=panes[index];
					currentBounds=currentPane.GetPaneBounds(scaleInfo);
					if(currentPane.Proportion!=0.0)
						return true;
				}
				return false;
			}
			public void Reset()
			{
				// The value -2 lets an empty collection produce exactly one pass through MoveNext.
				index=count==0?-2:-1;
			}
			public Pane CurrentPane
			{
				get
				{
					return currentPane;
				}
			}
			public int Index
			{
				get
				{
					return index;
				}
			}
		}
	}
}
