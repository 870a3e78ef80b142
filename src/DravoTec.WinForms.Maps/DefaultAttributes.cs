using DravoTec.WinForms.Internal;
using System;
using System.Drawing.Design;
using System.ComponentModel;
using System.Reflection;
using System.ComponentModel.Design.Serialization;


namespace DravoTec.WinForms.Maps
{
#region Public classes

  /// <summary>
  /// Class that hosts a set of attributes to be initially set to MapElement objects.
  /// </summary>
  [TypeConverter(typeof(ExpandableObjectConverter))]
  public class DefaultAttributes: PointAttributes,
   IPersistable
  {
#region Private fields

    MapGallery mg = null;

    internal IAmbientDisplay AmbientDisplay = null;

    internal bool isDirty = false;

    internal int suspendDepth = 0;

#endregion

#region Public constructor

    /// <summary>
    /// Constructs a DefaultAttributes obejct.
    /// </summary>
    public DefaultAttributes()
    { 
    }

#endregion

#region Internal constructor

    /// <summary>
    /// Builds defaults bound to a gallery; the public parameterless constructor leaves the gallery
    /// unset so no ambient display is picked up.
    /// </summary>
    internal DefaultAttributes(MapGallery mapGallery)
    {
      mg = mapGallery;
      Init();
    }

#endregion

#region Private

    /// <summary>
    /// Copies the map's ambient display into these defaults. Does nothing when the gallery or its
    /// map is null, so it is safe to call before the map exists.
    /// </summary>
    private void Init()
    {
      bool breakLoop = false;

      // The loop runs at most once; each break is an early exit.
      while(!breakLoop)
      {
        if(mg == null)
        {
          breakLoop = true;
          break;
        }

        if(mg.Map == null)
        {
          breakLoop = true;
          break;
        }

        AmbientDisplay = mg.Map.Ambient;

        SetAmbient(mg.Map.Ambient);

        breakLoop = true;
      }
    }

#endregion

#region Internal properties

    /// <summary>
    /// Write-only: assigning a gallery re-runs Init so the ambient settings follow the new map.
    /// </summary>
    internal MapGallery MapGallery 
    { 
      set
      { 
        mg = value;
        Init();
      }
    }

#endregion

#region Private overridden methods

    /// <summary>
    /// Sets an attribute in an efficient way.
    /// </summary>
    /// <param name="attributeCode">AttributeCode of the attribute to identify it.</param>
    /// <param name="attributeValue">Value of the object to set the attribute.</param>
    /// <returns>Bool value indicating if the attribute was set.</returns>
    protected override bool SetAttribute(DravoTec.WinForms.Internal.AttributeCode attributeCode, object attributeValue)
    {
      bool breakLoop = false;

      while(!breakLoop)
      {
        // While suspendDepth is non-zero the dirty flag and row-index refresh are skipped, but the
        // base setter below still stores the value.
        if(suspendDepth != 0)
        {
          breakLoop = true;
          break;
        }

        // Marks the defaults as changed so the flag is persisted with them.
        isDirty = true;

        if(mg == null)
        {
          breakLoop = true;
          break;
        }

        // Element row indexes are refreshed before the value is stored, and only when a gallery is
        // attached.
        mg.MapElementCollection.ForceApplyDefaultAttributes = true;

        breakLoop = true;
      }

      // Runs on every path, so the attribute is always set whatever the suspend or gallery state.
      return base.SetAttribute(attributeCode, attributeValue);
    }

#endregion

#region Internal methods

    /// <summary>
    /// Reads the ambient display with suspendDepth raised, so attribute sets triggered during the
    /// read do not mark the defaults dirty; increment and decrement must stay paired.
    /// </summary>
    internal void TouchAmbient()
    {
      suspendDepth++;

      IAmbientDisplay amb = AmbientDisplay;

      suspendDepth--;
    }

#endregion

#region Interface IPersistable

    /// <summary>
    /// Attributes go first, then the dirty flag, which defaults to false when absent; the same
    /// order is used for save and restore.
    /// </summary>
    void IPersistable.Serialize(bool restore, IPersistBase persist)
    {
      SerializeAttributes(restore, persist);

      persist.Serialize("IsDirty", ref this.isDirty, false);
    }

#endregion

  }

  /// <summary>
  /// TypeConverter for InstanceDescriptor.
  /// </summary>
  public class InstanceDescriptorConverter : ExpandableObjectConverter
  {
    /// <summary>
    /// Overridden method CanConvertTo.
    /// </summary>
    /// <param name="context"></param>
    /// <param name="destinationType"></param>
    /// <returns>bool value determining whether there is a destination type.</returns>
    public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
    {
      if (destinationType == typeof(InstanceDescriptor))
      {
        return true;
      }
      return base.CanConvertTo(context, destinationType);
    }
    
    /// <summary>
    /// Overridden method ConvertTo.
    /// </summary>
    /// <param name="context"></param>
    /// <param name="culture"></param>
    /// <param name="value"></param>
    /// <param name="destinationType"></param>
    /// <returns>Converted object.</returns>
    public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, System.Type destinationType)
    {
      if (destinationType == typeof(InstanceDescriptor))
      {
        // Requires a public parameterless constructor on the value's type; the descriptor
        // recreates the object through it with no arguments and is marked incomplete, so the
        // designer also serializes its properties.
        ConstructorInfo ctor = value.GetType().GetConstructor(Type.EmptyTypes);
        return new InstanceDescriptor(ctor, null, false);
      }
      return base.ConvertTo(context, culture, value, destinationType);
    }
  }

  /// <summary>
  /// Tool Box item class.
  /// </summary>
  [Serializable]
  public class MapToolBoxItem : ToolboxItem
  {
    /// <summary>
    /// Creates a MapToolBoxItem.
    /// </summary>
    public MapToolBoxItem()
    {}
    
    /// <summary>
    /// Deserialization constructor used when the toolbox item is restored from its serialized form.
    /// </summary>
    private MapToolBoxItem(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base() 
    {
      Deserialize(info, context);
    }

    
    /// <summary>
    /// Creates components.
    /// </summary>
    /// <param name="host">An IDesignerHost object.</param>
    /// <returns>An array of IComponent objects.</returns>
    protected override System.ComponentModel.IComponent[] CreateComponentsCore(System.ComponentModel.Design.IDesignerHost host)
    {
      // Without a designer host the base toolbox behaviour is used; otherwise a Map component is
      // created through the linked designer.
      if (host == null)
      {
        return base.CreateComponentsCore(host);
      }
      return LinkedExtensionDesigner.CreateComponentsCore(host, typeof(Map));
    }


 }
#endregion

}
