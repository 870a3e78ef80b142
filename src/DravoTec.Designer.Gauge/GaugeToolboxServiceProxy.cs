/// <summary>
/// Supplies the toolbox's transparent color and per-type images by reading a property and calling a
/// same-named method on the wrapped inner object through reflection.
/// </summary>
[ServiceName("IGaugeToolboxService")]
internal class GaugeToolboxServiceProxy : ReflectiveServiceBase, global::DravoTec.Designer.Gauge.Services.IGaugeToolboxService
{
    // Constructors
    public GaugeToolboxServiceProxy(global::System.Object instance, global::System.Type type) : base(instance, type)
    {
    }

    // Methods
    #region DravoTec.Designer.Gauge.Services.IGaugeToolboxService Members
    System.Drawing.Color DravoTec.Designer.Gauge.Services.IGaugeToolboxService.TransparentColor
    {
        // The reflected value is unboxed to Color, so a null or non-Color property value throws
        // here.
        get => (System.Drawing.Color)@GetProperty("TransparentColor").@GetValue(@InnerObject /*instance*/, new global::System.Object[0]/*arguments*/);
    }

    global::System.Drawing.Image DravoTec.Designer.Gauge.Services.IGaugeToolboxService.GetImage(global::System.Type type)
    {
        var method = @InnerType.@GetMethod("GetImage");
        if (method == null)
        {
            throw new global::System.Exception("Binding");
        }

        object[] arguments;
        object result;
        // The Type argument is boxed into the array as an object; the result is cast to Image, so
        // a null return passes through as null.
        result = method.@Invoke(@InnerObject /*instance*/, arguments = new []{ (object)@type });
        return (global::System.Drawing.Image)result;
    }
    #endregion
}
