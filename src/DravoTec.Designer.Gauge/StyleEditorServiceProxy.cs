/// <summary>
/// Bridges a style editor surface to an inner object of unknown type through reflection: properties
/// are read and written through GetProperty, and methods are looked up by name on InnerType and
/// invoked on InnerObject. Row state flows through CurrentRow and RowCount, styles through
/// SelectedStyle, AddStyle, ContainsStyle and GetIndexes, and painting and mouse input are passed
/// on through OnPaint and OnMouseMove. The proxy declares no fields of its own, so all editor state
/// is read from and written to the inner object.
/// </summary>
[ServiceName("IStyleEditorService")]
internal class StyleEditorServiceProxy : ReflectiveServiceBase, global::DravoTec.Designer.Gauge.Services.IStyleEditorService
{
    // Constructors
    public StyleEditorServiceProxy(global::System.Object instance, global::System.Type type) : base(instance, type)
    {
    }

    // Properties
    #region DravoTec.Designer.Gauge.Services.IStyleEditorService Members
    global::System.Drawing.Color DravoTec.Designer.Gauge.Services.IStyleEditorService.BackColor
    {
        get => (global::System.Drawing.Color)@GetProperty("BackColor").@GetValue(@InnerObject /*instance*/, new global::System.Object[0]/*arguments*/);
    }

    /// <summary>
    /// Get or set the zero-based index of the current row.
    /// </summary>
    int DravoTec.Designer.Gauge.Services.IStyleEditorService.CurrentRow
    {
        // The getter unboxes to int, so a null property value throws; the setter boxes the new row
        // index before passing it on.
        get => (int)@GetProperty("CurrentRow").@GetValue(@InnerObject /*instance*/, new global::System.Object[0]/*arguments*/);
        set => @GetProperty("CurrentRow").@SetValue(@InnerObject /*instance*/, (object)@value, new global::System.Object[0]/*arguments*/);
    }

    /// <summary>
    /// Gets the number of indicators to view.
    /// </summary>
    int DravoTec.Designer.Gauge.Services.IStyleEditorService.RowCount
    {
        get => (int)@GetProperty("RowCount").@GetValue(@InnerObject /*instance*/, new global::System.Object[0]/*arguments*/);
    }

    /// <summary>
    /// Gets or sets the selected style.
    /// </summary>
    object DravoTec.Designer.Gauge.Services.IStyleEditorService.SelectedStyle
    {
        get => @GetProperty("SelectedStyle").@GetValue(@InnerObject /*instance*/, new global::System.Object[0]/*arguments*/);
        // The style is handed over as an object with no type check here; any such check is left to
        // the inner property.
        set => @GetProperty("SelectedStyle").@SetValue(@InnerObject /*instance*/, @value, new global::System.Object[0]/*arguments*/);
    }

    /// <summary>
    /// Gets the size of the indicator.
    /// </summary>
    global::System.Drawing.Size DravoTec.Designer.Gauge.Services.IStyleEditorService.SubPanelSize
    {
        get => (global::System.Drawing.Size)@GetProperty("SubPanelSize").@GetValue(@InnerObject /*instance*/, new global::System.Object[0]/*arguments*/);
    }

    string DravoTec.Designer.Gauge.Services.IStyleEditorService.StylePerformanceContext
    {
        // A null property value passes through the string cast as null.
        get => (global::System.String)@GetProperty("StylePerformanceContext").@GetValue(@InnerObject /*instance*/, new global::System.Object[0]/*arguments*/);
    }

    void DravoTec.Designer.Gauge.Services.IStyleEditorService.AddStyle(object value)
    {
        var method = @InnerType.@GetMethod("AddStyle");
        if (method == null)
        {
            throw new global::System.Exception("Binding");
        }

        method.@Invoke(@InnerObject /*instance*/, new[]{ (object)@value });
    }

    void DravoTec.Designer.Gauge.Services.IStyleEditorService.LoadStyles()
    {
        var method = @InnerType.@GetMethod("LoadStyles");
        if (method == null)
        {
            throw new global::System.Exception("Binding");
        }

        // The empty array matches a parameterless inner LoadStyles; if the inner method declares
        // parameters, Invoke throws TargetParameterCountException.
        method.@Invoke(@InnerObject /*instance*/, new global::System.Object[0]/*arguments*/);
    }

