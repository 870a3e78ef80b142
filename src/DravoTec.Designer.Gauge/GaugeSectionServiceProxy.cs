/// <summary>
/// Adapts an inner object of unknown type to the section service by late binding: each member looks
/// up a public method by name on InnerType, invokes it on InnerObject through reflection, and casts
/// the boxed result back to the interface's type. Nothing ties the two sides together at compile
/// time, so a renamed or reshaped inner method only shows up when called, as the "Binding"
/// exception or a failed cast.
/// </summary>
[ServiceName("IGaugeSectionService")]
internal class GaugeSectionServiceProxy : ReflectiveServiceBase, global::DravoTec.Designer.Gauge.Services.IGaugeSectionService
{
    // Constructors
    public GaugeSectionServiceProxy(global::System.Object instance, global::System.Type type) : base(instance, type)
    {
    }

    // Methods
    #region DravoTec.Designer.Gauge.Services.IGaugeSectionService Members
    /// <summary>
    /// Adds a new section to the scale.
    /// </summary>
    int DravoTec.Designer.Gauge.Services.IGaugeSectionService.AddNewSection(int scaleIndex)
    {
        var method = @InnerType.@GetMethod("AddNewSection");
        if (method == null)
        {
            throw new global::System.Exception("Binding");
        }

        object[] arguments;
        object result;
        // The scale index is boxed into the argument array, and the returned object is unboxed to
        // int, so a null or non-int return throws here.
        result = method.@Invoke(@InnerObject /*instance*/, arguments = new object[]{ @scaleIndex });
        return (global::System.Int32)result;
    }

    void DravoTec.Designer.Gauge.Services.IGaugeSectionService.GetSectionIndex(object section, out int scaleIndex, out int sectionIndex)
    {
        var method = @InnerType.@GetMethod("GetSectionIndex");
        if (method == null)
        {
            throw new global::System.Exception("Binding");
        }

        // Both out parameters must be definitely assigned before the array initializer below can
        // read them; the -1 values only fill the slots going in.
        scaleIndex = -1;
        sectionIndex = -1;
        object[] arguments;
        arguments = new object[] { (object)section, scaleIndex, sectionIndex };
        method.@Invoke(@InnerObject /*instance*/, arguments);
        scaleIndex = (int)arguments[1];
        sectionIndex = (int)arguments[2];
    }

    /// <summary>
    /// Gets a section from a scale.
    /// </summary>
    object DravoTec.Designer.Gauge.Services.IGaugeSectionService.GetSection(int scaleIndex, int sectionIndex)
    {
        var method = @InnerType.@GetMethod("GetSection");
        if (method == null)
        {
            throw new global::System.Exception("Binding");
        }

        object[] arguments;
        arguments = new object[] { (object)scaleIndex, (object)sectionIndex };
        object result;
        result = method.@Invoke(@InnerObject /*instance*/,  arguments);
        return (global::System.Object)result;
    }
    #endregion
}
