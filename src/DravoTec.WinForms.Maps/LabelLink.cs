using System;
using System.Collections;
using DravoTec;
using System.ComponentModel;
using System.Globalization;
using DravoTec.WinForms.Maps;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms.Maps
{
  /// <summary>
  /// LabelLink class definition.
  /// </summary>
  [TypeConverter(typeof(InstanceDescriptorConverter))]
  public class LabelLink: IComparer, IPersistable, IMapStateHandler
  {
#region Private fields

    private string dataText;
    private string svgText;
    private string displayText;
    private bool dirty = false;
    private CultureInfo culture = CultureInfo.InvariantCulture;
    internal IMapState owner;

#endregion

#region Public constructors

    /// <summary>
    /// Constructs a LabelLink object.
    /// </summary>
    public LabelLink()
    {
      // Only this constructor starts dirty; the others leave the flag false.
      dirty = true;
    }

    /// <summary>
    /// Constructs a LabelLink object.
    /// </summary>
    /// <param name="cultInfo">The culture to be used.</param>
    public LabelLink(CultureInfo cultInfo)
    {
      if(cultInfo != null)
        Culture = cultInfo;
    }

#endregion

#region Private constructors

    /// <summary>
    /// The culture argument is ignored, so the culture stays invariant.
    /// </summary>
    private LabelLink(bool dirty, CultureInfo cultInfo)
    {
      this.dirty = dirty;
    }

#endregion

#region Public constructors

  /// <summary>
  /// Constructs a LabelLink object.
  /// </summary>
  /// <param name="svgText">Text to use for svg.</param>
  public LabelLink(string svgText): this(svgText, System.Globalization.CultureInfo.InvariantCulture)
  {
  }

  /// <summary>
  /// Constructs a LabelLink object.
  /// </summary>
  /// <param name="svgText">Text to use for svg.</param>
  /// <param name="cultInfo">The culture to be used.</param>
  public LabelLink(string svgText, CultureInfo cultInfo)
  {
    this.svgText = svgText;
    // One text serves as data, svg and display text.
    dataText     = svgText;
    this.displayText    = svgText;
    if(cultInfo != null)
      Culture = cultInfo;
  }

  /// <summary>
  /// Constructs a LabelLink object.
  /// </summary>
  /// <param name="dataText">Text to use for data.</param>
  /// <param name="svgText">Text to use for svg.</param>
  public LabelLink(string dataText, string svgText): this(dataText, svgText, System.Globalization.CultureInfo.InvariantCulture)
  {
  }

  /// <summary>
  /// Constructs a LabelLink object.
  /// </summary>
  /// <param name="dataText">Text to use for data.</param>
  /// <param name="svgText">Text to use for svg.</param>
  /// <param name="cultInfo">The culture to be used.</param>
  public LabelLink(string dataText, string svgText, CultureInfo cultInfo)
  {
    this.dataText = dataText;
    // The display text defaults to the svg text.
    this.displayText    = this.svgText = svgText;
    if(cultInfo != null)
      Culture = cultInfo;
  }

  /// <summary>
  /// Constructs a LabelLink object.
  /// </summary>
  /// <param name="dataText">Text to use for data.</param>
  /// <param name="svgText">Text to use for svg.</param>
  /// <param name="displayText">Text to be displayed.</param>
  public LabelLink(string dataText, string svgText, string displayText): this(dataText, svgText, displayText, System.Globalization.CultureInfo.InvariantCulture)
  {
  }

  /// <summary>
  /// Constructs a LabelLink object.
  /// </summary>
  /// <param name="dataText">Text to use for data.</param>
  /// <param name="svgText">Text to use for svg.</param>
  /// <param name="displayText">Text to be displayed.</param>
  /// <param name="cultInfo">The culture to be used.</param>
  public LabelLink(string dataText, string svgText, string displayText,CultureInfo cultInfo)
  {
    // A null data or display text falls back to svgText; non-null values, including empty strings,
    // are kept.
    if(dataText == null)
    {
      this.dataText = svgText;
    }
    else
    {
      this.dataText = dataText;
    }
    this.svgText = svgText;

    if(displayText == null)
    {
      this.displayText = svgText;
    }
    else
    {
      this.displayText = displayText;
    }

    if(cultInfo != null)
          Culture = cultInfo;
  }

#endregion

#region Public Properties

    /// <summary>
    /// Returns the text used to access data associated with the label.
    /// </summary>
    [NotifyParentProperty(true)]
    [DefaultValue(null)]
    public string DataText
    {
      get {return dataText;}
      set 
      {
        // Resets the owner before the value changes so cached state is rebuilt on the next use.
        if(owner != null)
          owner.Reset();
        dataText = value;
      }
    }

    /// <summary>
    /// Gets the text used to access the svg element whose label resides.
    /// </summary>
    [NotifyParentProperty(true)]
    [DefaultValue(null)]
    public string SvgText
    {
      get {return svgText;}
      set 
      {
        if(owner != null)
          owner.Reset();
        svgText = value;
      }
    }

    /// <summary>
    /// Gets the DisplayText.
    /// </summary>
    [NotifyParentProperty(true)]
    [DefaultValue(null)]
    public string DisplayText
    {
      get {return displayText;}
      set
      {
        if(owner != null)
        {
          owner.Reset();
        }
        displayText = value;
        if(owner != null)
        {
          // Setting any display text, even null, marks the owner as having display text.
          owner.HasDisplayText = true;
        }
      }
    }

    /// <summary>
    /// Gets or sets the culture to be used for formatting <b>Text</b>.
    /// When the value is null, the invariant culture is used.
    /// </summary>
    [NotifyParentProperty(true)]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public CultureInfo Culture
    {
      get {return culture;}
      set 
      {
        // Null is stored as the invariant culture, so culture is never null.
        if(value == null)
          culture = CultureInfo.InvariantCulture;
        else
          culture = value;
      }
    }

    /// <summary>
    /// True only when a display text is set and differs from the svg text or the data text.
    /// Example: data "A", svg "A", display "A" gives false; display "B" gives true.
    /// </summary>
    internal bool DiffDisplayText
    {
      get
      {
        if(displayText == null)
        {
          return false;
        }
        else if(displayText != svgText)
        {
          return true;
        }
        else
        {
          return dataText != displayText;
        }
      }
    }
#endregion

#region Interface IComparer

      /// <summary>
      /// The operands are swapped, so sorting is descending. The key is svgText when the first link
      /// has no owner or its owner sorts by SvgText, otherwise dataText. The first link's culture is
      /// used, and arguments that are not LabelLinks cause a null dereference.
      /// </summary>
      int IComparer.Compare(object x, object y)
      {
        LabelLink labelLink1 = x as LabelLink;
        LabelLink labelLink2 = y as LabelLink;

        if(labelLink1.owner == null || labelLink1.owner.SortBySvgText)
        {
          return string.Compare(labelLink2.svgText, labelLink1.svgText, false, labelLink1.culture);
        }
        else
        {
          return string.Compare(labelLink2.dataText, labelLink1.dataText, false, labelLink1.culture);
        }
      }

#endregion

#region Interface IPersistable

    void IPersistable.Serialize(bool restore, IPersistBase persist)
      {
          persist.Serialize("DataText", ref this.dataText);
          persist.Serialize("SvgText", ref this.svgText);
          persist.Serialize("DisplayText", ref this.displayText);
          // The culture is stored by name; on restore a null name falls back to invariant, and the
          // name is recreated as a CultureInfo.
          String str = ((this.culture==null)? null : this.culture.Name);
          persist.Serialize("Culture", ref str);
          if(restore)
            this.culture = ((str==null)? System.Globalization.CultureInfo.InvariantCulture : new System.Globalization.CultureInfo(str));
      }

#endregion

#region Interface IMapStateHandler

    void IMapStateHandler.Handle(IMapState state)
    {
      // The owner is notified by later text setters through Reset and HasDisplayText.
      owner = state;
    }

#endregion
  }
}
