/*
 * Turns a chart form into a tool window by changing the extended window styles that Windows Forms
 * applies when it creates the window handle.
 */
namespace ValnoVo
{
   using System.Drawing.Design;
   using System.Drawing.Drawing2D;
   using System.Windows.Forms;



   #region class ToolWindowForm       -      Chart form shown as a tool window 


   /// <summary> 
   /// Chart form that is kept off the taskbar and drawn with a tool-window frame.
   /// </summary>
   internal class ToolWindowForm : ChartForm
   {
      #region ToolWindowForm           -      Constructors

      public ToolWindowForm()
      {
      }


      public ToolWindowForm( GlobalInfo globalInfo )
         :
         base( globalInfo )
      {
      }

      #endregion

      #region CreateParams accessor

      protected override CreateParams CreateParams
      {
         get
         {
            CreateParams cp;

            // Starting from the base result keeps every style the base classes set, and only the
            // two extended bits below change; Windows reads these styles only when the handle is
            // created.
            cp            =  base.CreateParams;
            cp.ExStyle    &= ~0x00040000;            // WS_EX_APPWINDOW
            cp.ExStyle    |= 0x00000080;          // WS_EX_TOOLWINDOW

            return cp;
         }
      }

      #endregion
   }

   #endregion
}
