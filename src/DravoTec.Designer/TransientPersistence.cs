/*
 * Implements the persistence interface without any backing store: every value read reports success
 * and yields the supplied default or an empty value. This lets code written against IPersistBase
 * run when no real source is available. Only object serialization does work: it walks collection
 * items, records each object in an identity-keyed cache, and lets IPersistable objects run their
 * own Serialize against this instance. Flags, FileContents and FileVersion are stored and returned
 * unchanged.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Globalization;

using DravoTec.WinForms.Internal;

namespace DravoTec.Designer
{
    internal sealed class TransientPersistence : IPersistBase
    {
        /// <summary>
        /// Only the string overload checks these flags, and only for KeepOldValues; they can be
        /// replaced through IPersistBase.Flags.
        /// </summary>
        private PersFlags flags;

        private int fileContents;

        private int fileVersion;

        /// <summary>
        /// Stays invariant, because the interface setter discards assignments.
        /// </summary>
        private CultureInfo culture = CultureInfo.InvariantCulture;

        private ObjectCache objectCache;

        internal TransientPersistence(PersFlags flags)
        {
            this.flags = flags;
            this.objectCache = new ObjectCache();
        }

        /// <summary>
        /// Each value overload writes defaultValue and returns true, so callers see a successful
        /// read of the default.
        /// </summary>
        public bool Serialize(string name, ref bool value, bool defaultValue)
        {
            value = defaultValue;
            return true;
        }

        bool IPersistBase.Serialize(string name, ref int value, int defaultValue)
        {
            value = defaultValue;
            return true;
        }

        bool IPersistBase.Serialize(string name, ref short value, short defaultValue)
        {
            value = defaultValue;
            return true;
        }

        bool IPersistBase.Serialize(string name, ref double value, double defaultValue)
        {
            value = defaultValue;
            return true;
        }

        bool IPersistBase.Serialize(string name, ref float value, float defaultValue)
        {
            value = defaultValue;
            return true;
        }

        /// <summary>
        /// Strings have no default parameter: with KeepOldValues the caller's value is left as is,
        /// otherwise it is set to null.
        /// </summary>
        public bool Serialize(string name, ref string value)
        {
            if ((this.flags & PersFlags.KeepOldValues) == 0)
            {
                value = null;
            }
            return true;
        }

        bool IPersistBase.Serialize(string name, ref Color value)
        {
            value = Color.Empty;
            return true;
        }

        bool IPersistBase.Serialize(string name, ref Point value)
        {
            value = Point.Empty;
            return true;
        }

        bool IPersistBase.Serialize(string name, ref Font value)
        {
            value = null;
            return true;
        }

        /// <summary>
        /// The caller's image is left untouched.
        /// </summary>
        bool IPersistBase.Serialize(string name, ref Image value)
        {
            return true;
        }

        /// <summary>
        /// Returns defaultValue and ignores value; the explicit interface member forwards here.
        /// </summary>
        public Enum SerializeEnum(string name, Enum value, Enum defaultValue)
        {
            return defaultValue;
        }

        Enum IPersistBase.Serialize(string name, Enum value, Enum defaultValue)
        {
            return this.SerializeEnum(name, value, defaultValue);
        }

        public object Serialize(string name, object value, string typeName, ObjFlags objFlags)
        {
            object obj;
            // A null value gives null back without touching the cache.
            if (value == null)
            {
                return null;
            }
            // Lookup is keyed by the identity hash, and only the same object counts as found.
            obj = this.objectCache.GetObject((long)System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(value));
            // Identity hash codes can collide between different objects, so a cache hit counts
            // only when it is the very same reference.
            if (obj != null && object.ReferenceEquals(obj, value))
            {
                return obj;
            }
            // Items are serialized with ObjFlags.None, so a collection nested inside an item is
            // not walked further.
            if ((objFlags & ObjFlags.Collection) != 0)
            {
                IEnumerable enumerable;
                enumerable = value as IEnumerable;
                if (enumerable != null)
                {
                    foreach (object item in enumerable)
                    {
                        this.Serialize(name, item, null, ObjFlags.None);
                    }
                }
            }
            // The object is registered under the same key the lookup uses, after its items and
            // before IPersistable.Serialize runs, so a lookup for this object during that call can
            // match it.
            this.objectCache.SetObject(value, (long)System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(value));
            IPersistable persistable;
            persistable = value as IPersistable;
            if (persistable != null)
            {
                // The object drives its own serialization against this instance, so every value it
                // reads comes back as a default.
                persistable.Serialize(false, this);
            }
            return value;
        }

        PersFlags IPersistBase.Flags
        {
            get
            {
                return this.flags;
            }
            set
            {
                this.flags = value;
            }
        }

        int IPersistBase.FileContents
        {
            get
            {
                return this.fileContents;
            }
            set
            {
                this.fileContents = value;
            }
        }

        int IPersistBase.FileVersion
        {
            get
            {
                return this.fileVersion;
            }
            set
            {
                this.fileVersion = value;
            }
        }

        CultureInfo IPersistBase.Culture
        {
            get
            {
                return this.culture;
            }
            set
            {
            }
        }

        /// <summary>
        /// There is nothing to open, so Start always succeeds and ignores source, path and flags.
        /// </summary>
        public bool Start(object source, string path, PersFlags startFlags)
        {
            return true;
        }

        public void Dispose()
        {
        }

        public bool CanSerialize(string name)
        {
            return true;
        }

        /// <summary>
        /// Returns null and discards assignments, so no object-creation callback is raised from
        /// here.
        /// </summary>
        EventHandler IPersistBase.CreateObjectDelegate
        {
            get
            {
                return null;
            }
            set
            {
            }
        }

        /// <summary>
        /// Element nesting is not tracked: opening always succeeds and CloseElement does nothing.
        /// </summary>
        public bool OpenElement(string name)
        {
            return true;
        }

        public void CloseElement()
        {
        }
    }
}
