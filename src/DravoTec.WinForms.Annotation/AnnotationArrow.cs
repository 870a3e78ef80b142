/*
 * Draws a straight-line annotation from the top-left to the bottom-right of its rectangle, with
 * optional adjustable arrow caps at each end. The caps are held in SerializableArrowCap wrappers
 * so Serialize can persist them. Two 6x6 handles mark the endpoints for drawing the selection and
 * for hit testing. Drag feedback draws a reversible line in screen coordinates. The reported
 * bounds grow to make room for the caps.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms.Annotation
{
	public sealed class AnnotationArrow : AnnotationObject
	{
		SerializableArrowCap startCap;
		SerializableArrowCap endCap;

		/// <summary>
		/// A new arrow has no start cap and a filled 5x5 end cap.
		/// </summary>
		public AnnotationArrow()
		{
			startCap = null;
			endCap = new SerializableArrowCap(new AdjustableArrowCap(5.0f,5.0f,true));
		}

		public AdjustableArrowCap StartCap
		{
			get
			{
				return startCap != null ? startCap.arrowCap : null;
			}
			// The cap is wrapped for serialization, and null removes the cap.
			set
			{
				if (value != null) 
				{
					startCap = new SerializableArrowCap(value);
				} else startCap = null;				
			}
		}

		public AdjustableArrowCap EndCap
		{
			get
			{
				return endCap != null ? endCap.arrowCap : null;
			}
			set
			{
				if (value != null) 
				{
					endCap = new SerializableArrowCap(value);
				} else endCap = null;
			}
		}

		protected override void IntPaint(IGraphicsEx gx, bool hitTest, Rectangle r)
		{
			if (startCap != null) 
			{				
				OutlinePen.CustomStartCap = startCap.arrowCap;
			}
			if (endCap != null) 
			{
				OutlinePen.CustomEndCap = endCap.arrowCap;
			}
			// A negative width or height reverses the line's direction rather than being
			// normalized.
			gx.DrawLine(OutlinePen,r.Left,r.Top,r.Right,r.Bottom);					
		}

		internal override void DrawSelection(IGraphicsEx gx)
		{			
			Rectangle r = Rectangle.Empty;
			Rectangle b = ObjectRect;

			// Each handle is a 6x6 square centred on an endpoint.
			r.Y = b.Top - 3;
			r.X = b.Left - 3;
			r.Width = 6;
			r.Height = 6;
			gx.FillRectangle(Brushes.Black,r);
			r.Y = b.Bottom - 3;
			r.X = b.Right - 3;
			r.Width = 6;
			r.Height = 6;
			gx.FillRectangle(Brushes.Black,r);
		}
				
		internal override HitFlag HitTestHandles(Point hit)
		{
			Rectangle rect=Rectangle.Empty;
			if (IsVisible && Selected && (Permissions & AnnotationPermissions.ShowControlPoint)==AnnotationPermissions.ShowControlPoint)		
			{
				Rectangle bounds=ObjectRect;				
				rect.Y=bounds.Top-3;
				rect.X=bounds.Left-3;
				rect.Width=6;
				rect.Height=6;			
				// The start handle is tested first, so it wins where the two squares overlap.
				if (rect.Contains(hit))
				{
					return (HitFlag)1350;
				}
				else
				{
					rect.Y=bounds.Bottom-3;
					rect.X=bounds.Right-3;
					rect.Width=6;
					rect.Height=6;
					if (rect.Contains(hit))
					{
						return (HitFlag)2630;
					}
				}	
			}
			return HitFlag.NoHit;
		}

		internal override void DrawDragFeedback(IGraphicsEx gx)
		{			
			// The cast throws if the container window is not a Control.
			Control ctrl=(Control)Container.Window;															
			Color background=ctrl.BackColor;
			Rectangle ctrlbounds=ctrl.RectangleToScreen(ctrl.ClientRectangle);
			Rectangle bounds=ObjectRect;
			Point start=ctrl.PointToScreen(new Point(bounds.Left,bounds.Top));					
			Point end=ctrl.PointToScreen(new Point(bounds.Right,bounds.Bottom));			
			// The line is drawn only if some part of it falls within the control's screen
			// rectangle, and drawing it again erases it.
			if (GeometryUtil.ClipLine(ref start,ref end,ref ctrlbounds))
			{
				ControlPaint.DrawReversibleLine(start,end,background);						
			}
		}
		
		internal override Rectangle Bounds
		{			
			get 
			{
				// Each cap inflates every side by its truncated width and height, so having both
				// caps adds their sizes.
				Rectangle rect=base.Bounds;
				if (startCap != null) 
				{
					rect.Inflate((int)startCap.arrowCap.Width,(int)startCap.arrowCap.Height);
				}
				if (endCap != null) 
				{
					rect.Inflate((int)endCap.arrowCap.Width,(int)endCap.arrowCap.Height);
				}
				return rect;
			}					
		}


		protected override void Serialize(bool saving, IPersistBase pers)
		{
			base.Serialize(saving,pers);					
			// Loading needs the returned value assigned back.
			startCap = (SerializableArrowCap)pers.Serialize("StartCap",startCap,null,(ObjFlags)64);
			endCap = (SerializableArrowCap)pers.Serialize("EndCap",endCap,null,(ObjFlags)64);
		}
	}
}
