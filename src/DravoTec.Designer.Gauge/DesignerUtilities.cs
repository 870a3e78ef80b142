/*
 * Helpers shared by the gauge editors: the framework's design-time assembly (reached by reflection
 * for its binding picker and web-project interfaces), the editors' glyphs, the item types a
 * collection editor may create, and the change notifications an edit sends to the designer.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Reflection;
using DravoTec.Designer.Gauge;
using DravoTec.Designer.Gauge.Services;

internal static class DesignerUtilities
{
	/// <summary>Side of one glyph in the "Glyphs" image strip.</summary>
	private const int GlyphSize = 16;

	private static Bitmap[] glyphs;

	private const string BindingPickerTypeName = "System.Windows.Forms.Design.DesignBindingPicker";

	/// <summary>Assembly that stands in for the binding picker where System.Design has none (Mono).</summary>
	private const string BindingPickerStandIn = "DesignBinding";

	private static Assembly bindingAssembly;

	/// <summary>
	/// The framework's assembly of the design-time binding picker and DesignBinding: System.Design,
	/// or where that lacks them, the assembly standing in for them.
	/// </summary>
	public static Assembly GetAssembly()
	{
		if (bindingAssembly == null)
		{
			Assembly design = typeof(ComponentDesigner).Assembly;
			if (design.GetType(BindingPickerTypeName) == null)
			{
				try
				{
					design = Assembly.Load(BindingPickerStandIn);
				}
				catch (System.IO.FileNotFoundException)
				{
				}
			}
			bindingAssembly = design;
		}
		return bindingAssembly;
	}

	/// <summary>The framework's design-time assembly (System.Design), for its web-project interfaces.</summary>
	public static Assembly GetDesignAssembly()
	{
		return typeof(ComponentDesigner).Assembly;
	}

	/// <summary>The assembly of DesignBinding, the same as the binding picker's.</summary>
	public static Assembly GetDesignBindingAssembly()
	{
		return GetAssembly();
	}

	/// <summary>The brush of the grid headers: a vertical gradient between the two points.</summary>
	public static Brush CreateHeaderBrush(Point from, Point to)
	{
		if (from == to)
			to = new Point(from.X, from.Y + 1);
		return new LinearGradientBrush(from, to, ThemeColors.GetShadowColor(), ThemeColors.GetDarkShadowColor());
	}

	/// <summary>
	/// One of the editors' 16x16 glyphs: 0 needle, 1 filler, 2 marker, 3 text value, 4 number,
	/// 5 date, 6 plain value, 7 data-bound value.
	/// </summary>
	public static Bitmap GetBitmap(int index)
	{
		if (glyphs == null)
		{
			Bitmap strip = GaugeDesignerHelpers.LoadImageResource("Glyphs");
			int count = Math.Max(1, strip.Width / GlyphSize);
			Bitmap[] loaded = new Bitmap[count];
			for (int i = 0; i < count; i++)
				loaded[i] = strip.Clone(new Rectangle(i * GlyphSize, 0, GlyphSize, Math.Min(GlyphSize, strip.Height)), strip.PixelFormat);
			strip.Dispose();
			glyphs = loaded;
		}
		return glyphs[index];
	}

	/// <summary>
	/// The types with the given simple names, in that order, from the assembly of the collection
	/// type (the gauge library), that can be created with a public parameterless constructor.
	/// </summary>
	public static Type[] GetCreatableTypes(Type collectionType, string[] names)
	{
		ArrayList types = new ArrayList();
		Type[] all = collectionType.Assembly.GetTypes();
		foreach (string name in names)
		{
			foreach (Type type in all)
			{
				if (type.Name == name && type.IsPublic && !type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null)
				{
					types.Add(type);
					break;
				}
			}
		}
		return (Type[])types.ToArray(typeof(Type));
	}

	/// <summary>
	/// Tells the designer about an edit made in a drop-down: when it closes with a value the
	/// component is about to change, and once the value is returned it has changed.
	/// </summary>
	public static void SetTransactionState(ITypeDescriptorContext context, object value, bool opened)
	{
		if (context == null || value == null)
			return;
		if (opened)
			context.OnComponentChanged();
		else
			context.OnComponentChanging();
	}

	/// <summary>
	/// Tells the designer that the gauge of the site changed (Refresh2: changed and redrawn) or is
	/// about to change (BeginComponentChange).
	/// </summary>
	public static void SetTransactionState(DesignSite site, ChangeKind kind)
	{
		IBaseGaugeCoreService core = (IBaseGaugeCoreService)site.GetService(typeof(IBaseGaugeCoreService));
		if (core == null)
			return;
		IComponent component = core.Component;
		if (component == null)
			return;
		switch (kind)
		{
			case ChangeKind.BeginComponentChange:
				if (component.Site != null)
				{
					IComponentChangeService changes = (IComponentChangeService)component.Site.GetService(typeof(IComponentChangeService));
					if (changes != null)
						changes.OnComponentChanging(component, null);
				}
				break;
			default:
				GaugeDesignerHelpers.NotifyComponentChanged(component);
				System.Windows.Forms.Control control = component as System.Windows.Forms.Control;
				if (control != null)
					control.Invalidate();
				break;
		}
	}
}

/// <summary>The designer assembly's embedded files, opened by name.</summary>
internal static class ResourceLoader
{
	public static readonly IResourceStore Store = new ManifestResourceStore();

	private sealed class ManifestResourceStore : IResourceStore
	{
		public System.IO.Stream OpenStream(string name, System.Text.Encoding encoding)
		{
			// the files are stored as they are; the encoding is the one their readers expect
			return GaugeDesignerHelpers.GetResourceStream(name);
		}

		public bool Exists(string name)
		{
			using (System.IO.Stream stream = GaugeDesignerHelpers.GetResourceStream(name))
				return stream != null;
		}

		public string ResourceName
		{
			get { return string.Format("{0}.Res", GaugeDesignerHelpers.GetDesignerType().Namespace); }
		}
	}
}

/// <summary>Product name, version, trademark and copyright of the gauge library.</summary>
internal class ProductInfo
{
	private readonly Assembly assembly;

	public ProductInfo(IGaugeServiceProvider provider)
	{
		assembly = provider != null && provider.CoreAssembly != null ? provider.CoreAssembly : typeof(ProductInfo).Assembly;
	}

	private string Attribute(Type type, string property)
	{
		object[] attributes = assembly.GetCustomAttributes(type, false);
		if (attributes.Length == 0)
			return string.Empty;
		return (string)type.GetProperty(property).GetValue(attributes[0], null);
	}

	public string ProductFullName
	{
		get
		{
			string product = Attribute(typeof(AssemblyProductAttribute), "Product");
			if (product.Length == 0)
				product = assembly.GetName().Name;
			return string.Format("{0} {1}", product, assembly.GetName().Version);
		}
	}

	public string ProductTrademark
	{
		get { return Attribute(typeof(AssemblyTrademarkAttribute), "Trademark"); }
	}

	public string ProductCopyright
	{
		get { return Attribute(typeof(AssemblyCopyrightAttribute), "Copyright"); }
	}
}
