namespace DravoTec.WinForms
{
	using DravoTec.WinForms.Internal;
	using System;
	using System.Drawing;
	using System.Drawing.Imaging;
	using System.IO;
	using System.Reflection;
	using System.Runtime.Serialization;

	/// <summary>
	/// Writes chart settings in the binary format BinaryDeserializer reads: a fixed field order
	/// with no names and no default checks, so the reader must call the same Serialize overloads
	/// in the same order. Objects, types and assemblies are numbered by one id generator; id 0
	/// stands for null, and an object seen before is written as its id only.
	/// </summary>
	internal sealed class BinarySerializer : PersistenceBase, IPersistBase
	{
		private BinaryWriter writer;
		private ObjectIDGenerator idGenerator;
		private Assembly rootAssembly;

		public BinarySerializer(Stream stream)
		{
			writer = new BinaryWriter(stream);
			idGenerator = new ObjectIDGenerator();
			// Assemblies other than the root one are written with their full display name.
			flags |= PersFlags.ShowAssyVer;
		}

		private string GetAssemblyName(Assembly assembly)
		{
			return NameEscaper.GetAssemblyName(assembly, (flags & PersFlags.ShowAssyVer) != 0);
		}

		public bool Serialize(string name, ref bool value, bool defaultValue)
		{
			writer.Write(value);
			return true;
		}

		bool IPersistBase.Serialize(string name, ref int value, int defaultValue)
		{
			writer.Write(value);
			return true;
		}

		bool IPersistBase.Serialize(string name, ref short value, short defaultValue)
		{
			writer.Write(value);
			return true;
		}

		bool IPersistBase.Serialize(string name, ref double value, double defaultValue)
		{
			writer.Write(value);
			return true;
		}

		bool IPersistBase.Serialize(string name, ref float value, float defaultValue)
		{
			writer.Write(value);
			return true;
		}

		/// <summary>
		/// A one-byte presence flag tells null from an empty string.
		/// </summary>
		public bool Serialize(string name, ref string value)
		{
			if (value == null)
				writer.Write((byte)0);
			else
			{
				writer.Write((byte)1);
				writer.Write(value);
			}
			return true;
		}

		/// <summary>
		/// Written as a value object (kind 1, value kind 1), then -2 for an empty colour, -1 and
		/// ARGB bytes for an explicit one, or the KnownColor number of a system colour.
		/// </summary>
		bool IPersistBase.Serialize(string name, ref Color value)
		{
			writer.Write((byte)1);
			writer.Write((byte)1);
			WriteColor(value);
			return true;
		}

		private void WriteColor(Color value)
		{
			if (value.IsEmpty)
				writer.Write((short)-2);
			else if (value.IsSystemColor)
				writer.Write((short)value.ToKnownColor());
			else
			{
				writer.Write((short)-1);
				writer.Write(value.A);
				writer.Write(value.R);
				writer.Write(value.G);
				writer.Write(value.B);
			}
		}

		bool IPersistBase.Serialize(string name, ref Point value)
		{
			writer.Write(value.X);
			writer.Write(value.Y);
			return true;
		}

		/// <summary>
		/// Length prefix, then the image bytes; a length of 0 stands for no image. An image that
		/// cannot be saved in its own format is saved as PNG.
		/// </summary>
		bool IPersistBase.Serialize(string name, ref Image value)
		{
			if (value == null)
			{
				writer.Write((int)0);
				return true;
			}

			MemoryStream stream = new MemoryStream();
			try
			{
				value.Save(stream, value.RawFormat);
			}
			catch (ArgumentException)
			{
				stream.SetLength(0);
				value.Save(stream, ImageFormat.Png);
			}
			catch (System.Runtime.InteropServices.ExternalException)
			{
				stream.SetLength(0);
				value.Save(stream, ImageFormat.Png);
			}
			byte[] data = stream.ToArray();
			writer.Write(data.Length);
			writer.Write(data);
			return true;
		}

		/// <summary>
		/// A font written before is stored as its id only. Otherwise: the family count (1), the
		/// family name, the size in points and the style.
		/// </summary>
		bool IPersistBase.Serialize(string name, ref Font value)
		{
			if (WriteObjectId(value))
			{
				int count = 1;
				string family = value.Name;
				float size = value.SizeInPoints;

				((IPersistBase)this).Serialize(name, ref count, 1);
				Serialize(name, ref family);
				((IPersistBase)this).Serialize(name, ref size, 8f);
				SerializeEnum(name, value.Style, FontStyle.Regular);
			}
			return true;
		}

		/// <summary>
		/// Int32-based enums take 4 bytes; every other underlying type is widened to 8 bytes.
		/// </summary>
		public Enum SerializeEnum(string name, Enum value, Enum defaultValue)
		{
			if (Enum.GetUnderlyingType(value.GetType()) == typeof(int))
				writer.Write(Convert.ToInt32(value, culture));
			else
				writer.Write(Convert.ToInt64(value, culture));
			return value;
		}

