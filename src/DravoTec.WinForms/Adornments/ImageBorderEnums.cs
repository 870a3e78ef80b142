using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using DravoTec.WinForms.Internal;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;

namespace DravoTec.WinForms.Adornments
{
    /// <summary>
    /// Specifies the ImageAdornment modes.
    /// </summary>
    public enum ImageMode
    {
        /// <summary>
        /// Stretch
        /// </summary>
        Stretch,
        /// <summary>
        /// Clipped
        /// </summary>
        Clipped,
        /// <summary>
        /// Tile
        /// </summary>
        Tile,
        /// <summary>
        /// Center
        /// </summary>
        Center,
        /// <summary>
        /// Watermark
        /// </summary>
        Watermark
    };

    /// <summary>
    /// The order of members sets their numeric values, and persisted settings may depend on those
    /// values, so new members belong at the end.
    /// </summary>
    public enum ImageBorderType
    {
        Embed,
        Emboss,
        Arch, ArchThick, ArchStroke, ArchStrokeThick,
        Solid, SolidRivet, SolidLines, SolidLinesRivet,
        Open, OpenRivet, OpenLines, OpenLinesRivet,
        Colonial, Slide, Rounded, RoundedCaption, RoundedShadow, RoundedCaptionShadow,
        Aqua, Butterfly, Gel, Museum, Pulsar,
        CroppedImage
    };

    /// <summary>
    /// Specifies SimpleBorder types with different styles and colors.
    /// </summary>
    public enum SimpleBorderType
    {
        /// <summary>
        /// Specifies no border shape.
        /// </summary>
        /// <para/>
        None,
        /// <summary>
        /// Specifies a solid color border. (The simple border color is the background color).
        /// </summary>
        /// <para/>
        Color,
        /// <summary>
        /// Specifies a dark colored border with a raised border and a sunken center.
        /// </summary>
        /// <para/>
        Dark,
        /// <summary>
        /// Specifies a light colored border with a raised border and a sunken center.
        /// </summary>
        /// <para/>
        Light,
        /// <summary>
        /// Specifies a border appearing sunken on the parent object.
        /// </summary>
        /// <para/>
        SunkenOuter,
        /// <summary>
        /// Specifies a border appearing sunken within the client area of the parent object.
        /// </summary>
        /// <para/>
        SunkenInner,
        /// <summary>
        /// Specifies a border appearing raised on the parent object.
        /// </summary>
        /// <para/>
        RaisedOuter,
        /// <summary>
        /// Specifies a border appearing raised within the client area of the parent object.
        /// </summary>
        /// <para/>
        RaisedInner,
        /// <summary>
        /// Specifies a border appearing raised on the parent object.
        /// </summary>
        /// <para/>
        Raised,
        /// <summary>
        /// Specifies a includes both an etched line outside the border?s specified bounds, and an etched line within the border?s bounds.
        /// </summary>
        /// <para/>
        Etched,
        /// <summary>
        /// Specifies a bumped or little wider and taller raised border.
        /// </summary>
        /// <para/>
        Bump,
        /// <summary>
        /// Specifies a indented and sunken border.
        /// </summary>
        /// <para/>
        Sunken
    };
}
