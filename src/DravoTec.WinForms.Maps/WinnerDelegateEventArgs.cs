using System;


namespace DravoTec.WinForms.Maps
{
	/// <summary>
	/// WinnerDelegateEventArgs.
	/// </summary>
	public class WinnerDelegateEventArgs: EventArgs
	{
    /// <summary>
    /// -1 means no row index, as for a DataTable or DataView source.
    /// </summary>
    private int point = -1;
    private string label = string.Empty;
    /// <summary>
    /// -1 until a handler picks a winner series.
    /// </summary>
    private int winnerSeries = -1;
    private SeriesRegionData data;
  
    /// <summary>
    /// Constructs a  WinnerDelegateEventArgs.
    /// </summary>
    public WinnerDelegateEventArgs()
    {}

    internal WinnerDelegateEventArgs(int point, string label, SeriesRegionData data)
    {
      this.label = label;
      this.point = point;
      this.data = data;
    }

    /// <summary>
    /// Gets the row of the data array. If the underlying data source is a DataTable or DataView, a -1 value gets returned.
    /// </summary>
    public int Point
    {
      get{return point;}
    }

    /// <summary>
    /// Gets the Label of the point.
    /// </summary>
    public string Label
    {
      get{return label;}
    }
  
    /// <summary>
    /// Gets the value of the data array indexed.
    /// </summary>
    /// <param name="series"></param>
    /// <returns>The value of the data array, expressed as a double.</returns>
    public double this[int series]
    {
      get
      {
        // Throws when the args were made with the public constructor, because data is then null.
        return data.GetValue(series);
      }
    }
  
    /// <summary>
    /// Gets or sets the series to be picked as the winner.
    /// </summary>
    public int WinnerSeries
    {
      get{return winnerSeries;}
      set{winnerSeries = value;}
    }
	}
}
