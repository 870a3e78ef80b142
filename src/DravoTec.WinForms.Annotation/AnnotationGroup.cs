using DravoTec.WinForms;
using DravoTec.WinForms.Internal;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace DravoTec.WinForms.Annotation;

/// <summary>
/// Class used to represent multiple annotations joined together in a group.
/// </summary>
public sealed class AnnotationGroup : AnnotationObject
{
    /// <summary>
    /// Members hold the child annotations; group-wide edits, attributes and painting are forwarded
    /// to this list.
    /// </summary>
    internal SelectionList Members;

    /// <summary>
    /// Creates an <see cref="DravoTec.WinForms.Annotation.AnnotationGroup"/>.
    /// </summary>
    public AnnotationGroup()
    {
        Members = new SelectionList(null);
    }

    /// <summary>
    /// Creates an <see cref="DravoTec.WinForms.Annotation.AnnotationGroup"/> with the specified childs.
    /// </summary>
    /// <param name="annotationObjects">The collection of objects to be added to the group.</param>
    public AnnotationGroup(AnnotationObject[] annotationObjects)
        : this()
    {
        for (int i = 0; i < annotationObjects.Length; i++)
        {
            Members.Add(annotationObjects[i]);
        }

        // Without this the group's rectangle would stay empty until a member is added through
        // AddAnnotation.
        RecalcBounds();
    }

    /// <summary>Use Draw to produce the image of the annotation after setting the properties you want.</summary>
    /// <param name="gx">Graphics object to draw the element on</param>
    /// <param name="hitTest">Hit testing mode flag</param>
    /// <param name="r">Area of the graphics object to draw the element on</param>
    protected override void IntPaint(IGraphicsEx gx, bool hitTest, Rectangle r)
    {
    }

    /// <summary>
    /// Every member gets the same scale ratio, so the whole group scales as one; the result is
    /// true if the group or any member reports a change.
    /// </summary>
    internal override bool ApplyScale(Point numerator, Point denominator)
    {
        bool changed = base.ApplyScale(numerator, denominator);
        foreach (AnnotationObject item in Members)
        {
            changed |= item.ApplyScale(numerator, denominator);
        }

        return changed;
    }

    internal override void RestoreBounds()
    {
        base.RestoreBounds();
        foreach (AnnotationObject item in Members)
        {
            item.RestoreBounds();
        }
    }

    /// <summary>
    /// Grows the group rectangle just enough to hold the new member and never shrinks it. Example:
    /// group at X=10 with Width=50 and a member at Left=4 gives X=4 and Width=56, so the right edge
    /// stays at 60.
    /// </summary>
    internal void AddAnnotation(AnnotationObject annotation)
    {
        Members.Add(annotation);
        Rectangle bounds = annotation.Bounds;
        Rectangle rect = ObjectRect;
        if (bounds.X < rect.X)
        {
            // Width is widened before X moves, because the difference uses the old X.
            rect.Width += rect.X - bounds.Left;
            rect.X = bounds.Left;
        }

        if (bounds.Y < rect.Y)
        {
            rect.Height += rect.Y - bounds.Top;
            rect.Y = bounds.Top;
        }

        if (bounds.Right > rect.Right)
        {
            rect.Width = bounds.Right - rect.Left;
        }

        if (bounds.Bottom > rect.Bottom)
        {
            rect.Height = bounds.Bottom - rect.Top;
        }

        ObjectRect = rect;
        // Stored and display bounds are set to the same rectangle so that a later RestoreBounds
        // does not jump back to the smaller size.
        StoredBounds = rect;
        DisplayBounds = rect;
    }

    /// <summary>
    /// The collection of objects that make the group.
    /// </summary>
    public AnnotationListBase List => Members;

    /// <summary>
    /// The border of the object.
    /// </summary>
    public override Line Border
    {
        // Reads the attribute through the member list, so the value reflects the members and not
        // any state kept by the group itself.
        get
        {
            return (Line)Members.GetAttribute(StdAttr.Border, 0);
        }
        set
        {
            Members.SetAttribute(StdAttr.Border, 0, value);
        }
    }

    /// <summary>
    /// The color of the object.  It's used to fill the object's shape or to draw its lines.
    /// </summary>
    public override Color Color
    {
        get
        {
            return (Color)Members.GetAttribute(StdAttr.Color, 0);
        }
        set
        {
            Members.SetAttribute(StdAttr.Color, 0, value);
        }
    }

    /// <summary>
    /// The pattern to fill the shape of the object.  It is used together with the <see cref="P:DravoTec.WinForms.Annotation.AnnotationGroup.Color" />.
    /// </summary>
    public override HatchStyle Pattern
    {
        get
        {
            return (HatchStyle)Members.GetAttribute(StdAttr.Pattern, 0);
        }
        set
        {
            Members.SetAttribute(StdAttr.Pattern, 0, value);
        }
    }

    /// <summary>
    /// Information about an associated link. 
    /// </summary>
    public override Link Link
    {
        get
        {
            // Reading the link also pushes the group's link down to every member, so that each
            // member resolves to the same link.
            Link link = base.Link;
            Members.SetAttribute(StdAttr.Link, 0, link);
            return link;
        }
    }

    /// <summary>
    /// External UI object.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    [Browsable(false)]
    public override IUIObject ExternalUIObject
    {
        get
        {
            return base.ExternalUIObject;
        }
        set
        {
            // The group keeps its own reference and also copies it to the members.
            base.ExternalUIObject = value;
            Members.SetExternalUIObject(value);
        }
    }

    internal override object GetAttribute(StdAttr attr, int index)
    {
        return Members.GetAttribute(attr, index);
    }

