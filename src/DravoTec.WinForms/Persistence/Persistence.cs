using System;
using System.Drawing;
using System.Globalization;

namespace DravoTec.WinForms.Internal {

	/// <summary>
	/// Contract for reading and writing designer state through named properties; each Serialize
	/// overload both loads and saves via its ref or return value.
	/// </summary>
	public interface IPersistBase : IDisposable {
		/// <summary>
		/// Value overloads take a default, so a writer can skip values equal to it and a reader can
		/// fall back to it.
		/// </summary>
		bool Serialize(string propertyName, ref bool b, bool bDefault);
		bool Serialize(string propertyName, ref short n, short nDefault);
		bool Serialize(string propertyName, ref int n, int nDefault);
		bool Serialize(string propertyName, ref double d, double dDefault);
		bool Serialize(string propertyName, ref float f, float fDefault);
		bool Serialize(string propertyName, ref string s);
		bool Serialize(string propertyName, ref Color clr);
		bool Serialize(string propertyName, ref Font font);
		bool Serialize(string propertyName, ref Image img);
		bool Serialize(string propertyName, ref Point point);
		/// <summary>
		/// Enums can't be passed by ref as a base type, so the value travels in and out through the
		/// return value.
		/// </summary>
		Enum Serialize(string propertyName, Enum obj, Enum objDefault);
		object Serialize(string propertyName, object obj, string typeName, ObjFlags flags);
		PersFlags Flags { get; set; }
		int FileContents { get; set; }
		int FileVersion { get; set; }
		CultureInfo Culture { get; set; }
		EventHandler CreateObjectDelegate { get; set; }
		bool Start(object objMain, string sSignature, PersFlags flagsInit);
		bool CanSerialize(string propertyName);
		bool OpenElement(string name);
		void CloseElement();
	}

	/// <summary>
	/// One method serves both directions; the saving flag tells the implementer whether pers is
	/// being written or read.
	/// </summary>
	public interface IPersistable {
		void Serialize(bool saving, IPersistBase pers);
	}

	/// <summary>
	/// Bit flags; combine with bitwise OR.
	/// </summary>
	[Flags]
	public enum ObjFlags : int {
		None = 0,
		PrefixName = 1,
		Reference = 2,
		Collection = 4,
		NoCode = 8,
		NoName = 16,
		Array = 32,
		External = 64,
		NoType = 128,
		Reuse = 256,
		ItemType = 512,
		// Names the chart's own files use for the same bits.
		Named = PrefixName,
		Flatten = PrefixName,
		List = Collection,
		CanCreate = Collection,
		Create = Collection,
		CreateSerialized = Collection,
		NewSection = Collection,
		SerializeAll = Collection,
		NoElement = NoName,
		Property = NoName,
		Indexed = Array,
		Persistent = Array,
		Defaults = Array,
		DataStoreData = Array,
		Fixed = Array,
		ShowAssembly = External,
		Dynamic = External,
		Children = External,
		Extensible = External,
		Serializable = External,
		Root = External,
		NotNone = External,
		Unknown = External,
		NoBrowse = NoType,
		Existing = Reuse,
		ReuseObject = Reuse,
		CanNew = Reuse,
		ItemTypes = ItemType,
		Untyped = ItemType,
		IsPersistable = Collection | External,
		Normal = None,
		Null = None,
		CanBeNull = Array,
		XmlName = External,
		// Names the maps extension uses.
		Copy = Reuse,
		Clean = Collection,
		NoLinks = None,
		NoNotify = Reuse,
		// Names the statistical extension uses; a null object needs no bit (its id is 0),
		// and Object_Nullable stands on objects that are not arrays. Serializable |
		// Serialize_InvariantContents writes a list with its items' own types, as the annotations' list is.
		Object_Nullable = None,
		Optional = CanBeNull,
		Dynamic_Array = Array,
		AbstractClass = ItemType,
		AlwaysPersist = None,
		Default = None,
		Embedded = None,
		Serialize_InvariantContents = Collection | ItemType,
	}

	[Flags]
	public enum PersFlags : int {
		KeepOldValues = 1,
		User = 2,
		FullName = 4,
		Java = 16,
		// Names the chart's own files use for the same bits.
		None = 0,
		Default = KeepOldValues,
		Merge = KeepOldValues,
		Load = KeepOldValues,
		SettingsFile = User,
		Xml = User,
		XmlName = User,
		LoadPartialName = FullName,
		PreInstalled = FullName,
		ShowAssyVer = FullName,
		ExtendedHeader = Java,
		Design = 8,
		Slicing1 = 32,
		UIObject = 256,
		// Set while reading or writing the old (version 2) schema, where each flag bit is
		// stored under its own name; VersionGreaterThan2 marks the newer files.
		OldSchemaRead = 64,
		MigrateLayout = OldSchemaRead,
		Downgrade = OldSchemaRead,
		FlagFieldWasSet = OldSchemaRead,
		VersionGreaterThan2 = 128,
		// Bits the maps extension tests: a template save, a save of licensed extensions,
		// and label links to be read from their file on load.
		Template = 512,
		License = 1024,
		SetAxisOptions = 2048,
		// Names the statistical extension uses. Not set by the core's persisters.
		NotLoading = 4096,
		Clone = 8192,
	}
}
