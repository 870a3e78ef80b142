/*
 * Wraps a System.Drawing.Graphics behind IGraphicsEx and forwards most drawing, transform and
 * state calls straight to it. The Smooth property sets anti-aliasing and the text hint once. It
 * also leaves the m_bSmooth flag, which the fill methods read to switch anti-aliasing off around
 * each fill and back on afterwards, so lines stay smooth while fills keep hard edges. Rotated text
 * is drawn by saving the transform, moving the origin to a pivot, rotating, drawing and restoring.
 * Dispose releases the Graphics only when the wrapper owns it, plus any image handed to FromImage.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;

namespace DravoTec.WinForms.Internal
{
	public sealed class GraphicsEx : IGraphicsEx
	{
		/// <summary>
		/// Takes ownership by default, so Dispose will dispose graphics unless the two-argument
		/// constructor passes false.
		/// </summary>
		public GraphicsEx(Graphics graphics) 
		{
			this.g = graphics;
			m_bAdvMode = false;
			m_bOwner = true;
		}

		/// <summary>
		/// Chains to the first constructor, then overrides its ownership default; pass false when
		/// the Graphics must outlive this wrapper.
		/// </summary>
		public GraphicsEx(Graphics graphics,bool owner) : this(graphics)
		{
			this.m_bOwner = owner;
		}
		
		/// <summary>
		/// The wrapper owns both the new Graphics and img, so disposing it disposes the image too
		/// and the caller must not use img afterwards.
		/// </summary>
		public static GraphicsEx FromImage(Image img)
		{
			GraphicsEx gx = new GraphicsEx(Graphics.FromImage(img));
			gx.m_imageSaved = img;
			return gx;
		}

		#region IGraphicsEx Members

		public GraphicsExCaps Caps { get { return GraphicsExCaps.Curve; } }

		public Graphics Graphics { get { return g; } set { g = value; } }

		#endregion

		#region IDisposable Members

		/// <summary>
		/// When owned, the Graphics is disposed and nulled so a second call skips it; when not
		/// owned it is left for its owner. The image saved by FromImage is disposed regardless of
		/// ownership.
		/// </summary>
		public void Dispose()
		{
			if(g != null)
			{
				if(m_bOwner)
				{
					g.Dispose();
					g = null;
				}
			}
			if(m_imageSaved != null)
				m_imageSaved.Dispose();
		}

		#endregion

		/// <summary>
		/// Forwards to the int overload so the smoothing toggle applies to this overload as well.
		/// </summary>
		public void FillRectangle(Brush brush,Rectangle r)
		{
			FillRectangle(brush,r.X,r.Y,r.Width,r.Height);
		}

		public void FillRectangle(Brush brush,RectangleF r)
		{
			FillRectangle(brush,r.X,r.Y,r.Width,r.Height);
		}

		public SizeF MeasureString(string s,Font font)
		{
			return g.MeasureString(s,font);
		}

		public void DrawLine(Pen pen,int x,int y,int x2,int y2)
		{
			g.DrawLine(pen,x,y,x2,y2);
		}

		public void DrawLine(Pen pen,float x,float y,float x2,float y2)
		{
			g.DrawLine(pen,x,y,x2,y2);
		}

		public void DrawRectangle(Pen pen,int x,int y,int w,int h)
		{
			g.DrawRectangle(pen,x,y,w,h);
		}

		public void DrawRectangle(Pen pen,float x,float y,float w,float h)
		{
			g.DrawRectangle(pen,x,y,w,h);
		}

		public void DrawRectangle(Pen pen,Rectangle r)
		{
			g.DrawRectangle(pen,r);
		}

		/// <summary>
		/// Truncates each float to int before drawing, so (1.7, 2.9, 10.6, 5.5) draws at (1, 2, 10,
		/// 5).
		/// </summary>
		public void DrawRectangle(Pen pen,RectangleF r)
		{
			DrawRectangle(pen,(int)r.X,(int)r.Y,(int)r.Width,(int)r.Height);
		}

		/// <summary>
		/// When m_bSmooth is set, anti-aliasing is off only for this fill and is then restored to
		/// AntiAlias, the mode Smooth left in place. The same toggle wraps the other fill methods
		/// except FillRectangles and FillPath.
		/// </summary>
		public void FillRectangle(Brush brush,int x,int y,int w,int h)
		{
			if(m_bSmooth)
				g.SmoothingMode = SmoothingMode.None;
			g.FillRectangle(brush,x,y,w,h);
			if(m_bSmooth)
				g.SmoothingMode = SmoothingMode.AntiAlias;
		}

		public void FillRectangle(Brush brush,float x,float y,float w,float h)
		{
			if(m_bSmooth)
				g.SmoothingMode = SmoothingMode.None;
			g.FillRectangle(brush,x,y,w,h);
			if(m_bSmooth)
				g.SmoothingMode = SmoothingMode.AntiAlias;
		}

		public void FillRectangles(Brush brush,Rectangle[] rects)
		{
			g.FillRectangles(brush,rects);
		}

		public void DrawEllipse(Pen pen,int x,int y,int w,int h)
		{
			g.DrawEllipse(pen,x,y,w,h);
		}

		public void DrawEllipse(Pen pen,float x,float y,float w,float h)
		{
			g.DrawEllipse(pen,x,y,w,h);
		}

		/// <summary>
		/// The height is measured against this Graphics, so it follows that surface's resolution
		/// and page unit.
		/// </summary>
		public float GetFontHeight(Font font)
		{
			return font.GetHeight(g);
		}

		public void DrawString(string s,Font font,Brush brush,RectangleF r,StringFormat format)
		{
		
			g.DrawString(s,font,brush,r,format);
		}

		public void DrawString(string s,Font font,Brush brush,float x,float y,StringFormat format)
		{
			g.DrawString(s,font,brush,x,y,format);
		}

		public void DrawString(string s,Font font,Brush brush,int x,int y,StringFormat format)
		{
			g.DrawString(s,font,brush,x,y,format);
		}

		/// <summary>
		/// Rotates the text by angle about ptCenter, leaving the transform as it was afterwards.
		/// </summary>
		public void DrawStringAngle(string s,Font font,Brush brush,RectangleF rect,StringFormat format,float angle,PointF ptCenter)
		{
			// Graphics.Transform returns a copy, so it can be reassigned after the rotation and
			// then disposed.
			Matrix matrix = g.Transform;

			g.TranslateTransform(ptCenter.X,ptCenter.Y);
			g.RotateTransform(angle);
			// Moves rect into pivot-relative coordinates: rect (10,20,100,30) with pivot (60,35)
			// becomes (-50,-15,100,30), which the translate puts back in place before it turns
			// about (60,35).
			rect.Offset(-ptCenter.X,-ptCenter.Y);
			g.DrawString(s,font,brush,rect,format);

			g.Transform = matrix;
			matrix.Dispose();
		}

		/// <summary>
		/// The origin is moved to p and rotated, and the text is drawn at (0,0), so format decides
		/// how the text sits around p.
		/// </summary>
		public void DrawStringAngle(string s,Font font,Brush brush,PointF p,StringFormat format,float angle)
		{
			Point org = new Point(0,0);
			Matrix matrix = g.Transform;

			g.TranslateTransform(p.X,p.Y);
			g.RotateTransform(angle);
			g.DrawString(s,font,brush,org,format);

			g.Transform = matrix;
			matrix.Dispose();
		}

		public void FillPolygon(Brush brush,Point[] p)
		{
			if(m_bSmooth)
				g.SmoothingMode = SmoothingMode.None;
			g.FillPolygon(brush,p);
			if(m_bSmooth)
				g.SmoothingMode = SmoothingMode.AntiAlias;
		}

		public void FillPolygon(Brush brush,PointF[] p)
		{
			if(m_bSmooth)
				g.SmoothingMode = SmoothingMode.None;
			g.FillPolygon(brush,p);
			if(m_bSmooth)
				g.SmoothingMode = SmoothingMode.AntiAlias;
		}

		public void FillEllipse(Brush brush,int x,int y,int w,int h)
		{
			if(m_bSmooth)
				g.SmoothingMode = SmoothingMode.None;
			g.FillEllipse(brush,x,y,w,h);
			if(m_bSmooth)
				g.SmoothingMode = SmoothingMode.AntiAlias;
		}

		public void FillEllipse(Brush brush,float x,float y,float w,float h)
		{
			if(m_bSmooth)
				g.SmoothingMode = SmoothingMode.None;
			g.FillEllipse(brush,x,y,w,h);
			if(m_bSmooth)
				g.SmoothingMode = SmoothingMode.AntiAlias;
		}

		public void DrawArc(Pen pen,int x,int y,int w,int h,double dStartAngle,double dSweepAngle)
		{
			g.DrawArc(pen,x,y,w,h,(float)dStartAngle,(float)dSweepAngle);
		}

		public void DrawArc(Pen pen,float x,float y,float w,float h,double dStartAngle,double dSweepAngle)
		{
			g.DrawArc(pen,x,y,w,h,(float)dStartAngle,(float)dSweepAngle);
		}

		public void DrawPie(Pen pen,Rectangle r,double dStartAngle,double dSweepAngle)
		{
			g.DrawPie(pen,r,(float)dStartAngle,(float)dSweepAngle);
		}

		public void FillPie(Brush brush,Rectangle r,double dStartAngle,double dSweepAngle)
		{
			if(m_bSmooth)
				g.SmoothingMode = SmoothingMode.None;
			g.FillPie(brush,r,(float)dStartAngle,(float)dSweepAngle);
			if(m_bSmooth)
				g.SmoothingMode = SmoothingMode.AntiAlias;
		}
		
		public void FillPath(Brush brush,GraphicsPath path)
		{
			g.FillPath(brush,path);
		}

		public void DrawPath(Pen pen,GraphicsPath path)
		{
			g.DrawPath(pen,path);
		}

		public void DrawCurve(Pen pen,Point[] pt,int nStart,int nCount,float fTension)
		{
			g.DrawCurve(pen,pt,nStart,nCount,fTension);
		}

		/// <summary>
		/// Adds to the current transform rather than replacing it, so calling SetOrigin(10,0) twice
		/// shifts drawing by 20.
		/// </summary>
		public void SetOrigin(int x,int y)
		{
			g.TranslateTransform(x,y);
		}

		public void DrawPolygon(Pen pen,PointF[] p)
		{
			g.DrawPolygon(pen,p);
		}

		public void DrawImage(Image image,float x,float y)
		{
			g.DrawImage(image,x,y);
		}

		/// <summary>
		/// Scales the whole image, measured in pixels, into r.
		/// </summary>
		public void DrawImage(Image image,RectangleF r)
		{
			g.DrawImage(image,r,new RectangleF(0,0,image.Width,image.Height),GraphicsUnit.Pixel);
		}

		public void DrawImage(Image image, float x, float y, RectangleF src)
		{
			g.DrawImage(image,x,y,src,GraphicsUnit.Pixel);
		}

		/// <summary>
		/// The target is truncated to an int Rectangle before drawing.
		/// </summary>
		public void DrawImage(Image image, RectangleF rTarget,float x, float y, float w, float h, GraphicsUnit graphicsUnit, ImageAttributes imgAttr)
		{
			g.DrawImage(image, new Rectangle((int)rTarget.X,(int)rTarget.Y,(int)rTarget.Width,(int)rTarget.Height), x, y, w, h, graphicsUnit, imgAttr);
		}

		/// <summary>
		/// Places the pivot at the anchor the format aligns text to, then rotates about it.
		/// Example: Center/Center on (10,20,100,30) gives x = 10 + 101/2 = 60.5 and y = 20 + 31/2 =
		/// 35.5.
		/// </summary>
		public void DrawStringAngle(string s,Font font,Brush brush,RectangleF rect,StringFormat format,float angle)
		{
			float fx,fy;
			StringAlignment align = format.Alignment,line_align = format.LineAlignment;

			switch(align)
			{
				case StringAlignment.Center:
					fx = rect.X + (rect.Width+1)/2;
					break;
				// Near is the leading edge: the left edge, or the right one when the format is
				// right-to-left.
				case StringAlignment.Near:
					if((format.FormatFlags & StringFormatFlags.DirectionRightToLeft) != 0)
						fx = rect.Right;
					else
						fx = rect.X;
					break;
				default:
					// With right-to-left text, Far means the left edge.
					if((format.FormatFlags & StringFormatFlags.DirectionRightToLeft) != 0)
						fx = rect.X;
					else
						fx = rect.Right;
					break;
			}
			switch(line_align)
			{
				case StringAlignment.Center:
					fy = rect.Y + (rect.Height+1)/2;
					break;
				case StringAlignment.Near:
					fy = rect.Y;
					break;
				// Far, and any other value, puts the pivot on the bottom edge.
				default:
					fy = rect.Bottom;
					break;
			}

			DrawStringAngle(s,font,brush,rect,format,angle,new PointF(fx,fy));
		}

		public void DrawPolygon(Pen pen,Point[] p)
		{
			g.DrawPolygon(pen,p);
		}

		/// <summary>
		/// Draws each edge as a separate line, closing from the last point back to the first. It
		/// needs at least one point, and a single point gives a zero-length closing line.
		/// </summary>
		public void DrawPolygonBorder(Pen pen,Point[] p)
		{
			for(int i=1; i<p.Length; i++)
				g.DrawLine(pen,p[i-1].X,p[i-1].Y,p[i].X,p[i].Y);
			g.DrawLine(pen,p[p.Length-1].X,p[p.Length-1].Y,p[0].X,p[0].Y);
		}

		public void DrawImage(Image image, int x, int y)
		{
			g.DrawImage(image,x,y);
		}

		public void DrawImage(Image image, int x, int y, Rectangle src)
		{
			g.DrawImage(image,x,y,src,GraphicsUnit.Pixel);
		}

		public void DrawImage(Image image, Rectangle rTarget,int x, int y, int w, int h, GraphicsUnit graphicsUnit, ImageAttributes imgAttr)
		{
			g.DrawImage(image, rTarget, x, y, w, h, graphicsUnit, imgAttr);
		}

		public void RenderToolBarCommand(int commandId,IUIObject uiObject,Rectangle bounds)
		{
		}

		public SmoothFlags Smooth 
		{
			get { return m_smoothFlags; }
			// With neither Fill nor Border, anti-aliasing is off for everything. With Border,
			// lines are anti-aliased, and m_bSmooth is set only when Fill is absent, so fills then
			// drop it. For text, TextSystem wins over Text; with neither, text renders one bit per
			// pixel.
			set
			{
				m_smoothFlags = value;
				TextRenderingHint rendering = TextRenderingHint.SystemDefault;
				if((m_smoothFlags & (SmoothFlags.Fill | SmoothFlags.Border)) == 0)
				{
					g.SmoothingMode = SmoothingMode.None;
					m_bSmooth = false;
				}
				else
				if((m_smoothFlags & SmoothFlags.Border)!=0)
				{
					g.SmoothingMode = SmoothingMode.AntiAlias;
					// With Fill and Border both set, fills keep anti-aliasing as well.
					m_bSmooth = (m_smoothFlags & SmoothFlags.Fill)==0;
				}

				if((m_smoothFlags & SmoothFlags.TextSystem)!=0)
					rendering = TextRenderingHint.SystemDefault;
				else
				if((m_smoothFlags & SmoothFlags.Text)!=0)
					rendering = TextRenderingHint.ClearTypeGridFit;
				else
					rendering = TextRenderingHint.SingleBitPerPixelGridFit;

				g.TextRenderingHint = rendering;
			}
		}
		
		/// <summary>
		/// Always null; assigned values are discarded.
		/// </summary>
		public object CurrentObject { get { return null; } set {} }

		public IPaintDCHost CurrentHost { get { return null;} set {} }

		/// <summary>
		/// The getter returns the region last assigned here, not one read back from the Graphics;
		/// assigning null resets the clip to unlimited.
		/// </summary>
		public Region Clip
		{
			get { return this.m_clip; }
			set
			{
				if(value == null)
					this.g.ResetClip();
				else
					this.g.Clip = value;
				this.m_clip = value;
			}
		}

		public void MultiplyTransform(Matrix matrix, MatrixOrder matrixOrder)
		{
			this.g.MultiplyTransform(matrix, matrixOrder);
		}
		
		public void RotateTransform(float angle, MatrixOrder matrixOrder)
		{
			this.g.RotateTransform(angle, matrixOrder);
		}
		
		public void ScaleTransform(float sx, float sy, MatrixOrder matrixOrder)
		{
			this.g.ScaleTransform(sx, sy, matrixOrder);
		}
		
		public void TranslateTransform(float dx, float dy, MatrixOrder matrixOrder)
		{
			this.g.TranslateTransform(dx, dy, matrixOrder);
		}
		
		public Matrix Transform
		{
			get { return this.g.Transform; }
			set { this.g.Transform = value; }
		}

		/// <summary>
		/// Pair each Save with a Restore of the returned state to undo the transform, clip and
		/// smoothing changes made in between.
		/// </summary>
		public GraphicsState Save() { return this.g.Save(); }
		public void Restore(GraphicsState state) { this.g.Restore(state); }

		/// <summary>
		/// The wrapped surface; it is null after an owning Dispose.
		/// </summary>
		private Graphics g;
		private SmoothFlags m_smoothFlags;
		/// <summary>
		/// True only when Border smoothing is on without Fill; the fill methods then switch
		/// anti-aliasing off around each fill.
		/// </summary>
		private bool m_bSmooth;
		private Region m_clip;
		/// <summary>
		/// The image from FromImage, disposed together with the wrapper.
		/// </summary>
		private Image m_imageSaved;
		/// <summary>
		/// Whether Dispose also disposes g.
		/// </summary>
		private bool m_bOwner;
		private bool m_bAdvMode;
	};
}
