/*
 * Lets an optional gallery type adjust the wizard's validation info; with no gallery type
 * validation passes, otherwise IsStillValid decides.
 */
namespace DravoTec.Wizard {
	using DravoTec.WinForms;
	using DravoTec.WinForms.Internal;
	using System.Windows.Forms;
	using DravoTec.WinForms.Adornments;

	internal class ValidationHelper {
		internal static bool ApplyOverride (IGalleryTypeEx gt, ValidationInfo info) {
			if (gt != null) {
				gt.OverrideWizardValidation (info);
				return info.IsStillValid;
			}
			return true;
		}
	}
}