		Enum IPersistBase.Serialize(string name, Enum value, Enum defaultValue)
		{
			return SerializeEnum(name, value, defaultValue);
		}

		public object Serialize(string name, object value, string typeName, ObjFlags objFlags)
		{
			if (WriteObjectId(value))
			{
				// A known type name means the reader knows the type, so only the id is written.
				if (typeName != null)
					objFlags |= ObjFlags.NoType;
				WriteObject(value, objFlags);
			}
			return value;
		}

		/// <summary>
		/// Header: the signature as raw chars (the reader knows its length), the format word 0,
		/// a reserved int, the root assembly name and the root namespace.
		/// </summary>
		public bool Start(object root, string signature, PersFlags persFlags)
		{
			writer.Write(signature.ToCharArray());
			writer.Write((ushort)0);
			writer.Write((int)0);

			Type type = root.GetType();
			rootAssembly = type.Assembly;
			writer.Write(GetAssemblyName(rootAssembly));

			string ns = type.Namespace;
			if (ns == null)
				ns = string.Empty;
			writer.Write(ns);
			return true;
		}

		public void Dispose()
		{
			writer.Flush();
		}

		public bool CanSerialize(string name)
		{
			return true;
		}

		/// <summary>
		/// Writes id 0 for null and returns false; otherwise writes the id and returns true only
		/// the first time the instance is seen, so its body is written once.
		/// </summary>
		private bool WriteObjectId(object value)
		{
			if (value == null)
			{
				writer.Write((long)0);
				return false;
			}

			bool firstTime;
			long id = idGenerator.GetId(value, out firstTime);
			writer.Write(id);
			return firstTime;
		}

		/// <summary>
		/// Type record: id, whether type details follow, and on the type's first appearance the
		/// assembly id (with its name on first appearance, empty for the root assembly), the
		/// namespace and the rest of the full name.
		/// </summary>
		private bool WriteType(Type type, ObjFlags objFlags)
		{
			bool firstTime;
			long typeId = idGenerator.GetId(type, out firstTime);
			writer.Write(typeId);

			bool writeType = (objFlags & ObjFlags.NoType) == 0;
			writer.Write(writeType);

			if (firstTime && writeType)
			{
				Assembly assembly = type.Assembly;
				bool firstAssembly;
				long assemblyId = idGenerator.GetId(assembly, out firstAssembly);
				writer.Write(assemblyId);

				if (firstAssembly)
				{
					if (assembly != rootAssembly)
						writer.Write(GetAssemblyName(assembly));
					else
						writer.Write(string.Empty);
				}

				string ns = type.Namespace;
				if (ns == null)
					ns = string.Empty;
				writer.Write(ns);
				// "A.B" and "A.B.C" leave ".C"; the reader joins the two strings back.
				writer.Write(type.FullName.Substring(ns.Length));
			}
			return firstTime;
		}

		private bool WriteType(Type type)
		{
			return WriteType(type, ObjFlags.None);
		}

		/// <summary>
		/// The item type code (from an int indexer "Item", else Object), then each item preceded
		/// by byte 1, then byte 0. Lists that map items to indexes write the index array first.
		/// </summary>
		private void SerializeCollection(Type type, object value)
		{
			System.Collections.IEnumerable enumerable = value as System.Collections.IEnumerable;
			IListPersist listPersist = value as IListPersist;

			if (enumerable == null)
				return;

			Type itemType = null;
			TypeCode itemCode = TypeCode.Object;
			PropertyInfo property = type.GetProperty("Item", new Type[] { typeof(int) });
			if (property != null)
			{
				itemType = property.PropertyType;
				itemCode = Type.GetTypeCode(itemType);
			}
			writer.Write((short)itemCode);

			foreach (object item in enumerable)
			{
				writer.Write((byte)1);

				bool writeValue = true;
				object itemValue = item;
				if (listPersist != null)
				{
					int[] indexes;
					listPersist.EnumeratedItemToIndex(item, out indexes, out itemValue);
					Serialize(null, indexes, null, ObjFlags.Array);
					if (indexes == null)
						writeValue = false;
				}

				if (writeValue)
					SerializeValue(itemValue, itemType, null, false);
			}
			writer.Write((byte)0);
		}

