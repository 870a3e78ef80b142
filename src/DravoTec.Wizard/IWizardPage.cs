using System.Windows.Forms;

namespace DravoTec.Wizard
{
    /// <summary>
    /// Wizard page
    /// </summary>
	public interface IWizardPage
	{
        /// <summary>
        /// Inits the specified wizard.
        /// </summary>
        /// <param name="wizard">The wizard.</param>
        /// <param name="pageInfo">The page info.</param>
		void Init(Wizard wizard, PageInfo pageInfo);

        /// <summary>
        /// Loads the state.
        /// </summary>
        /// <param name="currentState">State of the current.</param>
        /// <param name="pageInfo">The page info.</param>
        /// <returns></returns>
		bool LoadState(object currentState, PageInfo pageInfo);

        /// <summary>
        /// Validates the next.
        /// </summary>
        /// <returns></returns>
		bool ValidateNext();

        /// <summary>
        /// Nexts the specified next state.
        /// </summary>
        /// <param name="nextState">Next state.</param>
        /// <param name="pageInfo">The page info.</param>
        /// <returns></returns>
		IWizardPage Next(ref object nextState, PageInfo pageInfo);
	}

    /// <summary>
    /// Wizard page EX
    /// </summary>
    public interface IWizardPageEx : IWizardPage
    {
        /// <summary>
        /// Reloads the state.
        /// </summary>
        /// <param name="currentState">State of the current.</param>
        /// <param name="pageInfo">The page info.</param>
        void ReloadState(object currentState, PageInfo pageInfo);
    }
}
