namespace DravoTec.Wizard
{
    /// <summary>
    /// Data wizard tab.
    /// </summary>
	public interface IDataWizardTab
	{
        /// <summary>
        /// Simulates PageInfo.next.Yes being pressed.
        /// </summary>
		bool SimulateOnNext();

        /// <summary>
        /// Simulates the back button being pressed.
        /// </summary>
		bool SimulateOnBack();
	}
}
