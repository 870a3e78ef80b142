using System;

namespace DravoTec.Designer {
	/// <summary>
	/// How a designer host wants the designer tools to behave.
	/// </summary>
	[Flags]
	public enum DesignerHostStyles {
		None = 0,
		/// <summary>The wizard is not preloaded on a worker thread; it loads when first shown.</summary>
		DisableWizardInThread = 1,
		/// <summary>A chart bound without a crosstab provider reports no default data source.</summary>
		ResetCrosstab = 2,
	}
}
