#region Usings

#endregion

namespace DravoTec.Wizard
{
    /// <summary>
    /// Wizard compiler
    /// </summary>
    public interface IWizardCompiler
    {
        /// <summary>
        /// Prepares the dependencies.
        /// </summary>
        /// <param name="wizard">The wizard.</param>
        /// <param name="pageInfo">The page info.</param>
        void PrepareDependencies(Wizard wizard, PageInfo pageInfo);
    }
}
