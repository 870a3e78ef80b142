#region Usings

using System.Windows.Forms;

#endregion

namespace DravoTec.Wizard.HelperControls
{
    /// <summary>
    /// Info label style
    /// </summary>
    public enum InfoLabelStyle
    {
        /// <summary>
        /// show an exclamation sign
        /// </summary>
        Error,
        
        /// <summary>
        /// show a question sign
        /// </summary>
        Tip,
        
        /// <summary>
        /// show information
        /// </summary>
        Informational,

        /// <summary>
        /// show an ok sign
        /// </summary>
        Ok
    }
}
