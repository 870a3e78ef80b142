using System;

namespace DravoTec.Wizard
{
	/// <summary>
	/// Defines wizard flags
	/// </summary>
	[Flags]
    public enum WizardFlags
    {
        /// <summary>
        /// destroy inactive wizard pages
        /// </summary>
        DestroyInactive = 1
    }
}
