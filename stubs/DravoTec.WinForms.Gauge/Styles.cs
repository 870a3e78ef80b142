// Stand-in for the maker's gauge library DravoTec.WinForms.Gauge: the named styles. Each style is
// built from one of its library names; the drawing takes a plain shape from the name.
using System;
using System.ComponentModel;
using System.Globalization;

namespace DravoTec.WinForms.Gauge
{
	/// <summary>
	/// Base of the styles that are chosen by name from a fixed list.
	/// </summary>
	[Serializable, TypeConverter(typeof(NamedStyleConverter))]
	public abstract class NamedStyle
	{
		private readonly string name;

		protected NamedStyle(string name)
		{
			string[] names = GetNames();
			int index = Array.FindIndex(names, delegate(string n) { return string.Compare(n, name, true, CultureInfo.InvariantCulture) == 0; });
			if (index < 0)
				throw new ArgumentException(string.Format("{0} has no style named '{1}'.", GetType().Name, name), "name");
			this.name = names[index];
		}

		public string Name { get { return name; } }

		internal abstract string[] GetNames();

		/// <summary>
		/// The number in the name (Tickmark05_3 gives 5, Cap13 gives 13), used to vary the plain
		/// drawing.
		/// </summary>
		internal int Number
		{
			get
			{
				int start = -1;
				for (int i = 0; i < name.Length; i++)
				{
					if (char.IsDigit(name[i])) { start = i; break; }
				}
				if (start < 0)
					return 0;
				int end = start;
				while (end < name.Length && char.IsDigit(name[end]))
					end++;
				return int.Parse(name.Substring(start, end - start), CultureInfo.InvariantCulture);
			}
		}

		public override string ToString()
		{
			return name;
		}

		public override bool Equals(object obj)
		{
			NamedStyle other = obj as NamedStyle;
			return other != null && other.GetType() == GetType() && other.name == name;
		}

		public override int GetHashCode()
		{
			return name.GetHashCode();
		}
	}

