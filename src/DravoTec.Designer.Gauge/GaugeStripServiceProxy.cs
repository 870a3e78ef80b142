/// <summary>
/// Exposes strip operations of a scale by forwarding each call to a same-named public method found
/// on InnerType and invoked on InnerObject. A strip is addressed either by a pair of scale and
/// strip indexes or by the strip object itself, and GetStripIndex turns an object back into that
/// pair. Getters unbox the reflected result to int, float or bool, while the setters pass the new
/// value first and then the two indexes.
/// </summary>
[ServiceName("IGaugeStripService")]
internal class GaugeStripServiceProxy : ReflectiveServiceBase, global::DravoTec.Designer.Gauge.Services.IGaugeStripService
{
    // Constructors
    public GaugeStripServiceProxy(global::System.Object instance, global::System.Type type) : base(instance, type)
    {
    }

    // Methods
    #region DravoTec.Designer.Gauge.Services.IGaugeStripService Members
    /// <summary>
    /// Returns the number of strips in a scale.
    /// </summary>
    int DravoTec.Designer.Gauge.Services.IGaugeStripService.GetStripCount(int scaleIndex)
    {
        // Type.GetMethod(string) matches by name only, so an inner type with more than one public
        // overload of this name makes the lookup throw AmbiguousMatchException instead of
        // returning null.
        var method = @InnerType.@GetMethod("GetStripCount");
        if (method == null)
        {
            throw new global::System.Exception("Binding");
        }

        object[] arguments;
        object result;
        result = method.@Invoke(@InnerObject /*instance*/, arguments = new object[]{ @scaleIndex });
        return (global::System.Int32)result;
    }

    /// <summary>
    /// Adds a new strip to a scale.
    /// </summary>
    int DravoTec.Designer.Gauge.Services.IGaugeStripService.AddNewStrip(int scaleIndex)
    {
        var method = @InnerType.@GetMethod("AddNewStrip");
        if (method == null)
        {
            throw new global::System.Exception("Binding");
        }

        object[] arguments;
        object result;
        // An exception thrown inside the invoked method reaches the caller wrapped in
        // TargetInvocationException, not as its own type.
        result = method.@Invoke(@InnerObject /*instance*/, arguments = new object[]{ @scaleIndex });
        return (global::System.Int32)result;
    }

    /// <summary>
    /// Gets a strip from a scale.
    /// </summary>
    object DravoTec.Designer.Gauge.Services.IGaugeStripService.GetStrip(int scaleIndex, int stripIndex)
    {
        var method = @InnerType.@GetMethod("GetStrip");
        if (method == null)
        {
            throw new global::System.Exception("Binding");
        }

        object[] arguments;
        arguments = new object[] { (object)scaleIndex, (object)stripIndex };
        // Unlike the other getters, the result is returned without a cast, so whatever object the
        // inner method gives back, null included, reaches the caller.
        return method.@Invoke(@InnerObject /*instance*/, arguments);
    }

    void DravoTec.Designer.Gauge.Services.IGaugeStripService.GetStripIndex(object strip, out int scaleIndex, out int stripIndex)
    {
        var method = @InnerType.@GetMethod("GetStripIndex");
        if (method == null)
        {
            throw new global::System.Exception("Binding");
        }

        object[] arguments;
        // Both out parameters must be definitely assigned before the array initializer on the next
        // line reads them; the -1 seeds are what the slots hold going in.
        scaleIndex = -1;
        stripIndex = -1;
        // The array is kept in arguments because reflection writes out and ref results back into
        // that array, not into these locals.
        method.@Invoke(@InnerObject /*instance*/, arguments = new []{ (object)@strip, @scaleIndex, @stripIndex });
        // Reading slots 1 and 2 picks up the written-back values; if the inner parameters are not
        // by-reference, the slots keep their -1 seeds and the caller sees -1 for both indexes.
        scaleIndex = (int)arguments[1];
        stripIndex = (int)arguments[2];
    }

    float DravoTec.Designer.Gauge.Services.IGaugeStripService.GetStripThickness(int scaleIndex, int stripIndex)
    {
        var method = @InnerType.@GetMethod("GetStripThickness");
        if (method == null)
        {
            throw new global::System.Exception("Binding");
        }

        object[] arguments;
        object result;
        result = method.@Invoke(@InnerObject /*instance*/, arguments = new []{ (object)@scaleIndex, (object)@stripIndex });
        // The unbox must match float exactly: a boxed double coming from the inner method throws
        // InvalidCastException here rather than being converted.
        return (global::System.Single)result;
    }

    void DravoTec.Designer.Gauge.Services.IGaugeStripService.SetStripThickness(float thickness, int scaleIndex, int stripIndex)
    {
        var method = @InnerType.@GetMethod("SetStripThickness");
        if (method == null)
        {
            throw new global::System.Exception("Binding");
        }

        // Argument order is thickness, scale index, strip index, as in the interface, and the
        // inner method must take them in that same order.
        method.@Invoke(@InnerObject /*instance*/, new object[] { (object)thickness, (object)@scaleIndex, (object)@stripIndex });
    }

    float DravoTec.Designer.Gauge.Services.IGaugeStripService.GetStripRadius(int scaleIndex, int stripIndex)
    {
        var method = @InnerType.@GetMethod("GetStripRadius");
        if (method == null)
        {
            throw new global::System.Exception("Binding");
        }

        object[] arguments;
        object result;
        result = method.@Invoke(@InnerObject /*instance*/, arguments = new []{ (object)@scaleIndex, (object)@stripIndex });
        return (global::System.Single)result;
    }

    void DravoTec.Designer.Gauge.Services.IGaugeStripService.SetStripRadius(float radius, int scaleIndex, int stripIndex)
    {
        var method = @InnerType.@GetMethod("SetStripRadius");
        if (method == null)
        {
            throw new global::System.Exception("Binding");
        }

        method.@Invoke(@InnerObject /*instance*/, new object[]{ (object)@radius, (object)@scaleIndex, (object)@stripIndex });
    }

    bool DravoTec.Designer.Gauge.Services.IGaugeStripService.IsGradientStrip(object strip)
    {
        var method = @InnerType.@GetMethod("IsGradientStrip");
        if (method == null)
        {
            throw new global::System.Exception("Binding");
        }

        object[] arguments;
        object result;
        // strip is already typed object, so the implicitly typed array is object[] without a cast.
        result = method.@Invoke(@InnerObject /*instance*/, arguments = new []{ @strip });
        return (global::System.Boolean)result;
    }

    /// <summary>
    /// Checks whether a strip is a solid strip.
    /// </summary>
    bool DravoTec.Designer.Gauge.Services.IGaugeStripService.IsSolidStrip(object strip)
    {
        var method = @InnerType.@GetMethod("IsSolidStrip");
        if (method == null)
        {
            throw new global::System.Exception("Binding");
        }

        object[] arguments;
        object result;
        result = method.@Invoke(@InnerObject /*instance*/, arguments = new []{ @strip });
        return (global::System.Boolean)result;
    }

    /// <summary>
    /// Checks whether a strip is a pattern strip.
    /// </summary>
    bool DravoTec.Designer.Gauge.Services.IGaugeStripService.IsPatternStrip(object strip)
    {
        var method = @InnerType.@GetMethod("IsPatternStrip");
        if (method == null)
        {
            throw new global::System.Exception("Binding");
        }

        object[] arguments;
        object result;
        result = method.@Invoke(@InnerObject /*instance*/, arguments = new []{ @strip });
        return (global::System.Boolean)result;
    }
    #endregion
}
