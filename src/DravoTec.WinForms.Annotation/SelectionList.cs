/*
 * Spreads one operation over the selected annotations by looping over the list and calling the
 * matching method on each object. Attribute reads come from the first object only, and the
 * combined bounds cover just the visible ones.
 */
namespace DravoTec.WinForms.Annotation
{
    using System.Drawing;
    using System.Drawing.Design;

	using DravoTec.WinForms.Internal;

	public class SelectionList: AnnotationListBase
	{
		public SelectionList (Annotations annotations):
			base(annotations)
		{}

		/// <summary>
		/// This only invalidates each object so it is repainted; the list itself is not emptied
		/// here.
		/// </summary>
		internal void DeselectAll()
		{
			foreach (AnnotationObject ao in this)
				ao.InvalidateObject();
		}

		internal object GetAttribute (StdAttr attr, int index)
		{
			// Only the first selected object's value is read, so the list must hold at least one
			// item.
			AnnotationObject ao = this[0];
			return ao.GetAttribute (attr, index);
		}

		internal void SetAttribute (StdAttr attr, int index, object value)
		{
			foreach (AnnotationObject ao in this)
				ao.SetAttribute (attr, index, value);
		}

		internal void SetExternalUIObject(IUIObject retained)
		{
			foreach (AnnotationObject ao in this)
				ao.ExternalUIObject = retained;
		}

		internal Rectangle GetBounds()
		{
			Rectangle b = Rectangle.Empty;
			foreach (AnnotationObject ao in this)
			{
				if (!ao.Visible)
					continue;

				// Rectangle.Empty marks that no visible object has been seen yet; if none is
				// visible, the result stays empty.
				if (b != Rectangle.Empty)
					b = Rectangle.Union(b, ao.Bounds);
				else
					b = ao.Bounds;
			}
			return b;
		}

		internal void ApplyLayout(int dx, int dy, bool commit, bool reAttach)
		{
			foreach (AnnotationObject ao in this)
				ao.MoveBy(dx, dy, commit, reAttach);
		}

		internal void RenderObjects(IGraphicsEx gx)
		{
			foreach (AnnotationObject ao in this)
				ao.Paint(gx);
		}

		internal void PaintAll(IGraphicsEx gx)
		{
			// A SecurityException stops the loop and is swallowed, so objects after the failing
			// one get no drag feedback.
			try
			{
				foreach (AnnotationObject ao in this)
					ao.DrawDragFeedback(gx);
			}
			catch (System.Security.SecurityException)
			{}
		}

		internal void ApplyState(bool value, int xTicks)
		{
			foreach (AnnotationObject ao in this)
				ao.FlipRect(value, xTicks);
		}

		internal void ApplyPointState(bool value, Point pt)
		{
			foreach (AnnotationObject ao in this)
				ao.RotateRect(value, pt);
		}

		internal void HitTestObjects(int x, int y, bool doUIShape, HitFlag flags)
		{
			foreach (AnnotationObject ao in this)
				ao.ResizeBy (x, y, doUIShape, flags);
		}

		internal void ApplyAttachMode (AttachMode mode)
		{
			foreach (AnnotationObject ao in this)
				ao.SetAttach (mode, null);
		}
	}
}
