using System;

namespace ValnoVo
{
    /// <summary>
    /// Kept internal, so only this assembly raises or handles gadget events through it.
    /// </summary>
    internal delegate void GadgetEventHandler(object sender, GadgetEventArgs args);

    /// <summary>
    /// Indicates the drill-down style.
    ///
    /// Instances of this type are immutable and thread-safe. 
    /// </summary>
    public enum DrillDownStyle
    {
        ///<summary>
        /// Open in a new gadget.
        /// </summary>
        Gadget,

        ///<summary>
        /// Open in a new modal gadget.
        /// </summary>
        ModalGadget,

        ///<summary>
        /// Open in an Internet Web browser.
        /// </summary>
        Browser,

        ///<summary>
        /// Execute on the client side.
        /// </summary>
        Executable,

        ///<summary>
        /// Invoke a PowerShell script on the server side.
        /// </summary>
        PowershellScript,

        ///<summary>
        /// Reload current gadget with new parameters.
        /// </summary>
        Refresh,

        ///<summary>
        /// Do not drill down.
        /// </summary>
        None
    }

    /// <summary>
    /// Order matters if values are persisted or compared numerically; Never is 0 and so is the
    /// default.
    /// </summary>
    internal enum PreloadStyle
    {
        Never,
        Rotation,
        RotationAndNavigation
    }

    
    /// <summary>
    /// Specifies whether values related to current user or to any user on the current machine will be stored.
    /// 
    /// Instances of this type are immutable and thread-safe. 
    /// </summary>
    public enum DataProtectionScope
    {
        /// <summary>
        /// Values related to current user will be stored.
        /// </summary>
        CurrentUser = 0,

        /// <summary>
        /// Values related to any user on current machine will be stored.
        /// </summary>
        LocalMachine = 1
    }

    /// <summary>
    /// Bit values are powers of two so styles combine, e.g. MultiLine | LargeFont is 5.
    /// </summary>
    [Flags]
    internal enum ParametersStyles
    {
        MultiLine = 1,
        ShowLines = 2,
        LargeFont = 4
    };
}
