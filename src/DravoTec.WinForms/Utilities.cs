/*
 * Resolves types and assemblies by name, creates empty objects and fills collections while saved
 * chart settings are restored, and supplies a persister that answers every request with a default
 * value. NameEscaper does the lookups: ResolveType and ResolveGalleryType search the given
 * assemblies and then fall back to a few array types or the gallery assemblies. LoadAssemblyByName
 * maps core framework names to assemblies that are already loaded, rewrites the chart's own names
 * and loads them with a fixed key token, and refuses any other name. DefaultPersister remembers
 * the objects it has visited so each one is walked only once, and PersistenceBase holds the flags,
 * version and culture that persisters share.
 */
namespace DravoTec.WinForms
{
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.Drawing;
  using System.Globalization;
  using System.Reflection;
  using System.Runtime.CompilerServices;

  internal static class NameEscaper
  {
    /// <summary>
    /// Cached key bytes, filled on the first call to GetPublicKeyToken and returned as the same
    /// array afterwards.
    /// </summary>
    private static byte[] publicKeyToken;

    public static byte[] GetPublicKeyToken()
    {
      // Each pair of hex characters becomes one byte, so the array is half the string's length.
      if (publicKeyToken==null)
      {
        string s = "a1878e2052c08dce";
        byte[] key = new byte[s.Length/2];
        for (int i = 0; i < key.Length; i++)
          key[i] = Byte.Parse(s.Substring(i*2,2),NumberStyles.HexNumber,CultureInfo.InvariantCulture);
        NameEscaper.publicKeyToken = key;
      }
      return publicKeyToken;
    }

    /// <summary>
    /// Looks the name up in the given assembly first. Failing that, only System.Int32[] and
    /// System.Double[] are recognized, and any other name yields null.
    /// </summary>
    public static Type ResolveType(Assembly fromAssembly, string name)
    {
      Type type = fromAssembly.GetType(name);
      if (type!=null)
        return type;

      if (name.EndsWith("[]"))
      {
        if (name.StartsWith("System."))
        {
          // Example: System.Double[] has length 15, so Substring(7, 6) keeps Double, cutting the
          // seven-character prefix and the two bracket characters.
          name = name.Substring(7,name.Length-9); // Remove "System.[]"
          switch (name)
          {
            case "Int32":
              return typeof(int[]);
            case "Double":
              return typeof(double[]);
          }
        }
      }

      return null;
    }

    /// <summary>
    /// Tries three sources in order: the caller's creation handler, a public parameterless
    /// constructor, and, for array types, an empty array. Returns null when none applies, for
    /// example for a non-array type with no public parameterless constructor, and for any
    /// non-array type outside the chart's own assemblies.
    /// </summary>
    public static object CreateSerializedObject(
      Type serializedType,
      EventHandler internalCreateObject,
      Assembly cmdAssembly)
    {
      object obj = null;

      // A stream creates only the chart's own objects and arrays, never a framework type it
      // names.
      if (!serializedType.IsArray && !IsChartAssemblyName(serializedType.Assembly.GetName().Name))
        return null;

      if (internalCreateObject != null)
      {
        Internal.CreateSerializedObjectEventArgs args =
          new Internal.CreateSerializedObjectEventArgs(serializedType,cmdAssembly);
        // The handler is raised with a null sender. A handler that leaves Object null hands the
        // work on to the steps below.
        internalCreateObject(null,args);
        obj = args.Object;
      }

      if (obj != null)
        return obj;

      ConstructorInfo constructor = serializedType.GetConstructor(
        BindingFlags.Instance | BindingFlags.Public,
        null,
        Type.EmptyTypes,
        null);
      if (constructor != null)
      {
        // Construct a plain object
        return constructor.Invoke(
          BindingFlags.Default,
          null,
          new object[]{},
          null);
      }

      // Arrays have no parameterless constructor, so they reach this point. The element name is
      // the full name without its trailing brackets.
      string typeName = serializedType.FullName;
      if (!typeName.EndsWith("[]"))
        return null;

      typeName = typeName.Substring(0,typeName.Length-2);
      if (typeName.StartsWith("System."))
      {
        switch (typeName)
        {
          case "System.Int32":
            return new int[]{};
          case "System.Double":
            return new double[]{};
        }
      }

      // Other element types are looked up only in the array type's own assembly, and a found type
      // gives a zero-length array of that element type.
      Type elementType = serializedType.Assembly.GetType(typeName);
      if (elementType == null)
        return null;

      return Array.CreateInstance(elementType,0);
    }