		/// <summary>
		/// Whether an element type follows (its type code, and its type record for objects), the
		/// rank 1, the length, then the items. Int32 and Double arrays hold bare values.
		/// </summary>
		private void SerializeArray(Type type, object value)
		{
			Array array = (Array)value;
			bool hasElementType = type.HasElementType;
			writer.Write(hasElementType);

			Type elementType = null;
			TypeCode elementCode = TypeCode.Object;
			if (hasElementType)
			{
				elementType = type.GetElementType();
				elementCode = Type.GetTypeCode(elementType);
				writer.Write((short)elementCode);
				if (elementCode == TypeCode.Object)
					WriteType(elementType);
			}

			int length = array.GetLength(0);
			writer.Write((int)1);
			writer.Write(length);

			if (elementCode == TypeCode.Int32)
			{
				int[] values = (int[])value;
				for (int i = 0; i < length; i++)
					writer.Write(values[i]);
				return;
			}

			if (elementCode == TypeCode.Double)
			{
				double[] values = (double[])value;
				for (int i = 0; i < length; i++)
					writer.Write(values[i]);
				return;
			}

			foreach (object item in array)
				SerializeValue(item, elementType, null, true);
		}

		private void SerializeValue(object value, Type type, string name, bool writeTypeCode)
		{
			TypeCode code;
			if (value == null)
				code = TypeCode.Empty;
			else
			{
				if (type == null)
					type = value.GetType();
				code = Type.GetTypeCode(type);
			}

			// Type codes are written only when the container does not fix the item type.
			if (writeTypeCode)
				writer.Write((short)code);

			switch (code)
			{
			case TypeCode.Boolean:
				writer.Write((bool)value);
				return;
			case TypeCode.Byte:
				writer.Write((byte)value);
				return;
			case TypeCode.SByte:
				writer.Write((sbyte)value);
				return;
			case TypeCode.Char:
				writer.Write((char)value);
				return;
			case TypeCode.Int16:
				writer.Write((short)value);
				return;
			case TypeCode.UInt16:
				writer.Write((ushort)value);
				return;
			case TypeCode.Int32:
				writer.Write((int)value);
				return;
			case TypeCode.UInt32:
				writer.Write((uint)value);
				return;
			case TypeCode.Int64:
				writer.Write((long)value);
				return;
			case TypeCode.UInt64:
				writer.Write((ulong)value);
				return;
			case TypeCode.Single:
				writer.Write((float)value);
				return;
			case TypeCode.Double:
				writer.Write((double)value);
				return;
			case TypeCode.Decimal:
				writer.Write((decimal)value);
				return;
			case TypeCode.DateTime:
				// Dates travel as OLE automation dates, as the reader decodes them.
				writer.Write(((DateTime)value).ToOADate());
				return;
			case TypeCode.String:
				writer.Write((string)value);
				return;
			case TypeCode.Object:
				// Tags: 0 enum, 1 value object (colour or struct), 2 reference object, 3 array,
				// 4 point.
				if (type.IsEnum)
				{
					writer.Write((byte)0);
					WriteType(type);
					// The reader always reads the type code of the enum's value.
					SerializeValue(Convert.ChangeType(value, Enum.GetUnderlyingType(type), culture), Enum.GetUnderlyingType(type), name, true);
					return;
				}

				if (type.IsValueType)
				{
					if (value is Color)
					{
						writer.Write((byte)1);
						writer.Write((byte)1);
						writer.Write((byte)1);
						WriteColor((Color)value);
						return;
					}

					if (value is Point)
					{
						Point point = (Point)value;
						writer.Write((byte)4);
						writer.Write(point.X);
						writer.Write(point.Y);
						return;
					}

					writer.Write((byte)1);
					WriteObject(value, ObjFlags.None);
					return;
				}

				if (type.IsArray)
				{
					writer.Write((byte)3);
					SerializeArray(type, value);
					return;
				}

				writer.Write((byte)2);
				Serialize(name, value, null, ObjFlags.None);
				return;
			}
		}

		/// <summary>
		/// Object body: 2 and the type for a collection (its items follow), 4 for an array, 0 and
		/// the type for an object that saves itself, 3 to end a collection that does not, and 5
		/// for an object with no stored body.
		/// </summary>
		private void WriteObject(object value, ObjFlags objFlags)
		{
			bool typeWritten = false;
			Type type = value.GetType();

			if ((objFlags & ObjFlags.Collection) != 0)
			{
				writer.Write((byte)2);
				WriteType(type, objFlags);
				typeWritten = true;
				SerializeCollection(type, value);
			}

			if ((objFlags & ObjFlags.Array) != 0)
			{
				writer.Write((byte)4);
				SerializeArray(type, value);
				return;
			}

			IPersistable persistable = value as IPersistable;
			if (persistable != null)
			{
				writer.Write((byte)0);
				if (!typeWritten)
					WriteType(type, objFlags);
				persistable.Serialize(true, this);
				return;
			}

			if ((objFlags & ObjFlags.Collection) != 0)
			{
				writer.Write((byte)3);
				return;
			}

			writer.Write((byte)5);
		}
	}
}
