/*
 * Writes an object graph to a stream as a flat binary record, implementing IPersistBase so that
 * IPersistable objects can write their own fields by calling the typed Serialize overloads back on
 * this instance. Start must be called first: it writes the signature, a header and the root
 * assembly and namespace that later type records refer to. Objects, types and assemblies all take
 * ids from one ObjectIDGenerator, so a repeated reference writes only its id and the body follows
 * the first time only. The name and default arguments are ignored and every value is written in
 * call order, so a reader must make the same calls in the same order. Dispose flushes the writer
 * and closes nothing.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.Serialization;

using System.Windows.Forms.Design;
using System.Drawing.Design;
using System.Collections;

using DravoTec.WinForms;
using DravoTec.WinForms.Internal;

namespace DravoTec.Designer
{
	internal sealed class BinaryPersister : PersistenceBase, IPersistBase
	{
		private System.IO.BinaryWriter writer;
		/// <summary>
		/// One id space is shared by objects, types and assemblies; ObjectIDGenerator ids start at
		/// 1, which leaves 0 free to mark null.
		/// </summary>
		private System.Runtime.Serialization.ObjectIDGenerator idGenerator;
		/// <summary>
		/// Set by Start; WriteType writes an empty name for types from this assembly because the
		/// header already carries that name.
		/// </summary>
		private System.Reflection.Assembly rootAssembly;

		public BinaryPersister(Stream stream)
		{
			writer = new System.IO.BinaryWriter(stream);

			idGenerator = new System.Runtime.Serialization.ObjectIDGenerator();
			// remember default setting
			flags |= PersFlags.FullName;
		}

		private string GetAssemblyName(Assembly assembly)
		{
			return NameEscaper.GetAssemblyName(assembly, (flags & PersFlags.FullName) != 0);
		}

		public bool Serialize(string name, ref bool value, bool defaultValue)
		{
			writer.Write(value);

			return true;
		}

		bool IPersistBase.Serialize(string name, ref System.Int32 value, int defaultValue)
		{
			writer.Write(value);

			return true;
		}

		bool IPersistBase.Serialize(string name, ref System.Int16 value, short defaultValue)
		{
			writer.Write(value);

			return true;
		}

		bool IPersistBase.Serialize(string name, ref System.Double value, double defaultValue)
		{
			writer.Write(value);

			return true;
		}

		bool IPersistBase.Serialize(string name, ref System.Single value, float defaultValue)
		{
			writer.Write(value);

			return true;
		}

		public bool Serialize(string name, ref System.String value)
		{
			// A presence byte tells null apart from an empty string: 0 means null, and 1 comes
			// before a length-prefixed string.
			if (value == null)
				writer.Write((byte)0);
			else
			{
				writer.Write((byte)1);
				writer.Write(value);
			}

			return true;
		}

		bool IPersistBase.Serialize(string name, ref System.Drawing.Color value)
		{
			writer.Write((byte)1);
			writer.Write((byte)1);

			// Code -2 means empty, -1 means four ARGB bytes follow, and any other code is the
			// KnownColor of a system color; Color.Red is not a system color, so it writes -1 and
			// then 255, 255, 0, 0.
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

			return true;
		}

		bool IPersistBase.Serialize(string name, ref System.Drawing.Point value)
		{
			writer.Write(value.X);
			writer.Write(value.Y);

			return true;
		}

		bool IPersistBase.Serialize(string name, ref System.Drawing.Image value)
		{
			if (value != null)
			{
				// The image is encoded into a buffer first so that its byte length can be written
				// ahead of the bytes.
				MemoryStream str = new MemoryStream();

				try
				{
					// Saving in RawFormat keeps the original encoding; if GDI+ rejects that
					// format, the catch blocks encode the image as PNG instead.
					value.Save(str, value.RawFormat);
				}
				catch (ArgumentException)
				{
					// The PNG replaces what the failed save left in the stream.
					str.SetLength(0);
					value.Save(str, ImageFormat.Png);
				}
				catch (System.Runtime.InteropServices.COMException)
				{
					// The PNG replaces what the failed save left in the stream.
					str.SetLength(0);
					value.Save(str, ImageFormat.Png);
				}

				byte[] data = str.ToArray();
				writer.Write(data.Length);
				writer.Write(data);
			}
			else
			{
				// A length of 0 stands for a null image.
				writer.Write(0);
			}

			return true;
		}

		bool IPersistBase.Serialize(string name, ref System.Drawing.Font value)
		{
			// The font body is written only when the font is seen for the first time; null and
			// repeated fonts write just an id.
			if (this.WriteObjectId(value))
			{
				FontStyle fontStyle = value.Style;
				string fontName = value.Name;
				// The body is a version int, the name, the size in points as a float, and the
				// style as an enum.
				int version = 1;
				float size = value.SizeInPoints;

				((IPersistBase)this).Serialize(name, ref version, 1);
				this.Serialize(name, ref fontName);
				((IPersistBase)this).Serialize(name, ref size, 8f);

				this.SerializeEnum(name, fontStyle, FontStyle.Regular);
			}

			return true;
		}

		public System.Enum SerializeEnum(string name, System.Enum value, System.Enum defaultValue)
		{
			// Enums with an Int32 base write 4 bytes; enums with any other base are widened to
			// Int64 and write 8 bytes.
			if (System.Enum.GetUnderlyingType(value.GetType()) == typeof(System.Int32))
				writer.Write(Convert.ToInt32(value, this.culture));
			else
				writer.Write(Convert.ToInt64(value, this.culture));

			return value;
		}

		System.Enum IPersistBase.Serialize(string name, System.Enum value, System.Enum defaultValue)
		{
			return this.SerializeEnum(name, value, defaultValue);
		}

		public System.Object Serialize(string name, System.Object value, string typeName, ObjFlags objFlags)
		{
			if (this.WriteObjectId(value))
			{
				// A type name supplied by the caller suppresses the type record by adding NoType.
				if (typeName != null)
				{
					objFlags |= ObjFlags.NoType;
				}

				this.WriteObject(value, objFlags);
			}

			return value;
		}

		public bool Start(object root, string signature, PersFlags persFlags)
		{
			ushort startFlags = 0;
			int version = 0;
			// The signature is written as raw chars with no length prefix, so a reader must
			// already know its length; a zero ushort of flags and a zero int version follow.
			writer.Write(signature.ToCharArray());
			writer.Write(startFlags);
			writer.Write(version);

			Type t = root.GetType();
			this.rootAssembly = t.Assembly;
			writer.Write(this.GetAssemblyName(this.rootAssembly));

			string ns = t.Namespace;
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

		private bool WriteObjectId(object value)
		{
			if (value == null)
			{
				writer.Write((long)0);
				return false;
			}

			bool firstTime;
			// firstTime tells the caller whether to write the body; on a repeat, only the id has
			// been written.
			long id = idGenerator.GetId(value, out firstTime);
			writer.Write(id);
			return firstTime;
		}

		private bool WriteType(Type type, out long typeId, ObjFlags objFlags)
		{
			bool firstTime;
			typeId = idGenerator.GetId(type, out firstTime);
			writer.Write(typeId);

			if (typeId == 0)
				return true;

			bool writeType = (objFlags & ObjFlags.NoType) == 0;
			// This flag is written even when the type was already seen.
			writer.Write(writeType);

			if (firstTime && writeType)
			{
				Assembly asm = type.Assembly;
				bool firstAssembly;
				long assemblyId = idGenerator.GetId(asm, out firstAssembly);
				writer.Write(assemblyId);

				// An assembly name is written only when the assembly is first seen, and the root
				// assembly is written as an empty string.
				if (firstAssembly)
				{
					if (asm != this.rootAssembly)
						writer.Write(this.GetAssemblyName(asm));
					else
						writer.Write(string.Empty);
				}

				string ns = type.Namespace;
				if (ns == null)
					ns = string.Empty;
				writer.Write(ns);
				// The namespace prefix is removed but its dot is kept: for "A.B.Outer+Inner" with
				// namespace "A.B" this writes ".Outer+Inner".
				string typeName = type.FullName.Substring(ns.Length);
				writer.Write(typeName);
			}

			return firstTime;
		}

		private bool WriteType(Type type)
		{
			long dontcare;
			return this.WriteType(type, out dontcare, ObjFlags.None);
		}

		private void SerializeCollection(Type type, object value)
		{
			System.Collections.IEnumerable enumerable = value as System.Collections.IEnumerable;
			IListPersist lpersist = value as IListPersist;

			if (enumerable != null)
			{
				Type itemType = null;
				TypeCode itemCode = TypeCode.Object;

				// The item type comes from an int indexer; without one, itemType stays null,
				// Object is written as the item code, and each item uses its runtime type.
				PropertyInfo property = type.GetProperty("Item", new Type[] { typeof(int) });
				if (property != null)
				{
					itemType = property.PropertyType;
					itemCode = Type.GetTypeCode(itemType);
				}

				writer.Write((short)itemCode);

				foreach (object item in enumerable)
				{
					// Each item is preceded by a 1 byte, and a 0 byte ends the list.
					writer.Write((byte)1);

					bool writeValue = true;
					object o = item;

					if (lpersist != null)
					{
						int[] idx;
						// IListPersist maps each item to an index array and a value; the index
						// array is written as an array object, and when it is null the value is
						// skipped.
						lpersist.EnumeratedItemToIndex(item, out idx, out o);
						Serialize(null, idx, null, ObjFlags.Array);
						if (idx == null)
							writeValue = false;
					}

					// Items carry no type code of their own, so a reader uses the item code
					// written above.
					if (writeValue)
						this.SerializeValue(o, itemType, null, false);
				}

				// eoc marker
				writer.Write((byte)0);
			}
		}

		private void SerializeArray(Type type, object value)
		{
			Array array = (Array)value;
			bool hasElementType = type.HasElementType;
			writer.Write(hasElementType);

			Type element;
			TypeCode elementCode;
			if (hasElementType)
			{
				element = type.GetElementType();
				elementCode = Type.GetTypeCode(element);
				writer.Write((short)elementCode);

				// Object element types also get a type record.
				if (elementCode == TypeCode.Object)
					this.WriteType(element);
			}
			else
			{
				element = null;
				elementCode = TypeCode.Object;
			}

			// The rank is always written as 1, followed by the length of the first dimension only.
			int dim = 1;
			writer.Write(dim);
			dim = array.GetLength(0);
			writer.Write(dim);

			// Int32 and Double elements are written as raw values with no per-item tag.
			if (elementCode == TypeCode.Int32)
			{
				int[] values = (int[])value;
				for (int i = 0; i < dim; i++)
					writer.Write(values[i]);
				return;
			}

			if (elementCode == TypeCode.Double)
			{
				double[] values = (double[])value;
				for (int i = 0; i < dim; i++)
					writer.Write(values[i]);
				return;
			}

			foreach (object item in array)
				this.SerializeValue(item, element, null, hasElementType);
		}

		private void SerializeValue(System.Object value, Type type, string name, bool writeTypeCode)
		{
			TypeCode code;

			// A null value gets TypeCode.Empty, which writes the code (if requested) and then
			// nothing else.
			if (value == null)
				code = TypeCode.Empty;
			else
			{
				// A type passed by the caller, such as a declared element type, wins over the
				// runtime type.
				if (type == null)
					type = value.GetType();

				code = Type.GetTypeCode(type);
			}

			if (writeTypeCode)
				writer.Write((short)code);

			switch (code)
			{
			case TypeCode.Boolean:
				writer.Write((System.Boolean)value);
				return;

			case TypeCode.Byte:
				writer.Write((System.Byte)value);
				return;

			case TypeCode.SByte:
				writer.Write((System.SByte)value);
				return;

			case TypeCode.Char:
				writer.Write((System.Char)value);
				return;

			case TypeCode.Int16:
				writer.Write((System.Int16)value);
				return;

			case TypeCode.UInt16:
				writer.Write((System.UInt16)value);
				return;

			case TypeCode.Int32:
				writer.Write((System.Int32)value);
				return;

			case TypeCode.UInt32:
				writer.Write((System.UInt32)value);
				return;

			case TypeCode.Int64:
				writer.Write((System.Int64)value);
				return;

			case TypeCode.UInt64:
				writer.Write((System.UInt64)value);
				return;

			case TypeCode.Single:
				writer.Write((System.Single)value);
				return;

			case TypeCode.Double:
				writer.Write((System.Double)value);
				return;

			case TypeCode.Decimal:
				writer.Write((System.Decimal)value);
				return;

			case TypeCode.DateTime:
				DateTime tm = (DateTime)value;
				// DateTime is stored as an OLE Automation date double.
				writer.Write(tm.ToOADate());
				return;

			case TypeCode.String:
				writer.Write((System.String)value);
				return;

			case TypeCode.Object:
				// Object values get a tag byte: 0 enum, 1 other value type (Color included), 2
				// reference object, 3 array, 4 Point.
				if (type.IsEnum)
				{
					writer.Write((byte)0);
					this.WriteType(type);
					this.SerializeValue(value, Enum.GetUnderlyingType(type), name, writeTypeCode);
					return;
				}

				if (type.IsValueType)
				{
					if (value is Color)
					{
						Color color = (System.Drawing.Color)value;
						writer.Write((byte)1);
						((IPersistBase)this).Serialize(name, ref color);
						return;
					}

					if (value is Point)
					{
						Point pt = (Point)value;

						writer.Write((byte)4);
						writer.Write(pt.X);
						writer.Write(pt.Y);
						return;
					}

					writer.Write((byte)1);
					this.WriteObject(value, ObjFlags.None);
					return;
				}

				if (type.IsArray)
				{
					writer.Write((byte)3);
					this.SerializeArray(type, value);
					return;
				}

				writer.Write((byte)2);
				// Reference objects go through Serialize so that shared references are written
				// once and then by id.
				Serialize(name, value, null, ObjFlags.None);
				return;

			default:
				return;
			}
		}

		private void WriteObject(Object value, ObjFlags objFlags)
		{
			long dontcare;
			bool typeWritten = false;
			Type type = value.GetType();

			// The tag byte is 2 for a collection with its items, 4 for an array, 0 for
			// IPersistable fields, 3 to close a collection that is not IPersistable, and 5 when
			// nothing else applies. An IPersistable collection writes 2, its items, then 0 and its
			// fields without repeating the type.
			if ((objFlags & ObjFlags.Collection) != 0)
			{
				writer.Write((byte)2);
				this.WriteType(type, out dontcare, objFlags);
				typeWritten = true;
				this.SerializeCollection(type, value);
			}

			if ((objFlags & ObjFlags.Array) != 0)
			{
				writer.Write((byte)4);
				this.SerializeArray(type, value);
				return;
			}

			IPersistable ipersistable = value as IPersistable;

			if (ipersistable != null)
			{
				writer.Write((byte)0);

				if (!typeWritten)
					this.WriteType(type, out dontcare, objFlags);

				// The object writes its own fields by calling back into this persister.
				ipersistable.Serialize(true, this);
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