    public static void ThrowSerializeClassError(Type issue)
    {
      // Always throws. The message is built from the ErrSerializeClass resource and the type's
      // text.
      throw new TypeLoadException(Chart.FormatResource("ErrSerializeClass", new object[] { issue.ToString() }));
    }

    /// <summary>
    /// Turns $ into + so nested type names match reflection's form. It then searches the given
    /// assembly and namespace, then the assemblies and namespaces of Galleries.Bar and
    /// Internal.IGalleryType in that order, and stops at the first hit. If all fail, the runtime
    /// type of iface is returned; when iface is null the result is null.
    /// </summary>
    public static Type ResolveGalleryType(Type fromType, object iface, Assembly fromAssembly, string name, string fromNamespace)
    {
      Type[] typeArray = new Type[2]
      {
        typeof (Galleries.Bar),
        typeof (Internal.IGalleryType)
      };
      int length = typeArray.Length;
      int index = 0;
      name = name.Replace("$", "+");
      fromType = fromAssembly.GetType(fromNamespace + name);
      while (index < length && fromType == null)
      {
        fromAssembly = typeArray[index].Assembly;
        fromNamespace = typeArray[index].Namespace;
        ++index;
        fromType = fromAssembly.GetType(fromNamespace + name);
      }
      if (fromType == null && iface != null)
        fromType = iface.GetType();

      return fromType;
    }

    /// <summary>
    /// The short name is everything before the first comma. mscorlib, System.Drawing and
    /// System.Windows.Forms return the assemblies already holding int, Color and BorderStyle, with
    /// no load.
    /// </summary>
    public static Assembly LoadAssemblyByName(string name, bool systemAssembly)
    {
      int comma = name.IndexOf(',');
      string shortName = name;
      if (comma != -1)
        shortName = name.Substring(0,comma);

      if (shortName == "mscorlib")
        return typeof(int).Assembly;
      if (shortName == "System.Drawing")
        return typeof(Color).Assembly;
      if (shortName == "System.Windows.Forms")
        return typeof(System.Windows.Forms.BorderStyle).Assembly;

      shortName = NameEscaper.ReplaceDravoTecPrefix(shortName);
      // Apart from the three above, only the chart's own assemblies are loaded by name.
      if (!IsChartAssemblyName(shortName))
        throw new TypeLoadException(name);
      // With systemAssembly set, the rest of the display name after the comma stays behind the
      // rewritten short name. Otherwise only the short name survives, so any version or culture
      // parts are dropped.
      if (systemAssembly && comma != -1)
        name = string.Format(CultureInfo.InvariantCulture, "{0}{1}", shortName, name.Substring(comma));
      else
        name = shortName;

      AssemblyName partialName = new AssemblyName(name);
      // Whatever name results, the key token from GetPublicKeyToken is attached before
      // Assembly.Load, so only an assembly signed with that token matches. Assembly.Load throws
      // when none is found.
      partialName.SetPublicKeyToken(NameEscaper.GetPublicKeyToken());
      return Assembly.Load(partialName);
    }

    /// <summary>
    /// Internal callers get the full display name. Other callers get only the part before the first
    /// comma, which is the simple name.
    /// </summary>
    public static string GetAssemblyName(Assembly assembly, bool internalCalled)
    {
      string assemblyName = assembly.FullName;
      int lpComma = assemblyName.IndexOf(',');
      if (!internalCalled && lpComma != -1)
        assemblyName = assemblyName.Substring(0,lpComma);
      return assemblyName;
    }

    /// <summary>
    /// The chart and its extensions: the assemblies whose simple name starts with DravoTec.
    /// </summary>
    internal static bool IsChartAssemblyName(string shortName)
    {
      return shortName.StartsWith("DravoTec.", StringComparison.Ordinal);
    }

    public static string NormalizeTypeName (string ns)
    {
      return ReplaceDravoTecPrefix(ns);
    }

    /// <summary>
    /// Only the first match of the pattern counts, and only when another dot follows it. The
    /// segment between them is replaced by GetNamespaceSuffix, so a segment Old directly after the
    /// pattern and followed by .Chart becomes WinForms.Chart. A name without the pattern, or
    /// without a later dot, comes back unchanged.
    /// </summary>
    internal static string ReplaceDravoTecPrefix(string cn)
    {
      string pat = "DravoTec.";
      int startPos = cn.IndexOf(pat);     
      if (startPos >= 0)
      {
        startPos += pat.Length;
        int endPos = cn.IndexOf('.',startPos);
        if (endPos >= 0)
        {
          cn = cn.Remove(startPos,endPos-startPos);
          cn = cn.Insert(startPos, GetNamespaceSuffix());
        }
      }
      return cn;
    }