    internal override void SetAttribute(StdAttr attr, int index, object value)
    {
        Members.SetAttribute(attr, index, value);
    }

    internal override HitFlag HitTest(Point point)
    {
        // The first member whose hit result is above NoHit wins, so members earlier in the list
        // take precedence.
        HitFlag result = HitFlag.NoHit;
        if (!IsVisible)
        {
            return HitFlag.NoHit;
        }

        foreach (AnnotationObject item in Members)
        {
            if ((result = item.HitTest(point)) > HitFlag.NoHit)
            {
                return result;
            }
        }

        return HitFlag.NoHit;
    }

    internal override void Paint(IGraphicsEx gx)
    {
        object currentObject = null;
        bool swapped = false;
        // The current object is swapped only when a link or event handler needs to know which
        // object is being drawn, and it is put back afterwards.
        if (LinkInfo != null || Owner.HasEvent)
        {
            currentObject = gx.CurrentObject;
            gx.CurrentObject = this;
            swapped = true;
        }

        if (IsVisible)
        {
            Members.RenderObjects(gx);
        }

        if (swapped)
        {
            gx.CurrentObject = currentObject;
        }
    }

    internal override void DrawDragFeedback(IGraphicsEx gx)
    {
        if (IsVisible)
        {
            Members.PaintAll(gx);
        }
    }

    internal override bool CanResize()
    {
        return true;
    }

    internal override void MoveBy(int dx, int dy, bool commit, bool reAttach)
    {
        base.MoveBy(dx, dy, commit, reAttach);
        Members.ApplyLayout(dx, dy, commit, reAttach);
    }

    internal override void ResizeBy(int dx, int dy, bool commit, HitFlag handle, bool reAttach)
    {
        // While dragging, the group rectangle follows the handle. On completion the rectangle is
        // kept as it is and only pushed down to the members below.
        if (!commit)
        {
            base.ResizeBy(dx, dy, commit, handle, reAttach);
        }

        SetObjectBounds(ObjectRect, commit);
    }

    internal override void FlipRect(bool vertical, int axis)
    {
        base.FlipRect(vertical, axis);
        // An axis of -1 means flip around the group's own middle. The value is twice the centre
        // (Left + Right), because it is passed as a sum to the members.
        if (axis == -1)
        {
            Rectangle bounds = ObjectRect;
            axis = ((!vertical) ? (bounds.Left + bounds.Right) : (bounds.Top + bounds.Bottom));
        }

        Members.ApplyState(vertical, axis);
    }

    internal override void RotateRect(bool clockwise, Point center)
    {
        // An empty center means rotate around the centre of the group rectangle. Example:
        // (10,20)-(30,60) gives (20,40).
        if (center.IsEmpty)
        {
            Rectangle bounds = ObjectRect;
            center = new Point((bounds.Left + bounds.Right) / 2, (bounds.Top + bounds.Bottom) / 2);
        }

        base.RotateRect(clockwise, center);
        Members.ApplyPointState(clockwise, center);
    }

    /// <summary>
    /// The old position and size are read before the base call changes them, because they are
    /// needed to scale the members.
    /// </summary>
    internal override void SetObjectBounds(Rectangle rect, bool done)
    {
        Size newSize = Size.Empty;
        Point point = Point.Empty;
        Rectangle rectangle = Rectangle.Empty;
        Point position = Position;
        Size oldSize = Size;
        base.SetObjectBounds(rect, done);
        newSize.Width = rect.Right - rect.Left;
        newSize.Height = rect.Bottom - rect.Top;
        point.X = rect.Left;
        point.Y = rect.Top;
        foreach (AnnotationObject item in Members)
        {
            rectangle = item.Rectangle;
            // Each member edge is scaled proportionally from the old rectangle into the new one.
            // Example: old X=0 and Width=100, new X=50 and Width=200, a member edge at 25 moves to
            // 100. A zero old width or height only moves the member along that axis.
            int left = oldSize.Width == 0 ? rectangle.Left - position.X + point.X : newSize.Width * (rectangle.Left - position.X) / oldSize.Width + point.X;
            int right = oldSize.Width == 0 ? rectangle.Right - position.X + point.X : newSize.Width * (rectangle.Right - position.X) / oldSize.Width + point.X;
            int top = oldSize.Height == 0 ? rectangle.Top - position.Y + point.Y : newSize.Height * (rectangle.Top - position.Y) / oldSize.Height + point.Y;
            int bottom = oldSize.Height == 0 ? rectangle.Bottom - position.Y + point.Y : newSize.Height * (rectangle.Bottom - position.Y) / oldSize.Height + point.Y;
            rectangle = Rectangle.FromLTRB(left, top, right, bottom);
            item.SetObjectBounds(rectangle, done);
        }
    }

    internal override void SetOwner(Annotations annotations)
    {
        base.SetOwner(annotations);
        // The member list and each member must share the owner, so that attribute and event
        // handling work on the members.
        Members.Annotations = annotations;
        foreach (AnnotationObject item in Members)
        {
            item.SetOwner(annotations);
        }
    }

    /// <summary>
    /// Recalculates the bounds of the group from the objects in it.
    /// </summary>
    public void RecalcBounds()
    {
        ObjectRect = Members.GetBounds();
        RefreshBounds();
    }

    protected override void Serialize(bool saving, IPersistBase pers)
    {
        base.Serialize(saving, pers);
        // The member list is replaced by the one read from storage when loading, and written out
        // when saving.
        Members = (SelectionList)pers.Serialize("List", Members, null, (ObjFlags)68);
    }
}
