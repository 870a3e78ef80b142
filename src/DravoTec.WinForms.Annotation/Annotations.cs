/*
 * Connects a collection of chart annotations to a host Chart, turning paint, mouse and keyboard
 * callbacks from the chart into calls on a single AnnotationList and raising public events as
 * shapes are created, selected or deleted. When EnableUI is on, mouse clicks and keys edit the
 * annotations through the list and the toolbar manager. When it is off, clicks and hovering only
 * follow hyperlinks attached to shapes. The list, its selection and its hit-test state (HitObject,
 * HitState) are shared by every handler, so a mouse-down sets up state that the matching mouse-up
 * or double-click then completes. Persistence goes through IPersistable.Serialize, and localized
 * strings come from a lazily loaded resource set.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Resources;
using System.Globalization;
using DravoTec.WinForms;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms.Annotation {
	/// <summary>
	/// A chart extension component that owns the annotation list and the toolbar manager for as
	/// long as it lives; m_chart is filled only by IExtensionX.Attach.
	/// </summary>
	[DesignerAttribute(typeof(LinkedExtensionDesigner))]
	[DefaultProperty("Chart")]
	[ToolboxItem(false)]
	public class Annotations : Component, IExtensionX, IPaintX, IPersistable, IMouseX, IKeyboardX, IDisposable, ILinkedExtension {
		private AnnotationList m_list;
		private AnnotationToolBarManager toolBarMenu;
		private ResourceSet resources;
		private Chart m_chart;
		private MouseEventHandler mouseDown;
		private MouseEventHandler mouseUp;
		private MouseEventHandler mouseMove;
		private AnnotationEventHandler objectCreated;
		private EventHandler selectionChanged;
		private EventHandler selectionDeleted;
		private AnnotationEventHandler click;
		private AnnotationCommandEventHandler internalCommand;
		private AnnotationCommandEventHandler userCommand;
		
		public Annotations() : base()
		{
			this.m_list = new AnnotationList(this);
			this.toolBarMenu = new AnnotationToolBarManager(this);
		}

		/// <summary>
		/// Only an explicit Dispose releases anything. The list items are disposed before the list
		/// and selection are cleared, so they are not lost first; the toolbar reference is nulled
		/// after Release.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (!disposing) {
				return;
			}

			foreach (IDisposable disposable in this.m_list) {
				disposable.Dispose();
			}
			this.m_list.Clear();
			this.m_list.Selection.Clear();

			if (resources != null) {
				this.resources.Dispose();
			}

			if (toolBarMenu != null) {
				toolBarMenu.Release();
				toolBarMenu = null;
			}

			m_chart = null;
			base.Dispose(disposing);
		}
		
		/// <summary>
		/// Persists the list, default colours, the enable flag and the toolbar; saving is passed to
		/// the toolbar and, when false, the loaded list is rebound to this component afterwards.
		/// </summary>
		void IPersistable.Serialize(bool saving, IPersistBase persist) {
			// Temporarily swaps persist.FileVersion for the stored build number (0 unless "_Build"
			// is read) while the annotation data is handled, then restores the caller's version.
			int build = 0;
			int fileVersion = persist.FileVersion;

			// "_Build" is only written or read when bit 2 of persist.Flags is clear; otherwise
			// build stays 0.
			if (((int) persist.Flags & 2) == 0) {
				persist.Serialize("_Build", ref build, build);
			}

			persist.FileVersion = build;
			FileContents contents = (FileContents) persist.FileContents;

			// The list object itself is only persisted when bit 512 of FileContents is set; the
			// colours and the enable flag are persisted either way.
			if (((int) contents & 512) != 0) {
				m_list = (AnnotationList) persist.Serialize("List", m_list, null, (ObjFlags) 580);
			}

			persist.Serialize("DefaultFillColor", ref m_list.FillColor);
			persist.Serialize("DefaultBorderColor", ref m_list.BorderColor);
			persist.Serialize("Enabled", ref m_list.IsSelectionActive, false);
			this.toolBarMenu.SerializeToolBar(saving, persist);
			persist.FileVersion = fileVersion;

			// A freshly loaded list has no owner, so it is pointed back at this component after
			// loading.
			if (!saving) {
				m_list.Annotations = this;
			}
		}
		
		/// <summary>
		/// Uses the invariant culture so the index text never picks up locale digits or separators,
		/// e.g. 12 always becomes "12".
		/// </summary>
		internal string GetCurrentObjectIndexText() {
			return String.Format(CultureInfo.InvariantCulture, "{0}", this.m_list.CurrentObjectIndex);
		}

		/// <summary>
		/// Reattaches or detaches the toolbar, then sets every existing annotation's owner again;
		/// m_chart becomes null when the container is not a Chart. Returns true only on detach.
		/// </summary>
		bool IExtensionX.Attach(IContainerX container) {
			if (container == null) {
				this.toolBarMenu.DetachFromContainer();
			} else {
				this.toolBarMenu.AttachToContainer(container);
			}

			this.m_chart = container as Chart;

			foreach (AnnotationObject current in this.m_list) {
				current.SetOwner(this);
			}

			return container == null;
		}

		ExtensionInfo IExtensionX.ExtensionInfo
		{
			get {
				// A new ExtensionInfo is built on each read.
				ExtensionInfo info = new ExtensionInfo();
				info.Name = "Annotation";
				info.Version = 0;
				return info;
			}
		}

		/// <summary>
		/// Toolbar commands are added only while a chart is attached and the UI is enabled; the
		/// method itself always returns false.
		/// </summary>
		bool IExtensionX.InitializeCommands(CommandCollection commands) {
			if (this.m_chart != null && this.m_list.IsSelectionActive) {
				this.toolBarMenu.AddToolBarCommand(commands);
			}
			return false;
		}
		
		/// <summary>
		/// Expects exactly one word holding a list index, e.g. {"3"} returns List[3]; int.Parse
		/// throws FormatException on non-numeric text.
		/// </summary>
		IUIObject IExtensionX.GetUIObjectFromString(string[] words) {
			if (words.Length != 1) {
				return null;
			}
			
			int index = int.Parse(words[0]);
			return this.List[index];
		}

		bool IPaintX.PaintBackground(IGraphicsEx gx, Rectangle rect, bool hideSelection, int reportDpiX, int reportDpiY) {
			return false;
		}

		/// <summary>
		/// The annotations are arranged in two passes, once before and once after the chart paints;
		/// the bool passed (true here, false in PaintAfter) tells ArrangeObjects which pass it is.
		/// </summary>
		bool IPaintX.PaintBefore(IGraphicsEx gx, Rectangle rect, bool hideSelection, int reportDpiX, int reportDpiY) {
			m_list.ArrangeObjects(gx, rect, hideSelection, true, reportDpiX, reportDpiY);
			return false;
		}

		bool IPaintX.PaintAfter(IGraphicsEx gx, Rectangle rect, bool hideSelection, int reportDpiX, int reportDpiY) {
			m_list.ArrangeObjects(gx, rect, hideSelection, false, reportDpiX, reportDpiY);
			return false;
		}

		bool IPaintX.PaintRecalc(IGraphicsEx gx, Rectangle rect, bool hideSelection) {
			return false;
		}
		
		/// <summary>
		/// With the UI disabled, only a left click does anything, and then only to follow the
		/// clicked shape's link in the same window.
		/// </summary>
		bool IMouseX.MouseDown(MouseEventArgs e) {
			if (!(this.m_list.IsSelectionActive)) {
				if (e.Button != MouseButtons.Left) {
					return false;
				}
				AnnotationObject annotToSelect = this.HitTest(e.X, e.Y);
				return this.handleNavigation(annotToSelect, false);
			}

			// The public MouseDown event fires before any internal handling. Single clicks create
			// or select (left) or mark the hit shape as selected (right); double clicks finish a
			// capture or follow a link (left) or just report whether a shape is hit (right). Other
			// buttons return false.
			this.OnMouseDown(e);
			Keys keys = Control.ModifierKeys;
			bool bMouseHandled = false;

			if (e.Clicks <= 1) {
				if (e.Button == MouseButtons.Left) {
					bMouseHandled = this.HandleCreateOrSelect(e.X, e.Y, keys);
				} else if (e.Button == MouseButtons.Right) {
					bMouseHandled = this.SelectCurrentObject(e.X, e.Y, keys);
				}
			} else {
				if (e.Button == MouseButtons.Left) {
					bMouseHandled = this.HandleCaptureOrHit(e.X, e.Y, keys);
				} else if (e.Button == MouseButtons.Right) {
					bMouseHandled = this.HasSelection(e.X, e.Y, keys);
				}
			}

			return bMouseHandled;
		}
		
		bool IMouseX.MouseUp(MouseEventArgs e) {
			if (!this.m_list.IsSelectionActive) {
				return false;
			}

			Keys keys = Control.ModifierKeys;
			bool bMouseHandled = false;
			this.OnMouseUp(e);

			// Releasing the left button finishes a creation or drag that began on mouse-down;
			// releasing the right button opens the context menu over the hit shape.
			if (e.Button == MouseButtons.Left) {
				bMouseHandled = this.CompleteObjectCreation(e.X, e.Y, keys);
			} else if (e.Button == MouseButtons.Right) {
				bMouseHandled = this.HandleModifyClick(e.X, e.Y, keys);
			}

			return bMouseHandled;
		}
		
		bool IMouseX.MouseMove(MouseEventArgs e) {
			// Hit-tests on every move. Editing takes over when the pointer is over empty space or
			// over a shape that can be moved or modified; otherwise the hovered shape's link is
			// passed to handleNavigation with newWindow true, and the hand cursor is set only when
			// that returns true.
			AnnotationObject currentObject = HitTest(e.X, e.Y);

			if (this.m_list.IsSelectionActive && (currentObject == null || currentObject.AllowModify || currentObject.AllowMove)) {
				OnMouseMove(e);
				Keys keys = Control.ModifierKeys;
				Point ptCurrent = new Point(e.X, e.Y);
				return m_list.HandleMouseMove(ptCurrent, (keys & Keys.Shift) == Keys.Shift);
			}

			if (!handleNavigation(currentObject, true)) {
				return false;
			}
			this.setCursor();
			return true;
		}
		
		/// <summary>
		/// Container.Window is cast to Control; a SecurityException from setting the cursor is
		/// swallowed, so the cursor just stays unchanged.
		/// </summary>
		private void setCursor() {
			try {
				((Control) Container.Window).Cursor = Cursors.Hand;
			} catch(System.Security.SecurityException) {}
		}

		/// <summary>
		/// The order of tries matters: first an object in capture state gets a new drag offset;
		/// then a new annotation of the pending type is created at the click with zero size; then a
		/// non-editable hit shape may navigate; then a drag is tried; and only if all of these fail
		/// is the selection cleared.
		/// </summary>
		internal bool HandleCreateOrSelect(int x, int y, Keys keys) {
			Point pt = new Point(x, y);
			AnnotationObject annotationObject = null;

			if (m_list.HitObject != null && (m_list.HitState & HitFlag.Capture) == HitFlag.Capture) {
				m_list.HitObject.HitTestOffset(x, y);
				m_list.DragOrigin = m_list.LastMousePoint = pt;
				return true;
			}

			annotationObject = this.m_list.CreateAnnotation(this.m_list.AnnotationType, x, y, 0, 0);

			if (annotationObject != null) {
				m_list.HitObject = annotationObject;
				// The new object gets a fixed starting hit state, merged with whatever
				// HitTestOffset reports for the click point.
				m_list.HitState = (HitFlag) 2662;
				m_list.HitState |= m_list.HitObject.HitTestOffset(x, y);
			} else {
				AnnotationObject hitObject = m_list.HitObject;
				if (hitObject != null && !hitObject.AllowModify && !hitObject.AllowMove && handleNavigation(hitObject, false)) {
					return true;
				}
			}

			// BeginDrag gets true only when Shift is the sole modifier. The clear below checks the
			// Shift bit alone, so with Ctrl+Shift held BeginDrag gets false and the selection is
			// still kept.
			if (m_list.BeginDrag(pt, keys == Keys.Shift)) {
				return true;
			}

			if ((keys & Keys.Shift) != Keys.Shift) {
				m_list.ClearActive();
				OnSelectionChanged(EventArgs.Empty);
				toolBarMenu.UpdateCommandStates();
			}
			return false;
		}
		
		/// <summary>
		/// Called on left mouse-up. ObjectCreated fires only when a type was pending, and
		/// AnnotationType is then reset to null, so each chosen type creates one object.
		/// </summary>
		internal bool CompleteObjectCreation(int x, int y, Keys keys) {
			Point ptCurrent = new Point(x, y);

			if (!(m_list.HandleMouseDown(ptCurrent, keys == Keys.Shift))) {
				return false;
			}

			if (m_list.AnnotationType != null) {
				OnObjectCreated(new AnnotationEventArgs(m_list.HitObject));
			}

			OnSelectionChanged(EventArgs.Empty);
			m_list.AnnotationType = null;
			toolBarMenu.UpdateCommandStates();
			return true;
		}
		
		/// <summary>
		/// Right single click: selects the hit shape only if its hit state carries Modify; Shift
		/// adds it to the selection instead of replacing it.
		/// </summary>
		internal bool SelectCurrentObject(int x, int y, Keys keys) {
			if (m_list.HitObject == null) {
				return false;
			}

			if ((m_list.HitState & HitFlag.Modify) != HitFlag.Modify) {
				return false;
			}

			m_list.UpdateObjectSelection(m_list.HitObject, (keys & Keys.Shift) == Keys.Shift, true);
			OnSelectionChanged(EventArgs.Empty);
			return true;
		}
		
		/// <summary>
		/// Shows the context menu in Modify mode at the client point of the release, then refreshes
		/// the toolbar so the menu commands match the current selection.
		/// </summary>
		internal bool HandleModifyClick(int x, int y, Keys keys) {
			if (m_list.HitObject == null) {
				return false;
			}

			if ((m_list.HitState & HitFlag.Modify) == 0) {
				return false;
			}

			Point ptCurrent = Point.Empty;
			ptCurrent.X = x;
			ptCurrent.Y = y;
			toolBarMenu.ShowContextMenu(ptCurrent, AnnotationMode.Modify);
			toolBarMenu.UpdateCommandStates();
			return true;
		}

		/// <summary>
		/// Clears Capture before completing so a later click is not treated as a capture again, and
		/// returns true whatever CompleteObjectCreation reports. Without Capture, a double click
		/// follows the hit shape's link in the same window.
		/// </summary>
		internal bool HandleCaptureOrHit(int x, int y, Keys keys) {
			if ((m_list.HitState & HitFlag.Capture) == HitFlag.Capture) {
				m_list.HitState &= (~HitFlag.Capture);
				CompleteObjectCreation(x, y, keys);
				return true;
			}
			return this.handleNavigation(m_list.HitObject, false);
		}
		
		/// <summary>
		/// The coordinates and keys are not consulted; the result depends only on whether a hit
		/// object is recorded.
		/// </summary>
		internal bool HasSelection(int x, int y, Keys keys) {
			if (m_list.HitObject != null) {
				return true;
			}
			return false;
		}

		/// <summary>
		/// Returns false for a null shape or a missing or empty link; newWindow is passed through to
		/// NavigateToHyperlink.
		/// </summary>
		private bool handleNavigation(AnnotationObject annotation, bool newWindow) {
			Link link = null;

			if (annotation != null) {
				link = annotation.Link;
			}

			if (link == null || ((ILink) link).IsEmpty) {
				return false;
			}

			// Container is m_chart, so navigation goes through the attached chart.
			Container.NavigateToHyperlink(link, newWindow);
			return true;
		}
		
		/// <summary>
		/// Keys are handled only with the UI enabled; the Ctrl bit in KeyData makes C, V and X act
		/// as copy, paste and cut.
		/// </summary>
		bool IKeyboardX.KeyDown(KeyEventArgs e) {
			if (!(this.m_list.IsSelectionActive)) {
				return false;
			}

			Keys keyData = e.KeyData;
			Keys keyCode = e.KeyCode;
			bool modified = false;
			Point ptCurrent = Point.Empty;

			if ((keyData & Keys.Control) != 0) {
				modified = true;
			}

			switch (keyCode) {
			case Keys.Escape:
				// Escape sends a synthetic input at (0,0) with the final flag true, which lets the
				// list abort what it is doing.
				ptCurrent.Y = ptCurrent.X = 0;
				return m_list.ProcessMouseInput(ptCurrent, false, true);

			// Insert creates a 50×50 object of the pending type at the current cursor position,
			// converted to window client coordinates, and makes it the only selection; it reports
			// handled even when nothing was created.
			case Keys.Insert: {
				Control window = (Control) Container.Window;
				ptCurrent = window.PointToClient(Control.MousePosition);
				AnnotationObject sel = m_list.CreateAnnotation(m_list.AnnotationType, ptCurrent.X, ptCurrent.Y, 50, 50);
				if (sel != null) {
					OnObjectCreated(new AnnotationEventArgs(sel));
					m_list.UpdateObjectSelection(sel, false, false);
					OnSelectionChanged(EventArgs.Empty);
					toolBarMenu.UpdateCommandStates();
				}
				return true;
			}

			case Keys.Delete:
				// Delete reports unhandled, and raises no event, when nothing was removed.
				if (!m_list.RemoveSelectedObjects()) {
					return false;
				}
				OnSelectionDeleted(EventArgs.Empty);
				toolBarMenu.UpdateCommandStates();
				return true;

			// The clipboard keys always return false, whether or not Ctrl was held.
			case Keys.C:
				if (modified) {
					m_list.CopySelectionToClipboard();
				}
				return false;

			case Keys.V:
				if (modified) {
					m_list.PasteFromClipboard();
				}
				return false;

			// Cut raises SelectionDeleted without checking what RemoveSelectedObjects returned,
			// and does not refresh command states.
			case Keys.X:
				if (modified) {
					m_list.CopySelectionToClipboard();
					m_list.RemoveSelectedObjects();
					OnSelectionDeleted(EventArgs.Empty);
				}
				return false;
			}

			return false;
		}
		
		bool IKeyboardX.KeyUp(KeyEventArgs e) {
			return false;
		}

		bool IKeyboardX.SetFocus(bool hasFocus) {
			return false;
		}
		
		/// <summary>
		/// Prefixes the namespace, e.g. "Strings" becomes "DravoTec.WinForms.Annotation.Strings",
		/// matching how embedded resources in this assembly are named.
		/// </summary>
		internal static string GetQualifiedResourceName(string name) {
			return (typeof (Annotations).Namespace) + "." + name;
		}

		internal static ResourceManager CreateResourceManager(string baseName, Type usingResourceSet) {
			return new ResourceManager(GetQualifiedResourceName(baseName), typeof (Annotations).Assembly, usingResourceSet);
		}

		internal ResourceSet LoadResourceSet(string baseName, Type usingResourceSet) {
			ResourceManager resourceManager = CreateResourceManager(baseName, usingResourceSet);
			// Loads the set for the current UI culture, creating it if needed and falling back to
			// parent cultures.
			return resourceManager.GetResourceSet(CultureInfo.CurrentUICulture, true, true);
		}

		/// <summary>
		/// The set is cached after the first load, so a later change of UI culture does not reload
		/// it.
		/// </summary>
		internal void EnsureResourcesLoaded() {
			if (resources == null) {
				resources = LoadResourceSet("Strings", null);
			}
		}

		internal string GetResourceString(string key) {
			if (resources == null) {
				this.EnsureResourcesLoaded();
			}
			
			return resources.GetString(key);
		}

		internal IContainerX Container {
			get { return m_chart; }
		}
		
		/// <summary>
		/// Reports whether any handler is attached to the private Click event.
		/// </summary>
		internal bool HasEvent
		{
			get { return (click != null); }
		}
		
		[Browsable(false)]
		public Chart Chart
		{
			get { return m_chart; }
			// Only moves this component between the two charts' Extensions collections; m_chart
			// itself is changed only through Attach.
			set
			{
				if (m_chart == value) {
					return;
				}

				if (m_chart != null) {
					m_chart.Extensions.Remove(this);
				}

				if (value != null) {
					value.Extensions.Add(this);
				}
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Type NewObjectType {
			get { return this.m_list.AnnotationType; }
			// Setting a type arms the next left click (or Insert) to create that kind of object;
			// the toolbar is refreshed so its command states match.
			set { this.m_list.AnnotationType = value; this.toolBarMenu.UpdateCommandStates(); }
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public AnnotationList List {
			get { return this.m_list; }
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public AnnotationListBase SelectionList {
			get { return this.m_list.Selection; }
		}

		/// <summary>
		/// Switches between editing mode and link-following mode for mouse and keyboard, and is
		/// persisted as "Enabled".
		/// </summary>
		[DefaultValue(false)]
		public bool EnableUI {
			get { return this.m_list.IsSelectionActive; }
			set {
				this.m_list.IsSelectionActive = value;
				this.toolBarMenu.UpdateCommandStates();
			}
		}
		
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public ToolBar ToolBar {
			get { return this.toolBarMenu.GetToolBar(); }
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public CommandCollection Commands {
			get { return this.toolBarMenu.GetCommands(); }
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public System.Drawing.Color DefaultFillColor {
			get { return this.m_list.FillColor; }
			set { this.m_list.FillColor = value; this.toolBarMenu.UpdateCommandStates(); }
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public System.Drawing.Color DefaultBorderColor {
			get { return this.m_list.BorderColor; }
			set { this.m_list.BorderColor = value; this.toolBarMenu.UpdateCommandStates(); }
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool IsDirty {
			// Reads and writes the list's dirty flag directly, with no toolbar refresh or event.
			get { return this.m_list.isDirty; }
			set { this.m_list.isDirty = value; }
		}
		
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public AnnotationObject HitTest(int x, int y) {
			// Uses a local flags value, so the hit test leaves the list's stored HitState
			// untouched.
			HitFlag flags = HitFlag.NoHit;
			return this.List.HitTestObject(new Point(x, y), ref flags);
		}

		public event MouseEventHandler MouseDown {
			// Synchronized accessors lock on the instance while the handler field is changed.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { mouseDown += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { mouseDown -= value; }
		}
		
		public event MouseEventHandler MouseUp
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { mouseUp += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { mouseUp -= value; }
		}
		
		public event MouseEventHandler MouseMove
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { mouseMove += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { mouseMove -= value; }
		}
		
		public event AnnotationEventHandler ObjectCreated
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { objectCreated += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { objectCreated -= value; }
		}
		
		public event EventHandler SelectionChanged
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { selectionChanged += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { selectionChanged -= value; }
		}
		
		public event EventHandler SelectionDeleted
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { selectionDeleted += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { selectionDeleted -= value; }
		}
		
		private event AnnotationEventHandler Click
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { click += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { click -= value; }
		}
		
		public event AnnotationCommandEventHandler InternalCommand
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { internalCommand += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { internalCommand -= value; }
		}
		
		public event AnnotationCommandEventHandler UserCommand
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { userCommand += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { userCommand -= value; }
		}
		
		/// <summary>
		/// Each raiser is virtual so a subclass can react before or instead of the handlers; the
		/// null check skips the call when no handler is attached.
		/// </summary>
		protected internal virtual void OnMouseDown(MouseEventArgs e) {
			if (null != this.mouseDown) {
				this.mouseDown(this, e);
			}
		}
		
		protected internal virtual void OnMouseUp(MouseEventArgs e) {
			if (null != this.mouseUp) {
				this.mouseUp(this, e);
			}
		}
		
		protected internal virtual void OnMouseMove(MouseEventArgs e) {
			if (null != this.mouseMove) {
				this.mouseMove(this, e);
			}
		}
		
		protected internal virtual void OnObjectCreated(AnnotationEventArgs e) {
			if (null != this.objectCreated) {
				this.objectCreated(this, e);
			}
		}
		
		protected internal virtual void OnSelectionChanged(EventArgs e) {
			if (null != this.selectionChanged) {
				this.selectionChanged(this, e);
			}
		}
		
		protected internal virtual void OnSelectionDeleted(EventArgs e) {
			if (null != this.selectionDeleted) {
				this.selectionDeleted(this, e);
			}
		}

		protected internal virtual void OnInternalCommand(AnnotationCommandEventArgs e) {
			if (null != this.internalCommand) {
				this.internalCommand(this, e);
			}
		}

		protected internal virtual void OnUserCommand(AnnotationCommandEventArgs e) {
			if (null != this.userCommand) {
				this.userCommand(this, e);
			}
		}

		protected internal virtual void OnClick(AnnotationEventArgs e) {
			if (null != this.click) {
				this.click(this, e);
			}
		}
	}
}
