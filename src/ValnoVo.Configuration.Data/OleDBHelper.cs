/*
 * Shows the OLE DB Data Link dialog over a control and returns the connection string the user
 * builds, or null when no connection comes back.
 */
using System.Windows.Forms;
using MSDASC;
using ADODB;

namespace ValnoVo.Configuration.Data
{
    public class OleDBHelper
    {
        public static string BuildConnectionString(Control owner)
        {
            DataLinks DL = new DataLinksClass();
            // Parents the dialog to the owner's window handle.
            DL.hWnd = (int)owner.Handle;
            Connection Conn;

            Conn = (Connection)DL.PromptNew();
            if (Conn == null)
            {
                return null;
            }
            else
            {
                return Conn.ConnectionString;
            }
            
        }
    }
}
