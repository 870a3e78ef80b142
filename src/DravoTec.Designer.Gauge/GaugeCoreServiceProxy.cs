/// <summary>
/// Proxy for the core gauge service. It reaches indicators and scales by name through reflection on
/// the live component.
/// </summary>
[ServiceName("IGaugeCoreService")]
internal class GaugeCoreServiceProxy : ReflectiveServiceBase, global::DravoTec.Designer.Gauge.Services.IGaugeCoreService
{
    // Constructors
    public GaugeCoreServiceProxy(global::System.Object instance, global::System.Type type) : base(instance, type)
    {
    }

    // Properties
    #region DravoTec.Designer.Gauge.Services.IGaugeCoreService Members
    /// <summary>
    /// Gets the main indicator object.
    /// </summary>
    object DravoTec.Designer.Gauge.Services.IGaugeCoreService.MainIndicator
    {
        // The main indicator comes back as a plain object, because the designer has no
        // compile-time type for it.
        get => @GetProperty("MainIndicator").@GetValue(@InnerObject /*instance*/, new global::System.Object[0]/*arguments*/);
    }

    /// <summary>
    /// Gets or sets the value of this indicator.
    /// </summary>
    double DravoTec.Designer.Gauge.Services.IGaugeCoreService.MainValue
    {
        get => (double)@GetProperty("MainValue").@GetValue(@InnerObject /*instance*/, new global::System.Object[0]/*arguments*/);
        // The double is boxed for the reflective set. An int is not passed here, because the
        // target property type must match.
        set => @GetProperty("MainValue").@SetValue(@InnerObject /*instance*/, (object)@value, new global::System.Object[0]/*arguments*/);
    }

    /// <summary>
    /// Gets a list of valid types used as indicators.
    /// </summary>
    global::System.Type[] DravoTec.Designer.Gauge.Services.IGaugeCoreService.ValidIndicatorTypes
    {
        // A null array from the component is returned as null. The cast does not throw on null for
        // reference types.
        get => (global::System.Type[])@GetProperty("ValidIndicatorTypes").@GetValue(@InnerObject /*instance*/, new global::System.Object[0]/*arguments*/);
    }

    /// <summary>
    /// Gets the count of scales for this indicator.
    /// </summary>
    int DravoTec.Designer.Gauge.Services.IGaugeCoreService.GetScaleCount()
    {
        var method = @InnerType.@GetMethod("GetScaleCount");
        if (method == null)
        {
            throw new global::System.Exception("Binding");
        }

        object[] arguments;
        object result;
        // An empty argument array matches a parameterless target method. Passing any arguments
        // would throw a parameter count mismatch.
        result = method.@Invoke(@InnerObject /*instance*/, arguments = new global::System.Object[0]);
        // The unbox requires an Int32 result exactly. A long or short returned by the target
        // throws InvalidCastException.
        return (global::System.Int32)result;
    }

    /// <summary>
    /// Gets scale index from an object.
    /// </summary>
    int DravoTec.Designer.Gauge.Services.IGaugeCoreService.GetScaleIndex(object scale)
    {
        var method = @InnerType.@GetMethod("GetScaleIndex");
        if (method == null)
        {
            throw new global::System.Exception("Binding");
        }

        object[] arguments;
        object result;
        result = method.@Invoke(@InnerObject /*instance*/, arguments = new []{ (object)scale });
        return (global::System.Int32)result;
    }

    /// <summary>
    /// Gets the count of indicators on the scale.
    /// </summary>
    int DravoTec.Designer.Gauge.Services.IGaugeCoreService.GetIndicatorCount(int scaleIndex)
    {
        var method = @InnerType.@GetMethod("GetIndicatorCount");
        if (method == null)
        {
            throw new global::System.Exception("Binding");
        }

        object[] arguments;
        object result;
        result = method.@Invoke(@InnerObject /*instance*/, arguments = new []{ (object)@scaleIndex });
        return (global::System.Int32)result;
    }

    /// <summary>
    /// Gets a value that determines whether an indicator is the Main indicator or a draggable indicator.
    /// </summary>
    bool DravoTec.Designer.Gauge.Services.IGaugeCoreService.IsDraggableIndicator(object indicator)
    {
        var method = @InnerType.@GetMethod("IsDraggableIndicator");
        if (method == null)
        {
            throw new global::System.Exception("Binding");
        }

        object[] arguments;
        object result;
        result = method.@Invoke(@InnerObject /*instance*/, arguments = new []{ (object)indicator });
        return (global::System.Boolean)result;
    }

