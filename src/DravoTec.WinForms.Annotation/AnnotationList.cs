using System;
using System.Windows.Forms;
using System.Drawing;
using System.Collections;
using System.IO;
using System.Reflection;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms.Annotation
{
    /// <summary>
    /// Implements List for AnnotationObject ArrayList.
    /// </summary>

    public class AnnotationList : AnnotationListBase,
                                       IPersistable
    {
        internal Type	AnnotationType;
        internal Color	FillColor;
        internal Color	BorderColor;
        internal bool	IsSelectionActive;
        internal Point	DragOrigin;
        internal Point  LastMousePoint;
        internal HitFlag  HitState;
        internal AnnotationObject HitObject;
        private Rectangle lastPaintRect;
        private Cursor[] cursors;
        private Rectangle oldRect;
        private bool moved;
        private bool isTracking;
        private Rectangle rcDrawRecalc;
        private Rectangle rcUpdate;
        private int internalObjectIndex;
        internal SelectionList Selection;
        internal AnnotationObject ActiveObject;
        internal AttachMode AttachBehavior;

        /// <summary>
        /// Constructor.
        /// </summary>
		public AnnotationList(Annotations annotations): base(annotations) 
		{
            FillColor = Color.Transparent;
            BorderColor = Color.Black;
            ActiveObject = null;
            HitObject = null;
            isTracking = false;
            AnnotationType = null;
            cursors = new Cursor[8];
			cursors[0] = Cursors.Arrow;
			cursors[1] = Cursors.SizeAll;
			cursors[2] = Cursors.SizeWE;
			cursors[3] = Cursors.SizeNS;
			cursors[4] = Cursors.SizeNWSE;
			cursors[5] = Cursors.SizeNESW;
			cursors[6] = Cursors.Cross;
            cursors[7] = Cursors.IBeam;
            Selection = new SelectionList(annotations);
            lastPaintRect = Rectangle.Empty;
            AttachBehavior = AttachMode.Point;
            IsSelectionActive = false;
		}

        /// <summary>
        /// Default constructor.
        /// </summary>
        public AnnotationList(): this((Annotations)null) {}

        /// <summary>
        /// Parent Container.
        /// </summary>
		IContainerX Container
		{
			get
			{
				return (Annotations != null) ? Annotations.Container : null;
			}
		}

        /// <summary>
        /// Annotations.
        /// </summary>
        internal override Annotations Annotations
        {
            set
            {
                base.Annotations = value;
                Selection.Annotations = value;
            }
            get
            {
                return base.Annotations;
            }
        }

        /// <summary>
        /// Gets the index of the current object being painted.
        /// </summary>
        public int CurrentObjectIndex
        {
            get
            {
                return internalObjectIndex;
            }
        }

        /// <summary>
        /// Paints the objects.
        /// </summary>
        /// <param name="gr">The IGraphicsEx interface</param>
        /// <param name="rcUpdate">The update area</param>
        /// <param name="hideSelection">If set the selection is not painted</param>
        /// <param name="paintBefore">If set paint before-axes objects</param>
		internal void ArrangeObjects(IGraphicsEx gr, Rectangle rcUpdate, bool hideSelection, bool paintBefore, int reportDpiX, int reportDpiY)
		{
            // Object coordinates are stored at screen resolution and scaled to the output
            // resolution (reportDpi) while painting. When both report values are zero, both pairs
            // equal the target device DPI and the scaling has no effect.
            int xdpi, ydpi, dpiX, dpiY;

            if (reportDpiX != 0 && reportDpiY != 0)
            {
                // For report output, the screen DPI comes from the container window, not from the
                // target graphics.
                Graphics g = Container.CreateGraphics();
                dpiX = (int)g.DpiX;
                dpiY = (int)g.DpiY;
                xdpi = reportDpiX;
                ydpi = reportDpiY;
                g.Dispose();
            }
            else
            {
                dpiX = xdpi = (int)gr.Graphics.DpiX;
                dpiY = ydpi = (int)gr.Graphics.DpiY;
            }

            Point reportDpi = new Point(xdpi, ydpi);
            Point screenDpi = new Point(dpiX, dpiY);

            lastPaintRect = Rectangle.Empty;

            // An empty update rectangle means rendering to an image. In that case every object is
            // painted with no visibility test and no bounds accumulation.
            bool isImage = rcUpdate.IsEmpty;

            Rectangle rcPlot;		// current plot area

            rcPlot = Container.PlotArea;

            Region oldClip = gr.Clip;
            Region clipRegion = new Region(rcPlot); 

            bool updateChanged, plotChanged;
            // Both flags stay false on the first paint, while the stored update rectangle is still
            // empty, so anchored objects are never shifted before a previous area is known.
            updateChanged = !this.rcUpdate.IsEmpty && !rcUpdate.Equals(this.rcUpdate);
            plotChanged   = !this.rcUpdate.IsEmpty && !new Rectangle(rcPlot.X - rcUpdate.X, rcPlot.Y - rcUpdate.Y, rcPlot.Width, rcPlot.Height).Equals(rcDrawRecalc);

            Rectangle rcNewUpdate = rcUpdate;
            Rectangle rcNewPlot   = rcPlot;
            Rectangle rcOldUpdate = this.rcUpdate;
            Rectangle rcOldPlot   = rcDrawRecalc;

            GeometryUtil.ScaleRect(ref rcNewUpdate, screenDpi, reportDpi);
            GeometryUtil.ScaleRect(ref rcNewPlot, screenDpi, reportDpi);
            GeometryUtil.ScaleRect(ref rcOldUpdate, screenDpi, reportDpi);
            GeometryUtil.ScaleRect(ref rcOldPlot, screenDpi, reportDpi);

            // Starts at -1 so the first object gets index 0. Objects skipped for the other
            // PaintBefore pass still count, so the index always matches the object's position in
            // the list.
            internalObjectIndex = -1;

			foreach (AnnotationObject obj in this)
			{
                internalObjectIndex++;

				if (obj.PaintBefore != paintBefore) {
					continue;
				}

                bool plotAreaOnly = obj.PlotAreaOnly;
                Rectangle rcClip, rcNew, rcOld;

                // Plot-only objects are laid out relative to the plot area. The new plot rectangle
                // is made relative to the update origin, as the stored rcDrawRecalc is.
                if (plotAreaOnly) {
                    rcClip = rcPlot;
                    rcNew = rcNewPlot;
                    rcNew.Offset(-rcNewUpdate.X, -rcNewUpdate.Y);
                    rcOld = rcOldPlot;
                }
                else {
                    rcClip = rcUpdate;
                    rcNew = rcNewUpdate;
                    rcOld = rcOldUpdate;
                }

                int oldLeft = 0, oldTop = 0;
                bool areaChanged = plotAreaOnly ? plotChanged : updateChanged;

                // Only unattached objects follow the area. Their Left/Top are relative to the
                // update area and are offset into device coordinates just for this paint.
                if (obj.AttachState == 0) {

                    AnchorStyles style;

                    style	 = obj.Anchor;

                    if (areaChanged) {
                        // With no anchor the object stays centred: if the area grows by 40 x 20,
                        // Left moves by 20 and Top by 10.
                        if (style == AnchorStyles.None) {
                            obj.Top += (rcNew.Height - rcOld.Height) / 2;
                            obj.Left += (rcNew.Width - rcOld.Width) / 2;
                        }
                        else {
                            // Anchored left and right stretches the width. Anchored right only
                            // keeps the distance to the right edge by shifting Left.
                            if ((style & AnchorStyles.Right) != 0) {
                                if ((style & AnchorStyles.Left) != 0) {
                                    obj.Width += rcNew.Width - rcOld.Width;
                                }
                                else {
                                    obj.Left += rcNew.Width - rcOld.Width;
                                }
                            }

                            if ((style & AnchorStyles.Bottom) != 0) {
                                if ((style & AnchorStyles.Top) != 0) {
                                    obj.Height += rcNew.Height - rcOld.Height;
                                }
                                else {
                                    obj.Top += rcNew.Height - rcOld.Height;
                                }
                            }

                            // Only plot-only objects follow a moving left/top edge. Update-area
                            // coordinates already start at the area origin.
                            if (plotAreaOnly) {
                                if ((style & AnchorStyles.Left) != 0) {
                                    obj.Left += rcNew.Left - rcOld.Left;
                                }
                                if ((style & AnchorStyles.Top) != 0) {
                                    obj.Top += rcNew.Top - rcOld.Top;
                                }
                            }
                        }
                    }

                    // The anchor changes above persist. Only the origin offset added next is
                    // undone after painting, so the saved position is taken after the anchor
                    // adjustment.
                    oldLeft = obj.Left;
                    oldTop = obj.Top;
                    obj.Left += rcNewUpdate.Left;
                    obj.Top += rcNewUpdate.Top;
                }

                // When this returns true, the bounds were changed for this paint and must be put
                // back with RestoreBounds once the object is drawn.
                bool scaled = obj.ApplyScale(reportDpi, screenDpi);

                if (isImage) {
                    obj.Paint(gr);
                }
                else {
                    Rectangle rcObj = obj.Bounds;
                    // Collects the union of all painted object bounds for this pass.
                    lastPaintRect = Rectangle.Union(lastPaintRect, rcObj);

                    // Plot-only objects are clipped to the plot area. The previous clip is put
                    // back right after each one.
                    if (plotAreaOnly) {
                        gr.Clip = clipRegion;
                    }

                    Rectangle rcVisible = Rectangle.Intersect(rcClip, rcObj);

                    // Objects whose bounds do not overlap the visible area are not painted.
                    if (!GeometryUtil.IsDegenerate(rcVisible)) {
                        obj.Paint(gr);
                    }

                    if (plotAreaOnly) {
                        gr.Clip = oldClip;
                    }
                }

                if (scaled) {
                    obj.RestoreBounds();
                }

                // Undo the temporary origin offset so the stored position stays relative to the
                // area.
                if (obj.AttachState == 0) {
                    obj.Left = oldLeft;
                    obj.Top = oldTop;
                }
			}

            if (oldClip != null) {
                oldClip.Dispose();
            }
            clipRegion.Dispose();

            // Selection handles are drawn only in the after-axes pass, so they appear over
            // everything else.
            if (paintBefore) {
                return;
            }

            if (IsSelectionActive && !hideSelection) {
                foreach (AnnotationObject obj in Selection) {
                    if (isImage) {
                        obj.DrawSelection(gr);
                    }
                    else {
                        Rectangle rcObj = obj.Bounds;
                        Rectangle rcVisible = Rectangle.Intersect(rcUpdate, rcObj);

                        if (!GeometryUtil.IsDegenerate(rcVisible)) {
                            obj.DrawSelection(gr);
                        }
                    }
                }
            }

            // Stored relative to the update origin, so the next paint can detect plot-area changes
            // and move anchored objects. Both rectangles are also persisted in Serialize.
            rcPlot.Offset(-rcUpdate.X, -rcUpdate.Y);
            rcDrawRecalc = rcPlot;
            this.rcUpdate = rcUpdate;
		}

        /// <summary>
        /// Adds a new object in the List.
        /// </summary>
        /// <param name="objType">The whished type</param>
        /// <param name="x1">Position 1, horizontal coordinate</param>
        /// <param name="y1">Position 1, vertical coordinate</param>
        /// <param name="x2">Position 2, horizontal coordinate</param>
        /// <param name="y2">Position 2, vertical coordinate</param>
        /// <returns>Returns the AnnotationObject just added or null if it fails.</returns>
		internal AnnotationObject CreateAnnotation(Type objType, int x1, int y1, int x2, int y2)
		{
            if (objType == null) {
			    return null;
            }

			ConstructorInfo objCtor;

		    // The type needs a public parameterless constructor. Otherwise null is returned and
		    // nothing is added.
		    objCtor	 = objType.GetConstructor(new Type[0]);

            if (objCtor == null) {
				return null;
            }

			AnnotationObject obj;

		    obj	 = (AnnotationObject) objCtor.Invoke(BindingFlags.Default, null, new Object[0], System.Globalization.CultureInfo.CurrentCulture);

            if (obj == null) {
				return null;
            }

			// The object is added to the list before it is attached, positioned and sized.
			Add(obj);

			obj.SetAttach(AttachBehavior, null);
			isDirty = true;
			// Positions the object at (x1, y1), then passes (x2, y2) to ResizeBy with capture
			// flags, as during interactive creation.
			obj.Move(x1, y1, true);
            obj.ResizeBy(x2, y2, true, (HitFlag)(HitFlag.HitResize | HitFlag.Capture | HitFlag.Multi));
			// New objects take the current default colours last set through SetPaletteColor.
			obj.Color = FillColor;
			obj.Border.Color = BorderColor;

			return obj;
		}

        /// <summary>
        /// Checks if more than one object is selected.
        /// </summary>
        /// <returns>True if group is valid.</returns>
		internal bool HasMultipleSelection()
		{
			if (!HasSelection()) {
				return false;
            }
			return (Selection.Count > 1);
		}

        /// <summary>
        /// Queries if a single object is selected and it can be resized.
        /// </summary>
        /// <returns>True if so, false otherwise.</returns>
		internal bool IsSingleSelectionValid()
		{
			if (!HasSelection()) {
				return false;
            }
            if (HasMultipleSelection()) {
                return false;
            }
			return Selection[0].CanResize();
		}

        /// <summary>
        /// Deselects all the objects of the selection.
        /// </summary>
		internal void ClearSelection(bool copied)
		{			
			Selection.DeselectAll();
		}

        /// <summary>
        /// Gets the bounds of the current selection.
        /// </summary>
        internal Rectangle GetSelectionBounds()
        {
            return Selection.GetBounds();
        }

        /// <summary>
        /// Asserts if we have a selection.
        /// </summary>
        /// <returns>True if Count is different than zero, false otherwise.</returns>
        internal bool HasSelection()
        {
            return (Selection.Count == 0) ? false : true;
        }

        /// <summary>
        /// Empties the selection and the active object.
        /// </summary>
        internal void ClearActive()
        {
            UpdateObjectSelection(null, false, false);
        }

        /// <summary>
        /// Sets the active object.
        /// </summary>
        internal void SetActiveObject(AnnotationObject obj)
        {
            if (ActiveObject != null) {
                ActiveObject.OnStateChanged(false);
            }

            ActiveObject = obj;

            if (ActiveObject != null) {
                ActiveObject.OnStateChanged(true);
            }
        }

        /// <summary>
        /// Moves the selected objects.
        /// </summary>
        internal void SelectItems(int dx, int dy, bool final)
        {
            isDirty = true;
            Selection.ApplyLayout(dx, dy, final, true);
        }

        /// <summary>
        /// Removes the selected objects from the list.
        /// </summary>
        /// <returns>False if nothing was selected.</returns>
        internal bool RemoveSelectedObjects()
        {
            if (!HasSelection()) {
                return false;
            }

            isDirty = true;

            if (HitObject != null && HitObject.IsSelected()) {
                HitState = HitFlag.NoHit;
                HitObject = null;
            }

            ClearSelection(true);

            foreach (AnnotationObject obj in Selection) {
                Remove(obj);
            }

            Selection.Clear();
            return true;
        }

        /// <summary>
        /// Resizes the selected objects.
        /// </summary>
        internal void SelectItems(int dx, int dy, bool final, HitFlag hitFlag)
        {
            isDirty = true;
            Selection.HitTestObjects(dx, dy, final, hitFlag);
        }

        /// <summary>
        /// Creates a new AnnotationGroup out of all the AnnotationObject objects which are selected.
        /// </summary>
		internal void GroupSelected()
		{
			if (!HasMultipleSelection()) {
                return;
            }

			AnnotationGroup group;

            isDirty = true;

			group	 = new AnnotationGroup();

			// Members are collected in list order, not selection order, so the group keeps the
			// original paint order.
			foreach (AnnotationObject node in this)
			{
                if (node.IsSelected()) {
				    group.AddAnnotation(node);
                }
			}

			group.RecalcBounds();
            RemoveSelectedObjects();
			// The group goes to the end of the list, above other objects, and becomes the only
			// selection.
			Add(group);
            UpdateObjectSelection(group, false, false);
        }

        /// <summary>
        /// Replaces the selected group by the objects it contains.
        /// </summary>
		internal void UngroupSelected()
		{
			if (!IsSingleSelectionValid())
                return;

            AnnotationGroup group;

			isDirty = true; 

            ClearSelection(true);
            // The single valid selection is cast to AnnotationGroup, so it must be a group when
            // this is called.
            group	 = (AnnotationGroup) Selection[0];
			ClearActive();

            foreach (AnnotationObject obj in group.Members) {
                Selection.Add(obj);
            }

            List.Remove(group);
            ClearSelection(true);
            // The members are re-added at the end of the list.
            AddSelectionToList(true);
            ClearSelection(true);
        } 

        /// <summary>
        /// Moves the selected objects to the end of the annotations list.
        /// </summary>
		internal void SyncListWithSelection()
		{
            ArrayList list = new ArrayList(Count);

			// Unselected objects keep their relative order and go first. Selected objects are
			// appended in selection order, so they paint last and appear on top.
			foreach (AnnotationObject obj in List)
			{
				if (!Selection.Contains(obj))
					list.Add(obj);
			}

			List.Clear();

			foreach (object obj in list)
			{
				List.Add(obj);
			}

			foreach (object obj in Selection)
			{
				List.Add(obj);
			}

			ClearSelection(false);
		}

        /// <summary>
        /// Moves the selected objects to the beginning of the annotations list.
        /// </summary>
        internal void SyncSelectionWithList()
        {
            // The reverse of SyncListWithSelection: selected objects go first, so they paint first
            // and sit underneath the rest.
            ArrayList list = new ArrayList(Count);

			foreach (AnnotationObject obj in List)
			{
				if (!Selection.Contains(obj))
					list.Add(obj);
			}

			List.Clear();

			foreach (object obj in Selection)
			{
				List.Add(obj);
			}

			foreach (object obj in list)
			{
				List.Add(obj);
			}

			ClearSelection(false);
		}

        /// <summary>
        /// Sets the color of the current selection.
        /// </summary>
        /// <param name="colorIndex">The palette index</param>
        /// <param name="fill">True to set the fill color, false to set the border color</param>
        internal void SetPaletteColor(int colorIndex, bool fill)
        {
            isDirty = true;

            // colorIndex must be a valid index into the container palette. The chosen colour also
            // becomes the default for new objects.
            Color color = Container.GetPaletteColors()[colorIndex];

            if (fill) {
                FillColor = color;
                Selection.SetAttribute(StdAttr.Color, 0, color);
            }
            else {
                BorderColor = color;
                Selection.SetAttribute(StdAttr.BorderColor, 0, color);
            }

            ClearSelection(true);
        }

        /// <summary>
        /// Gets the AnnotationObject under the point.
        /// </summary>
        /// <param name="p">The point.</param>
        /// <param name="hitFlag">Receives the hit test result of the returned object.</param>
        /// <returns>The AnnotationObject.</returns>
        internal AnnotationObject HitTestObject(Point p, ref HitFlag hitFlag)
        {
            // Handles of selected objects are tested first, so a handle wins over any object
            // overlapping it. Both loops run from last to first, so the topmost painted object is
            // found first.
            for (int i = Selection.Count - 1; i >= 0; i--)
            {
                AnnotationObject annotObj;
                HitFlag selObj;

                annotObj = Selection[i];
                hitFlag = selObj = annotObj.HitTestHandles(p);
                if (selObj > HitFlag.NoHit)
                {
                    return annotObj;
                }
            }

            // When nothing is hit, hitFlag holds the result of the last object tested.
            for (int i = Count - 1; i >= 0; i--)
            {
                AnnotationObject annotObj;
                HitFlag notSelObj;

                annotObj = this[i];
                hitFlag = notSelObj = annotObj.HitTest(p);
                if (notSelObj > HitFlag.NoHit)
                {
                    return annotObj;

                }
            }
            return null;
        }

        /// <summary>
        /// Copies the selected objects on the Clipboard.
        /// </summary>
        internal void CopySelectionToClipboard()
        {
            Stream stream = new MemoryStream();
            IPersistBase pWriter;

            pWriter	 = Container.CreateBinaryWriter(stream);
            pWriter.Serialize("Selection",Selection,null,ObjFlags.IsPersistable);

            try
            {
                // false means the data is not kept on the clipboard after the application exits.
                // Clipboard exceptions are swallowed, so the copy then does nothing.
                Clipboard.SetDataObject(new RewindableStream(stream),false);
            }
            catch
            {
                return;
            }
        }

        /// <summary>
        /// Pastes the objects on the clipboard into the list.
        /// </summary>
        internal void PasteFromClipboard()
        {
            object data;
            RewindableStream pRecord;

            data = null;

            try
            {
                // A clipboard access failure makes paste a no-op.
                data = Clipboard.GetDataObject().GetData(typeof(RewindableStream));
            }
            catch
            {
                return;
            }

            pRecord = data as RewindableStream;

            if (pRecord != null)
            {
                IPersistBase pReader;

                pReader = Container.CreateBinaryReader(pRecord.Rewind());

                // paste those annotation objects onto the active annotations
                ClearActive();
                // The deserialized list replaces Selection and must be bound to this Annotations
                // before use.
                Selection	 = (SelectionList)pReader.Serialize("Selection", Selection, null, ObjFlags.IsPersistable);

                Selection.Annotations	 = Annotations;

                foreach (AnnotationObject obj in Selection) {
                    Add(obj);
                    // Each pasted object is moved by 10, 10 so it does not sit exactly on top of
                    // its source.
                    obj.Move(10, 10, true);
                    obj.SetSelected(true);
                }
            }
        }

        /// <summary>
        /// Selects or deselects an annotation object.
        /// </summary>
        /// <param name="obj">The object to apply the selection to.</param>
        /// <param name="append">True if we need to append the new object.</param>
        /// <param name="activate">True if the object is being clicked for selection.</param>
        /// <returns>False if the object was already selected and activate is set.</returns>
        internal bool UpdateObjectSelection(AnnotationObject obj, bool append, bool activate)
        {
            bool isSelected = obj != null && obj.IsSelected();

            // Clicking an already selected object for activation leaves the selection unchanged
            // and returns false. BeginDrag relies on this.
            if (isSelected && activate)
            {
                return false;
            }

            // Any active object other than obj loses its active state.
            if (obj != ActiveObject)
            {
                SetActiveObject(null);
            }

            // With append, clicking a selected object toggles it off.
            if (isSelected && append)
            {
                if (Selection.Contains(obj))
                {
                    Selection.Remove(obj);
                }
                obj.SetSelected(false);
                return true;
            }

            // Without append, the selection is replaced: every current item is deselected first.
            if (!append)
            {
                foreach (AnnotationObject item in Selection)
                {
                    item.SetSelected(false);
                }
                Selection.Clear();
            }

            if (obj != null)
            {
                Selection.Add(obj);
                obj.SetSelected(true);
            }

            return true;
        }

        /// <summary>
        /// Adds the objects of the selection to the list.
        /// </summary>
        /// <param name="selected">Indicates if the objects must be marked as selected.</param>
        internal void AddSelectionToList(bool selected)
        {
			isDirty = true;

			foreach (AnnotationObject obj in Selection)
			{
                if (selected) {
                    obj.SetSelected(true);
                }
                Add(obj);
			}
        }

        /// <summary>
        /// Starts dragging the object under the mouse.
        /// </summary>
        /// <param name="p">The point.</param>
        /// <param name="append">Specifies if the object is appended to the selection.</param>
        /// <returns>False if there is no object under the mouse.</returns>
        internal bool BeginDrag(Point p, bool append)
        {
            if (HitObject == null)
            {
                return false;
            }

            // If the object was already selected, the Activate bit is cleared, so a click on a
            // selected object starts a drag instead of activating it.
            if ((HitState & HitFlag.Select) == HitFlag.Select)
            {
                if (!UpdateObjectSelection(HitObject, append, true))
                {
                    HitState &= ~HitFlag.Activate;
                }
            }

            // Activation ends here without tracking a drag.
            if ((HitState & HitFlag.Activate) == HitFlag.Activate)
            {
                SetActiveObject(HitObject);
                return true;
            }

            if (append)
            {
                // Remembers the append modifier for the click handling in ProcessMouseInput.
                HitState |= HitFlag.Multi;
            }

            isTracking = true;
            moved = false;
            DragOrigin = LastMousePoint = p;
            // Bounds before the drag, invalidated when the drag ends.
            oldRect = GetSelectionBounds();

            return true;
        }

        /// <summary>
        /// Called on mouse move, tracks the dragged selection or updates the cursor.
        /// </summary>
        /// <param name="p">The point.</param>
        /// <param name="constrain">Constrains the movement to one direction.</param>
        /// <returns></returns>
        internal bool HandleMouseMove(Point p, bool constrain)
        {
            GraphicsEx gr = null;
            Size offset = Size.Empty;
            Control container = (Control)Container.Window;

            if (!isTracking)
            {
                // While a creation type is set, the cursor is always a cross and no hit test runs.
                if (AnnotationType != null)
                {
                    container.Cursor = Cursors.Cross;
                    return true;
                }

                AnnotationObject obj;

                HitObject = obj = HitTestObject(p, ref HitState);

                if (obj != null)
                {
                    // The low four bits of HitState index the eight-entry cursor table built in
                    // the constructor.
                    container.Cursor = cursors[(int)HitState & 0x0F];
                    return true;
                }

                container.Cursor = Cursors.Arrow;
                return false;
            }

            container.Cursor = cursors[(int)HitState & 0x0F];

            // Capture together with Select does not drag.
            if ((HitState & (HitFlag.Capture | HitFlag.Select)) == (HitFlag.Capture | HitFlag.Select))
            {
                return true;
            }

            if (p.X == LastMousePoint.X && p.Y == LastMousePoint.Y)
            {
                return true;
            }

            gr = new GraphicsEx(Container.CreateGraphics());

            // Before the first move nothing has been drawn yet. After that, the selection is
            // painted once at its previous position before the update and again after it.
            if (moved)
            {
                Selection.PaintAll(gr);
            }

            ComputeDragSize(ref offset, p, HitState, constrain);

            if ((HitState & HitFlag.Move) == HitFlag.Move)
            {
                SelectItems(offset.Width, offset.Height, false);
            }
            else
            {
                SelectItems(offset.Width, offset.Height, false, HitState);
            }

            Selection.PaintAll(gr);
            gr.Dispose();
            moved = true;
            LastMousePoint = p;

            return true;
        }

        /// <summary>
        /// Called on mouse button events, ends the drag action.
        /// </summary>
        /// <param name="p">The point.</param>
        /// <returns></returns>
        internal bool HandleMouseDown(Point p, bool constrain)
        {
            return ProcessMouseInput(p, constrain, false);
        }

        /// <summary>
        /// Ends the drag action, applying or cancelling it.
        /// </summary>
        /// <param name="p">The point.</param>
        /// <returns></returns>
        internal bool ProcessMouseInput(Point p, bool constrain, bool cancelled)
        {
            if (!isTracking)
            {
                return false;
            }

            if ((HitState & HitFlag.Capture) == HitFlag.Capture)
            {
                return false;
            }

            isTracking = false;

            // A press and release with no movement is handled as a click that updates the
            // selection.
            if (!moved)
            {
                UpdateObjectSelection(HitObject, (HitState & HitFlag.Multi) == HitFlag.Multi, (HitState & HitFlag.Select) == HitFlag.Select);
                return true;
            }

            if (cancelled)
            {
                // cancelled, so reset all to original position
                GraphicsEx gr = new GraphicsEx(Container.CreateGraphics());
                Selection.PaintAll(gr);
                gr.Dispose();

                // On cancel, an existing selection is committed with a zero offset to restore its
                // original position. An object being created is removed.
                if (AnnotationType == null)
                {
                    SelectItems(0, 0, true);
                }
                else
                {
                    RemoveSelectedObjects();
                }

                return true;
            }

            Size offset;

            offset	 = new Size(0, 0);

            ComputeDragSize(ref offset, p, HitState, constrain);

            if ((HitState & HitFlag.Move) == HitFlag.Move)
            {
                SelectItems(offset.Width, offset.Height, true);
            }
            else
            {
                SelectItems(offset.Width, offset.Height, true, HitState);
            }

            ClearSelection(false);
            // Repaints the area the selection covered before the drag.
            Container.Invalidate(oldRect);

            return true;
        }

        /// <summary>
        /// Computes the drag offset. When constrained the movement is limited to one direction.
        /// </summary>
        /// <param name="size">The offset.</param>
        /// <param name="p">The point.</param>
        /// <param name="hitFlag">The hit flag.</param>
        /// <param name="shiftPressed">Constrains the movement.</param>
        internal void ComputeDragSize(ref Size size, Point p, HitFlag hitFlag, bool shiftPressed)
        {
            // The offset is measured from the drag origin, not the previous mouse point, so it is
            // the total drag so far.
            size.Width = p.X - DragOrigin.X;
            size.Height = p.Y - DragOrigin.Y;

            // Constrained, the smaller axis is dropped for a move: (3, 8) gives (0, 8). For a
            // resize it copies the larger one: (3, 8) gives (8, 8), keeping the shape square.
            if (shiftPressed)
            {
                int width, height;

                width = Math.Abs(size.Width);
                height = Math.Abs(size.Height);
                if (width <= height)
                {
                    if ((HitState & HitFlag.Move) == 0)
                        size.Width = size.Height;
                    else
                        size.Width = 0;
                }
                else
                {
                    if ((HitState & HitFlag.Move) == 0)
                        size.Height = size.Width;
                    else
                        size.Height = 0;
                }
            }
        }

        void IPersistable.Serialize(bool save, IPersistBase pWriter)
        {
            // Persists the last update and plot rectangles, so anchor adjustments after loading
            // compare against the saved areas.
            GeometryUtil.SerializeBounds(save, pWriter, "Paint", ref rcUpdate);
            GeometryUtil.SerializeBounds(save, pWriter, "Draw", ref rcDrawRecalc);
        }

        protected override void OnClear()
        {
            base.OnClear ();
        }
    
    }
}
