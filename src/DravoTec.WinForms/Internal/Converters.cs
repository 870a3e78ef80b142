using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;

namespace DravoTec.WinForms.Internal
{
	/// <summary>
	/// Shows a collection in the property grid by its item count, e.g. "(3 items)".
	/// </summary>
	public class CollectionCountConverter : TypeConverter
	{
		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			return destinationType == typeof(string) || base.CanConvertTo(context, destinationType);
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			ICollection collection = value as ICollection;
			if (destinationType == typeof(string) && collection != null)
			{
				return string.Format(culture ?? CultureInfo.CurrentCulture, collection.Count == 1 ? "({0} item)" : "({0} items)", collection.Count);
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}
	}

	/// <summary>
	/// Shows the automatic value of an axis minimum or maximum (the sentinels double.MaxValue and
	/// double.MinValue) as "Auto", and turns "Auto" or an empty text back into it.
	/// </summary>
	public class MinMaxConverter : DoubleConverter
	{
		private const string AutoText = "Auto";

		private static bool IsAuto(double value)
		{
			return value == double.MaxValue || value == double.MinValue || double.IsNaN(value);
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(string) && value is double && IsAuto((double)value))
			{
				return AutoText;
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			string text = value as string;
			if (text != null)
			{
				text = text.Trim();
				if (text.Length == 0 || string.Compare(text, AutoText, StringComparison.OrdinalIgnoreCase) == 0)
				{
					return double.MaxValue;
				}
			}
			return base.ConvertFrom(context, culture, value);
		}

		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			return new StandardValuesCollection(new double[] { double.MaxValue });
		}
	}

	/// <summary>
	/// Shows a series index, with -1 shown as "All" (every series), and reads "All" back as -1.
	/// </summary>
	public class SeriesIndexConverter : Int32Converter
	{
		private const string AllText = "All";

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(string) && value is int && (int)value < 0)
			{
				return AllText;
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			string text = value as string;
			if (text != null)
			{
				text = text.Trim();
				if (text.Length == 0 || string.Compare(text, AllText, StringComparison.OrdinalIgnoreCase) == 0)
				{
					return -1;
				}
			}
			return base.ConvertFrom(context, culture, value);
		}

		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			return new StandardValuesCollection(new int[] { -1 });
		}
	}
}
