/*
 * Rebuilds objects from a binary stream by answering each IPersistBase.Serialize call with the
 * next value in that stream, so values must be requested in exactly the order they were written.
 * Start must run first: it checks the signature, records the target's assembly and namespace, and
 * switches to a CompactBinaryReader when the version's low byte is 1. Object, font, type and
 * assembly records carry a 64-bit id kept in objectMap, so a repeated id returns the instance
 * already built and shared references come back shared. ReadValue, ReadObject, ReadList and
 * ReadArray call each other recursively to rebuild nested graphs, and IPersistable objects read
 * their own fields by calling back into this instance.
 */
namespace DravoTec.WinForms
{
    using DravoTec.WinForms.Internal;
    using System;
    using System.Diagnostics;
    using System.Drawing;
    using System.Globalization;
    using System.IO;
    using System.Reflection;
    using System.Runtime.Serialization;

    internal sealed class BinaryDeserializer : PersistenceBase, IPersistBase
    {
        /// <summary>
        /// Start may replace this with a CompactBinaryReader over the same base stream, and every
        /// later read then goes through the replacement.
        /// </summary>
        private BinaryReader reader;
        /// <summary>
        /// Holds every object, font, type and assembly rebuilt so far, keyed by stream id, for the
        /// whole stream, so later records can refer back to earlier ones.
        /// </summary>
        private DravoTec.Designer.ObjectCache objectMap;
        /// <summary>
        /// Assembly name and namespace read from the stream header; ReadType maps the saved
        /// assembly onto currentAssembly and rewrites the saved namespace to currentNamespace.
        /// </summary>
        private string savedAssemblyName;
        private string currentNamespace;
        private string savedNamespace;
        /// <summary>
        /// Taken from the target passed to Start; it is the fallback assembly for type lookups and
        /// is passed to object creation.
        /// </summary>
        private Assembly currentAssembly;
        /// <summary>
        /// Set when the header version's low byte is 1; it makes ReadType resolve types through
        /// ResolveGalleryType.
        /// </summary>
        private bool extendedFormat;

        public BinaryDeserializer(Stream stream)
        {
            this.reader = new BinaryReader(stream);
            this.objectMap = new DravoTec.Designer.ObjectCache();
        }

        /// <summary>
        /// Name and default are ignored by every primitive overload: values are matched by position
        /// alone, and true is returned because a value is always read.
        /// </summary>
        public bool Serialize(string name, ref bool value, bool defaultValue)
        {
            value = this.reader.ReadBoolean();
            return true;
        }

        bool IPersistBase.Serialize(string name, ref int value, int defaultValue)
        {
            value = this.reader.ReadInt32();
            return true;
        }

        bool IPersistBase.Serialize(string name, ref short value, short defaultValue)
        {
            value = this.reader.ReadInt16();
            return true;
        }

        bool IPersistBase.Serialize(string name, ref double value, double defaultValue)
        {
            value = this.reader.ReadDouble();
            return true;
        }

        bool IPersistBase.Serialize(string name, ref float value, float defaultValue)
        {
            value = this.reader.ReadSingle();
            return true;
        }

        /// <summary>
        /// A presence byte comes first: zero gives null and reads nothing more, while any other
        /// value is followed by a length-prefixed string.
        /// </summary>
        public bool Serialize(string name, ref string value)
        {
            if (this.reader.ReadByte() != 0)
            {
                value = this.reader.ReadString();
            }
            else
            {
                value = null;
            }
            return true;
        }

        bool IPersistBase.Serialize(string name, ref Color value)
        {
            // Goes through ReadObject with id 0, so colors are never cached; a value record (kind
            // 1, value kind 1) returns before typeName is used.
            value = (Color) this.ReadObject(value, "A", 0, 0L);
            return true;
        }

        bool IPersistBase.Serialize(string name, ref Point value)
        {
            // X then Y, each an Int32, written into the caller's struct in place.
            value.X = this.reader.ReadInt32();
            value.Y = this.reader.ReadInt32();
            return true;
        }

