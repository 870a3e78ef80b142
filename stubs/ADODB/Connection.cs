// Stands in for ADO's Connection object (COM library ADODB): the connection string that a data
// link dialog builds. Opening connections is not part of this stand-in; nothing here calls it.
namespace ADODB
{
  /// <summary>An ADO connection as the data link dialog hands it back.</summary>
  public interface Connection
  {
    string ConnectionString { get; set; }
  }

  public class ConnectionClass : Connection
  {
    private string connectionString = "";

    public virtual string ConnectionString
    {
      get { return connectionString; }
      set { connectionString = value ?? ""; }
    }
  }
}
