using System;
using System.Drawing;
using System.Drawing.Text;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Resources;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms.Adornments
{
    sealed class AdornmentHelper
    {
        internal static string GetQualifiedName(string name)
        {
            // Any value of ImageBorderType serves only to obtain that enum's namespace, which
            // prefixes embedded resource names.
            ImageBorderType imageType = ImageBorderType.Embed;
            Type type = imageType.GetType();
            // return name embedded in same namespace as this type
            return type.Namespace + "." + name;
        }
        internal static ResourceManager CreateResourceManager(string name)
        {
            return new ResourceManager(GetQualifiedName(name), typeof(AdornmentHelper).Assembly);
        }

        /// <summary>
        /// A name without a leading ';' is one folder. A name starting with ';' is a ';'-separated
        /// list combined into one store, e.g. ";a;b" yields folders "a" and "b". Null or empty
        /// returns the resolver unchanged.
        /// </summary>
        internal static IImageResolver ParseTokens(IImageResolver resolver, string name)
        {
            if (name == null || name.Length == 0)
                return resolver;
            if (name[0] != ';')
                return resolver.GetFolder(name);

            CompositeResourceStore store = new CompositeResourceStore();
            int iResStop = name.Length;
            int iResNext = 1;
            while (iResNext < iResStop)
            {
                int p = name.IndexOf(';', iResNext);
                // With no further ';' the last segment runs to the end of the string.
                int iLeft = (p == -1) ? iResStop - iResNext : p - iResNext;
                // An empty segment, as between ";;", is still passed to GetFolder as an empty
                // name.
                store.AddSource(resolver.GetFolder(name.Substring(iResNext, iLeft)));
                if (p == -1)
                    break;
                iResNext = p + 1;
            }
            return store;
        }
        internal static void DrawAdornmentOrFill(ref PaintInfo info, ref Rectangle r, IAdornment adornment, Color color)
        {
            Brush brush;

            // The rectangle is filled with the plain colour when there is no adornment or when its
            // Draw result lacks the Obsolete flag.
            if (adornment == null || (adornment.Draw(AdornmentItem.Background, info.gx, ref r, ref info.adornmentInfo, ref info) & AdornmentFlags.Obsolete) == 0)
            {
                brush = new SolidBrush(color);
                info.gx.FillRectangle(brush, r);
                brush.Dispose();
            }
        }
        internal static bool IsRightOrBottom(DockArea Q)
        {
            return (Q == DockArea.Right || Q == DockArea.Bottom);
        }
        internal static bool IsLeftOrTop(DockArea Q)
        {
            return (Q == DockArea.Left || Q == DockArea.Top);
        }

        public AdornmentHelper()
        {
        }
    };

    public enum GradientType
    {
        Horizontal,
        Vertical,
        BackwardDiagonal,
        ForwardDiagonal,
        Radial,
        Angled,
        Center,
        // Names the wizard uses.
        VerticalLinear = Vertical,
        HorizontalLinear = Horizontal,
    };

    public enum PainterFlags
    {
        CornerMask = 0x1,
        InternalLine = 0x2,
        MaskScale = 0x4,
        MaskExternal = 0x8,
        RoundedRectStock = 0x10,
        InternalRectObj = 0x20,
        SquareRectStock = 0x40,
        ExternalCorners = 0x80,
        GradientList = 0x100,
        ExtractBitmaps = 0x200,
        ExternalColor = 0x400,
        BorderColor = 0x800,
        InternalRect = 0x1000000,
        InternalRectExtra = 0x2000000,
        AdvancedDib = 0x4000000,
        // Either stock shape asks for the shared stock skins.
        StockShapes = RoundedRectStock | SquareRectStock,
        // The border colour in the file names an ElementColor slot.
        MyElementColor = BorderColor,
        // Set at run time once the tile bitmaps are ready.
        PreparedBitmaps = 0x8000000
    };
}

// The chart and the adornments share one assembly, so the converter lives in the chart's
// internal namespace, where the chart's types ask for it.
namespace DravoTec.WinForms.Internal
{
    /// <summary>
    /// Generates a parameterless constructor call for any adornment; the false argument marks the
    /// description as incomplete, so the serializer still writes the properties after construction.
    /// </summary>
    public class InstanceDescriptorConverter : ExpandableObjectConverter
    {
        public override bool CanConvertTo(System.ComponentModel.ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor))
                return true;
            return base.CanConvertTo(context, destinationType);
        }
        public override object ConvertTo(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor))
            {
                // Requires a public parameterless constructor on the runtime type, otherwise ci is
                // null.
                ConstructorInfo ci = value.GetType().GetConstructor(Type.EmptyTypes);
                return new System.ComponentModel.Design.Serialization.InstanceDescriptor(ci, null, false);
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }

}

namespace DravoTec.WinForms.Adornments
{
#if ADORNMENTS_ASSEMBLY
    // Copy for a separate adornments assembly; in the chart assembly the attribute in
    // DravoTec.WinForms.Internal (ValueChangeDescriptor.cs) is used.
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class EldevexDescriptionAttribute : System.ComponentModel.DescriptionAttribute
    {
        static System.Collections.Specialized.StringDictionary s_dictionary;
        public EldevexDescriptionAttribute()
        {
        }
        public EldevexDescriptionAttribute(string s)
        {
            this.DescriptionValue = PostCreate(s);
        }
        void Configure()
        {
        }
        /// <summary>
        /// The first use creates the shared dictionary, and an XmlException during setup is
        /// swallowed so the attribute still works.
        /// </summary>
        string PostCreate(string text)
        {
            string result;
            if (Dictionary == null)
            {
                Dictionary = new System.Collections.Specialized.StringDictionary();
                try
                {
                    Configure();
                }
                catch (System.Xml.XmlException)
                {
                    // no notification required
                }
            }
            // Text with no entry in the dictionary is used as its own description.
            if ((result = Dictionary[text]) != null)
                return result;
            return text;
        }

        /// <summary>
        /// The translation dictionary.
        /// </summary>
        public System.Collections.Specialized.StringDictionary Dictionary
        {
            // The backing field is static, so all instances of the attribute share one dictionary.
            get { return s_dictionary; }
            set { s_dictionary = value; }
        }
    }
#endif
}
