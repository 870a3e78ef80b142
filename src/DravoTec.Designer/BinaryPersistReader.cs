/*
 * Rebuilds an object graph from a binary stream. Each IPersistBase Serialize call reads a value
 * instead of writing one, so a persistable object replays the same calls it made when writing and
 * each call consumes the matching bytes. Start must run first: it checks the header, records the
 * root object's assembly and namespace, and may switch to a compact reader. Objects, types,
 * assemblies and fonts are tagged with 64-bit ids cached in an ObjectCache, so a repeated id
 * returns the instance already built and id zero means null. ReadObject, ReadValue, ReadArray,
 * ReadList and ReadType call one another recursively as stream markers select each case.
 */
namespace DravoTec.Designer
{
	using System;
	using System.Drawing;
	using System.IO;
	using System.Reflection;
	using System.Diagnostics;
	using System.Runtime.Serialization;
	using System.Globalization;
	using DravoTec.WinForms.Internal;

	//---------------------------------------------------------------------
	// BinaryPersistReader
	//
	/// <summary>
	///		Read objects from a Data Stream
	/// </summary>
	internal sealed class BinaryPersistReader : PersistenceBase, IPersistBase
	{
		/// <summary>
		/// All reads go through this reader; Start may replace it with a CompactBinaryReader over
		/// the same base stream, so every later read uses that reader.
		/// </summary>
		private BinaryReader	persistMap;
		/// <summary>
		/// Maps stream ids to items already read; objects, fonts, types and assemblies all share
		/// this one id space.
		/// </summary>
		private ObjectCache		objectMap;
		/// <summary>
		/// Assembly name from the header; in ReadType a stored assembly name that is empty or equal
		/// to it resolves to the root object's assembly.
		/// </summary>
		private string			fileAssemblyName;
		/// <summary>
		/// Namespace of the object passed to Start; it replaces fromNamespaceName in type names
		/// from the root assembly and prefixes short type names.
		/// </summary>
		private string			defaultNamespaceName;
		private string			fromNamespaceName;
		private Assembly		assembly;
		/// <summary>
		/// Set in Start when the version's low byte is 1; ReadType then resolves types through
		/// TypeHelpers.ResolveType instead of a direct assembly lookup.
		/// </summary>
		private bool			canSerialize;

		//---------------------------------------------------------------------
		// BinaryPersistReader
		//
		/// <summary>
		///		Create a BinaryPersistReader over a Stream
		/// </summary>
		/// <param name="stream">stream</param>
		public BinaryPersistReader(Stream stream) : base()
		{
			persistMap = new BinaryReader(stream);
			objectMap = new ObjectCache();
		}


		//---------------------------------------------------------------------
		// Serialize base type functions
		//

		public bool Serialize(string name, ref bool value, bool defaultValue)
		{
			// The default value is ignored: this and the other primitive overloads always consume
			// one value from the stream and always return true.
			bool val = persistMap.ReadBoolean();
			value = val;
			return true;
		}

		bool IPersistBase.Serialize(string name, ref int value, int defaultValue)
		{
			int val = persistMap.ReadInt32();
			value = val;
			return true;
		}

		bool IPersistBase.Serialize(string name, ref short value, short defaultValue)
		{
			short val = persistMap.ReadInt16();
			value = val;
			return true;
		}

		bool IPersistBase.Serialize(string name, ref double value, double defaultValue)
		{
			double val = persistMap.ReadDouble();
			value = val;
			return true;
		}

		bool IPersistBase.Serialize(string name, ref float value, float defaultValue)
		{
            float val = persistMap.ReadSingle();
			value = val;
			return true;
		}

		public bool Serialize(string name, ref string value)
		{
			// A marker byte precedes each string: zero means null and nothing follows; any other
			// value means a length-prefixed string follows.
			byte nonNullValue = persistMap.ReadByte();
			if (nonNullValue == 0)
				value = null;
			else
			{
				string val = persistMap.ReadString();
				value = val;
			}
			return true;
		}

		bool IPersistBase.Serialize(string name, ref Color value)
		{
			// Colors take the general object path, where a by-value marker with subtype 1 leads to
			// SerializeColor.
			value = (Color)ReadObject(value, "A", ObjFlags.None, 0);
			return true;
		}

