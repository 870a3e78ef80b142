/*
 * Part of the Chart control that covers mouse input and a few inherited Control members. Text,
 * BackgroundImage, BackgroundImageLayout, AutoSize and ContextMenuStrip are hidden from designers
 * and return fixed values; every setter except AutoSize's throws NotSupportedException. HitTest
 * turns a point into a child control and the chart element under it. The chart's mouse, tip, URL
 * and data-change events keep their handlers in private delegate fields, and the matching On*
 * methods raise them only while AllowEvents is true. Dispose releases the chart's resources and
 * unhooks the back-color handler.
 */
using DravoTec.WinForms.Internal;
using DravoTec.WinForms.Internal.UI;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Security;
using System.Windows.Forms;

namespace DravoTec.WinForms;

public partial class Chart : System.Windows.Forms.Control, IDeserializationCallback, IFrameClient, IAdornmentHost, IContainerX, IDualData, IDataAmbient, IPaintDCHost, IPersistable, ISerializable, ISupportInitialize, IChartControl
{
	private static object eventKey = new object();

	[Browsable(false)]
	[Bindable(false)]
	[EditorBrowsable(EditorBrowsableState.Never)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public override string Text
	{
		get
		{
			// An empty text, not null: the window system reads it when the handle is created.
			return string.Empty;
		}
		set
		{
			throw new NotSupportedException("Use Titles property instead.");
		}
	}

	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[EditorBrowsable(EditorBrowsableState.Never)]
	[Browsable(false)]
	public override System.Drawing.Image BackgroundImage
	{
		get
		{
			return null;
		}
		set
		{
			throw new NotSupportedException("Use Background property to set an ImageBackground object.");
		}
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Browsable(false)]
	public override ImageLayout BackgroundImageLayout
	{
		get
		{
			return ImageLayout.None;
		}
		set
		{
			throw new NotSupportedException("Use Background property to set an ImageBackground object.");
		}
	}

	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Browsable(false)]
	[EditorBrowsable(EditorBrowsableState.Never)]
	public override bool AutoSize
	{
		get
		{
			return true;
		}
		// Assignments are dropped, so the getter keeps reporting true.
		set
		{
		}
	}

	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[EditorBrowsable(EditorBrowsableState.Never)]
	[Browsable(false)]
	public override ContextMenuStrip ContextMenuStrip
	{
		get
		{
			return null;
		}
		set
		{
			throw new NotSupportedException("Use Commands property instead.");
		}
	}

	/// <summary>
	/// With absoluteLocation, the point is in chart coordinates: GetChildAtPoint finds the child
	/// under it, and x/y are shifted into that child's space. If no child is found, control stays
	/// null and hitTestRoot tests the unshifted point. Without absoluteLocation, the point goes
	/// straight to hitTestRoot, which is also reported as the control.
	/// </summary>
	public HitTestEventArgs HitTest(int x, int y, bool absoluteLocation)
	{
		Control control = null;
		if (absoluteLocation)
		{
			Point pt = new Point(x, y);
			// A SecurityException from the child lookup is swallowed and leaves control null, so
			// the test falls back to hitTestRoot with chart coordinates.
			try
			{
				control = GetChildAtPoint(pt);
			}
			catch (SecurityException)
			{
			}
			if (control != null)
			{
				// Example: a child at Left 10, Top 20 turns point (50, 60) into (40, 40).
				x -= control.Left;
				y -= control.Top;
			}
		}
		else
		{
			control = hitTestRoot;
		}
		// The arguments always describe a single left-button click with zero wheel delta, whatever
		// input led to the call.
		MouseEventArgs clickArgs = new MouseEventArgs(MouseButtons.Left, 1, x, y, 0);
		HitTestItem hitTestItem = control as HitTestItem;
		// A hit child item hands the test to its bar; any other case, including a null control,
		// goes to hitTestRoot.
		IHitTest hitTest = (hitTestItem != null) ? (IHitTest)hitTestItem.GetBar() : hitTestRoot;
		IHitTestElement nTest = hitTest.HitTest(x, y);
		return new HitTestEventArgs(clickArgs, control, nTest);
	}

	/// <summary>
	/// Treats the coordinates as relative to hitTestRoot.
	/// </summary>
	public HitTestEventArgs HitTest(int x, int y)
	{
		return HitTest(x, y, absoluteLocation: false);
	}

	public void UpdateSizeNow()
	{
		RepaintFull();
	}

	public bool ShowPropertiesDialog(object context, int pageNumber)
	{
		// A context that is not an IUIObject reaches the settings frame as null. The resource set
		// is loaded again on each call.
		return ControlFactory.ShowSettings(hitTestRoot, this, context as IUIObject, pageNumber, LoadResourceSet("UI.PropertyFrame", typeof(ResourceSetOptimized)));
	}

	protected override void Dispose(bool disposing)
	{
		// ReleaseResources runs only on explicit disposal, but the back-color subscription is
		// removed on both paths.
		if (disposing)
		{
			ReleaseResources();
		}
		if (backColorSource != null)
		{
			// Unsubscribing stops the source's event from referencing the chart. Clearing the
			// field makes a second Dispose skip this step.
			backColorSource.BackColorChanged -= backColorChangedHandler;
			backColorSource = null;
		}
		base.Dispose(disposing);
	}