    /// <summary>
    /// Prefers IList.Clear; otherwise it calls a public method named Clear through reflection with
    /// no arguments. Returns false only when neither exists. Several public Clear overloads make
    /// GetMethod throw AmbiguousMatchException.
    /// </summary>
    internal static bool TryClear(object obj)
    {
      IList arrayList = obj as IList;
      if (arrayList != null)
      {
        arrayList.Clear();
        return true;
      }

      MethodInfo mi = obj.GetType().GetMethod("Clear");
      if (mi!=null)
      {
        mi.Invoke(obj,BindingFlags.Default,null,new object[]{},null);
        return true;
      }
      return false;
    }

    /// <summary>
    /// Same order as TryClear: IList.Add first, then a public Add found by reflection and called
    /// with value as its only argument, which must accept value or Invoke throws.
    /// </summary>
    internal static bool TryAdd(object obj, object value)
    {
      IList arrayList = obj as IList;
      if (arrayList != null)
      {
        arrayList.Add(value);
        return true;
      }
      
      MethodInfo mi = obj.GetType().GetMethod("Add");
      if (mi!=null)
      {
        mi.Invoke(obj,BindingFlags.Default,null,new object[]{value},null);
        return true;
      }
      return false;
    }

    internal static string GetNamespaceSuffix()
    {
      return "WinForms";
    }

    /// <summary>
    /// Treats Color, Point, primitives and string as simple. Decimal, DateTime and enums are not
    /// primitive and return false.
    /// </summary>
    internal static bool IsSimpleType(Type type)
    {
      if (type == typeof(Color))
        return true;
      if (type == typeof(Point))
        return true;         
      if (type.IsPrimitive)
        return true;
      if (type == typeof(string))
        return true;      
      return false;
    }
  }

  /// <summary>
  /// Sets every value it is asked for to the supplied default or an empty value and reports
  /// success, so an object serialized through it is reset to defaults. Only the object overload
  /// does real work, walking object graphs.
  /// </summary>
  internal sealed class DefaultPersister : Internal.IPersistBase
  {
    private Internal.PersFlags flags;
    private int fileContents;
    private int fileVersion;
    private CultureInfo culture;
    /// <summary>
    /// Objects already visited, keyed by hash code, so each is walked once.
    /// </summary>
    private DravoTec.Designer.ObjectCache objectMap;

    internal DefaultPersister(Internal.PersFlags flags)
    {
      this.culture = CultureInfo.InvariantCulture;
      this.flags = flags;
      this.objectMap = new DravoTec.Designer.ObjectCache();
    }

    public bool Serialize(string name, ref bool aBool, bool defValue)
    {
      aBool = defValue;
      return true;
    }

    bool Internal.IPersistBase.Serialize(string name, ref int aInt, int defValue)
    {
      aInt = defValue;
      return true;
    }

    bool Internal.IPersistBase.Serialize(string name, ref short val, short defValue)
    {
      val = defValue;
      return true;
    }

    bool Internal.IPersistBase.Serialize(string name, ref double val, double defValue)
    {
      val = defValue;
      return true;
    }

    bool Internal.IPersistBase.Serialize(string name, ref float val, float defValue)
    {
      val = defValue;
      return true;
    }

    /// <summary>
    /// In load mode the string is left as it is; otherwise it is set to null.
    /// </summary>
    public bool Serialize(string name, ref string val)
    {
      if ((flags & Internal.PersFlags.Load) == 0)
        val = null;
      return true;
    }

    bool Internal.IPersistBase.Serialize(string name, ref Color aColor)
    {
      aColor = Color.Empty;
      return true;
    }

    bool Internal.IPersistBase.Serialize(string name, ref Point aPoint)
    {
      aPoint = Point.Empty;
      return true;
    }

    bool Internal.IPersistBase.Serialize(string name, ref Font font)
    {
      font = null;
      return true;
    }

    /// <summary>
    /// The image is left untouched.
    /// </summary>
    bool Internal.IPersistBase.Serialize(string name, ref Image image)
    {
      return true;
    }

    public Enum SerializeEnum(string name, Enum value, Enum defValue)
    {
      return defValue;
    }

    Enum Internal.IPersistBase.Serialize(string name, Enum value, Enum defValue)
    {
      return this.SerializeEnum(name, value, defValue);
    }