		bool IPersistBase.Serialize(string name, ref Point value)
		{
			// Points are read here as two raw 32-bit integers with no marker, unlike the marked
			// form handled by ReadObject.
			value.X = persistMap.ReadInt32();
			value.Y = persistMap.ReadInt32();
			return true;
		}

		bool IPersistBase.Serialize(string name, ref Image value)
		{
			// A 32-bit byte count precedes the image data; zero means no image bytes follow.
			int size = persistMap.ReadInt32();

			// need to dispose the image because it contains a temporary file opened
			if (value != null)
				value.Dispose();

			if (size != 0)
			{
				byte[] buffer = new byte[size];
				int read = 0;
				// BinaryReader.Read may return fewer bytes than requested, so this loops; if the
				// stream ends early it stops and the rest of the buffer stays zero.
				while (read < size)
				{
					int count = persistMap.Read(buffer, read, size - read);
					if (count == 0)
						break;
					read += count;
				}
				// The MemoryStream is not disposed, because Image.FromStream needs its stream for
				// the lifetime of the image.
				MemoryStream ms = new MemoryStream(buffer);
				value = Image.FromStream(ms);
			}
			return true;
		}

		bool IPersistBase.Serialize(string name, ref Font value)
		{
			long id;
			bool newObj;
			// A font is stored once per id; a later reference to the same id returns the cached
			// instance, and this method then returns false.
			Object obj = ReadReference(out newObj, out id);

			if (newObj)
			{
				// A new font is laid out as a 32-bit name count, that many null-marked strings, a
				// float size and the style enum; only the first name is used, and the size is in
				// points.
				int length = 0;
				float	sixe     = 8;
				FontStyle style	  = FontStyle.Regular;
				((IPersistBase)this).Serialize(name, ref length, 1);
                string[] names = new string[length];
                for (int ix = 0; ix < length; ix++)
				{
					string tempName = null;
					Serialize(name, ref tempName);
					names[ix] = tempName;
				}
				((IPersistBase)this).Serialize(name, ref sixe, (float)8);
				style = (FontStyle)ReadEnum(name, (Enum)style, (Enum)FontStyle.Regular);
				value = new Font(names[0], sixe, style, GraphicsUnit.Point);
				// Caching under the id lets later references to this font resolve without reading
				// it again.
				objectMap.SetObject(value, id);
				return(true);
			}
			else
			{
				value = (Font)obj;
				return(false);
			}
		}

        /// <summary>
        /// Serialize function for Enums
        /// </summary>
        /// <param name="name">name</param>
        /// <param name="value">value</param>
        /// <param name="defVal">default value</param>
        public Enum ReadEnum(string name, Enum value, Enum defVal)
        {
            ulong val = 0;
            // Width follows the enum's underlying type: int enums such as FontStyle take 4 bytes,
            // read as unsigned, and any other underlying type takes 8. defVal is never read, and
            // value must be non-null because its type selects the enum.
            if (Enum.GetUnderlyingType(value.GetType()) == typeof(int))
                val = persistMap.ReadUInt32();
            else
                val = persistMap.ReadUInt64();

            return (Enum)Enum.ToObject(value.GetType(), val);
        }

        Enum IPersistBase.Serialize(string name, Enum value, Enum defVal)
        {
            return ReadEnum(name, value, defVal);
        }

        /// <summary>
        /// Serialize function for objects
        /// </summary>
        /// <param name="name">name</param>
        /// <param name="obj">the object</param>
        /// <param name="defaultValue">default value</param>
        /// <param name="flags">flags</param>
        public Object Serialize(string name, Object obj, string defaultValue, ObjFlags flags)
		{
			bool newObj;
            long id;
            // A zero or already cached id returns at once with null or the cached object; only an
            // unseen id leads to reading the object body.
            Object retObj = ReadReference(out newObj, out id);

			if (newObj == false)
				return(retObj);
			else
			{
				// A non-null defaultValue goes to ReadObject as the type name used by ReadType,
				// together with the NoType flag.
				if (defaultValue != null)
					flags |= ObjFlags.NoType;
				return ReadObject(obj, defaultValue, flags, id);
			}
		}

