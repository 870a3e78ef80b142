namespace DravoTec.WinForms.Internal
{
	/// <summary>
	/// Texts an extension gives the designer (read by the designer's ChartDesigner by reflection): the text
	/// of its action in the designer and the wizard pages it adds.
	/// </summary>
	public partial class ExtensionInfo
	{
		private string actionText;
		private string wizardPages;

		public string ActionText
		{
			get { return actionText; }
			set { actionText = value; }
		}

		public string WizardPages
		{
			get { return wizardPages; }
			set { wizardPages = value; }
		}
	}
}
