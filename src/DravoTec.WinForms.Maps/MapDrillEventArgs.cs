using System;
using DravoTec.WinForms.Maps;

namespace DravoTec.WinForms.Maps
{
  /// <summary>
  /// Args for the drillDown event.
  /// </summary>
  public class MapDrillEventArgs: EventArgs
  {

#region Private fields

    MapRegion region;

    bool handled = false;

#endregion

#region Public constructor

    /// <summary>
    /// Constructs a MapDrillEventArgs object.
    /// </summary>
    public MapDrillEventArgs()
    { 
    }

#endregion

#region Internal constructor

    internal MapDrillEventArgs(MapRegion region)
    {
      this.region = region;
    }

#endregion

#region Public properties

    /// <summary>
    /// Gets the DisplayText of the MapRegion clicked or hovered.
    /// </summary>
    public string DisplayText
    { 
      get{
        // Returns null rather than throwing when the args have no region, as with the public
        // constructor.
        if(this.region == null)
          return null;
        return this.region.DisplayText;
      }
    }

    /// <summary>
    /// Gets the DataText of the MapRegion clicked or hovered.
    /// </summary>
    public string DataText 
    { 
      get{
        if(this.region == null)
          return null;
        return this.region.DataText;
      }
    }

    /// <summary>
    /// Gets the SvgText of the MapRegion clicked or hovered.
    /// </summary>
    public string SvgText 
    { 
      get{
        if(this.region == null)
          return null;
        return this.region.SvgText;
      }
    }

    /// <summary>
    /// Sets/Gets whether the mousedrill event is handled by the user.
    /// </summary>
    public bool Handled
    {
      get {return handled;}
      // A handler sets this to true to mark the drill as handled.
      set {handled = value;}
    }

#endregion
  }

  /// <summary>
  /// Args for the drillDown event.
  /// </summary>
  public class MapDrillDownEventArgs: EventArgs
  {

#region Private fields

    MapRegion region;

#endregion

#region Public constructor

    /// <summary>
    /// Constructs a MapDrillDownEventArgs object.
    /// </summary>
    public MapDrillDownEventArgs()
    { 
    }

#endregion

#region Internal constructor

    internal MapDrillDownEventArgs(MapRegion region)
    {
      this.region = region;
    }

#endregion

#region Public properties

    /// <summary>
    /// Gets the DisplayText of the MapRegion being queried
    /// </summary>
    public string DisplayText
    { 
      // Unlike MapDrillEventArgs, there is no null check: these getters throw when the args were
      // built without a region.
      get{return this.region.DisplayText;}
    }

    /// <summary>
    /// Gets the DataText of the MapRegion being queried.
    /// </summary>
    public string DataText 
    { 
      get{return this.region.DataText;}
    }

    /// <summary>
    /// Gets the SvgText of the MapRegion being queried.
    /// </summary>
    public string SvgText 
    { 
      get{return this.region.SvgText;}
    }

#endregion
  }
}
