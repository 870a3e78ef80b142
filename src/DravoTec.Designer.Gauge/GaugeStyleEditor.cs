/*
 * The style picker's grid. The gauge's style-editor service lays out and draws the styles; this
 * control feeds it the styles, scrolls it (FirstItem), passes the mouse on and reports the choice:
 * hovering selects a style, a click confirms it (DrawImage), Escape gives up (Cancel). The tool
 * tip tells how fast the gauge draws the style in its current border context, from the style
 * performance table shipped with the designer.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using DravoTec.Designer.Gauge.Services;
using DravoTec.Designer.Gauge.StylePerformances;

internal class GaugeStyleEditor : Control
{
	private readonly IStyleEditorService service;
	private readonly IStyleEditorAttribute attribute;
	private readonly ArrayList elements = new ArrayList();
	private readonly ToolTip toolTip = new ToolTip();
	private object initialStyle;

	/// <summary>Raised when the picker is left without a choice (Escape).</summary>
	public event EventHandler Cancel;

	/// <summary>Raised when a style is clicked, confirming the selection.</summary>
	public event EventHandler DrawImage;

	public GaugeStyleEditor(DesignSite gaugeCode, IWindowsFormsEditorService editorService, IStyleEditorAttribute attribute)
	{
		this.attribute = attribute;
		service = (IStyleEditorService)gaugeCode.GetService(typeof(IStyleEditorService));
		if (service == null)
			throw new InvalidOperationException("The gauge offers no style editor service.");
		service.LoadStyles();
		SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint | ControlStyles.Selectable, true);
		BackColor = service.BackColor;
		Size cell = service.SubPanelSize;
		int columns = attribute != null ? Math.Max(1, attribute.Columns) : 3;
		int rows = attribute != null ? Math.Max(1, attribute.DisplayedRows) : 3;
		Size = new Size(cell.Width * columns, cell.Height * rows);
	}

	/// <summary>Offers a style in the grid.</summary>
	public void AddElement(NamedItemKey element)
	{
		elements.Add(element);
		service.AddStyle(element.GetItem());
	}

	/// <summary>Marks the style the property has now: it starts selected.</summary>
	public void AddFlatList(NamedItemKey element)
	{
		initialStyle = element.GetItem();
		service.SelectedStyle = initialStyle;
	}

	public object SelectedStyle
	{
		get { return service.SelectedStyle; }
	}

	/// <summary>True once a style other than the starting one is selected.</summary>
	public bool IsModified
	{
		get
		{
			object selected = service.SelectedStyle;
			return selected != null && !selected.Equals(initialStyle);
		}
	}

	/// <summary>Height of one row of styles.</summary>
	public int ItemHeight
	{
		get { return service.SubPanelSize.Height; }
	}

	/// <summary>Number of rows of styles.</summary>
	public int ItemsCount
	{
		get { return service.RowCount; }
	}

	/// <summary>The first row shown.</summary>
	public int FirstItem
	{
		get { return service.CurrentRow; }
		set
		{
			service.CurrentRow = value;
			Invalidate();
		}
	}

	public bool IsElementVisible(NamedItemKey element)
	{
		return element != null && service.ContainsStyle(element.GetItem());
	}

	/// <summary>The number of rows shown and the row that holds the element.</summary>
	public void GetVisibleElements(NamedItemKey element, out int visibleCount, out int firstVisible)
	{
		int column, row;
		service.GetIndexes(element.GetItem(), out column, out row);
		visibleCount = attribute != null ? attribute.DisplayedRows : Math.Max(1, ClientSize.Height / Math.Max(1, ItemHeight));
		firstVisible = Math.Max(0, row);
	}

	protected override void OnPaint(PaintEventArgs e)
	{
		base.OnPaint(e);
		service.OnPaint(e.Graphics);
	}

	protected override void OnMouseMove(MouseEventArgs e)
	{
		base.OnMouseMove(e);
		object before = service.SelectedStyle;
		service.OnMouseMove(e.Location);
		if (!object.Equals(before, service.SelectedStyle))
		{
			Invalidate();
			toolTip.SetToolTip(this, DescribeSelected());
		}
	}

	protected override void OnMouseClick(MouseEventArgs e)
	{
		base.OnMouseClick(e);
		service.OnMouseMove(e.Location);
		if (e.Button == MouseButtons.Left && DrawImage != null)
			DrawImage(this, EventArgs.Empty);
	}

	protected override bool ProcessDialogKey(Keys keyData)
	{
		if (keyData == Keys.Escape)
		{
			service.SelectedStyle = initialStyle;
			if (Cancel != null)
				Cancel(this, EventArgs.Empty);
			return true;
		}
		if (keyData == Keys.Enter)
		{
			if (DrawImage != null)
				DrawImage(this, EventArgs.Empty);
			return true;
		}
		return base.ProcessDialogKey(keyData);
	}

	/// <summary>The selected style's name and how fast it draws in the gauge's context.</summary>
	private string DescribeSelected()
	{
		object selected = service.SelectedStyle;
		if (selected == null)
			return string.Empty;
		NamedItemKey key = new NamedItemKey(selected);
		StylePerformanceContextType context = StylePerformanceContextType.NotDefined;
		try
		{
			context = (StylePerformanceContextType)Enum.Parse(typeof(StylePerformanceContextType), service.StylePerformanceContext, true);
		}
		catch (ArgumentException)
		{
		}
		StylePerformanceCache cache = StylePerformanceCache.GetInstance();
		cache.Load();
		StylePerformanceType performance = cache.GetStylePerformance(key, context);
		if (performance == StylePerformanceType.NotDefined)
			return key.GetName();
		return string.Format("{0} ({1})", key.GetName(), performance);
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing)
			toolTip.Dispose();
		base.Dispose(disposing);
	}
}