		public bool Start(Object obj, string mapName, PersFlags flags)
		{
			// The header starts with the characters of mapName; a mismatch returns false with the
			// stream advanced past the characters read and nothing else set up.
			int length = mapName.Length;
			char[] name = persistMap.ReadChars(length);
			for (int ix = 0; ix < length; ix++)
			{
				if (name[ix] != mapName[ix])
					return(false);
			}

			// set assembly
			this.assembly = obj.GetType().Assembly;
			// Types stored without a full name are looked up in this assembly and namespace.
			defaultNamespaceName = obj.GetType().Namespace;

			// Version and code page follow the signature; the code page is read only to advance
			// past it.
			ushort version = persistMap.ReadUInt16(); // version
			int codePage = persistMap.ReadInt32(); // code page

			if ((version & 0xFF) == 1)
			{
				// With low version byte 1, everything from the two header strings below onward is
				// read through CompactBinaryReader.
				persistMap = new CompactBinaryReader(persistMap.BaseStream);
				this.flags |= PersFlags.Java;
				this.canSerialize = true;
			}
			else
				this.canSerialize = false;

			fileAssemblyName = persistMap.ReadString();
			fromNamespaceName = persistMap.ReadString();
			
			return(true);
		}

		/// <summary>
		/// Does nothing, so the stream given to the constructor is not closed here.
		/// </summary>
		public void Dispose()
		{
		}

        /// <summary>
        /// Returns false for every name.
        /// </summary>
        public bool CanSerialize(string name)
		{
			return false;
		}

		//---------------------------------------------------------------------
		// Serialize - base functions
		//

		private object ReadReference(out bool newObj, out long id)
		{
			// read map
			id = persistMap.ReadInt64();
			// Id zero encodes null and a cached id returns the earlier instance; any other id is
			// new, and the caller must read the body and cache it under that id.
			if (id == 0)
			{
				newObj = false;
				return(null);
			}
			else
			{
				Object retObj = objectMap.GetObject(id);
				if (retObj != null)
				{
					newObj = false;
					return(retObj);
				}
				else
				{
					newObj = true;
					return(null);
				}
			}
		}