    /// <summary>
    /// Gets the scale and indicator index from an indicator object.
    /// </summary>
    void DravoTec.Designer.Gauge.Services.IGaugeCoreService.GetIndicatorIndex(object indicator, out int scaleIndex, out int indicatorIndex)
    {
        var method = @InnerType.@GetMethod("GetIndicatorIndex");
        if (method == null)
        {
            throw new global::System.Exception("Binding");
        }

        // The -1 seeds are overwritten by the target's out parameters once Invoke returns.
        scaleIndex = -1;
        indicatorIndex = -1;
        object[] arguments;
        arguments = new object[] { (object)indicator, scaleIndex, indicatorIndex };
        // Invoke copies the target's out values back into slots 1 and 2 of the same array.
        method.@Invoke(@InnerObject /*instance*/, arguments);
        // These must be read after the Invoke above, because before it the slots still hold -1.
        scaleIndex = (int)arguments[1];
        indicatorIndex = (int)arguments[2];
    }

    /// <summary>
    /// Checks if the input indicator is the main indicator.
    /// </summary>
    bool DravoTec.Designer.Gauge.Services.IGaugeCoreService.IsMainIndicator(int scaleIndex, int indicatorIndex)
    {
        var method = @InnerType.@GetMethod("IsMainIndicator");
        if (method == null)
        {
            throw new global::System.Exception("Binding");
        }

        object[] arguments;
        object result;
        // The scale index goes first, then the indicator index, in the same order as the target
        // method's parameters.
        result = method.@Invoke(@InnerObject /*instance*/,  arguments = new object[] { (object)scaleIndex, (object)indicatorIndex });
        return (global::System.Boolean)result;
    }

    /// <summary>
    /// Gets the value of an indicator in a scale.
    /// </summary>
    double DravoTec.Designer.Gauge.Services.IGaugeCoreService.GetValue(int scaleIndex, int indicatorIndex)
    {
        var method = @InnerType.@GetMethod("GetValue");
        if (method == null)
        {
            throw new global::System.Exception("Binding");
        }

        object[] arguments;
        object result;
        // The ints box to Int32, which matches only int parameters on the target. A target taking
        // other numeric types would reject them.
        result = method.@Invoke(@InnerObject /*instance*/,  arguments = new object[]{ @scaleIndex, @indicatorIndex });
        return (global::System.Double)result;
    }

    /// <summary>
    /// Formats a value in a scale.
    /// </summary>
    string DravoTec.Designer.Gauge.Services.IGaugeCoreService.FormatValue(int scaleIndex, int indicatorIndex)
    {
        var method = @InnerType.@GetMethod("FormatValue");
        if (method == null)
        {
            throw new global::System.Exception("Binding");
        }

        object[] arguments;
        object result;
        result = method.@Invoke(@InnerObject /*instance*/, arguments = new object[]{ @scaleIndex, @indicatorIndex });
        return (global::System.String)result;
    }

    /// <summary>
    /// Copies properties from another indicator object.
    /// </summary>
    void DravoTec.Designer.Gauge.Services.IGaugeCoreService.CopyIndicatorProperties(object source, object destination)
    {
        var method = @InnerType.@GetMethod("CopyIndicatorProperties");
        if (method == null)
        {
            throw new global::System.Exception("Binding");
        }

        // Source comes before destination. Swapping them would copy in the opposite direction.
        method.@Invoke(@InnerObject /*instance*/, new object[]{ (object)@source, (object)@destination });
    }

    /// <summary>
    /// Called to enable or disable main indicator removal on the next RemoveIndicator call.
    /// </summary>
    /// <param name="value">A Boolean that determines removal of the main indicator object.</param>
    /// <param name="indicator">An indicator object to determine the scale object. This must not be a main indicator.</param>
    void DravoTec.Designer.Gauge.Services.IGaugeCoreService.AllowMainObjectRemoval(bool value, object indicator)
    {
        // Per the summary, this only arms the next RemoveIndicator call. This proxy does not reset
        // the flag itself.
        var method = @InnerType.@GetMethod("AllowMainObjectRemoval");
        if (method == null)
        {
            throw new global::System.Exception("Binding");
        }

        // The indicator passed here must not be a main indicator, per the documented contract.
        method.@Invoke(@InnerObject /*instance*/, new object[]{ (object)@value, (object)@indicator });
    }

    bool DravoTec.Designer.Gauge.Services.IGaugeCoreService.IsIndicator(object indicator)
    {
        var method = @InnerType.@GetMethod("IsIndicator");
        if (method == null)
        {
            throw new global::System.Exception("Binding");
        }

        object[] arguments;
        object result;
        // A null indicator is passed through to the target unchanged. Whether that is allowed
        // depends on the component.
        result = method.@Invoke(@InnerObject /*instance*/, arguments = new []{ (object)indicator });
        return (global::System.Boolean)result;
    }
    #endregion
}