        bool IPersistBase.Serialize(string name, ref Image value)
        {
            // Layout is an Int32 byte count followed by that many encoded image bytes; a count of
            // 0 leaves value null.
            int length = this.reader.ReadInt32();
            // The caller's previous image is disposed before anything else is read, so that
            // reference must not be used after this call.
            if (value != null)
            {
                value.Dispose();
                value = null;
            }
            if (length != 0)
            {
                byte[] buffer = new byte[length];
                int read = 0;
                // BinaryReader.Read may return fewer bytes than asked, so the loop repeats until
                // the count is filled or Read returns 0 at end of stream.
                while (read < length)
                {
                    int count = this.reader.Read(buffer, read, length - read);
                    if (count == 0)
                        break;
                    read += count;
                }
                MemoryStream stream = new MemoryStream(buffer);
                value = Image.FromStream(stream);
            }
            return true;
        }

        bool IPersistBase.Serialize(string name, ref Font value)
        {
            bool isNew;
            long id;
            // A repeated id returns the cached font and false, meaning no font data was read; id 0
            // also takes that branch and sets value to null.
            object existing = this.ReadReference(out isNew, out id);
            if (!isNew)
            {
                value = (Font) existing;
                return false;
            }
            // New fonts are stored as a family count, that many strings, a float size and a style
            // enum, matching the reads below.
            int count = 0;
            float size = 8f;
            FontStyle style = FontStyle.Regular;
            ((IPersistBase) this).Serialize(name, ref count, 1);
            string[] families = new string[count];
            for (int i = 0; i < count; i++)
            {
                string family = null;
                this.Serialize(name, ref family);
                families[i] = family;
            }
            ((IPersistBase) this).Serialize(name, ref size, 8f);
            style = (FontStyle) (object) this.ReadEnum(name, style, FontStyle.Regular);
            // Only the first family name builds the font, and the size is taken as points; the
            // other names are read so the stream position stays aligned.
            value = new Font(families[0], size, style, GraphicsUnit.Point);
            // Cached under the record's id so later references to it return this same Font.
            this.objectMap.SetObject(value, id);
            return true;
        }

        /// <summary>
        /// The width comes from the enum's underlying type: int-backed enums read 4 bytes, all
        /// others 8, and the raw bits are boxed back into value's enum type; value supplies only
        /// that type and must be non-null. For example FontStyle is int-backed, so a stored 3
        /// yields Bold | Italic.
        /// </summary>
        public Enum ReadEnum(string name, Enum value, Enum defaultValue)
        {
            ulong raw;
            if (Enum.GetUnderlyingType(value.GetType()) == typeof(int))
            {
                raw = this.reader.ReadUInt32();
            }
            else
            {
                raw = this.reader.ReadUInt64();
            }
            return (Enum) Enum.ToObject(value.GetType(), raw);
        }

        Enum IPersistBase.Serialize(string name, Enum value, Enum defaultValue)
        {
            return this.ReadEnum(name, value, defaultValue);
        }

        /// <summary>
        /// Every object record begins with a reference id: a repeated id returns the cached
        /// instance without reading further, id 0 returns null, and a new id continues into
        /// ReadObject, which stores the result under that id.
        /// </summary>
        public object Serialize(string name, object value, string typeName, ObjFlags objFlags)
        {
            bool isNew;
            long id;
            object existing = this.ReadReference(out isNew, out id);
            if (!isNew)
            {
                return existing;
            }
            if (typeName != null)
            {
                // A caller-supplied type name marks the read as Named before the record body is
                // parsed.
                objFlags |= ObjFlags.Named;
            }
            return this.ReadObject(value, typeName, objFlags, id);
        }

