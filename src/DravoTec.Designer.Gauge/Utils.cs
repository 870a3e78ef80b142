/*
 * Provides designer-side helpers for a gauge designer. A DataGrid subclass binds a DataTable,
 * sizes its columns to their content, paints its own headers with sort arrows and tells
 * subscribers about cell clicks. Late-bound wrappers reach the EnvDTE automation model and web
 * design services through reflection, and the file locators use them to turn a path into a file.
 * Smaller pieces include a name-plus-type key, a style performance table loaded once from an XML
 * resource, theme colors, a DesignBinding wrapper and a distance function. Most grid members cast
 * DataSource to DataView, so a Bind method must run first, and the style cache needs Load before
 * lookups.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Xml.Serialization;
using DravoTec.Designer.Gauge.StylePerformances;
using DravoTec.Designer.Gauge;
/// <summary>
/// Binds one DataTable through a DataView and one table style, stretches the last column over the
/// remaining width, and draws row and column headers over the base painting. The sort fields here
/// only choose which arrow gets drawn.
/// </summary>
internal class SortableDataGrid : System.Windows.Forms.DataGrid {
    private readonly System.Drawing.Image sortAscendingImage;
    private readonly System.Drawing.Image sortDescendingImage;
    private readonly System.Drawing.Image currentRowImage;
    /// <summary>
    /// Paired with sortColumn: -1 with None means no column shows an arrow.
    /// </summary>
    private SortableDataGrid.SortDirection sortDirection;
    private int sortColumn;
    /// <summary>
    /// Column whose values identify a row for GetMetaData and SelectByMetaData; it is hidden
    /// instead of shown.
    /// </summary>
    private System.Data.DataColumn metaDataColumn;
    private System.EventHandler selectionChanged;
    /// <summary>
    /// Gates hover selection in OnMouseMove; it is separate from the DataView flags that
    /// SetEditAllowed sets.
    /// </summary>
    private bool allowEditing = false;
    public SortableDataGrid() {
        base.CaptionVisible = false;
        System.Windows.Forms.DataGridTableStyle tableStyle = new System.Windows.Forms.DataGridTableStyle();
        tableStyle.AllowSorting = true;
        base.AllowSorting = true;
        // This is the style GetTableStyle returns as TableStyles[0]; binding remaps and refills it
        // rather than adding another.
        base.TableStyles.Add(tableStyle);
        System.Drawing.Bitmap arrows = GaugeDesignerHelpers.LoadImageResource("Arrows");
        System.Windows.Forms.ImageList imageList = new System.Windows.Forms.ImageList();
        imageList.TransparentColor = System.Drawing.Color.Magenta;
        // AddStrip cuts the strip into ImageSize-wide pieces (16x16 by default), so it must hold
        // at least three, in the order current-row, descending, ascending.
        imageList.Images.AddStrip((System.Drawing.Image) arrows);
        sortAscendingImage = imageList.Images[2];
        sortDescendingImage = imageList.Images[1];
        currentRowImage = imageList.Images[0];
        // Makes the row header just wide enough for the current-row marker, e.g. a 16-pixel image
        // gives 19.
        base.RowHeaderWidth = currentRowImage.Width + 3;
        ResetSort();
    }
    /// <summary>
    /// Synchronized locks on the grid instance, so concurrent adds and removes don't lose updates
    /// to the delegate.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
    public void AddSelectionChanged(System.EventHandler handler) {
        selectionChanged += handler;
    }
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
    public void RemoveSelectionChanged(System.EventHandler handler) {
        selectionChanged -= handler;
    }
    public void BindTable(System.Data.DataTable table) {
        BindTableWithMetaData(table, (System.Data.DataColumn) null);
    }
    /// <summary>
    /// Each column gets a fresh text-box style mapped by name, except the meta-data column, which
    /// is marked Hidden on the caller's DataColumn itself. Styles must be rebuilt before binding
    /// and sizing, since AutoSizeColumns looks them up by column name.
    /// </summary>
    public void BindTableWithMetaData(System.Data.DataTable table, System.Data.DataColumn metaData) {
        metaDataColumn = metaData;
        System.Data.DataView view = new System.Data.DataView(table);
        GetTableStyle().MappingName = table.TableName;
        GetTableStyle().GridColumnStyles.Clear();
        System.Windows.Forms.DataGridColumnStyle columnStyle;
        foreach (System.Data.DataColumn column in table.Columns) {
            // Reference comparison: only the exact DataColumn instance passed in is hidden.
            if (metaData == column) {
                column.ColumnMapping = System.Data.MappingType.Hidden;
            } else {
                columnStyle = new System.Windows.Forms.DataGridTextBoxColumn();
                columnStyle.MappingName = column.ColumnName;
                if (column.Caption == null || column.Caption==string.Empty) {
                    columnStyle.HeaderText = column.ColumnName;
                } else {
                    columnStyle.HeaderText = column.Caption;
                }
                // Any width change, including the one AutoSizeColumns makes, re-runs
                // StretchLastColumn.
                columnStyle.WidthChanged += new System.EventHandler(this.OnColumnWidthChanged);
                GetTableStyle().GridColumnStyles.Add(columnStyle);
            }
        }
        // The empty data member binds the view itself; the rest of the class casts DataSource back
        // to DataView.
        SetDataBinding(view,"");
        AutoSizeColumns();
    }
    /// <summary>
    /// Each styled column gets the width of its widest measured text among null (shown as
    /// NullText), the header text and every cell value. Text is padded by FormatCellText and padded
    /// again here, so two spaces sit on each side. Widths are truncated to int. The hidden
    /// meta-data column has no style and is skipped.
    /// </summary>
    private void AutoSizeColumns() {
        using (System.Drawing.Graphics graphics = CreateGraphics()) {
            System.Data.DataTable table=((System.Data.DataView) base.DataSource).Table;
            System.Windows.Forms.DataGridColumnStyle columnStyle;
            System.Collections.ArrayList values;
            int width;
            foreach (System.Data.DataColumn column in table.Columns) {
                columnStyle = GetTableStyle().GridColumnStyles[column.ColumnName];
                if (columnStyle != null) {
                    values = new System.Collections.ArrayList();
                    values.Add(null);
                    values.Add(columnStyle.HeaderText);
                    foreach (System.Data.DataRow row in table.Rows) {
                        values.Add(row[column]);
                    }
                    width = 0;
                    foreach (object value in values) {
                        width = System.Math.Max(width, (int) graphics.MeasureString(string.Format(" {0} ", FormatCellText(value, columnStyle)), Font).Width);
                    }
                    columnStyle.Width = width;
                }
            }
        }
        StretchLastColumn();
    }
    /// <summary>
    /// Uses the current thread culture, so numbers and dates are sized as that culture would show
    /// them. Only a real null becomes NullText; DBNull formats through its own ToString.
    /// </summary>
    private static string FormatCellText(object value, System.Windows.Forms.DataGridColumnStyle columnStyle) {
        System.Globalization.CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentCulture;
        string format=" {0} ";
        object[] args = new object[1];
        args[0] = value==null?columnStyle.NullText:value;
        return string.Format(culture, format, args);
    }
    /// <summary>
    /// Returns CurrentCell.RowNumber when it lies in 0..Count-1, otherwise -1; e.g. with 3 rows and
    /// the cursor on the append row (RowNumber 3) the result is -1.
    /// </summary>
    private int GetCurrentRowIndex() {
        for (int index = 0; index < GetCurrencyManager().Count; index++) {
            if (base.CurrentCell.RowNumber == index) {
                return index;
            }
        }
        return -1;
    }
    /// <summary>
    /// Reads the meta-data cell from the underlying table row at the current grid position. Returns
    /// null when no row is current, and throws if no meta-data column was bound.
    /// </summary>
    public object GetMetaData() {
        if (metaDataColumn == null) {
            throw new System.InvalidOperationException("You should define a meta-data column in the binding.");
        }
        int index = GetCurrentRowIndex();
        if (index>=0) {
            System.Data.DataView view=(System.Data.DataView) base.DataSource;
            System.Data.DataRow row = view.Table.Rows[index];
            return row[metaDataColumn];
        }
        return null;
    }
    /// <summary>
    /// Selects every row whose meta-data value Equals the argument; rows that were already selected
    /// stay selected.
    /// </summary>
    public void SelectByMetaData(object metaData) {
        if (metaDataColumn == null) {
            throw new System.InvalidOperationException("You should define a meta-data column in the binding.");
        }
        System.Data.DataView view=(System.Data.DataView) base.DataSource;
        for (int index = 0; index < GetCurrencyManager().Count; index++) {
            System.Data.DataRow row = view.Table.Rows[index];
            if (row[metaDataColumn].Equals(metaData)) {
                base.Select(index);
            }
        }
    }
    public bool IsEditAllowed() {
        System.Data.DataView view=(System.Data.DataView) base.DataSource;
        return view.AllowEdit;
    }
    /// <summary>
    /// One flag controls edit, delete and add on the bound view together.
    /// </summary>
    public void SetEditAllowed(bool allowed) {
        System.Data.DataView view=(System.Data.DataView) base.DataSource;
        view.AllowEdit=allowed;
        view.AllowDelete=allowed;
        view.AllowNew=allowed;
    }
    public bool GetAllowEditing() {
        return allowEditing;
    }
    public void SetAllowEditing(bool value) {
        allowEditing = value;
    }
    private void ResetSort() {
        sortDirection=SortableDataGrid.SortDirection.None;
        sortColumn = -1;
    }
    /// <summary>
    /// Stretching again after a resize keeps the last column filling the new client width.
    /// </summary>
    protected override void OnSizeChanged(System.EventArgs e) {
        base.OnSizeChanged(e);
        StretchLastColumn();
    }
    private System.Windows.Forms.CurrencyManager GetCurrencyManager() {
        return (System.Windows.Forms.CurrencyManager) base.BindingContext[base.DataSource];
    }
    private System.Windows.Forms.DataGridTableStyle GetTableStyle() {
        return base.TableStyles[0];
    }
    /// <summary>
    /// Sets the last column to the width left after the row header and all other columns; e.g.
    /// available 396, header 19 and columns 100 and 120 give the last column 157. If the others
    /// already fill the space, it keeps its width. Setting the width raises WidthChanged and
    /// re-enters here, but the last column is not in the sum, so the same width comes out.
    /// </summary>
    private void StretchLastColumn() {
        if (GetTableStyle().GridColumnStyles.Count==0) {
            return;
        }
        int usedWidth = GetTableStyle().RowHeaderWidth;
        for (int index = 0; index < (GetTableStyle().GridColumnStyles.Count-1); index++) {
            usedWidth+=GetTableStyle().GridColumnStyles[index].Width;
        }
        if (usedWidth<GetAvailableWidth()) {
            GetTableStyle().GridColumnStyles[GetTableStyle().GridColumnStyles.Count-1].Width=GetAvailableWidth()-usedWidth;
        }
    }
    private void OnColumnWidthChanged(object sender, System.EventArgs e) {
        StretchLastColumn();
    }
    /// <summary>
    /// Client width less 4 pixels, and less the vertical scroll bar width while that bar is
    /// visible.
    /// </summary>
    private int GetAvailableWidth() {
        int width = ClientSize.Width - 4;
        if (base.VertScrollBar.Visible) {
            width-= System.Windows.Forms.SystemInformation.VerticalScrollBarWidth;
        }
        return width;
    }
    /// <summary>
    /// Adds each row's cell height, counting row 0 twice, plus two horizontal scroll bar heights.
    /// E.g. three 18-pixel rows give 72 plus twice the bar height; an empty grid gives just the two
    /// bar heights.
    /// </summary>
    public int GetGridHeight() {
        int height = 0;
        for (int index = 0; index < GetCurrencyManager().Count; index++) {
            System.Drawing.Rectangle bounds = GetCellBounds(index,0);
            if (index==0) {
                height+=bounds.Height;
            }
            height+=bounds.Height;
        }
        height+=System.Windows.Forms.SystemInformation.HorizontalScrollBarHeight*2;
        return height;
    }
    /// <summary>
    /// A header click on a different column starts at Ascending; clicking the same column flips
    /// between Ascending and Descending. sortColumn starts at -1, so the first header click always
    /// takes the new-column path. Cell clicks raise selectionChanged instead. With AllowSorting
    /// off, cell clicks raise nothing either.
    /// </summary>
    protected override void OnMouseUp(System.Windows.Forms.MouseEventArgs e) {
        base.OnMouseUp(e);
        if (!base.AllowSorting) {
            return;
        }
        System.Windows.Forms.DataGrid.HitTestInfo hitInfo=HitTest(e.X,e.Y);
        if (hitInfo.Type==System.Windows.Forms.DataGrid.HitTestType.ColumnHeader) {
            if (sortColumn!=hitInfo.Column) {
                sortColumn=hitInfo.Column;
                sortDirection=SortableDataGrid.SortDirection.Ascending;
            }
            else {
                if (sortDirection==SortableDataGrid.SortDirection.Descending) {
                    sortDirection=SortableDataGrid.SortDirection.Ascending;
                }
                else {
                    sortDirection=SortableDataGrid.SortDirection.Descending;
                }
            }
            base.Invalidate();
        }
        else {
            if (hitInfo.Type==System.Windows.Forms.DataGrid.HitTestType.Cell) {
                if (selectionChanged!=null) {
                    selectionChanged(this, System.EventArgs.Empty);
                }
            }
        }
    }
    /// <summary>
    /// Custom headers are drawn after the base paint so they cover the grid's own headers.
    /// </summary>
    protected override void OnPaint(System.Windows.Forms.PaintEventArgs e) {
        base.OnPaint(e);
        PaintRowHeaders(e);
        PaintColumnHeaders(e);
    }
    private void PaintRowHeaders(System.Windows.Forms.PaintEventArgs e) {
        // Fills the row header strip one pixel wider than RowHeaderWidth, then draws the marker at
        // the current row's top.
        using (System.Drawing.Brush backgroundBrush=new System.Drawing.SolidBrush(ThemeColors.GetControlColor())) {
            e.Graphics.FillRectangle(backgroundBrush, new System.Drawing.Rectangle(new System.Drawing.Point(0,0),new System.Drawing.Size(base.RowHeaderWidth+1,ClientSize.Height)));
        }
        if (GetCurrentRowIndex()>=0) {
            e.Graphics.DrawImage(currentRowImage, new System.Drawing.Point(0,GetCellBounds(GetCurrentRowIndex(),0).Y));
        }
    }
    private void PaintColumnHeaders(System.Windows.Forms.PaintEventArgs e) {
        // x starts at 1 and advances by each column's width; the -1 pass stands for the row
        // header, so the first data column starts after it.
        int x = 1;
        // Header height is row 0's cell height plus 2.
        int headerHeight=GetCellBounds(0,0).Height+2;
        System.Drawing.Rectangle headerBounds = new System.Drawing.Rectangle(System.Drawing.Point.Empty,new System.Drawing.Size(GetAvailableWidth(),headerHeight+2));
        using (System.Drawing.Brush backgroundBrush=DesignerUtilities.CreateHeaderBrush(new System.Drawing.Point(0,0),new System.Drawing.Point(0,headerHeight+5))) {
            e.Graphics.FillRectangle(backgroundBrush, headerBounds);
        }
        for (int columnIndex=-1; columnIndex<GetTableStyle().GridColumnStyles.Count; columnIndex++) {
            System.Windows.Forms.DataGridColumnStyle columnStyle=(columnIndex==-1?null:GetTableStyle().GridColumnStyles[columnIndex]);
            int columnWidth;
            if (columnStyle==null) {
                columnWidth=base.RowHeaderWidth;
            }
            else {
                columnWidth=GetCellBounds(0,columnIndex).Width;
            }
            if (columnStyle!=null) {
                // Zero-width columns are skipped before x advances, so they take no room in the
                // painted header.
                if (columnStyle.Width == 0) {
                    continue;
                } 
                DrawColumnSeparator(x,headerHeight,e);
                using (System.Drawing.SolidBrush textBrush = new System.Drawing.SolidBrush(System.Drawing.Color.White)) {
                    using (System.Drawing.StringFormat format=new System.Drawing.StringFormat()) {
                        format.LineAlignment=System.Drawing.StringAlignment.Center;
                        e.Graphics.DrawString(string.Format(" {0}", columnStyle.HeaderText.Trim()), GetTableStyle().HeaderFont, textBrush, new System.Drawing.Point(x,headerHeight/2), format);
                    }
                }
                // The arrow is right-aligned in the column using the ascending image's width; both
                // images come from the same strip, so they share that width.
                if (sortColumn==columnIndex && sortDirection!=SortableDataGrid.SortDirection.None) {
                    e.Graphics.DrawImage((sortDirection==SortableDataGrid.SortDirection.Descending?sortDescendingImage:sortAscendingImage), new System.Drawing.Point(x+columnWidth-sortAscendingImage.Width,0));
                }
            }
            x+=columnWidth;
        }
        // The gray border is drawn last, over the header band.
        using (System.Drawing.Pen borderPen=new System.Drawing.Pen(System.Drawing.Color.Gray, 1)) {
            e.Graphics.DrawRectangle(borderPen, new System.Drawing.Rectangle(System.Drawing.Point.Empty,new System.Drawing.Size(GetAvailableWidth(),headerHeight+2)));
        }
    }
    /// <summary>
    /// Two half-transparent lines side by side, dark at x-1 and light at x, each stopping 2 pixels
    /// short of both ends.
    /// </summary>
    private void DrawColumnSeparator(int x, int height, System.Windows.Forms.PaintEventArgs e) {
        using (System.Drawing.Pen lightPen = new System.Drawing.Pen(System.Drawing.Color.FromArgb(50,System.Drawing.Color.White), 1)) {
            e.Graphics.DrawLine(lightPen, new System.Drawing.Point(x,2),new System.Drawing.Point(x,height-2));
        }
        using (System.Drawing.Pen darkPen = new System.Drawing.Pen(System.Drawing.Color.FromArgb(50,System.Drawing.Color.Black), 1)) {
            e.Graphics.DrawLine(darkPen, new System.Drawing.Point(x-1,2),new System.Drawing.Point(x-1,height-2));
        }
    }
    /// <summary>
    /// With allowEditing on, hovering a cell makes its row the current and selected row. The early
    /// return skips the work while the pointer stays on the current row that is already selected.
    /// Otherwise each selected row is cleared before the hovered row is selected.
    /// </summary>
    protected override void OnMouseMove(System.Windows.Forms.MouseEventArgs e) {
        base.OnMouseMove(e);
        if (GetAllowEditing()) {
            System.Drawing.Point location=new System.Drawing.Point(e.X,e.Y);
            System.Windows.Forms.DataGrid.HitTestInfo hitInfo = HitTest(location);
            if (hitInfo.Type==System.Windows.Forms.DataGrid.HitTestType.Cell) {
                System.Data.DataTable table=((System.Data.DataView) base.DataSource).Table;
                if (base.CurrentCell.RowNumber==hitInfo.Row) {
                    if (base.IsSelected(base.CurrentCell.RowNumber)) {
                        return;
                    }
                }
                for (int rowIndex=0; rowIndex<table.Rows.Count; rowIndex++) {
                    if (base.IsSelected(rowIndex)) {
                        base.UnSelect(rowIndex);
                    }
                }
                base.CurrentCell=new System.Windows.Forms.DataGridCell(hitInfo.Row,hitInfo.Column);
                base.Select(hitInfo.Row);
            }
        }
    }
    private enum SortDirection {
        None, 
        Ascending, 
        Descending
    }
}
/// <summary>
/// Base for late-bound wrappers: holds an object and the type its members are looked up on, which
/// may be an interface rather than the runtime type.
/// </summary>
internal abstract class ReflectedWrapperBase {
    protected readonly object target;
    protected readonly System.Type targetType;
    protected ReflectedWrapperBase(object target, System.Type targetType) {
        this.target=target;
        this.targetType=targetType;
    }
    /// <summary>
    /// Uses the runtime type, so a null target throws NullReferenceException here.
    /// </summary>
    protected ReflectedWrapperBase(object target) : this(target, target.GetType()) {
    }
    /// <summary>
    /// Tries three lookups in order and returns the first that works: InvokeMember for a method,
    /// field or property with case-insensitive names; then an exact-name method; then an exact-name
    /// property with args as index values. All exceptions are swallowed, so null means either all
    /// three failed or the member really returned null. GetMethod throws on overloaded names, and
    /// the catch turns that into a fall-through.
    /// </summary>
    protected static object InvokeMemberOrProperty(object instance, System.Type type, string memberName, object[] args) {
        object result;
        try {
            result = type.InvokeMember(memberName, System.Reflection.BindingFlags.InvokeMethod | System.Reflection.BindingFlags.GetField | System.Reflection.BindingFlags.GetProperty | System.Reflection.BindingFlags.IgnoreCase, null, instance, args);
            return result;
        } catch {
        }
        try {
            System.Reflection.MethodInfo method=type.GetMethod(memberName);
            if (method!=null) {
                result = method.Invoke(instance, args);
                return result;
            }
        } catch {
        }
        try {
            System.Reflection.PropertyInfo property = type.GetProperty(memberName);
            if (property!=null) {
                result = property.GetValue(instance, args);
                return result;
            }
        } catch {
        }
        return null;
    }
    /// <summary>
    /// Empty argument array, so only members taking no arguments match.
    /// </summary>
    protected static object InvokeParameterless(object instance, System.Type type, string memberName) {
        return InvokeMemberOrProperty(instance, type, memberName, new object[0]);
    }
    /// <summary>
    /// Looks members up on the instance's runtime type, not a stored type.
    /// </summary>
    protected static object InvokeOnObject(object instance, string memberName, object[] args) {
        return InvokeMemberOrProperty(instance, instance.GetType(), memberName, args);
    }
    protected static object InvokeOnObjectParameterless(object instance, string memberName) {
        return InvokeParameterless(instance, instance.GetType(), memberName);
    }
    protected object GetTargetMember(string memberName) {
        return InvokeParameterless(target, targetType, memberName);
    }
    protected object InvokeTargetMember(string memberName, object[] args) {
        return InvokeMemberOrProperty(target, targetType, memberName, args);
    }
}
/// <summary>
/// Reaches the EnvDTE automation object through late binding, so no compile-time reference to that
/// assembly is needed.
/// </summary>
internal class DteAccessor : ReflectedWrapperBase {
    public DteAccessor(object dte) : base(dte) {
    }
    /// <summary>
    /// Returns null when the component has no site, the DTE type is not found or the site offers no
    /// such service. Assembly.Load throws instead when EnvDTE can't be loaded; GetProjectDirectory
    /// and FileLocator.FindFile catch that.
    /// </summary>
    public static DteAccessor FromComponent(System.ComponentModel.IComponent component) {
        if (component.Site==null) {
            return null;
        }
        System.Reflection.Assembly dteAssembly = System.Reflection.Assembly.Load("EnvDTE");
        if (dteAssembly!=null) {
            System.Type dteType = dteAssembly.GetType("EnvDTE.DTE");
            if (dteType!=null) {
                object dte = component.Site.GetService(dteType);
                if (dte!=null) {
                    return new DteAccessor(dte);
                }
            }
        }
        return null;
    }
    /// <summary>
    /// Returns the folder of the project file that contains the active document, found through the
    /// FullName of the active item's containing project.
    /// </summary>
    public System.IO.DirectoryInfo GetActiveDocumentDirectory() {
        System.IO.FileInfo projectFile = new System.IO.FileInfo(GetActiveProjectItem().GetContainingProject().GetFullName());
        return projectFile.Directory;
    }
    /// <summary>
    /// Items of the project that contains the active document.
    /// </summary>
    public ProjectItemWrapper[] GetProjectItems() {
        return GetActiveProjectItem().GetContainingProject().GetProjectItems();
    }
    private object GetActiveDocument() {
        return GetTargetMember("ActiveDocument");
    }
    public ProjectItemWrapper GetActiveProjectItem() {
        object document = GetActiveDocument();
        return new ProjectItemWrapper(InvokeOnObjectParameterless(document, "ProjectItem"));
    }
    /// <summary>
    /// Gets the active document's TextDocument, makes an edit point at its start and reads up to
    /// its end point, which gives the whole text; the result is null if it is not a string.
    /// </summary>
    public string GetActiveDocumentText() {
        object document = GetActiveDocument();
        object textDocument = InvokeOnObject(document, "Object", new object[] {"TextDocument"});
        object startPoint = InvokeOnObjectParameterless(textDocument, "StartPoint");
        object endPoint = InvokeOnObjectParameterless(textDocument, "EndPoint");
        object editPoint = InvokeOnObjectParameterless(startPoint, "CreateEditPoint");
        return InvokeOnObject(editPoint, "GetText", new object[] {endPoint}) as string;
    }
}
internal class ProjectItemWrapper : ReflectedWrapperBase {
    public ProjectItemWrapper(object projectItem) : base(projectItem) {
    }
    public ProjectWrapper GetContainingProject() {
        return new ProjectWrapper(GetTargetMember("ContainingProject"));
    }
    /// <summary>
    /// Reads FileNames with index 0.
    /// </summary>
    public string GetFileName() {
        return InvokeTargetMember("FileNames", new object[] {0}) as string;
    }
}
internal class ProjectWrapper : ReflectedWrapperBase {
    public ProjectWrapper(object project) : base(project) {
    }
    /// <summary>
    /// Cast with as, so this is null when the property can't be read or is not enumerable;
    /// GetProjectItems then throws in its foreach.
    /// </summary>
    private System.Collections.IEnumerable GetProjectItemsCollection() {
        return GetTargetMember("ProjectItems") as System.Collections.IEnumerable;
    }
    /// <summary>
    /// Wraps only the collection's direct entries; nested items are not visited.
    /// </summary>
    public ProjectItemWrapper[] GetProjectItems() {
        System.Collections.IEnumerable items=GetProjectItemsCollection();
        System.Collections.ArrayList wrappers=new System.Collections.ArrayList();
        foreach (object item in items) {
            wrappers.Add(new ProjectItemWrapper(item));
        }
        return (ProjectItemWrapper[]) wrappers.ToArray(typeof(ProjectItemWrapper));
    }
    /// <summary>
    /// Resolves the template file against the project's template path, and returns null when the
    /// call fails or yields nothing. A null template path makes Path.Combine throw
    /// ArgumentNullException.
    /// </summary>
    public ProjectItemWrapper AddFromTemplate(string templateFile, string itemName) {
        System.Collections.IEnumerable items=GetProjectItemsCollection();
        object addedItem = InvokeOnObject(items, "AddFromTemplate", new object[] {System.IO.Path.Combine(GetTemplatePath(), templateFile), itemName});
        if (addedItem!=null) {
            return new ProjectItemWrapper(addedItem);
        }
        return null;
    }
    public string GetFullName() {
        return GetTargetMember("FullName") as string;
    }
    public string GetTemplatePath() {
        // Interfaces come from the runtime type rather than targetType; the result is null when
        // none matches.
        System.Type[] interfaces = target.GetType().GetInterfaces();
        foreach (System.Type interfaceType in interfaces) {
            // The TemplatePath property is read from the first implemented interface whose name
            // contains "VSProject" (the project's VSProject side, which has it).
            if (interfaceType.Name.IndexOf("VSProject")>=0) {
                System.Reflection.PropertyInfo templatePathProperty = interfaceType.GetProperty("TemplatePath");
                string templatePath = (string) templatePathProperty.GetValue(target, new object[0]);
                return templatePath;
            }
        }
        return null;
    }
}
internal class WebProjectLocator : ReflectedWrapperBase {
    public WebProjectLocator(object webApplication, System.Type webApplicationType) : base(webApplication, webApplicationType) {
    }
    /// <summary>
    /// Looks up the item by URL and wraps it with the design assembly's IProjectItem type, so
    /// PhysicalPath is read through that interface.
    /// </summary>
    public WebProjectItem FindProjectItem(string url) {
        object projectItem = InvokeTargetMember("GetProjectItemFromUrl", new object[] {url});
        if (projectItem!=null) {
            System.Type projectItemType = DesignerUtilities.GetDesignAssembly().GetType("System.Web.UI.Design.IProjectItem");
            return new WebProjectItem(projectItem, projectItemType);
        }
        return null;
    }
}
internal class WebProjectItem : ReflectedWrapperBase {
    public WebProjectItem(object projectItem, System.Type projectItemType) : base(projectItem, projectItemType) {
    }
    public string GetPhysicalPath() {
        return GetTargetMember("PhysicalPath") as string;
    }
}
/// <summary>
/// Resolves a path to a FileInfo for a designed component; the base class gives subclasses
/// automation access for that component.
/// </summary>
internal abstract class FileLocatorBase {
    protected readonly System.ComponentModel.IComponent component;
    public abstract System.IO.FileInfo FindFile(string path);
    protected FileLocatorBase(System.ComponentModel.IComponent component) {
        this.component=component;
    }
    protected DteAccessor GetAutomation() {
        return DteAccessor.FromComponent(component);
    }
    /// <summary>
    /// Null when there is no automation or any step fails.
    /// </summary>
    public System.IO.DirectoryInfo GetProjectDirectory() {
        try {
            DteAccessor automation = GetAutomation();
            if (automation!=null) {
                return automation.GetActiveDocumentDirectory();
            }
        } catch (System.Exception) {
        }
        return null;
    }
}
internal class FileLocator : FileLocatorBase {
    public FileLocator(System.ComponentModel.IComponent component) : base(component) {
    }
    public override System.IO.FileInfo FindFile(string path) {
        try {
            if (System.IO.File.Exists(path)) {
                return new System.IO.FileInfo(path);
            }
            FileLocatorBase locator = (GaugeDesignerHelpers.GetRuntimeVersionTag()==FrameworkVersion.Net20?((FileLocatorBase) new WebApplicationFileLocator(component)):((FileLocatorBase) new ProjectFileLocator(component)));
            System.IO.FileInfo file = locator.FindFile(path);
            if (file==null) {
                System.Uri uri=new System.Uri(path);
                if (uri.IsFile) {
                    return new System.IO.FileInfo(uri.LocalPath);
                }
            }
            return file;
        } catch (System.Exception) {
        }
        return null;
    }
    private class WebApplicationFileLocator : FileLocatorBase {
        public WebApplicationFileLocator(System.ComponentModel.IComponent component) : base(component) {
        }
        /// <summary>
        /// Maps the path through the site's IWebApplication service to the item's physical path;
        /// null when there is no site, service or item.
        /// </summary>
        public override System.IO.FileInfo FindFile(string path) {
            if (component.Site==null) {
                return null;
            }
            System.Type webApplicationType = DesignerUtilities.GetDesignAssembly().GetType("System.Web.UI.Design.IWebApplication");
            object webApplication = component.Site.GetService(webApplicationType);
            if (webApplication!=null) {
                WebProjectLocator locator = new WebProjectLocator(webApplication, webApplicationType);
                WebProjectItem projectItem = locator.FindProjectItem(path);
                if (projectItem!=null) {
                    return new System.IO.FileInfo(projectItem.GetPhysicalPath());
                }
            }
            return null;
        }
    }
    private class ProjectFileLocator : FileLocatorBase {
        public ProjectFileLocator(System.ComponentModel.IComponent component) : base(component) {
        }
        /// <summary>
        /// Returns the first project item that exists in the project directory and whose file name
        /// ends the given path; e.g. "~/skins/dial.xml" matches an item file "dial.xml". Only
        /// top-level items are checked.
        /// </summary>
        public override System.IO.FileInfo FindFile(string path) {
            DteAccessor automation=GetAutomation();
            if (automation==null) {
                return null;
            }
            System.IO.DirectoryInfo projectDirectory = GetProjectDirectory();
            ProjectItemWrapper[] items=automation.GetProjectItems();
            foreach (ProjectItemWrapper item in items) {
                System.IO.FileInfo file = new System.IO.FileInfo(System.IO.Path.Combine(projectDirectory.FullName,item.GetFileName()));
                if (file.Exists) {
                    if (path.EndsWith(file.Name)) {
                        return file;
                    }
                }
            }
            return null;
        }
    }
}
/// <summary>
/// Identifies an item by its Name property and runtime type: two keys are equal when names and item
/// types both match, even for different item instances.
/// </summary>
internal class NamedItemKey {
    private readonly string name;
    private readonly object item;
    public NamedItemKey(object item) {
        if (item==null) {
            throw new System.ArgumentNullException();
        }
        this.item=item;
        // Needs a public string Name property: an item without one fails here with
        // NullReferenceException, and a non-string one with InvalidCastException.
        System.Reflection.PropertyInfo nameProperty=this.item.GetType().GetProperty("Name");
        name=(string) nameProperty.GetValue(item,new object[0]);
    }
    public object GetItem() {
        return item;
    }
    public string GetName() {
        return name;
    }
    public override int GetHashCode() {
        return item.GetHashCode();
    }
    public static bool operator ==(NamedItemKey left, NamedItemKey right) {
        // The casts to object compare references, so these checks don't recurse into this
        // operator.
        if ((object)left==null && (object)right==null) {
            return true;
        }
        if ((object)left==null || (object)right==null) {
            return false;
        }
        if (left.GetName()==right.GetName()) {
            return left.GetItem().GetType()==right.GetItem().GetType();
        }
        return false;
    }
    public static bool operator !=(NamedItemKey left, NamedItemKey right) {
        return !(left == right);
    }
    public override bool Equals(object obj) {
        // A non-key or null obj makes other null, and this == null is false.
        NamedItemKey other = obj as NamedItemKey;
        return this == other;
    }
}
/// <summary>
/// Process-wide singleton holding style performance entries deserialized once from the
/// StylePerformances.xml resource.
/// </summary>
internal class StylePerformanceCache {
    private static StylePerformanceCache instance=new StylePerformanceCache();
    private static readonly object syncRoot=new object();
    private DravoTec.Designer.Gauge.StylePerformances.LibraryPerformance libraryPerformance;
    private LoadState state;
    public static StylePerformanceCache GetInstance() {
        return instance;
    }
    private StylePerformanceCache() {
        state=LoadState.NotLoaded;
    }
    public LoadState GetLoadState() {
        return state;
    }
    /// <summary>
    /// Only the first call does any work, and the lock makes concurrent callers wait for it. State
    /// ends as Loaded even when the stream is missing or deserializing throws. Then the error is
    /// dropped and libraryPerformance stays null, so lookups give NotDefined and Load never
    /// retries.
    /// </summary>
    public void Load() {
        lock (syncRoot) {
            if (state==LoadState.NotLoaded) {
                state=LoadState.Loading;
                try {
                    try {
                        System.Xml.Serialization.XmlSerializer serializer=new System.Xml.Serialization.XmlSerializer(typeof(DravoTec.Designer.Gauge.StylePerformances.LibraryPerformance));
                        System.IO.Stream stream = ResourceLoader.Store.OpenStream("StylePerformances.xml", System.Text.Encoding.UTF8);
                        if (stream!=null) {
                            libraryPerformance = (DravoTec.Designer.Gauge.StylePerformances.LibraryPerformance) serializer.Deserialize(stream);
                        }
                    } catch (System.Exception) {
                    }
                } finally {
                    state=LoadState.Loaded;
                }
            }
        }
    }
    /// <summary>
    /// Throws until Load has finished. Returns the first entry matching the key's name, the item's
    /// simple type name (no namespace) and the context. Otherwise, including for a null key, it
    /// returns NotDefined.
    /// </summary>
    public DravoTec.Designer.Gauge.StylePerformances.StylePerformanceType GetStylePerformance(NamedItemKey key, DravoTec.Designer.Gauge.StylePerformances.StylePerformanceContextType context) {
        if (state!=LoadState.Loaded) {
            throw new System.InvalidOperationException("The style performances is not loaded yet.");
        }
        if (libraryPerformance==null || key == null) {
            return DravoTec.Designer.Gauge.StylePerformances.StylePerformanceType.NotDefined;
        }
        foreach (DravoTec.Designer.Gauge.StylePerformances.StylePerformance performance in libraryPerformance.Performances) {
            if (performance.Style==key.GetName() && performance.StyleType==key.GetItem().GetType().Name && performance.Context==context) {
                return performance.Performance;
            }
        }
        return DravoTec.Designer.Gauge.StylePerformances.StylePerformanceType.NotDefined;
    }
}
/// <summary>
/// Colors for custom drawing: the background is a fixed RGB, and the rest follow system colors, so
/// they track the Windows theme.
/// </summary>
internal class ThemeColors {
    public static System.Drawing.Color GetBackgroundColor() {
        return System.Drawing.Color.FromArgb(224,220,215);
    }
    public static System.Drawing.Color GetHighlightColor() {
        return System.Drawing.SystemColors.ControlLightLight;
    }
    public static System.Drawing.Color GetShadowColor() {
        return System.Drawing.SystemColors.ControlDark;
    }
    public static System.Drawing.Color GetDarkShadowColor() {
        return System.Drawing.SystemColors.ControlDarkDark;
    }
    public static System.Drawing.Color GetControlColor() {
        return System.Drawing.SystemColors.Control;
    }
}
/// <summary>
/// Late-bound access to the WinForms design-time DesignBinding type.
/// </summary>
internal sealed class DesignBindingWrapper {
    private readonly object binding;
    private static System.Type GetDesignBindingType() {
        return DesignerUtilities.GetDesignBindingAssembly().GetType("System.Windows.Forms.Design.DesignBinding");
    }
    public object GetBinding() {
        return binding;
    }
    /// <summary>
    /// Any failure, including a missing property, gives null.
    /// </summary>
    private object GetPropertyValue(string propertyName) {
        try {
            System.Reflection.PropertyInfo property=binding.GetType().GetProperty(propertyName);
            return (object) property.GetValue(binding,new object[0]);
        } catch {
        }
        return null;
    }
    public DesignBindingWrapper(object binding) {
        this.binding=binding;
    }
    /// <summary>
    /// Creates a new DesignBinding through its (object, string) constructor, found by reflection.
    /// </summary>
    public DesignBindingWrapper(object dataSource, string dataMember) {
        Type bindingType=GetDesignBindingType();
        System.Reflection.ConstructorInfo constructor=bindingType.GetConstructor(new System.Type[] {typeof(object), typeof(string)});
        binding=constructor.Invoke(new object[] {dataSource, dataMember});
    }
    public string GetDataField() {
        return GetPropertyValue("DataField") as string;
    }
    public string GetDataMember() {
        return GetPropertyValue("DataMember") as string;
    }
    public object GetDataSource() {
        return GetPropertyValue("DataSource");
    }
    /// <summary>
    /// If the property can't be read, null is unboxed here and throws NullReferenceException.
    /// </summary>
    public bool IsNull() {
        return (bool) GetPropertyValue("IsNull");
    }
}
internal class GeometryHelper {
    /// <summary>
    /// Euclidean distance; e.g. (0,0) and (3,4) give sqrt(9+16) = 5.
    /// </summary>
    public static float GetDistance(System.Drawing.PointF first, System.Drawing.PointF second) {
        return (float) System.Math.Sqrt((first.X - second.X) * (first.X - second.X) + (first.Y - second.Y) * (first.Y - second.Y));
    }
}
