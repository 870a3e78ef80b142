// Stand-in for the maker's gauge library DravoTec.WinForms.Gauge: saving and loading the settings of
// a gauge (BaseGauge.Export/Import with FileFormat). The settings are written as XML; the binary
// formats hold the same XML behind a short header.
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Xml;

namespace DravoTec.WinForms.Gauge
{
	internal static class GaugeSerializer
	{
		private const string BinaryHeader = "DTGAUGE1";

		internal static void Save(BaseGauge gauge, FileFormat format, Stream stream)
		{
			MemoryStream xml = new MemoryStream();
			XmlWriterSettings settings = new XmlWriterSettings();
			settings.Indent = true;
			settings.Encoding = new UTF8Encoding(false);
			using (XmlWriter writer = XmlWriter.Create(xml, settings))
			{
				writer.WriteStartElement("Gauge");
				writer.WriteAttributeString("type", gauge.GetType().Name);
				WriteGauge(writer, gauge);
				writer.WriteEndElement();
			}
			byte[] data = xml.ToArray();
			if (format == FileFormat.Binary)
			{
				BinaryWriter binary = new BinaryWriter(stream);
				binary.Write(Encoding.ASCII.GetBytes(BinaryHeader));
				binary.Write(data.Length);
				binary.Write(data);
				binary.Flush();
			}
			else
				stream.Write(data, 0, data.Length);
		}

		internal static void Load(BaseGauge gauge, FileFormat format, Stream stream)
		{
			byte[] data;
			if (format == FileFormat.Binary)
			{
				BinaryReader binary = new BinaryReader(stream);
				string header = Encoding.ASCII.GetString(binary.ReadBytes(BinaryHeader.Length));
				if (header != BinaryHeader)
					throw new FormatException("The stream does not hold a saved gauge.");
				data = binary.ReadBytes(binary.ReadInt32());
			}
			else
			{
				MemoryStream copy = new MemoryStream();
				byte[] buffer = new byte[8192];
				int read;
				while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
					copy.Write(buffer, 0, read);
				data = copy.ToArray();
			}
			XmlDocument document = new XmlDocument();
			try
			{
				document.Load(new MemoryStream(data));
			}
			catch (XmlException e)
			{
				throw new FormatException("The stream does not hold a saved gauge.", e);
			}
			XmlElement root = document.DocumentElement;
			if (root == null || root.Name != "Gauge")
				throw new FormatException("The stream does not hold a saved gauge.");
			if (root.GetAttribute("type") != gauge.GetType().Name)
				throw new FormatException(string.Format("The saved gauge is a {0}, not a {1}.", root.GetAttribute("type"), gauge.GetType().Name));
			ReadGauge(root, gauge);
		}

		private static void WriteGauge(XmlWriter writer, BaseGauge gauge)
		{
			writer.WriteElementString("BackColor", ToText(gauge.BackColor));
			WriteObject(writer, gauge);
		}

		private static void ReadGauge(XmlElement element, BaseGauge gauge)
		{
			XmlElement back = element["BackColor"];
			if (back != null)
				gauge.BackColor = (Color)FromText(typeof(Color), back);
			ReadObject(element, gauge);
		}

