/// <summary>
/// Forwards image drawing, placement and lookup calls by name to a wrapped inner object through
/// reflection, casting each result back to the interface's type. Images travel as plain object
/// values, and GetImage and GetImageIndex map between an index and such an object in both
/// directions. Drawing calls hand the caller's Graphics straight to the inner method.
/// </summary>
[ServiceName("IImageService")]
internal class ImageServiceProxy : ReflectiveServiceBase, global::DravoTec.Designer.Gauge.Services.IImageService
{
    // Constructors
    public ImageServiceProxy(global::System.Object instance, global::System.Type type) : base(instance, type)
    {
    }

    // Methods
    #region DravoTec.Designer.Gauge.Services.IImageService Members
    /// <summary>
    /// Draws an image.
    /// </summary>
    void DravoTec.Designer.Gauge.Services.IImageService.DrawImage(System.Drawing.Graphics graphics, System.Drawing.Rectangle rect, object image)
    {
        var method = @InnerType.@GetMethod("DrawImage");
        if (method == null)
        {
            throw new global::System.Exception("Binding");
        }

        // Rectangle is a struct, so the inner method receives a boxed copy; any change it makes to
        // rect is not seen by the caller, since the array is not kept.
        method.@Invoke(@InnerObject /*instance*/, new object[] { (object)@graphics, (object)@rect, (object)@image });
    }

    /// <summary>
    /// Sets the location of an image.
    /// </summary>
    /// <param name="location">The new location of an image.</param>
    /// <param name="image">An image object.</param>
    void DravoTec.Designer.Gauge.Services.IImageService.SetImageLocation(System.Drawing.PointF location, object image)
    {
        var method = @InnerType.@GetMethod("SetImageLocation");
        if (method == null)
        {
            throw new global::System.Exception("Binding");
        }

        // PointF is boxed by value, so the inner method works on a copy of the location.
        method.@Invoke(@InnerObject /*instance*/, new object[]{ (object)@location, (object)@image });
    }

    /// <summary>
    /// Gets a custom size of an image.
    /// </summary>
    /// <param name="image">An image object.</param>
    bool DravoTec.Designer.Gauge.Services.IImageService.IsCustomSize(object image)
    {
        var method = @InnerType.@GetMethod("IsCustomSize");
        if (method == null)
        {
            throw new global::System.Exception("Binding");
        }

        object[] arguments;
        object result;
        // A null return from the inner method cannot be unboxed to bool and throws
        // NullReferenceException.
        result = method.@Invoke(@InnerObject /*instance*/, arguments = new []{ (object)@image });
        return (global::System.Boolean)result;
    }

    bool DravoTec.Designer.Gauge.Services.IImageService.IsStretch(object image)
    {
        var method = @InnerType.@GetMethod("IsStretch");
        if (method == null)
        {
            throw new global::System.Exception("Binding");
        }

        object[] arguments;
        object result;
        result = method.@Invoke(@InnerObject /*instance*/, arguments = new []{ (object)@image });
        return (global::System.Boolean)result;
    }

    object DravoTec.Designer.Gauge.Services.IImageService.GetImage(int index)
    {
        // The lookup by name alone finds the inner type's public GetImage; if it declares more
        // than one overload of that name, GetMethod throws AmbiguousMatchException.
        var method = @InnerType.@GetMethod("GetImage");
        if (method == null)
        {
            throw new global::System.Exception("Binding");
        }

        object[] arguments;
        object result;
        // The index is cast to object so the implicitly typed array is object[]; without it the
        // array would be int[], which Invoke does not accept.
        result = method.@Invoke(@InnerObject /*instance*/, arguments = new []{ (object)index });
        return (global::System.Object)result;
    }

    int DravoTec.Designer.Gauge.Services.IImageService.GetImageIndex(object image)
    {
        var method = @InnerType.@GetMethod("GetImageIndex");
        if (method == null)
        {
            throw new global::System.Exception("Binding");
        }

        object[] arguments;
        object result;
        result = method.@Invoke(@InnerObject /*instance*/, arguments = new []{ (object)image });
        return (global::System.Int32)result;
    }

    /// <summary>
    /// Called to draw an image in the scale.
    /// </summary>
    void DravoTec.Designer.Gauge.Services.IImageService.DrawCenteredImageFromStream(System.Drawing.Graphics graphics, System.Drawing.SizeF size, System.IO.Stream stream, bool grayScale)
    {
        var method = @InnerType.@GetMethod("DrawCenteredImageFromStream");
        if (method == null)
        {
            throw new global::System.Exception("Binding");
        }

        // The stream is passed on as is; the proxy neither seeks, reads nor disposes it, leaving
        // its position and lifetime to the caller and the inner method.
        method.@Invoke(@InnerObject /*instance*/, new object[]{ (object)@graphics, (object)@size, (object)@stream, (object)@grayScale });
    }
    #endregion
}
