// Stands in for the OLE DB Service Component's DataLinks object (COM library MSDASC): PromptNew
// asks the user for an OLE DB provider and its connection properties in a modal dialog, owned by
// the window hWnd names, and returns a new ADODB connection carrying the connection string, or
// null when the user cancels.
namespace MSDASC
{
  using System;
  using System.Windows.Forms;

  public interface DataLinks
  {
    /// <summary>The window that owns the dialog; 0 for none.</summary>
    int hWnd { get; set; }

    object PromptNew();
  }

  public class DataLinksClass : DataLinks
  {
    private int owner;

    public virtual int hWnd
    {
      get { return owner; }
      set { owner = value; }
    }

    public virtual object PromptNew()
    {
      using (DataLinkDialog dialog = new DataLinkDialog())
      {
        DialogResult result = owner != 0 ? dialog.ShowDialog(new OwnerWindow(new IntPtr(owner))) : dialog.ShowDialog();
        if (result != DialogResult.OK) return null;
        ADODB.ConnectionClass connection = new ADODB.ConnectionClass();
        connection.ConnectionString = dialog.ConnectionString;
        return connection;
      }
    }

    private sealed class OwnerWindow : IWin32Window
    {
      private IntPtr handle;

      internal OwnerWindow(IntPtr handle)
      {
        this.handle = handle;
      }

      public IntPtr Handle { get { return handle; } }
    }
  }
}