    /// <summary>
    /// Returns the object already mapped under the same hash code instead of walking it again. For
    /// collections, each element goes back through this method with no flags, so elements are
    /// registered and reset as well. The object is registered before its own Serialize runs, which
    /// stops a path back to it from recursing.
    /// </summary>
    public object Serialize(string name, object obj, string dataObjName, Internal.ObjFlags flags)
    {
      if (obj == null)
        return null;
      object obj1 = this.objectMap.GetObject(RuntimeHelpers.GetHashCode(obj));
      if (obj1 != null && object.ReferenceEquals(obj1, obj))
        return obj1;
      if ((flags & Internal.ObjFlags.Collection) != 0)
      {
        IEnumerable items = obj as IEnumerable;
        if (items != null)
        {
          IEnumerator enumerator = items.GetEnumerator();
          using(enumerator as IDisposable)
          {
            while (enumerator.MoveNext())
            {
              this.Serialize(name, enumerator.Current, null, 0);
            }    
          }
        }
      }
      this.objectMap.SetObject(obj, RuntimeHelpers.GetHashCode(obj));
      Internal.IPersistable persistable = obj as Internal.IPersistable;
      // Passes false and this persister, so the object's members come back through the
      // default-giving overloads above.
      if (persistable != null)
        persistable.Serialize(false, this);
      return obj;
    }

    Internal.PersFlags Internal.IPersistBase.Flags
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

    int Internal.IPersistBase.FileContents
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

    int Internal.IPersistBase.FileVersion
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

    CultureInfo Internal.IPersistBase.Culture
    {
      get
      {
        return culture;
      }
      set
      {
      }
    }

    /// <summary>
    /// Start, CanSerialize and OpenElement always succeed, and Dispose and CloseElement do nothing,
    /// because no file or element is ever read.
    /// </summary>
    public bool Start(object obj, string filename, Internal.PersFlags flags)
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

    EventHandler Internal.IPersistBase.CreateObjectDelegate
    {
      get
      {
        return null;
      }
      set
      {
      }
    }

    public bool OpenElement(string name)
    {
      return true;
    }

    public void CloseElement()
    {
    }

  }



  #region Persistable
  /// <summary>
  /// Holds the state persisters share: flags, file contents and version numbers, culture, and the
  /// handler that creates objects on load. Culture starts as the invariant culture, and the public
  /// setter leaves it unchanged.
  /// </summary>
  internal class PersistenceBase
  {
    protected const long ReservedLongValue = 0;
    protected const byte ElementKindPrimary = 1;
    protected const byte ElementKindNone = 0;
    protected const byte ValueKindNone = 0;
    protected const byte ValueKindPrimary = 1;
    protected const byte ValueKindSecondary = 2;
    protected const byte ValueKindTertiary = 3;
    protected const byte ModeNone = 0;
    protected const byte ModeOne = 1;
    protected const byte ModeTwo = 2;
    protected const byte ModeThree = 3;
    protected const byte ModeFour = 4;
    protected const byte ModeFive = 5;
    protected const byte LevelNone = 0;
    protected const byte LevelOne = 1;
    protected const byte LevelFour = 4;

    protected Internal.PersFlags flags;
    protected int fileContents;
    protected int fileVersion;
    protected CultureInfo culture;
    protected EventHandler createObjectDelegate;

    public PersistenceBase() 
    { 
      this.culture = CultureInfo.InvariantCulture;
    }

    public Internal.PersFlags Flags 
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

    public int FileContents 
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

    public int FileVersion 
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

    public CultureInfo Culture 
    {
      get 
      {
        return this.culture;
      }
      set 
      {
      }
    }

    public EventHandler CreateObjectDelegate 
    {
      get 
      {
        return this.createObjectDelegate;
      }
      set 
      {
        this.createObjectDelegate = value;
      }
    }

    public bool OpenElement(string name) 
    {
      return true;
    }
    public void CloseElement() 
    {
    }

    /// <summary>
    /// Maps a TypeCode to its type for Boolean, Char, Byte, the signed 16-, 32- and 64-bit
    /// integers, Double, Decimal and DateTime. Any other code, such as Single, String or SByte,
    /// gives null.
    /// </summary>
    protected static Type GetTypeForTypeCode(TypeCode typeCode)
    {
      switch(typeCode)
      {
        case TypeCode.Boolean:
          return typeof(bool);
        case TypeCode.Char:
          return typeof(char);
        case TypeCode.Byte:
          return typeof(byte);
        case TypeCode.Int16:
          return typeof(short);
        case TypeCode.Int32:
          return typeof(int);
        case TypeCode.Int64:
          return typeof(long);
        case TypeCode.Double:
          return typeof(double);
        case TypeCode.Decimal:
          return typeof(decimal);
        case TypeCode.DateTime:
          return typeof(System.DateTime);
      }
      return null;
    }
  }
  #endregion 

}
