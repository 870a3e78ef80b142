// Stands in for Windows PowerShell's engine (System.Management.Automation): PSObject, which wraps
// any object and shows its public properties (read by reflection) together with the note
// properties added to the wrapper, and the member classes and collections it hands out.
namespace System.Management.Automation
{
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.Collections.ObjectModel;
  using System.Reflection;
  using System.Text;

  [Flags]
  public enum PSMemberTypes
  {
    AliasProperty = 1,
    CodeProperty = 2,
    Property = 4,
    NoteProperty = 8,
    ScriptProperty = 16,
    Properties = 31,
    PropertySet = 32,
    Method = 64,
    CodeMethod = 128,
    ScriptMethod = 256,
    Methods = 448,
    ParameterizedProperty = 512,
    MemberSet = 1024,
    All = 2047
  }

  public abstract class PSMemberInfo
  {
    private string name;

    protected PSMemberInfo(string name)
    {
      this.name = name;
    }

    public string Name { get { return name; } }

    public abstract PSMemberTypes MemberType { get; }

    public abstract object Value { get; set; }

    public abstract string TypeNameOfValue { get; }
  }

  public abstract class PSPropertyInfo : PSMemberInfo
  {
    protected PSPropertyInfo(string name) : base(name)
    {
    }
  }

  /// <summary>A name and value stored on the PSObject itself.</summary>
  public class PSNoteProperty : PSPropertyInfo
  {
    private object noteValue;

    public PSNoteProperty(string name, object value) : base(name)
    {
      if (string.IsNullOrEmpty(name)) throw new ArgumentNullException("name");
      noteValue = value;
    }

    public override PSMemberTypes MemberType { get { return PSMemberTypes.NoteProperty; } }

    public override object Value
    {
      get { return noteValue; }
      set { noteValue = value; }
    }

    public override string TypeNameOfValue
    {
      get
      {
        object value = noteValue is PSObject ? ((PSObject)noteValue).BaseObject : noteValue;
        return value == null ? typeof(object).FullName : value.GetType().FullName;
      }
    }
  }

  /// <summary>A public instance property of the wrapped object, read and written by reflection.</summary>
  internal sealed class PSReflectedProperty : PSPropertyInfo
  {
    private object target;
    private PropertyInfo property;

    internal PSReflectedProperty(object target, PropertyInfo property) : base(property.Name)
    {
      this.target = target;
      this.property = property;
    }

    public override PSMemberTypes MemberType { get { return PSMemberTypes.Property; } }

    public override object Value
    {
      get { return property.GetValue(target, null); }
      set { property.SetValue(target, value, null); }
    }

    public override string TypeNameOfValue { get { return property.PropertyType.FullName; } }
  }

  public class PSMemberInfoCollection<T> : IEnumerable<T> where T : PSMemberInfo
  {
    private PSObject owner;

    internal PSMemberInfoCollection(PSObject owner)
    {
      this.owner = owner;
    }

    /// <summary>The member of that name, matched without regard to case, or null.</summary>
    public T this[string name]
    {
      get
      {
        if (name == null) throw new ArgumentNullException("name");
        foreach (T member in this)
          if (string.Equals(member.Name, name, StringComparison.OrdinalIgnoreCase))
            return member;
        return null;
      }
    }

    /// <summary>Adds a note property; a second member of the same name is refused.</summary>
    public void Add(T member)
    {
      if (member == null) throw new ArgumentNullException("member");
      PSNoteProperty note = member as PSNoteProperty;
      if (note == null) throw new NotSupportedException("Only note properties can be added.");
      if (this[member.Name] != null)
        throw new RuntimeException("The member \"" + member.Name + "\" is already present.");
      owner.Notes.Add(note);
    }

    public IEnumerator<T> GetEnumerator()
    {
      foreach (PSMemberInfo member in owner.GetMembers())
      {
        T typed = member as T;
        if (typed != null) yield return typed;
      }
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }
  }

  /// <summary>The base object of a PSObject made without one; it holds note properties only.</summary>
  internal sealed class PSCustomObject
  {
    private PSCustomObject()
    {
    }

    internal static readonly PSCustomObject SelfInstance = new PSCustomObject();
  }

  public class PSObject
  {
    private object baseObject;
    private List<PSNoteProperty> notes = new List<PSNoteProperty>();
    private Collection<string> typeNames;
    private PSMemberInfoCollection<PSPropertyInfo> properties;

    public PSObject()
    {
      baseObject = PSCustomObject.SelfInstance;
    }

    public PSObject(object obj)
    {
      if (obj == null) throw new ArgumentNullException("obj");
      PSObject other = obj as PSObject;
      if (other != null)
      {
        baseObject = other.baseObject;
        notes.AddRange(other.notes);
      }
      else
        baseObject = obj;
    }

    /// <summary>The object itself when it is already a PSObject, else a new wrapper.</summary>
    public static PSObject AsPSObject(object obj)
    {
      if (obj == null) throw new ArgumentNullException("obj");
      return obj as PSObject ?? new PSObject(obj);
    }

    public object BaseObject { get { return baseObject; } }

    public PSMemberInfoCollection<PSPropertyInfo> Properties
    {
      get
      {
        if (properties == null) properties = new PSMemberInfoCollection<PSPropertyInfo>(this);
        return properties;
      }
    }

    /// <summary>The full names of the base object's type and of each type it derives from.</summary>
    public Collection<string> TypeNames
    {
      get
      {
        if (typeNames == null)
        {
          typeNames = new Collection<string>();
          for (Type type = baseObject.GetType(); type != null; type = type.BaseType)
            typeNames.Add(type.FullName);
        }
        return typeNames;
      }
    }

    internal List<PSNoteProperty> Notes { get { return notes; } }

    internal IEnumerable<PSMemberInfo> GetMembers()
    {
      if (!(baseObject is PSCustomObject))
      {
        foreach (PropertyInfo property in baseObject.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
          if (property.GetIndexParameters().Length == 0 && property.CanRead)
            yield return new PSReflectedProperty(baseObject, property);
      }
      foreach (PSNoteProperty note in notes)
        yield return note;
    }

    /// <summary>A custom object shows as @{name=value; ...}; any other as its base object does.</summary>
    public override string ToString()
    {
      if (!(baseObject is PSCustomObject)) return baseObject.ToString();
      StringBuilder text = new StringBuilder("@{");
      for (int i = 0; i < notes.Count; i++)
      {
        if (i > 0) text.Append("; ");
        text.Append(notes[i].Name).Append('=').Append(notes[i].Value);
      }
      return text.Append('}').ToString();
    }
  }
}