		/// <summary>The properties saved for an object: those its own (gauge) classes declare.</summary>
		private static PropertyInfo[] SavedProperties(object obj)
		{
			ArrayList list = new ArrayList();
			foreach (PropertyInfo property in obj.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
			{
				if (property.DeclaringType.Assembly != typeof(GaugeSerializer).Assembly)
					continue;
				if (property.GetIndexParameters().Length > 0)
					continue;
				// the main value is the main indicator's value, saved with the indicator
				if (property.Name == "MainValue")
					continue;
				object[] browsable = property.GetCustomAttributes(typeof(BrowsableAttribute), true);
				if (browsable.Length > 0 && !((BrowsableAttribute)browsable[0]).Browsable)
					continue;
				list.Add(property);
			}
			return (PropertyInfo[])list.ToArray(typeof(PropertyInfo));
		}

		private static bool IsValue(Type type)
		{
			return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(double) || type == typeof(Color)
				|| type == typeof(PointF) || type == typeof(SizeF) || type == typeof(object) || type == typeof(Hashtable)
				|| type == typeof(byte[]) || typeof(Image).IsAssignableFrom(type) || typeof(NamedStyle).IsAssignableFrom(type)
				|| type == typeof(Palette) || type == typeof(GaugeFont);
		}

		private static void WriteObject(XmlWriter writer, object obj)
		{
			foreach (PropertyInfo property in SavedProperties(obj))
			{
				object value = property.GetValue(obj, null);
				Type type = property.PropertyType;
				if (IsValue(type))
				{
					if (!property.CanWrite || value == null)
						continue;
					writer.WriteStartElement(property.Name);
					WriteValue(writer, value);
					writer.WriteEndElement();
				}
				else if (value is IList)
				{
					writer.WriteStartElement(property.Name);
					foreach (object item in (IList)value)
					{
						writer.WriteStartElement("Item");
						writer.WriteAttributeString("type", item.GetType().Name);
						WriteObject(writer, item);
						writer.WriteEndElement();
					}
					writer.WriteEndElement();
				}
				else if (value != null && (value is GaugeElement || value is BaseGauge))
				{
					writer.WriteStartElement(property.Name);
					if (value is BaseGauge)
						WriteGauge(writer, (BaseGauge)value);
					else
						WriteObject(writer, value);
					writer.WriteEndElement();
				}
			}
		}

		private static void ReadObject(XmlElement element, object obj)
		{
			foreach (PropertyInfo property in SavedProperties(obj))
			{
				XmlElement child = element[property.Name];
				if (child == null)
					continue;
				Type type = property.PropertyType;
				object current = property.GetValue(obj, null);
				if (IsValue(type))
				{
					if (property.CanWrite)
						property.SetValue(obj, FromText(type, child), null);
				}
				else if (current is IList)
				{
					IList list = (IList)current;
					list.Clear();
					foreach (XmlNode node in child.ChildNodes)
					{
						XmlElement itemElement = node as XmlElement;
						if (itemElement == null)
							continue;
						Type itemType = typeof(GaugeSerializer).Assembly.GetType(typeof(BaseGauge).Namespace + "." + itemElement.GetAttribute("type"), true);
						object item = Activator.CreateInstance(itemType);
						ClearDefaults(item);
						list.Add(item);
						ReadObject(itemElement, item);
					}
				}
				else if (current is BaseGauge)
					ReadGauge(child, (BaseGauge)current);
				else if (current is GaugeElement)
					ReadObject(child, current);
			}
		}

		/// <summary>A new scale comes with no indicators; a loaded one gets exactly the saved ones.</summary>
		private static void ClearDefaults(object item)
		{
			Scale scale = item as Scale;
			if (scale != null)
				scale.Indicators.Clear();
		}

		private static void WriteValue(XmlWriter writer, object value)
		{
			if (value is Hashtable)
			{
				foreach (DictionaryEntry entry in (Hashtable)value)
				{
					writer.WriteStartElement("Entry");
					writer.WriteAttributeString("keyType", entry.Key.GetType().FullName);
					writer.WriteAttributeString("key", ToText(entry.Key));
					writer.WriteAttributeString("valueType", entry.Value == null ? string.Empty : entry.Value.GetType().FullName);
					writer.WriteAttributeString("value", entry.Value == null ? string.Empty : ToText(entry.Value));
					writer.WriteEndElement();
				}
				return;
			}
			writer.WriteAttributeString("type", value.GetType().FullName);
			writer.WriteString(ToText(value));
		}

		private static string ToText(object value)
		{
			if (value is NamedStyle)
				return ((NamedStyle)value).Name;
			if (value is Palette)
				return ((Palette)value).Name;
			if (value is GaugeFont)
			{
				GaugeFont font = (GaugeFont)value;
				return string.Format(CultureInfo.InvariantCulture, "{0}|{1}|{2}", font.FontFamily.Name, (int)font.Size, (int)font.Style);
			}
			if (value is byte[])
				return Convert.ToBase64String((byte[])value);
			if (value is Image)
			{
				using (MemoryStream png = new MemoryStream())
				{
					((Image)value).Save(png, ImageFormat.Png);
					return Convert.ToBase64String(png.ToArray());
				}
			}
			// an empty colour (an indicator's: the palette's) stays empty, not transparent black
			if (value is Color)
				return ((Color)value).IsEmpty ? string.Empty : ((Color)value).ToArgb().ToString(CultureInfo.InvariantCulture);
			if (value is PointF)
				return string.Format(CultureInfo.InvariantCulture, "{0};{1}", ((PointF)value).X, ((PointF)value).Y);
			if (value is SizeF)
				return string.Format(CultureInfo.InvariantCulture, "{0};{1}", ((SizeF)value).Width, ((SizeF)value).Height);
			return Convert.ToString(value, CultureInfo.InvariantCulture);
		}

		private static object FromText(Type declared, XmlElement element)
		{
			if (declared == typeof(Hashtable))
			{
				Hashtable table = new Hashtable();
				foreach (XmlNode node in element.ChildNodes)
				{
					XmlElement entry = node as XmlElement;
					if (entry == null)
						continue;
					object key = Parse(Type.GetType(entry.GetAttribute("keyType"), true), entry.GetAttribute("key"));
					string valueType = entry.GetAttribute("valueType");
					table[key] = valueType.Length == 0 ? null : Parse(Type.GetType(valueType, true), entry.GetAttribute("value"));
				}
				return table;
			}
			string typeName = element.GetAttribute("type");
			Type type = declared;
			if (typeName.Length > 0)
				type = typeof(GaugeSerializer).Assembly.GetType(typeName) ?? Type.GetType(typeName) ?? typeof(System.Drawing.Bitmap).Assembly.GetType(typeName) ?? declared;
			return Parse(type, element.InnerText);
		}

		private static object Parse(Type type, string text)
		{
			if (typeof(NamedStyle).IsAssignableFrom(type))
				return Activator.CreateInstance(type, new object[] { text });
			if (type == typeof(Palette))
				return new Palette(text);
			if (type == typeof(GaugeFont))
			{
				string[] parts = text.Split('|');
				return new GaugeFont(parts[0], (GaugeFontSize)int.Parse(parts[1], CultureInfo.InvariantCulture), (FontStyle)int.Parse(parts[2], CultureInfo.InvariantCulture));
			}
			if (type == typeof(byte[]))
				return Convert.FromBase64String(text);
			if (typeof(Image).IsAssignableFrom(type))
				return new Bitmap(new MemoryStream(Convert.FromBase64String(text)));
			if (type == typeof(Color))
				return text.Length == 0 ? Color.Empty : Color.FromArgb(int.Parse(text, CultureInfo.InvariantCulture));
			if (type == typeof(PointF))
			{
				string[] parts = text.Split(';');
				return new PointF(float.Parse(parts[0], CultureInfo.InvariantCulture), float.Parse(parts[1], CultureInfo.InvariantCulture));
			}
			if (type == typeof(SizeF))
			{
				string[] parts = text.Split(';');
				return new SizeF(float.Parse(parts[0], CultureInfo.InvariantCulture), float.Parse(parts[1], CultureInfo.InvariantCulture));
			}
			if (type.IsEnum)
				return Enum.Parse(type, text);
			if (type == typeof(object) || type == typeof(string))
				return text;
			return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
		}
	}
}