	/// <summary>Converts a style from and to its name and lists the styles of its kind.</summary>
	internal class NamedStyleConverter : TypeConverter
	{
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if (value is string && context != null && context.PropertyDescriptor != null)
				return Activator.CreateInstance(context.PropertyDescriptor.PropertyType, new object[] { value });
			return base.ConvertFrom(context, culture, value);
		}

		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return context != null && context.PropertyDescriptor != null;
		}

		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			Type type = context.PropertyDescriptor.PropertyType;
			NamedStyle sample = (NamedStyle)Activator.CreateInstance(type, new object[] { StyleNames.Default(type) });
			string[] names = sample.GetNames();
			object[] styles = new object[names.Length];
			for (int i = 0; i < names.Length; i++)
				styles[i] = Activator.CreateInstance(type, new object[] { names[i] });
			return new StandardValuesCollection(styles);
		}
	}

	internal static class StyleNames
	{
		internal static readonly string[] Tickmark = { "None", "Tickmark01_1", "Tickmark01_2", "Tickmark01_3", "Tickmark01_4", "Tickmark02_2", "Tickmark02_3", "Tickmark02_4", "Tickmark03_1", "Tickmark03_2", "Tickmark03_3", "Tickmark03_4", "Tickmark04_1", "Tickmark04_2", "Tickmark05_2", "Tickmark05_3", "Tickmark05_4", "Tickmark06_4", "Tickmark08_3", "Tickmark10_1", "Tickmark10_2", "Tickmark12_3" };
		internal static readonly string[] Needle = { "Needle05", "Needle16", "ThickNeedle01", "ThickNeedle02", "ThickNeedle03", "ThickNeedle06", "ThickNeedle08", "ThickNeedle12" };
		internal static readonly string[] Filler = { "Filler01", "Filler03", "Filler05", "Repeater05" };
		internal static readonly string[] Marker = { "Marker05", "Marker07" };
		internal static readonly string[] Cap = { "Cap06", "Cap07", "Cap09", "Cap13", "Cap14", "Cap16", "Cap18" };
		internal static readonly string[] RadialBorder = { "CircularBorder03", "CircularBorder06", "CircularBorder10", "CircularBorder12", "CircularBorder15", "CircularBorder17", "CircularBorder18", "CircularBorder19", "RectangularBorder02", "RectangularBorder04", "SemiCircularBorder04", "SemiCircularBorder07" };
		internal static readonly string[] LinearBorder = { "LinearBorder01", "LinearBorder02", "LinearBorder03", "LinearBorder04", "LinearBorder06", "LinearBorder07", "LinearBorder08", "LinearBorder11", "LinearBorder12", "LinearBorder17", "LinearBorder18" };
		internal static readonly string[] DigitalCharacter = { "FourteenSegments02", "FourteenSegments05", "FourteenSegments08", "Led01", "Led02", "Led04", "Led07", "SevenSegments02" };

		internal static string Default(Type styleType)
		{
			if (styleType == typeof(TickmarkStyle)) return Tickmark[1];
			if (styleType == typeof(NeedleStyle)) return Needle[0];
			if (styleType == typeof(FillerStyle)) return Filler[0];
			if (styleType == typeof(MarkerStyle)) return Marker[0];
			if (styleType == typeof(RadialCapStyle)) return Cap[0];
			if (styleType == typeof(RadialBorderStyle)) return RadialBorder[0];
			if (styleType == typeof(LinearBorderStyle)) return LinearBorder[0];
			if (styleType == typeof(DigitalCharacterStyle)) return DigitalCharacter[0];
			throw new ArgumentException(styleType.Name);
		}
	}

	[Serializable, TypeConverter(typeof(NamedStyleConverter))]
	public sealed class TickmarkStyle : NamedStyle
	{
		public TickmarkStyle(string name) : base(name) { }
		internal override string[] GetNames() { return StyleNames.Tickmark; }
	}

	[Serializable, TypeConverter(typeof(NamedStyleConverter))]
	public sealed class NeedleStyle : NamedStyle
	{
		public NeedleStyle(string name) : base(name) { }
		internal override string[] GetNames() { return StyleNames.Needle; }
	}

	[Serializable, TypeConverter(typeof(NamedStyleConverter))]
	public sealed class FillerStyle : NamedStyle
	{
		public FillerStyle(string name) : base(name) { }
		internal override string[] GetNames() { return StyleNames.Filler; }

		public static FillerStyle Filler01 { get { return new FillerStyle("Filler01"); } }
		public static FillerStyle Filler03 { get { return new FillerStyle("Filler03"); } }
		public static FillerStyle Filler05 { get { return new FillerStyle("Filler05"); } }
		public static FillerStyle Repeater05 { get { return new FillerStyle("Repeater05"); } }
	}

	[Serializable, TypeConverter(typeof(NamedStyleConverter))]
	public sealed class MarkerStyle : NamedStyle
	{
		public MarkerStyle(string name) : base(name) { }
		internal override string[] GetNames() { return StyleNames.Marker; }
	}

	[Serializable, TypeConverter(typeof(NamedStyleConverter))]
	public sealed class RadialCapStyle : NamedStyle
	{
		public RadialCapStyle(string name) : base(name) { }
		internal override string[] GetNames() { return StyleNames.Cap; }
	}

	[Serializable, TypeConverter(typeof(NamedStyleConverter))]
	public sealed class RadialBorderStyle : NamedStyle
	{
		public RadialBorderStyle(string name) : base(name) { }
		internal override string[] GetNames() { return StyleNames.RadialBorder; }
	}

	[Serializable, TypeConverter(typeof(NamedStyleConverter))]
	public sealed class LinearBorderStyle : NamedStyle
	{
		public LinearBorderStyle(string name) : base(name) { }
		internal override string[] GetNames() { return StyleNames.LinearBorder; }
	}

	[Serializable, TypeConverter(typeof(NamedStyleConverter))]
	public sealed class DigitalCharacterStyle : NamedStyle
	{
		public DigitalCharacterStyle(string name) : base(name) { }
		internal override string[] GetNames() { return StyleNames.DigitalCharacter; }
	}
}