        private Type ReadType(Object obj, string typeName, out bool newObj, out long id)
        {
			newObj = true;
			// Layout is a 64-bit type id, then, for nonzero ids, a boolean saying whether a full
			// name follows; the boolean is read even when the id is already cached.
			id = persistMap.ReadInt64();
			if (id == 0)
				return null;

            Type baseType = (Type)objectMap.GetObject(id);
            bool nonNullType = persistMap.ReadBoolean();

			if (baseType != null)
			{
				newObj = false;
				return baseType;
			}

            // Without a full name the type comes from obj or, when obj is null, from typeName in
            // the root namespace; for example, typeName "A" in namespace N looks up "N.A".
            if (nonNullType == false)
            {
				if (obj == null)
				{
					baseType = this.assembly.GetType(defaultNamespaceName + "." + typeName);
					if (baseType == null)
						Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
							"Serializing: Type is null {0}.{1}", defaultNamespaceName, typeName));
				}
				else
					baseType = obj.GetType();
            }
            else
            {
				// The assembly has its own id, and its name string is present only the first time
				// that id appears, so the writer's order of first uses must match this reader's.
				long assemblyId = persistMap.ReadInt64();
				Assembly typeAssembly = (Assembly)objectMap.GetObject(assemblyId);
				if (typeAssembly == null)
				{
					// if not there, retrieve and cache it
					string assemblyName = persistMap.ReadString();
					if (assemblyName.Length == 0 || assemblyName == fileAssemblyName)
						typeAssembly = this.assembly;
					else
						typeAssembly = TypeHelpers.LoadAssembly(assemblyName, (flags & PersFlags.FullName) != 0);

					objectMap.SetObject(typeAssembly, assemblyId);
				}

				// For the root assembly the header namespace is swapped for the root object's
				// namespace; names from other assemblies pass through TypeHelpers.ToIdentity
				// instead.
				string namespaceName = persistMap.ReadString();
				string className = persistMap.ReadString();

				// replace FROM_BASE_NAMESPACE with the actual namespace
				if (typeAssembly == this.assembly)
					namespaceName = namespaceName.Replace(fromNamespaceName, defaultNamespaceName);
				else
					namespaceName = TypeHelpers.ToIdentity(namespaceName);

				if (canSerialize)
					baseType = TypeHelpers.ResolveType(baseType, obj, typeAssembly, className, namespaceName);
				else
				{
					// Namespace and class name are joined with no separator added. If the direct
					// lookup fails and obj is null, each type in the assembly is scanned for that
					// full name; otherwise obj's type is used.
					string fullName = namespaceName + className;
					baseType = typeAssembly.GetType(fullName);
					if (baseType == null)
					{
						if (obj == null)
						{
							Type[] types = typeAssembly.GetTypes();
							for (int i = 0; i < types.Length; i++)
							{
								Type type = types[i];
								if (type.FullName == fullName)
								{
									baseType = type;
									break;
								}
							}
						}
						else
							baseType = obj.GetType();
					}
				}

				if (baseType == null)		// we could not find the class i.e. we cannot serialize perfectly
				{
					Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
						"Serializing: Type is null {0}{1}", namespaceName, className));
				}
			}

			// Only resolved types are cached, so a repeated id for an unresolved type reads its
			// name data again.
			if (baseType != null)
				objectMap.SetObject(baseType, id);

            return baseType;
        }

		private Type ReadType()
		{
			bool newObj;
			long id;
			return ReadType(null, null, out newObj, out id);
		}

		private void ReadList(Object obj, ObjFlags flags)
		{
			// With KeepOldValues, existing items are read into in place, and nothing is cleared,
			// added or replaced.
			bool keepOldValue = (this.flags & PersFlags.KeepOldValues) != 0;
            PropertyInfo prop = null;
			// One 16-bit type code, written once before the items, applies to every item.
			TypeCode itemTypeCode = (TypeCode)persistMap.ReadInt16();
			ObjFlags itemFlags = ((flags & ObjFlags.External) != 0) ? ObjFlags.External : ObjFlags.None;

            IListPersist col = (obj as IListPersist);
			if (col != null)
			{
				int[] firstIndex;
				object itemList;
				// A null item asks for the first index; a null result drops col, so items are read
				// like a plain list without index arrays.
				col.EnumeratedItemToIndex(null, out firstIndex, out itemList);
				if (!keepOldValue)
					col.Clear();
				if (firstIndex == null)
					col = null;
			}
			else if (keepOldValue)
			{
				if (obj != null)
				{
					Type[] indexerTypes = new Type[1];
					indexerTypes[0] = typeof(int);
					prop = obj.GetType().GetProperty("Item", indexerTypes);
				}
			}
			else
				TypeHelpers.ClearList(obj);

			int ix = 0;
			// A nonzero byte precedes each item, and a zero byte ends the list.
			while (persistMap.ReadByte() != 0)
			{
				object o = null;
				int[] itemIndex = null;
				bool readItem = true;

				// Failures while fetching the old item are swallowed, leaving o null so a fresh
				// value is read.
				try
				{
					if (col != null)
					{
						// For an IListPersist collection each item carries its index as an int
						// array; a null index skips the item, and no value is read for it.
						itemIndex = (int[])Serialize(null, null, null, ObjFlags.Array);
						if (itemIndex == null)
							readItem = false;
						else if (keepOldValue)
							o = col.ItemFromIndex(itemIndex);	// take the old entry if exists
					}
					else if (keepOldValue && prop != null)
						o = prop.GetValue(obj, new object[] { ix });
				}
				catch
				{
				}

				if (readItem)
				{
					o = ReadValue(o, null, itemTypeCode, false, itemFlags);
					if (!keepOldValue)
					{
						if (col != null)
							col.SetItem(itemIndex, o);
						else
							TypeHelpers.AddToList(obj, o);
					}
				}

				// ix counts every marker, skipped items included, and serves as the indexer
				// argument for old values.
				ix++;
			}
		}

		private Object ReadArray(Array obj, ObjFlags flags)
		{
			int	i;
			int dimensionsNo;
			Type elementType;
			TypeCode elementTypeCode;
			Object value;

			ObjFlags newFlags = ((flags & ObjFlags.External) != 0) ? ObjFlags.External : ObjFlags.None;

			// read the element type
			if (persistMap.ReadBoolean())
			{
				// A true flag means the element type is stored as a type code, followed by a full
				// type when the code is Object; otherwise elements are typed as object.
				elementTypeCode = (TypeCode)persistMap.ReadInt16();
				if (elementTypeCode == TypeCode.Object)
				{
					elementType = ReadType();
					elementTypeCode = Type.GetTypeCode(elementType);
				}
				else
					elementType = GetTypeFromCode(elementTypeCode);
			}
			else
			{
				elementType = typeof(object);
				elementTypeCode = TypeCode.Object;
			}

			// This 32-bit value is read and discarded; the next one is the element count, despite
			// the dimensions name.
			persistMap.ReadInt32();
			dimensionsNo = persistMap.ReadInt32();

            // check whether we need to reuse the object
            bool reuse = (flags & ObjFlags.Reuse) != 0;

			Array array = obj;
			// An existing array is kept only with Reuse and an equal length; for example, a
			// 3-element array with a stored count of 4 gets a new array.
			if (!reuse || obj == null || obj.Length != dimensionsNo)
				array = Array.CreateInstance(elementType, dimensionsNo);

			switch (elementTypeCode)
			{
				// Int32 and Double elements are raw values with no per-element code; every other
				// element type carries its own type code, which ReadValue reads.
				case TypeCode.Int32:
				{
					int[] values = (int[])(object)array;
					for (i = 0; i < dimensionsNo; i++)
						values[i] = persistMap.ReadInt32();
					break;
				}
				case TypeCode.Double:
				{
					double[] values = (double[])(object)array;
					for (i = 0; i < dimensionsNo; i++)
						values[i] = persistMap.ReadDouble();
					break;
				}
				default:
					// read each value
					for (i = 0; i < dimensionsNo; i++)
					{
						value = null;
						if ((this.flags & PersFlags.KeepOldValues) != 0 && obj != null && i < obj.Length)
							value = obj.GetValue(i);

						array.SetValue(ReadValue(value, null, TypeCode.Empty, true, newFlags), i);
					}
					break;
			}

			return(array);
		}

		private Color SerializeColor()
		{
			// Code -2 is Color.Empty; -1 means four bytes in A, R, G, B order follow, and an alpha
			// of 0 gives Color.Transparent whatever the other bytes are; any other code is a
			// KnownColor.
			short code = persistMap.ReadInt16();
			switch (code)
			{
				case -2:
					return(Color.Empty);
				case -1:
                {
					byte a = persistMap.ReadByte();
					byte r = persistMap.ReadByte();
					byte g = persistMap.ReadByte();
					byte b = persistMap.ReadByte();
					if (a == 0)
						return(Color.Transparent);
					return(Color.FromArgb(a, r, g, b));
                }
				default:
					return(Color.FromKnownColor((KnownColor)code));
			}
		}

		private Point SerializePoint()
		{
			int x = (int)persistMap.ReadInt32();
			int y = (int)persistMap.ReadInt32();
			return(new Point(x, y));
		}
		
		private object ReadObject(object obj, string typeName, ObjFlags flags, long id)
		{
			// Unless KeepOldValues or Reuse is set, the incoming object is dropped so that a new
			// one is built; oldObj remains the fallback if creation fails.
			object oldObj = obj;
			if ((this.flags & PersFlags.KeepOldValues) == 0 && (flags & ObjFlags.Reuse) == 0)
				obj = null;

			// The kind byte selects the layout: 5 returns the current object without reading more,
			// 1 is a by-value color or point, 4 is an array, and 0 or 2 is an object body preceded
			// by a type.
			byte type = persistMap.ReadByte();

			if (type == 5)
				return obj;

			if (type == 1)		/* ByVal */
			{
				byte byValType = persistMap.ReadByte();
				if (byValType == 1)
					return SerializeColor();
				else if (byValType == 4)
					return SerializePoint();
				// Any other by-value subtype gives null with no further bytes read.
				return null;
			}

			if (type == 4)
				return ReadArray(obj as Array, flags);

			bool newType;
			long typeId;
			Type t = ReadType(obj, typeName, out newType, out typeId);
			if (t == null && obj == null)
				return null;

			object retObj;
			// The existing object is kept when its type matches or Reuse is set; otherwise a new
			// one is created, using the creation delegate only for External objects.
			if (obj != null && (t == obj.GetType() || (flags & ObjFlags.Reuse) != 0))
				retObj = obj;
			else
			{
				EventHandler method;
				if ((flags & ObjFlags.External) != 0)
					method = this.createObjectDelegate;
				else
					method = null;

				retObj = TypeHelpers.CreateSerializedObject(t, method, this.assembly);
				if (retObj == null)
					retObj = oldObj;
			}

			// The object is cached before its contents are read, so references back to it from
			// within its own body resolve to this instance.
			if (id != 0)
				objectMap.SetObject(retObj, id);

			// Kind 2 means list items come first, followed by a second kind byte that selects how
			// the rest is read.
			if (type == 2)
			{
				ReadList(retObj, flags);
				type = persistMap.ReadByte();
			}

			switch (type)
			{
				case 0:
					// Kind 0 lets the object read its own members through this reader.
					IPersistable persistObj = retObj as IPersistable;
					if (persistObj != null)
						persistObj.Serialize(false, this);
					break;
				case 2:
					int index = 0;
					// A second kind of 2 adds referenced items, each behind a nonzero byte, and
					// returns without the deserialization callback that other paths end with.
					while (persistMap.ReadByte() != 0)
					{
						object item = Serialize(index.ToString(culture), null, null, ObjFlags.None);
						TypeHelpers.AddToList(retObj, item);
						index += 2;
					}
					return retObj;
			}

			IDeserializationCallback idc = retObj as IDeserializationCallback;
			if (idc != null)
				idc.OnDeserialization(null);
			return retObj;
		}

		private object ReadValue(object obj, string name, TypeCode typeCode, bool readTypeCode, ObjFlags flags)
		{
			// Callers that share one type code across many values pass it in; otherwise each value
			// begins with its own 16-bit code.
			if (readTypeCode)
				typeCode = (TypeCode)persistMap.ReadInt16();

			if (typeCode == TypeCode.Object)
			{
				// For Object a kind byte follows: 0 is an enum, 1 an object without an id, 3 an
				// array, 4 a point, and anything else a full reference read through Serialize.
				byte kind = persistMap.ReadByte();
				switch (kind)
				{
					case 0:
					{
						bool newType;
						long id;
						Type type = ReadType(obj, null, out newType, out id);
						// An enum is stored as its type, then its underlying value with its own
						// type code, and is rebuilt with Enum.ToObject.
						return Enum.ToObject(type, ReadValue(null, name, TypeCode.Empty, true, flags));
					}
					case 1:
						return ReadObject(obj, null, ObjFlags.None, 0);
					case 3:
						return ReadArray(null, ObjFlags.None);
					case 4:
						return SerializePoint();
					default:
						return Serialize(name, obj, null, flags);
				}
			}

            switch (typeCode)
            {
                case TypeCode.Boolean:
                    return (Boolean)persistMap.ReadBoolean();
                case TypeCode.Char:
					return (Char)persistMap.ReadChar();
				case TypeCode.SByte:
					return (SByte)persistMap.ReadSByte();
                case TypeCode.Byte:
                    return (Byte)persistMap.ReadByte();
                case TypeCode.Int16:
                    return (Int16)persistMap.ReadInt16();
                case TypeCode.UInt16:
					return (UInt16)persistMap.ReadUInt16();
                case TypeCode.Int32:
					return (Int32)persistMap.ReadInt32();
                case TypeCode.UInt32:
					return (UInt32)persistMap.ReadUInt32();
                case TypeCode.Int64:
					return (Int64)persistMap.ReadInt64();
				case TypeCode.UInt64:
					return (UInt64)persistMap.ReadUInt64();
				case TypeCode.Single:
					return (Single)persistMap.ReadSingle();
				case TypeCode.Double:
					return (Double)persistMap.ReadDouble();
				case TypeCode.Decimal:
					return (Decimal)persistMap.ReadDecimal();
				case TypeCode.DateTime:
					// Dates are stored as a double and converted by AssemblyFilter.ToDateTime.
					double dblDate = persistMap.ReadDouble();
					return AssemblyFilter.ToDateTime(dblDate);
				case TypeCode.String:
					return (String)persistMap.ReadString();
				// Empty, DBNull and unknown codes read nothing and give null.
				default:
					return null;
            }
		}
    }
}
