/// <summary>
/// Proxy for gauge titles. Titles are addressed by index or as opaque objects.
/// </summary>
[ServiceName("IGaugeTitleService")]
internal class GaugeTitleServiceProxy : ReflectiveServiceBase, global::DravoTec.Designer.Gauge.Services.IGaugeTitleService
{
    // Constructors
    public GaugeTitleServiceProxy(global::System.Object instance, global::System.Type type) : base(instance, type)
    {
    }

    // Methods
    #region DravoTec.Designer.Gauge.Services.IGaugeTitleService Members
    /// <summary>
    /// Adds a new title and returns the index.
    /// </summary>
    int DravoTec.Designer.Gauge.Services.IGaugeTitleService.AddNewTitle()
    {
        var method = @InnerType.@GetMethod("AddNewTitle");
        if (method == null)
        {
            throw new global::System.Exception("Binding");
        }

        object[] arguments;
        object result;
        result = method.@Invoke(@InnerObject /*instance*/, arguments = new global::System.Object[0]);
        // The index of the new title comes from the target. A null result throws while unboxing.
        return (global::System.Int32)result;
    }

    /// <summary>
    /// Gets a default title location.
    /// </summary>
    System.Drawing.PointF DravoTec.Designer.Gauge.Services.IGaugeTitleService.GetDefaultTitleLocation()
    {
        var method = @InnerType.@GetMethod("GetDefaultTitleLocation");
        if (method == null)
        {
            throw new global::System.Exception("Binding");
        }

        object[] arguments;
        object result;
        result = method.@Invoke(@InnerObject /*instance*/, arguments = new global::System.Object[0]);
        // The unbox requires a PointF. A Point result from the target would throw
        // InvalidCastException.
        return (global::System.Drawing.PointF)result;
    }

    /// <summary>
    /// Sets the location of a title.
    /// </summary>
    /// <param name="location">The new location.</param>
    /// <param name="index">The title index.</param>
    void DravoTec.Designer.Gauge.Services.IGaugeTitleService.SetTitleLocation(System.Drawing.PointF location, int index)
    {
        var method = @InnerType.@GetMethod("SetTitleLocation");
        if (method == null)
        {
            throw new global::System.Exception("Binding");
        }

        // The location comes before the index. The PointF is boxed, so the target receives a copy.
        method.@Invoke(@InnerObject /*instance*/, new object[] { (object)@location, (object)@index });
    }

    /// <summary>
    /// Gets the index of a title.
    /// </summary>
    /// <param name="title">The title object.</param>
    int DravoTec.Designer.Gauge.Services.IGaugeTitleService.GetTitleIndex(object title)
    {
        var method = @InnerType.@GetMethod("GetTitleIndex");
        if (method == null)
        {
            throw new global::System.Exception("Binding");
        }

        object[] arguments;
        object result;
        // The array is built from the title's static type, object. A null title therefore still
        // gives a one-element array.
        result = method.@Invoke(@InnerObject /*instance*/, arguments = new []{ @title });
        return (global::System.Int32)result;
    }

    /// <summary>
    /// Gets a title from an index.
    /// </summary>
    /// <param name="index">The index of a title.</param>
    object DravoTec.Designer.Gauge.Services.IGaugeTitleService.GetTitle(int index)
    {
        var method = @InnerType.@GetMethod("GetTitle");
        if (method == null)
        {
            throw new global::System.Exception("Binding");
        }

        object[] arguments;
        object result;
        // The index boxes to Int32 and must match an int parameter on the target.
        result = method.@Invoke(@InnerObject /*instance*/, arguments = new object[]{ @index });
        return (global::System.Object)result;
    }
    #endregion
}