	protected override void OnFontChanged(EventArgs e)
	{
		// A font change is folded into the chart's own invalidation with a font reset.
		InvalidateChart(RepaintFlags.ResetFonts);
	}

	/// <summary>
	/// Returns false instead of letting a SecurityException from base.Focus escape.
	/// </summary>
	public bool Focus()
	{
		try
		{
			return base.Focus();
		}
		catch (SecurityException)
		{
			return false;
		}
	}

	public override void Refresh()
	{
		// The chart's layers are invalidated first, so the repaint that base.Refresh triggers
		// recalculates the data area and redraws the frame.
		InvalidateChart(RepaintFlags.Topmost | RepaintFlags.RecalculateMisc | RepaintFlags.RecalculateDataArea | RepaintFlags.RedrawFrame);
		base.Refresh();
	}

	/// <summary>
	/// Synchronized add and remove lock on the chart instance, so concurrent subscriptions do not
	/// lose handlers.
	/// </summary>
	public event ProcessUrlEventHandler ProcessUrl
	{
		[MethodImpl(MethodImplOptions.Synchronized)]
		add
		{
			processUrlHandler += value;
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		remove
		{
			processUrlHandler -= value;
		}
	}

	/// <summary>
	/// Reuses Control's event name with a HitTestEventHandler, so subscribers using a Chart
	/// reference receive hit-test details.
	/// </summary>
	public event HitTestEventHandler MouseClick
	{
		[MethodImpl(MethodImplOptions.Synchronized)]
		add
		{
			mouseClickHandler += value;
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		remove
		{
			mouseClickHandler -= value;
		}
	}

	public event HitTestEventHandler MouseDoubleClick
	{
		[MethodImpl(MethodImplOptions.Synchronized)]
		add
		{
			mouseDoubleClickHandler += value;
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		remove
		{
			mouseDoubleClickHandler -= value;
		}
	}

	public event HitTestEventHandler MouseDown
	{
		[MethodImpl(MethodImplOptions.Synchronized)]
		add
		{
			mouseDownHandler += value;
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		remove
		{
			mouseDownHandler -= value;
		}
	}

	public event HitTestEventHandler MouseUp
	{
		[MethodImpl(MethodImplOptions.Synchronized)]
		add
		{
			mouseUpHandler += value;
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		remove
		{
			mouseUpHandler -= value;
		}
	}

	public event HitTestEventHandler MouseMove
	{
		[MethodImpl(MethodImplOptions.Synchronized)]
		add
		{
			mouseMoveHandler += value;
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		remove
		{
			mouseMoveHandler -= value;
		}
	}

	public event GetTipEventHandler GetTip
	{
		[MethodImpl(MethodImplOptions.Synchronized)]
		add
		{
			getTipHandler += value;
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		remove
		{
			getTipHandler -= value;
		}
	}

	public event PointLabelEventHandler DataChangedByUser
	{
		[MethodImpl(MethodImplOptions.Synchronized)]
		add
		{
			dataChangedByUserHandler += value;
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		remove
		{
			dataChangedByUserHandler -= value;
		}
	}

	/// <summary>
	/// Handlers are stored on highlightAttributes, not on the chart, and these accessors take no
	/// lock.
	/// </summary>
	public event HighlightingEventHandler Highlighting
	{
		add
		{
			highlightAttributes.Highlighting += value;
		}
		remove
		{
			highlightAttributes.Highlighting -= value;
		}
	}

	protected internal void OnProcessUrl(IUIObject uiObject)
	{
		// Raisers are silent while AllowEvents is false, and the null check skips building the
		// arguments when nobody listens.
		if (AllowEvents && processUrlHandler != null)
		{
			processUrlHandler(this, new ProcessUrlEventArgs(uiObject));
		}
	}

	protected internal void OnMouseClick(HitTestEventArgs args)
	{
		if (AllowEvents && mouseClickHandler != null)
		{
			mouseClickHandler(this, args);
		}
	}

	protected internal void OnMouseDoubleClick(HitTestEventArgs args)
	{
		if (AllowEvents && mouseDoubleClickHandler != null)
		{
			mouseDoubleClickHandler(this, args);
		}
	}

	protected internal void OnMouseDown(HitTestEventArgs args)
	{
		if (AllowEvents && mouseDownHandler != null)
		{
			mouseDownHandler(this, args);
		}
	}

	protected internal void OnMouseUp(HitTestEventArgs args)
	{
		if (AllowEvents && mouseUpHandler != null)
		{
			mouseUpHandler(this, args);
		}
	}

	protected internal void OnMouseMove(HitTestEventArgs args)
	{
		if (AllowEvents && mouseMoveHandler != null)
		{
			mouseMoveHandler(this, args);
		}
	}

	protected internal void OnDataChangedByUser(PointLabelEventArgs e)
	{
		if (AllowEvents && dataChangedByUserHandler != null)
		{
			dataChangedByUserHandler(this, e);
		}
	}

	protected internal void OnGetTip(GetTipEventArgs e)
	{
		if (AllowEvents && getTipHandler != null)
		{
			getTipHandler(this, e);
		}
	}

	/// <summary>
	/// Groups the chart's flags, series and point attribute collections, and two label collections
	/// in one object.
	/// </summary>
	private class ChartState
	{
		public MultiFlag Flags;

		public SeriesAttributesCollection Series;

		public PointAttributesCollection Points;

		public ILabelCollection Labels;

		public ILabelCollection KeyLabels;
	}
}
