/*
 * Reads persisted settings and object graphs back into values through the IPersistBase interface,
 * leaving the storage format to derived classes that supply text, attributes, child elements and
 * element wrappers. Scalar overloads parse the text stored under a name with the reader's culture.
 * Under the KeepOldValues flag a missing entry leaves the caller's value alone; otherwise the
 * value falls back to the default. Objects go through SerializeObject, which opens a named child
 * element on the elements stack, resolves the type, creates or reuses the instance, fills lists
 * and arrays from child elements and then lets IPersistable objects read their own members from
 * this reader. Each object it resolves, except through a reference, is appended to the objects
 * list so that later Reference entries can point back to it by position. Start clears that list,
 * and Dispose releases elements still on the stack.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Reflection;
using System.Drawing;
using System.ComponentModel;

using DravoTec.WinForms.Internal;

namespace DravoTec.Designer {
  internal abstract class PersistReaderBase : IPersistBase {
    /// <summary>
    /// Assembly searched by FindType when resolving type names; it is swapped temporarily while an
    /// element names its own assembly.
    /// </summary>
    private Assembly baseAssembly;
    private Assembly currentAssembly;
    /// <summary>
    /// Namespace of the element handle's type plus a dot, prefixed to explicit type names passed to
    /// SerializeObject.
    /// </summary>
    private string baseName;
    /// <summary>
    /// Saved baseAssembly values, pushed when an element names an assembly and popped when that
    /// element is finished, so nesting restores the outer assembly.
    /// </summary>
    private Stack assemblies = new Stack();
    PersFlags flags;
    int fileContents;
    int fileVersion;
    EventHandler createObjectDelegate;
    /// <summary>
    /// Created lazily and only used for objects whose element is missing while KeepOldValues is
    /// off; disposed in Dispose.
    /// </summary>
    TransientPersistence data;
    CultureInfo culture;
    /// <summary>
    /// Name prefix built up by PrefixName objects while they read their members; derived readers
    /// get it through GetCurrentName.
    /// </summary>
    private string path;
    /// <summary>
    /// Open element wrappers; OpenElement pushes and CloseElement pops, so calls must pair up.
    /// </summary>
    private Stack elements;
    /// <summary>
    /// Objects in the order SerializeObject finished them; a Reference entry stores an index into
    /// this list. Children finish before their parent, so they get lower indexes.
    /// </summary>
    private ArrayList objects;
    #region Abstract Methods
    /// <summary>
    /// Returns the text stored under a name, or null when there is none; every scalar overload
    /// treats null as "not stored". A null name is used for the current element's own text.
    /// </summary>
    protected abstract string ReadText( string name );
    /// <summary>
    /// Wraps a found element so it can be read; a null result makes OpenElement fail.
    /// </summary>
    protected abstract object WrapObject( object parent );
    protected abstract void FinishObject( object obj );
    protected abstract string GetTypeName( object obj );
    /// <summary>
    /// Looks up the child element with the given name; OpenElement treats null as a missing
    /// element.
    /// </summary>
    protected abstract object CreateObject( string name );
    protected abstract void ReleaseItem( object obj );
    protected abstract string ReadAttribute( string name );
    protected abstract IEnumerable GetChildren();
    #endregion

    protected PersistReaderBase()
      : this( null, null ) {
    }
    /// <summary>
    /// Without an element handle, baseName and both assemblies stay null, so explicit type names
    /// get no namespace prefix.
    /// </summary>
    protected PersistReaderBase( object elementHandle, CultureInfo culture )
      : base() {
      this.culture = culture != null ? culture : CultureInfo.CurrentCulture;
      if( elementHandle != null ) {
        Type t = elementHandle.GetType();
        this.baseName = t.Namespace;
        this.baseName += ".";
        this.baseAssembly = t.Assembly;
        this.currentAssembly = baseAssembly;
        this.assemblies = new Stack();
      }
      // By default a missing entry keeps the caller's current value instead of resetting it.
      flags = PersFlags.KeepOldValues | PersFlags.User;
      elements = new Stack();
      objects = new ArrayList();
    }
    #region IPersistBase Members

    /// <summary>
    /// When overridden initiates the serialization process. 
    /// </summary>
    public virtual bool Start( object param, string path, PersFlags flags ) {
      // Reference indexes restart at zero for each run; the parameters are not used here.
      objects.Clear();
      return true;
    }
    #endregion

    /// <summary>
    /// Releases each non-null wrapper but does not pop them, so the stack keeps its entries.
    /// </summary>
    public virtual void ReleaseStack() {
      foreach( object p in elements ) {
        if( p == null ) continue;
        ReleaseItem( p );
      }
    }

    /// <summary>
    /// Terminates the serialization.
    /// </summary>
    public void Dispose() {
      // Elements left open by an interrupted read are released first, then the transient store is
      // disposed.
      ReleaseStack();
      if( data != null ) data.Dispose();
    }

    protected string GetCurrentName() {
      return path;
    }
    /// <summary>
    /// Serializes boolean val.
    /// </summary>
    /// <param name="path">Name of the serialized parameter.</param>
    /// <param name="val">Destination value.</param>
    /// <param name="def">Default value.</param>
    /// <returns>True if serialized data were loaded successfully, false otherwise.</returns>
    public bool Serialize( string path, ref bool val, bool def ) {
      bool result;
      string s = ReadText( path );
      // With KeepOldValues a missing entry returns false before val is touched; without it, val
      // becomes def below.
      if( ( flags & PersFlags.KeepOldValues ) != 0 && s == null )
        return false;
      if( s != null ) {
        // The text is converted by AssemblyFilter.ParseBool, and the result is true whenever text
        // was present.
        AssemblyFilter.ParseBool( s, out val );
        result = true;
      }
      else {
        val = def;
        result = false;
      }
      return result;
    }
    bool IPersistBase.Serialize( string path, ref int val, int def ) {
      string s = ReadText( path );
      if( ( flags & PersFlags.KeepOldValues ) != 0 && s == null )
        return false;
      if( s != null ) {
        // Parsing uses the reader's culture, so "1,5" is a valid double under a culture that uses
        // a comma as decimal separator. Malformed text throws from Parse instead of falling back
        // to def.
        val = int.Parse( s, culture );
        return true;
      }
      else {
        val = def;
        return false;
      }
    }
    bool IPersistBase.Serialize( string path, ref short val, short def ) {
      string s = ReadText( path );
      if( ( flags & PersFlags.KeepOldValues ) != 0 && s == null )
        return false;
      if( s != null ) {
        val = short.Parse( s, culture );
        return true;
      }
      else {
        val = def;
        return false;
      }
    }
    bool IPersistBase.Serialize( string path, ref double val, double def ) {
      string s = ReadText( path );
      if( ( flags & PersFlags.KeepOldValues ) != 0 && s == null )
        return false;
      if( s != null ) {
        val = double.Parse( s, culture );
        return true;
      }
      else {
        val = def;
        return false;
      }
    }
    bool IPersistBase.Serialize( string path, ref float val, float def ) {
      string s = ReadText( path );
      if( ( flags & PersFlags.KeepOldValues ) != 0 && s == null )
        return false;
      if( s != null ) {
        val = float.Parse( s, culture );
        return true;
      }
      else {
        val = def;
        return false;
      }
    }

    /// <summary>
    /// Serializes a string val.</summary>
    /// <param name="path">Name of the serialized parameter.</param>
    /// <param name="val">Destination value.</param>
    /// <returns>True if serialized data were loaded successfully, false otherwise.</returns>
    public bool Serialize( string path, ref string val ) {
      string s = ReadText( path );
      if( ( flags & PersFlags.KeepOldValues ) != 0 && s == null )
        return false;
      // Without KeepOldValues a missing entry clears the string to null, since this overload has
      // no default.
      val = null;
      if( s != null ) {
        val = s;
        return true;
      }
      else {
        return false;
      }
    }
    bool IPersistBase.Serialize( string path, ref Color val ) {
      string s = ReadText( path );
      if( ( flags & PersFlags.KeepOldValues ) != 0 && s == null )
        return false;
      if( s != null ) {
        val = AssemblyFilter.StringToColor( s );
        return true;
      }
      else {
        // Without KeepOldValues a missing entry resets the colour to Color.Empty.
        val = Color.Empty;
        return false;
      }
    }
    bool IPersistBase.Serialize( string path, ref Point val ) {
      string s = ReadText( path );
      if( ( flags & PersFlags.KeepOldValues ) != 0 && s == null )
        return false;
      if( s != null ) {
        val = AssemblyFilter.StringToPoint( s );
        return true;
      }
      else {
        val = Point.Empty;
        return false;
      }
    }
    bool IPersistBase.Serialize( string path, ref Image val ) {
      string s = null;
      // The stored string is used as a file path; the previous image is disposed only once a path
      // was found, and a missing entry leaves val untouched.
      if( Serialize( path, ref s ) ) {
        if( val != null ) {
          val.Dispose();
        }
        val = Image.FromFile( s );
        return true;
      }
      return false;
    }
    bool IPersistBase.Serialize( string path, ref Font val ) {
      string name;
      bool bold, italic, underline, strikeout;
      float size;
      FontStyle style;
      // A font is stored as a child element with its own entries, so a missing element returns
      // false and leaves val unchanged.
      if( !OpenElement( path ) )
        return false;
      bold =
        underline =
        strikeout =
        italic = false;
      size = 8.0f;
      // Starting from the current font lets KeepOldValues keep any field that is not stored.
      // Without that flag, missing fields reset to Arial, 8 points and no styles.
      if( val != null ) {
        name = val.Name;
        bold = val.Bold;
        italic = val.Italic;
        underline = val.Underline;
        strikeout = val.Strikeout;
        size = val.Size;
      }
      else {
        name = "Arial";
      }
      Serialize( "Name", ref name );
      // Without KeepOldValues a missing Name sets name to null through the string overload, so it
      // is restored to Arial here.
      if( name == null )
        name = "Arial";
      ( (IPersistBase)this ).Serialize( "Size", ref size, 8.0f );
      Serialize( "Bold", ref bold, false );
      Serialize( "Italic", ref italic, false );
      Serialize( "Underline", ref underline, false );
      Serialize( "Strikeout", ref strikeout, false );
      style = FontStyle.Regular;
      if( bold )
        style |= FontStyle.Bold;
      if( italic )
        style |= FontStyle.Italic;
      if( underline )
        style |= FontStyle.Underline;
      if( strikeout )
        style |= FontStyle.Strikeout;
      // The size is always taken as points, and a new Font replaces val. For example, Bold and
      // Italic stored as true with Size 10 give a 10 point Bold|Italic font.
      val = new Font( name, size, style, GraphicsUnit.Point );
      CloseElement();
      return true;
    }

    /// <summary>
    /// Serializes an enum val.
    /// </summary>
    /// <param name="path">Name of the serialized parameter.</param>
    /// <param name="val">Current value, returned when nothing was loaded and old values are kept.</param>
    /// <param name="def">Default value.</param>
    /// <returns>The loaded value, or val or def when nothing was loaded.</returns>
    public Enum SerializeEnum( string path, Enum val, Enum def ) {
      string s = ReadText( path );
      if( ( flags & PersFlags.KeepOldValues ) != 0 && s == null )
        return val;
      // The text is parsed case-insensitively into val's own enum type, so val must be non-null
      // when text exists. For example, "bold" with a FontStyle val yields FontStyle.Bold.
      return s != null ? (Enum)Enum.Parse( val.GetType(), s, true ) : def;
    }
    Enum IPersistBase.Serialize( string path, Enum val, Enum def ) {
      return SerializeEnum( path, val, def );
    }

    public object Serialize( string name, object obj, string type, ObjFlags attr ) {
      return SerializeObject( name, obj, type, attr );
    }

    PersFlags IPersistBase.Flags {
      get {
        return flags;
      }
      set {
        flags = value;
      }
    }
    int IPersistBase.FileContents {
      get {
        return fileContents;
      }
      set {
        fileContents = value;
      }
    }
    int IPersistBase.FileVersion {
      get {
        return fileVersion;
      }
      set {
        fileVersion = value;
      }
    }
    protected CultureInfo CultureContext {
      get {
        return culture;
      }
    }
    CultureInfo IPersistBase.Culture {
      get {
        return culture;
      }
      set {
        culture = value;
      }
    }

    /// <summary>
    /// True only when text is stored under the name; child elements without text are not detected
    /// here.
    /// </summary>
    public bool CanSerialize( string path ) {
      return ReadText( path ) != null;
    }
    System.EventHandler IPersistBase.CreateObjectDelegate {
      get {
        return createObjectDelegate;
      }
      set {
        createObjectDelegate = value;
      }
    }
    public bool OpenElement( string name ) {
      object found = CreateObject( name );
      if( found == null )
        return false;
      object ch = WrapObject( found );
      if( ch == null )
        return false;
      this.elements.Push( ch );
      return true;
    }
    /// <summary>
    /// Pops the element opened last and hands it to FinishObject, so it must follow a successful
    /// OpenElement.
    /// </summary>
    public void CloseElement() {
      object obj = this.elements.Pop();
      FinishObject( obj );
    }

    /// <summary>
    /// Fills a collection from child elements typed ITEM (case-insensitive). IListPersist
    /// collections are addressed by index attributes; other lists are cleared and refilled.
    /// </summary>
    private object DeserializeList( object obj, Type type, ObjFlags attr ) {
      IListPersist lst = obj as IListPersist;
      ObjFlags itemFlags = 0;
      if( ( attr & ObjFlags.External ) != 0 )
        itemFlags = ObjFlags.External;
      if( lst != null ) {
        string[] names;
        // GetIndexes gives the attribute names that together locate an item; their count sizes the
        // index array.
        int len = lst.GetIndexes( out names );
        int[] index = new int[ len ];
        foreach( object e in GetChildren() ) {
          if( String.Compare( GetTypeName( e ), "ITEM", true, culture ) != 0 )
            continue;
          object element = WrapObject( e );
          int i = 0;
          // Attributes are read in the order of names and reading stops at the first missing one.
          foreach( string en in names ) {
            string s = ReadAttribute( en );
            if( s == null )
              break;
            index[ i++ ] = int.Parse( s, culture );
          }
          // Only a complete index locates an item. For example, with names "row" and "col", an
          // ITEM carrying only "row" stops with i at 1 and is skipped.
          if( i == len ) {
            object ev = lst.ItemFromIndex( index );
            // The existing item is read in place; the null name means no further element is
            // opened.
            SerializeObject( null, ev, null, itemFlags );
          }
          FinishObject( element );
        }
        return obj;
      }
      // objType is null when an existing object is loaded, so the list's own runtime type is
      // inspected.
      if( type == null )
        type = obj.GetType();
      Type itemType;
      // With ItemType, no item type is fixed, so each item is resolved from its own type attribute
      // inside SerializeObject.
      if( ( attr & ObjFlags.ItemType ) != 0 ) {
        itemType = null;
      }
      else {
        // The element type comes from the Item property. Without one the list is returned
        // unchanged, before it would have been cleared.
        PropertyInfo prop = type.GetProperty( "Item" );
        if( prop == null )
          return obj;
        itemType = prop.PropertyType;
      }
      TypeHelpers.ClearList( obj );
      foreach( object e in GetChildren() ) {
        string en = GetTypeName( e );
        if( String.Compare( en, "ITEM", true, culture ) != 0 )
          continue;
        object element = WrapObject( e );
        object ep = null;
        // Simple item types are converted from the ITEM element's own text with the reader's
        // culture.
        if( itemType != null && TypeHelpers.IsSimpleType( itemType ) ) {
          TypeConverter tc = TypeDescriptor.GetConverter( itemType );
          string val = ReadText( null );
          ep = tc.ConvertFrom( null, culture, val );
        }
        else {
          if( itemType != null )
            ep = TypeHelpers.CreateSerializedObject( itemType, createObjectDelegate, currentAssembly );
          ep = SerializeObject( null, ep, null, itemFlags );
        }
        // Items that resolve to null are skipped, so the refilled list can be shorter than the
        // stored one.
        if( ep != null )
          TypeHelpers.AddToList( obj, ep );
        FinishObject( element );
      }
      return obj;
    }

    /// <summary>
    /// Places each child element into the array at the position given by its index attribute,
    /// growing the array when needed. Callers must use the returned object because it may be a new
    /// array.
    /// </summary>
    private object DeserializeArray( object obj ) {
      int last = -1;
      Array array = obj as Array;
      if( array == null )
        return obj;
      Type elementType = array.GetType().GetElementType();
      ArrayList items = new ArrayList();
      ArrayList positions = new ArrayList();
      foreach( object e in GetChildren() ) {
        object element = WrapObject( e );
        int index;
        // A missing or non-numeric index attribute makes the item go to position 0.
        try {
          index = int.Parse( ReadAttribute( "index" ), culture );
        }
        catch( FormatException ) {
          index = 0;
        }
        catch( ArgumentNullException ) {
          index = 0;
        }
        // Tracks the highest index seen; it starts at -1 so an empty element list never grows the
        // array.
        if( index > last )
          last = index;
        positions.Add( index );
        object item = null;
        if( TypeHelpers.IsSimpleType( elementType ) ) {
          TypeConverter tc = TypeDescriptor.GetConverter( elementType );
          string val = ReadText( null );
          item = tc.ConvertFrom( null, culture, val );
        }
        else {
          // Existing elements within bounds are read in place; others are created from the array's
          // element type.
          if( index < array.Length )
            item = array.GetValue( index );
          if( item == null )
            item = TypeHelpers.CreateSerializedObject( elementType, createObjectDelegate, currentAssembly );
          item = SerializeObject( null, item, null, ObjFlags.NoName );
        }
        items.Add( item );
        FinishObject( element );
      }
      // For example, a length-2 array with children at indexes 0 and 3 gives last 3, so a length-4
      // array is created, the old two values are copied, and slot 2 keeps its default.
      if( last >= array.Length ) {
        Array grown = Array.CreateInstance( elementType, last + 1 );
        array.CopyTo( grown, 0 );
        array = grown;
        obj = array;
      }
      int k = 0;
      // Items are assigned only after growing, so positions beyond the old length are valid.
      foreach( object item in items ) {
        array.SetValue( item, (int)positions[ k ] );
        k++;
      }
      return obj;
    }

    /// <summary>
    /// Resolves one object: as a back-reference, from a named child element, or from the current
    /// element when PrefixName or NoName is set.
    /// </summary>
    private object SerializeObject( string name, object obj, string type, ObjFlags attr ) {
      bool opened = false, changed = false;
      Type objType = null;
      IPersistable p;
      // A reference holds an index into objects. Unparseable or too-large values return obj
      // unchanged, and the result is not recorded again.
      if( ( attr & ObjFlags.Reference ) != 0 ) {
        string val = ReadText( name );
        int cnt = 0;
        if( !int.TryParse( val, out cnt ) ) {
          return obj;
        }
        if( cnt >= objects.Count ) {
          return obj;
        }
        return objects[ cnt ];
      }
      // PrefixName and NoName objects are read from the current element, so no child element is
      // opened or closed for them.
      if( ( attr & ( ObjFlags.PrefixName | ObjFlags.NoName ) ) == 0 ) {
        if( name != null && !OpenElement( name ) ) {
          // When the element is missing and old values are not kept, an IPersistable object is
          // handed to the transient store instead of this reader. It is still recorded so
          // reference indexes stay aligned.
          if( obj != null && ( flags & PersFlags.KeepOldValues ) == 0 ) {
            p = obj as IPersistable;
            if( p != null ) {
              if( data == null ) {
                data = new TransientPersistence( 0 );
              }
              p.Serialize( false, data );
            }
          }
          objects.Add( obj );
          return obj;
        }
        opened = name != null;
      }
      // For example, with a handle in namespace A.B, type "Grid" becomes "A.B.Grid".
      if( type != null ) {
        type = baseName + type;
      }
      else {
        // Type and assembly attributes apply only together; then the assembly is switched for this
        // element and changed marks it for restoring.
        type = ReadAttribute( "type" );
        string assemblyName = ReadAttribute( "assembly" );
        if( type != null && assemblyName != null ) {
          assemblies.Push( baseAssembly );
          baseAssembly = TypeHelpers.LoadAssembly( assemblyName, ( flags & PersFlags.FullName ) != 0 );
          changed = true;
          // An existing object of a different full type name is discarded so a fresh one is
          // created below.
          if( obj != null && obj.GetType().FullName != type )
            obj = null;
        }
      }
      bool load;
      // Kept objects are loaded in place; otherwise a new instance of the resolved type replaces
      // obj. If the type is not found, obj is left as it was and not loaded.
      if( obj != null && ( flags & PersFlags.KeepOldValues ) != 0 ) {
        load = true;
      }
      else {
        load = false;
        if( type != null || obj != null ) {
          objType = TypeHelpers.FindType( baseAssembly, type );
          if( objType != null ) {
            obj = TypeHelpers.CreateSerializedObject( objType, createObjectDelegate, currentAssembly );
            load = obj != null;
          }
        }
      }
      if( load ) {
        // Collections and arrays fill their contents first; an object that is also IPersistable
        // then reads its own members.
        if( ( attr & ObjFlags.Collection ) != 0 ) {
          obj = DeserializeList( obj, objType, attr );
        }
        else if( ( attr & ObjFlags.Array ) != 0 ) {
          obj = DeserializeArray( obj );
        }
        p = obj as IPersistable;
        if( p != null ) {
          string saved = null;
          // For example, with path "Grid" and name "Col", the object reads with path "GridCol".
          // The previous path is restored afterwards, even when it was null.
          if( ( attr & ObjFlags.PrefixName ) != 0 ) {
            saved = path;
            if( saved == null )
              path = name;
            else
              path += name;
          }
          p.Serialize( false, this );
          if( ( attr & ObjFlags.PrefixName ) != 0 )
            path = saved;
        }
      }
      if( opened )
        CloseElement();
      // The assembly is restored only after the element and its children are done, so nested
      // elements resolve against the switched assembly.
      if( changed ) {
        baseAssembly = (Assembly)assemblies.Pop();
      }
      // The object is recorded even when it was not loaded or is null, so each resolved object
      // takes one reference slot.
      objects.Add( obj );
      return obj;
    }
  }
}