    /// <summary>
    /// Gets the font color based on the current background color.
    /// </summary>
    System.Drawing.Color DravoTec.Designer.Gauge.Services.IStyleEditorService.FontColor(bool selected)
    {
        var method = @InnerType.@GetMethod("FontColor");
        if (method == null)
        {
            throw new global::System.Exception("Binding");
        }

        object[] arguments;
        object result;
        // The bool is cast to object so the array is object[]; new[]{ selected } alone would make
        // bool[], which Invoke cannot take.
        result = method.@Invoke(@InnerObject /*instance*/, arguments = new []{ (object)selected });
        return (global::System.Drawing.Color)result;
    }

    /// <summary>
    /// Determines whether the specified style is contained in the collection.
    /// </summary>
    bool DravoTec.Designer.Gauge.Services.IStyleEditorService.ContainsStyle(object style)
    {
        var method = @InnerType.@GetMethod("ContainsStyle");
        if (method == null)
        {
            throw new global::System.Exception("Binding");
        }

        object[] arguments;
        object result;
        result = method.@Invoke(@InnerObject /*instance*/, arguments = new []{ (object)style });
        return (global::System.Boolean)result;
    }

    void DravoTec.Designer.Gauge.Services.IStyleEditorService.GetIndexes(object style, out int styleIndex, out int rowIndex)
    {
        var method = @InnerType.@GetMethod("GetIndexes");
        if (method == null)
        {
            throw new global::System.Exception("Binding");
        }

        // Both out parameters get -1 first because C# forbids reading an unassigned out parameter,
        // and the array initializer below reads them.
        styleIndex = -1;
        rowIndex = -1;
        object[] arguments;
        arguments = new object[] { (object)style, styleIndex, rowIndex };
        // Reflection copies by-reference results back into arguments, so this must be the same
        // array instance read on the next lines.
        method.@Invoke(@InnerObject /*instance*/, arguments);
        // If the inner parameters are not by-reference, the slots keep their -1 seeds and the
        // caller receives -1 for both indexes.
        styleIndex = (int)arguments[1];
        rowIndex = (int)arguments[2];
    }

    /// <summary>
    /// Called to draw the indicator in this editor.
    /// </summary>
    void DravoTec.Designer.Gauge.Services.IStyleEditorService.OnPaint(System.Drawing.Graphics graphics)
    {
        var method = @InnerType.@GetMethod("OnPaint");
        if (method == null)
        {
            throw new global::System.Exception("Binding");
        }

        // The caller's Graphics object itself goes to the inner painter, so any drawing state it
        // changes stays on that object.
        method.@Invoke(@InnerObject /*instance*/, new[]{ (object)@graphics });
    }

    void DravoTec.Designer.Gauge.Services.IStyleEditorService.OnMouseMove(System.Drawing.Point p)
    {
        var method = @InnerType.@GetMethod("OnMouseMove");
        if (method == null)
        {
            throw new global::System.Exception("Binding");
        }

        // Point is a struct, so the inner handler gets a boxed copy of the mouse position.
        method.@Invoke(@InnerObject /*instance*/, new[]{ (object)@p });
    }

    /// <summary>
    /// Invalidates the current Tree control.
    /// </summary>
    void DravoTec.Designer.Gauge.Services.IStyleEditorService.InvalidateTree()
    {
        var method = @InnerType.@GetMethod("InvalidateTree");
        if (method == null)
        {
            throw new global::System.Exception("Binding");
        }

        method.@Invoke(@InnerObject /*instance*/, new global::System.Object[0]/*arguments*/);
    }

    void DravoTec.Designer.Gauge.Services.IStyleEditorService.SetOptionVisibility(string propertyName, bool visible)
    {
        var method = @InnerType.@GetMethod("SetOptionVisibility");
        if (method == null)
        {
            throw new global::System.Exception("Binding");
        }

        // The property name is sent as given, null included; which names are recognised is decided
        // by the inner method.
        method.@Invoke(@InnerObject /*instance*/, new object[]{ (object)@propertyName, (object)@visible });
    }
    #endregion
}