        /// <summary>
        /// Header layout: the signature's characters, a UInt16 version, an Int32 that is read and
        /// discarded, then the saved assembly name and namespace strings. A mismatched signature
        /// returns false before any field is set.
        /// </summary>
        public bool Start(object target, string signature, PersFlags persFlags)
        {
            int length = signature.Length;
            // ReadChars decodes with the reader's encoding, so the comparison is per character
            // rather than per byte.
            char[] header = this.reader.ReadChars(length);
            for (int i = 0; i < length; i++)
            {
                if (header[i] != signature[i])
                {
                    return false;
                }
            }
            this.currentAssembly = target.GetType().Assembly;
            this.currentNamespace = target.GetType().Namespace;
            ushort version = this.reader.ReadUInt16();
            this.reader.ReadInt32();
            // Only the low byte is tested: a version of 0x0201 has low byte 1 and selects the
            // extended format, while 0x0100 has low byte 0 and keeps the plain reader.
            if ((version & 0xff) != 1)
            {
                this.extendedFormat = false;
            }
            else
            {
                // The new reader wraps the same BaseStream at its current position, so the two
                // header strings below are read through it.
                this.reader = new DravoTec.Designer.CompactBinaryReader(this.reader.BaseStream);
                this.flags |= PersFlags.ExtendedHeader;
                this.extendedFormat = true;
            }
            this.savedAssemblyName = this.reader.ReadString();
            this.savedNamespace = this.reader.ReadString();
            return true;
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// Reports false for every name.
        /// </summary>
        public bool CanSerialize(string name)
        {
            return false;
        }

        /// <summary>
        /// Three outcomes from one Int64 id: 0 is a null reference (isNew false, null returned); an
        /// id found in objectMap returns that object with isNew false; any other id returns null
        /// with isNew true, and the caller then reads the full record and stores it under id.
        /// </summary>
        private object ReadReference(out bool isNew, out long id)
        {
            id = this.reader.ReadInt64();
            if (id == 0L)
            {
                isNew = false;
                return null;
            }
            object existing = this.objectMap.GetObject(id);
            if (existing == null)
            {
                isNew = true;
                return null;
            }
            isNew = false;
            return existing;
        }

        /// <summary>
        /// Type record: an Int64 id, where 0 yields null and nothing more is read, then a bool
        /// saying whether assembly, namespace and name follow. The bool is read before the cache
        /// check, so a cached type consumes it as well.
        /// </summary>
        private Type ReadType(object target, string typeName, out bool isNew, out long id)
        {
            // isNew stays true for id 0 and for every type resolved here, including failed
            // lookups; only a cache hit clears it.
            isNew = true;
            id = this.reader.ReadInt64();
            if (id == 0L)
            {
                return null;
            }
            Type type = (Type) this.objectMap.GetObject(id);
            bool hasTypeInfo = this.reader.ReadBoolean();
            if (type != null)
            {
                isNew = false;
                return type;
            }
            // Without type info the type is inferred: with no target, typeName is looked up under
            // currentNamespace in currentAssembly (namespace A.B and typeName Foo give A.B.Foo);
            // with a target, the target's own type is used.
            if (!hasTypeInfo)
            {
                if (target == null)
                {
                    type = this.currentAssembly.GetType(this.currentNamespace + "." + typeName);
                }
                else
                {
                    type = target.GetType();
                }
                if (type == null)
                {
                    Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "Serializing: Type is null {0}.{1}", new object[] { this.currentNamespace, typeName }));
                }
            }
            else
            {
                // Assemblies have their own ids in objectMap, so the name string is present and
                // resolved only the first time an assembly id appears.
                long assemblyId = this.reader.ReadInt64();
                Assembly assembly = (Assembly) this.objectMap.GetObject(assemblyId);
                if (assembly == null)
                {
                    string assemblyName = this.reader.ReadString();
                    // An empty name, or the name saved in the header, maps to the target's
                    // assembly and loads nothing.
                    if ((assemblyName.Length == 0) || (assemblyName == this.savedAssemblyName))
                    {
                        assembly = this.currentAssembly;
                    }
                    else
                    {
                        // The LoadPartialName bit of flags is passed on as a bool.
                        assembly = NameEscaper.LoadAssemblyByName(assemblyName, (this.flags & PersFlags.LoadPartialName) != 0);
                    }
                    this.objectMap.SetObject(assembly, assemblyId);
                }
                // Namespace and name are later joined with no separator, so any dot must already
                // be part of the stored namespace string.
                string typeNamespace = this.reader.ReadString();
                string name = this.reader.ReadString();
                if (!ReferenceEquals(assembly, this.currentAssembly))
                {
                    typeNamespace = NameEscaper.NormalizeTypeName(typeNamespace);
                }
                else
                {
                    // Every occurrence of the saved namespace text is swapped for the current one,
                    // so for the current assembly a saved Old.Ns.Sub. with current namespace
                    // New.Ns becomes New.Ns.Sub.
                    typeNamespace = typeNamespace.Replace(this.savedNamespace, this.currentNamespace);
                }
                if (this.extendedFormat)
                {
                    type = NameEscaper.ResolveGalleryType(type, target, assembly, name, typeNamespace);
                }
                else
                {
                    // If assembly.GetType finds nothing, a target's own type is used; with no
                    // target, every type in the assembly is scanned for an equal FullName.
                    string fullName = typeNamespace + name;
                    type = assembly.GetType(fullName);
                    if (type == null)
                    {
                        if (target == null)
                        {
                            Type[] types = assembly.GetTypes();
                            for (int i = 0; i < types.Length; i++)
                            {
                                if (types[i].FullName == fullName)
                                {
                                    type = types[i];
                                    break;
                                }
                            }
                        }
                        else
                        {
                            type = target.GetType();
                        }
                    }
                }
                if (type == null)
                {
                    Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "Serializing: Type is null {0}{1}", new object[] { typeNamespace, name }));
                }
            }
            // Failed lookups are traced and left out of the cache, so only resolved types are
            // returned for their id later.
            if (type != null)
            {
                this.objectMap.SetObject(type, id);
            }
            return type;
        }

        private Type ReadType()
        {
            bool isNew;
            long id;
            return this.ReadType(null, null, out isNew, out id);
        }

        private void ReadList(object list, ObjFlags objFlags)
        {
            // In merge mode the list keeps its entries and existing items are fetched so they can
            // be updated; otherwise the list is cleared and refilled.
            bool inPlace = (this.flags & PersFlags.Merge) != 0;
            PropertyInfo itemProperty = null;
            // One Int16 TypeCode applies to every item, and each item is then preceded by a
            // nonzero byte, with a zero byte ending the list.
            TypeCode typeCode = (TypeCode) this.reader.ReadInt16();
            // Only the Dynamic bit is passed down to the items.
            ObjFlags itemFlags = objFlags & ObjFlags.Dynamic;
            IListPersist persist = list as IListPersist;
            if (persist != null)
            {
                int[] firstIndex;
                object enumerator;
                // A null start position makes the list fall back to the plain path, but when not
                // merging it has already been cleared.
                persist.EnumeratedItemToIndex(null, out firstIndex, out enumerator);
                if (!inPlace)
                {
                    persist.Clear();
                }
                if (firstIndex == null)
                {
                    persist = null;
                }
            }
            else if (inPlace)
            {
                if (list != null)
                {
                    // Looks for an indexer that takes a single int, used to fetch existing items
                    // by position in merge mode.
                    itemProperty = list.GetType().GetProperty("Item", new Type[] { typeof(int) });
                }
            }
            else
            {
                NameEscaper.TryClear(list);
            }
            int index = 0;
            while (this.reader.ReadByte() != 0)
            {
                object item = null;
                int[] itemIndex = null;
                bool hasItem = true;
                // An exception while reading an index or fetching an existing item is swallowed;
                // item stays null and hasItem stays true, so the value is still read.
                try
                {
                    if (persist != null)
                    {
                        // For IListPersist lists each entry starts with its index as an int[]
                        // object record; a null index means no value follows for that entry.
                        itemIndex = (int[]) this.Serialize(null, null, null, ObjFlags.Persistent);
                        if (itemIndex == null)
                        {
                            hasItem = false;
                        }
                        else if (inPlace)
                        {
                            item = persist.ItemFromIndex(itemIndex);
                        }
                    }
                    else if (inPlace && (itemProperty != null))
                    {
                        item = itemProperty.GetValue(list, new object[] { index });
                    }
                }
                catch
                {
                }
                if (hasItem)
                {
                    // In merge mode ReadValue receives the existing item so it can be updated, and
                    // the result is not written back into the list.
                    item = this.ReadValue(item, null, typeCode, false, itemFlags);
                    if (!inPlace)
                    {
                        if (persist == null)
                        {
                            NameEscaper.TryAdd(list, item);
                        }
                        else
                        {
                            persist.SetItem(itemIndex, item);
                        }
                    }
                }
                // The position advances for every entry, including those with a null index, so
                // indexer lookups stay in step.
                index++;
            }
        }

        private object ReadArray(Array existing, ObjFlags objFlags)
        {
            // Layout: a bool saying whether an element TypeCode follows (otherwise elements are
            // object), the Int16 code, a type record when that code is Object, then two Int32s of
            // which the second is the length, then the elements.
            ObjFlags itemFlags = objFlags & ObjFlags.Dynamic;
            Type elementType = typeof(object);
            TypeCode elementCode = TypeCode.Object;
            if (this.reader.ReadBoolean())
            {
                elementCode = (TypeCode) this.reader.ReadInt16();
                if (elementCode != TypeCode.Object)
                {
                    elementType = PersistenceBase.GetTypeForTypeCode(elementCode);
                }
                else
                {
                    elementType = this.ReadType();
                    elementCode = Type.GetTypeCode(elementType);
                }
            }
            int length = this.reader.ReadInt32();
            length = this.reader.ReadInt32();
            Array array = existing;
            // The existing array is reused only when flagged Existing and its length matches: an
            // existing int[5] with a stored length of 5 is filled in place, while a stored length
            // of 6 builds a new int[6].
            if (((objFlags & ObjFlags.Existing) == 0) || (length != existing.Length))
            {
                array = Array.CreateInstance(elementType, length);
            }
            // Int32 and Double arrays hold raw values; every other element type carries its own
            // TypeCode, read through ReadValue.
            if (elementCode == TypeCode.Int32)
            {
                int[] numArray = (int[]) array;
                for (int i = 0; i < length; i++)
                {
                    numArray[i] = this.reader.ReadInt32();
                }
            }
            else if (elementCode == TypeCode.Double)
            {
                double[] numArray2 = (double[]) array;
                for (int i = 0; i < length; i++)
                {
                    numArray2[i] = this.reader.ReadDouble();
                }
            }
            else
            {
                for (int i = 0; i < length; i++)
                {
                    object item = null;
                    // When merging, each element already present at that position is handed to
                    // ReadValue so it can be updated.
                    if (((this.flags & PersFlags.Merge) != 0) && (existing != null) && (i < existing.Length))
                    {
                        item = existing.GetValue(i);
                    }
                    array.SetValue(this.ReadValue(item, null, TypeCode.Empty, true, itemFlags), i);
                }
            }
            return array;
        }

        /// <summary>
        /// Int16 code: -2 is Color.Empty, -1 is followed by four bytes A, R, G, B, and any other
        /// value is treated as a KnownColor. An explicit color with alpha 0 returns
        /// Color.Transparent whatever its RGB, so (0, 255, 0, 0) gives Transparent.
        /// </summary>
        private Color ReadColor()
        {
            short code = this.reader.ReadInt16();
            switch (code)
            {
                case -2:
                    return Color.Empty;

                case -1:
                {
                    byte alpha = this.reader.ReadByte();
                    byte red = this.reader.ReadByte();
                    byte green = this.reader.ReadByte();
                    byte blue = this.reader.ReadByte();
                    if (alpha == 0)
                    {
                        return Color.Transparent;
                    }
                    return Color.FromArgb(alpha, red, green, blue);
                }
            }
            return Color.FromKnownColor((KnownColor) code);
        }

        private Point ReadPoint()
        {
            return new Point(this.reader.ReadInt32(), this.reader.ReadInt32());
        }

        /// <summary>
        /// The leading kind byte decides the record: 5 returns existing unchanged, 1 is a Color or
        /// Point value (other value kinds give null), 4 is an array, and 0 or 2 read a type record,
        /// reuse or create the instance, cache it under id and then fill it.
        /// </summary>
        private object ReadObject(object existing, string typeName, ObjFlags objFlags, long id)
        {
            object original = existing;
            // Unless merging or the caller flagged Existing, the passed instance is dropped so a
            // fresh object is built; original is kept as a fallback if creation returns null.
            if (((this.flags & PersFlags.Merge) == 0) && ((objFlags & ObjFlags.Existing) == 0))
            {
                existing = null;
            }
            byte kind = this.reader.ReadByte();
            if (kind == 5)
            {
                return existing;
            }
            if (kind == 1)
            {
                byte valueKind = this.reader.ReadByte();
                if (valueKind == 1)
                {
                    return this.ReadColor();
                }
                if (valueKind == 4)
                {
                    return this.ReadPoint();
                }
                return null;
            }
            if (kind == 4)
            {
                return this.ReadArray(existing as Array, objFlags);
            }
            bool isNew;
            long typeId;
            Type type = this.ReadType(existing, typeName, out isNew, out typeId);
            if ((type == null) && (existing == null))
            {
                return null;
            }
            bool useDelegate = (objFlags & ObjFlags.Dynamic) != 0;
            object result;
            // The existing instance is kept when its runtime type equals the stored type, or
            // whenever the caller flagged it Existing.
            if ((existing != null) && ((type == existing.GetType()) || ((objFlags & ObjFlags.Existing) != 0)))
            {
                result = existing;
            }
            else
            {
                // The creation delegate is handed over only for Dynamic reads.
                EventHandler handler = useDelegate ? this.createObjectDelegate : null;
                result = NameEscaper.CreateSerializedObject(type, handler, this.currentAssembly);
                if (result == null)
                {
                    result = original;
                }
            }
            // The object is cached before its contents are read, so any record inside them that
            // refers back to this id resolves to this same instance.
            if (id != 0L)
            {
                this.objectMap.SetObject(result, id);
            }
            // Kind 2 reads the list part first, and then a second kind byte decides what follows.
            if (kind == 2)
            {
                this.ReadList(result, objFlags);
                kind = this.reader.ReadByte();
            }
            switch (kind)
            {
                case 0:
                {
                    IPersistable persistable = result as IPersistable;
                    if (persistable != null)
                    {
                        // The object reads its own fields by calling back into this deserializer's
                        // Serialize overloads, in the order it wrote them.
                        persistable.Serialize(false, this);
                    }
                    break;
                }
                case 2:
                {
                    // A second kind of 2 means more entries follow, each behind a nonzero byte and
                    // read as a full object record added to result; this path returns without the
                    // deserialization callback.
                    int key = 0;
                    while (this.reader.ReadByte() != 0)
                    {
                        object item = this.Serialize(key.ToString(this.culture), null, null, 0);
                        NameEscaper.TryAdd(result, item);
                        key++;
                        key++;
                    }
                    return result;
                }
            }
            IDeserializationCallback callback = result as IDeserializationCallback;
            if (callback != null)
            {
                // Runs only after the contents are read, with a null sender.
                callback.OnDeserialization(null);
            }
            return result;
        }

        private object ReadValue(object existing, string name, TypeCode typeCode, bool readTypeCode, ObjFlags objFlags)
        {
            // When readTypeCode is false, the caller's code is used, as ReadList does with its
            // shared code.
            if (readTypeCode)
            {
                typeCode = (TypeCode) this.reader.ReadInt16();
            }
            if (typeCode == TypeCode.Object)
            {
                // This kind byte is numbered differently from ReadObject's: 0 is an enum, 1 an
                // object record without an id, 3 an array and 4 a point; any other value takes the
                // id-based Serialize path.
                byte kind = this.reader.ReadByte();
                switch (kind)
                {
                    case 0:
                    {
                        bool isNew;
                        long id;
                        Type enumType = this.ReadType(existing, null, out isNew, out id);
                        // The enum type record is followed by a tagged underlying value, so a
                        // stored FontStyle type with an Int32 value of 1 yields FontStyle.Bold.
                        return Enum.ToObject(enumType, this.ReadValue(null, name, TypeCode.Empty, true, objFlags));
                    }
                    case 1:
                        return this.ReadObject(existing, null, 0, 0L);

                    case 3:
                        return this.ReadArray(null, 0);

                    case 4:
                        return this.ReadPoint();
                }
                return this.Serialize(name, existing, null, objFlags);
            }
            switch (typeCode)
            {
                case TypeCode.Boolean:
                    return this.reader.ReadBoolean();

                case TypeCode.Char:
                    return this.reader.ReadChar();

                case TypeCode.SByte:
                    return this.reader.ReadSByte();

                case TypeCode.Byte:
                    return this.reader.ReadByte();

                case TypeCode.Int16:
                    return this.reader.ReadInt16();

                case TypeCode.UInt16:
                    return this.reader.ReadUInt16();

                case TypeCode.Int32:
                    return this.reader.ReadInt32();

                case TypeCode.UInt32:
                    return this.reader.ReadUInt32();

                case TypeCode.Int64:
                    return this.reader.ReadInt64();

                case TypeCode.UInt64:
                    return this.reader.ReadUInt64();

                case TypeCode.Single:
                    return this.reader.ReadSingle();

                case TypeCode.Double:
                    return this.reader.ReadDouble();

                case TypeCode.Decimal:
                    return this.reader.ReadDecimal();

                case TypeCode.DateTime:
                    // DateTime is stored as a double and converted by ChartUtils.ToDateTime.
                    return ChartUtils.ToDateTime(this.reader.ReadDouble());

                case TypeCode.String:
                    return this.reader.ReadString();
            }
            // Codes with no case here, such as Empty or DBNull, return null without reading any
            // bytes.
            return null;
        }
    }
}
