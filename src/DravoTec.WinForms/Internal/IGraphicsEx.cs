using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace DravoTec.WinForms.Internal
{
	/// <summary>
	/// Drawing surface the chart paints through. GraphicsEx wraps a GDI+ Graphics with it; the
	/// surface also carries the smoothing choice and the object being drawn.
	/// </summary>
	public interface IGraphicsEx : IDisposable
	{
		GraphicsExCaps Caps { get; }
		Graphics Graphics { get; set; }
		SmoothFlags Smooth { get; set; }
		object CurrentObject { get; set; }
		IPaintDCHost CurrentHost { get; set; }
		Region Clip { get; set; }
		Matrix Transform { get; set; }

		void FillRectangle(Brush brush,Rectangle r);
		void FillRectangle(Brush brush,RectangleF r);
		void FillRectangle(Brush brush,int x,int y,int w,int h);
		void FillRectangle(Brush brush,float x,float y,float w,float h);
		void FillRectangles(Brush brush,Rectangle[] rects);
		SizeF MeasureString(string s,Font font);
		void DrawLine(Pen pen,int x,int y,int x2,int y2);
		void DrawLine(Pen pen,float x,float y,float x2,float y2);
		void DrawRectangle(Pen pen,int x,int y,int w,int h);
		void DrawRectangle(Pen pen,float x,float y,float w,float h);
		void DrawRectangle(Pen pen,Rectangle r);
		void DrawRectangle(Pen pen,RectangleF r);
		void DrawEllipse(Pen pen,int x,int y,int w,int h);
		void DrawEllipse(Pen pen,float x,float y,float w,float h);
		float GetFontHeight(Font font);
		void DrawString(string s,Font font,Brush brush,RectangleF r,StringFormat format);
		void DrawString(string s,Font font,Brush brush,float x,float y,StringFormat format);
		void DrawString(string s,Font font,Brush brush,int x,int y,StringFormat format);
		void DrawStringAngle(string s,Font font,Brush brush,RectangleF rect,StringFormat format,float angle,PointF ptCenter);
		void DrawStringAngle(string s,Font font,Brush brush,PointF p,StringFormat format,float angle);
		void DrawStringAngle(string s,Font font,Brush brush,RectangleF rect,StringFormat format,float angle);
		void FillPolygon(Brush brush,Point[] p);
		void FillPolygon(Brush brush,PointF[] p);
		void FillEllipse(Brush brush,int x,int y,int w,int h);
		void FillEllipse(Brush brush,float x,float y,float w,float h);
		void DrawArc(Pen pen,int x,int y,int w,int h,double dStartAngle,double dSweepAngle);
		void DrawArc(Pen pen,float x,float y,float w,float h,double dStartAngle,double dSweepAngle);
		void DrawPie(Pen pen,Rectangle r,double dStartAngle,double dSweepAngle);
		void FillPie(Brush brush,Rectangle r,double dStartAngle,double dSweepAngle);
		void FillPath(Brush brush,GraphicsPath path);
		void DrawPath(Pen pen,GraphicsPath path);
		void DrawCurve(Pen pen,Point[] pt,int nStart,int nCount,float fTension);
		void SetOrigin(int x,int y);
		void DrawPolygon(Pen pen,PointF[] p);
		void DrawPolygon(Pen pen,Point[] p);
		void DrawPolygonBorder(Pen pen,Point[] p);
		void DrawImage(Image image,float x,float y);
		void DrawImage(Image image,RectangleF r);
		void DrawImage(Image image,float x,float y,RectangleF src);
		void DrawImage(Image image,RectangleF rTarget,float x,float y,float w,float h,GraphicsUnit graphicsUnit,ImageAttributes imgAttr);
		void DrawImage(Image image,int x,int y);
		void DrawImage(Image image,int x,int y,Rectangle src);
		void DrawImage(Image image,Rectangle rTarget,int x,int y,int w,int h,GraphicsUnit graphicsUnit,ImageAttributes imgAttr);
		void RenderToolBarCommand(int commandId,IUIObject uiObject,Rectangle bounds);
		void MultiplyTransform(Matrix matrix,MatrixOrder matrixOrder);
		void RotateTransform(float angle,MatrixOrder matrixOrder);
		void ScaleTransform(float sx,float sy,MatrixOrder matrixOrder);
		void TranslateTransform(float dx,float dy,MatrixOrder matrixOrder);
		GraphicsState Save();
		void Restore(GraphicsState state);
	}
}
