/*
 * Strongly typed access to the resource set "ValnoVo.Resources" (Resources/Resources.resx, made by
 * Resources/make_resources.py): the strings and images of the cmdlets, gadget windows, host and
 * dialogs. Keys built at run time ("Size" + a PredefinedSize name, the time units, the
 * IconSelectorItem keys) are read through ResourceManager.
 */
namespace ValnoVo
{
	using System.Globalization;
	using System.Resources;

	internal partial class Resources
	{
		private static ResourceManager resourceMan;
		private static CultureInfo resourceCulture;

		internal Resources()
		{
		}

		/// <summary>
		/// The cached ResourceManager of this assembly's "ValnoVo.Resources" set.
		/// </summary>
		internal static ResourceManager ResourceManager {
			get {
				if (object.ReferenceEquals(resourceMan, null)) {
					resourceMan = new ResourceManager("ValnoVo.Resources", typeof(Resources).Assembly);
				}
				return resourceMan;
			}
		}

		/// <summary>
		/// Overrides the current thread's CurrentUICulture for all lookups through this class.
		/// </summary>
		internal static CultureInfo Culture {
			get { return resourceCulture; }
			set { resourceCulture = value; }
		}

		/// <summary>Looks up a localized string similar to: This ValnoVo licence is a viewer licence: templates cannot be configured.</summary>
		internal static string Viewer_Message {
			get { return ResourceManager.GetString("Viewer_Message", resourceCulture); }
		}

		/// <summary>Looks up a localized string similar to: The output file must have one of the extensions .png, .bmp or .wmf (.png or .bmp when the </summary>
		internal static string InvalidOutputExtension {
			get { return ResourceManager.GetString("InvalidOutputExtension", resourceCulture); }
		}

		/// <summary>Looks up a localized string similar to: A hash table value must hold a Name and an Expression script block.</summary>
		internal static string InvalidHashValue {
			get { return ResourceManager.GetString("InvalidHashValue", resourceCulture); }
		}

		/// <summary>Looks up a localized string similar to: '{0}' is not a valid field: give a field name, a script block or a hash table.</summary>
		internal static string InvalidChartValue {
			get { return ResourceManager.GetString("InvalidChartValue", resourceCulture); }
		}

		/// <summary>Looks up a localized string similar to: '{0}' is not a valid mail address: {1}</summary>
		internal static string MailAddressError {
			get { return ResourceManager.GetString("MailAddressError", resourceCulture); }
		}

		/// <summary>Looks up a localized string similar to: Property '{0}' not found.</summary>
		internal static string PropertyNotFound {
			get { return ResourceManager.GetString("PropertyNotFound", resourceCulture); }
		}

		/// <summary>Looks up a localized string similar to: Property '{0}' not found.</summary>
		internal static string RH_PropNotFound {
			get { return ResourceManager.GetString("RH_PropNotFound", resourceCulture); }
		}

		/// <summary>Looks up a localized string similar to: The gauge template cannot be read; it is ignored.</summary>
		internal static string GaugeInvalidTemplate {
			get { return ResourceManager.GetString("GaugeInvalidTemplate", resourceCulture); }
		}

		/// <summary>Looks up a localized string similar to: Map '{0}' not found.</summary>
		internal static string MapNotFound {
			get { return ResourceManager.GetString("MapNotFound", resourceCulture); }
		}

		/// <summary>Looks up a localized string similar to: File '{0}' not found.</summary>
		internal static string FileNotFound {
			get { return ResourceManager.GetString("FileNotFound", resourceCulture); }
		}

		/// <summary>Looks up a localized string similar to: Label link file '{0}' created.</summary>
		internal static string LabelLinkGenerated {
			get { return ResourceManager.GetString("LabelLinkGenerated", resourceCulture); }
		}

		/// <summary>Looks up a localized string similar to: File '{0}' already exists. Overwrite it?</summary>
		internal static string OverwriteFile {
			get { return ResourceManager.GetString("OverwriteFile", resourceCulture); }
		}

		/// <summary>Looks up a localized string similar to: &amp;No</summary>
		internal static string NoPrompt {
			get { return ResourceManager.GetString("NoPrompt", resourceCulture); }
		}

		/// <summary>Looks up a localized string similar to: &amp;Yes</summary>
		internal static string YesPrompt {
			get { return ResourceManager.GetString("YesPrompt", resourceCulture); }
		}

		/// <summary>Looks up a localized string similar to: Sidebar gadget not found</summary>
		internal static string GadgetNotFound {
			get { return ResourceManager.GetString("GadgetNotFound", resourceCulture); }
		}

		/// <summary>Looks up a localized string similar to: Choose the sidebar gadget that shows this chart:</summary>
		internal static string SelectTargetGadget {
			get { return ResourceManager.GetString("SelectTargetGadget", resourceCulture); }
		}

		/// <summary>Looks up a localized string similar to: No ValnoVo sidebar gadget is running; the chart is shown on the desktop.</summary>
		internal static string SidebarGadgetNotRunning {
			get { return ResourceManager.GetString("SidebarGadgetNotRunning", resourceCulture); }
		}

		/// <summary>Looks up a localized string similar to: &amp;Abort</summary>
		internal static string Abort {
			get { return ResourceManager.GetString("Abort", resourceCulture); }
		}

		/// <summary>Looks up a localized string similar to: Stop without showing the chart.</summary>
		internal static string AbortDescription {
			get { return ResourceManager.GetString("AbortDescription", resourceCulture); }
		}

		/// <summary>Looks up a localized string similar to: &amp;Desktop</summary>
		internal static string Desktop {
			get { return ResourceManager.GetString("Desktop", resourceCulture); }
		}

		/// <summary>Looks up a localized string similar to: Show the chart as a desktop gadget.</summary>
		internal static string DesktopDescription {
			get { return ResourceManager.GetString("DesktopDescription", resourceCulture); }
		}

		/// <summary>Looks up a localized string similar to: (default is "{0}")</summary>
		internal static string HostPromptDefault {
			get { return ResourceManager.GetString("HostPromptDefault", resourceCulture); }
		}

		/// <summary>Looks up a localized string similar to: DEBUG: {0}</summary>
		internal static string HostDebug {
			get { return ResourceManager.GetString("HostDebug", resourceCulture); }
		}

		/// <summary>Looks up a localized string similar to: VERBOSE: {0}</summary>
		internal static string HostVerbose {
			get { return ResourceManager.GetString("HostVerbose", resourceCulture); }
		}

		/// <summary>Looks up a localized string similar to: WARNING: {0}</summary>
		internal static string HostWarning {
			get { return ResourceManager.GetString("HostWarning", resourceCulture); }
		}

		/// <summary>Looks up a localized string similar to: Windows PowerShell is not installed.</summary>
		internal static string PowerShellNotInstalled {
			get { return ResourceManager.GetString("PowerShellNotInstalled", resourceCulture); }
		}

		/// <summary>Looks up a localized string similar to: Back</summary>
		internal static string Back {
			get { return ResourceManager.GetString("Back", resourceCulture); }
		}

		/// <summary>Looks up a localized string similar to: Close</summary>
		internal static string Close {
			get { return ResourceManager.GetString("Close", resourceCulture); }
		}

		/// <summary>Looks up a localized string similar to: Floating</summary>
		internal static string Floating {
			get { return ResourceManager.GetString("Floating", resourceCulture); }
		}

		/// <summary>Looks up a localized string similar to: Refresh</summary>
		internal static string Refresh {
			get { return ResourceManager.GetString("Refresh", resourceCulture); }
		}

		/// <summary>Looks up a localized string similar to: Size</summary>
		internal static string Size {
			get { return ResourceManager.GetString("Size", resourceCulture); }
		}

		/// <summary>Looks up a localized string similar to: Item {0}</summary>
		internal static string ItemNo {
			get { return ResourceManager.GetString("ItemNo", resourceCulture); }
		}

		/// <summary>Looks up a localized string similar to: {0} of {1}</summary>
		internal static string ItemOf {
			get { return ResourceManager.GetString("ItemOf", resourceCulture); }
		}

		/// <summary>Looks up a localized string similar to: ValnoVo gadgets (*{0})|*{0}|All files (*.*)|*.*</summary>
		internal static string GadgetFilter {
			get { return ResourceManager.GetString("GadgetFilter", resourceCulture); }
		}

		/// <summary>Looks up a localized string similar to: Template '{0}' not found.</summary>
		internal static string TemplateNotFound {
			get { return ResourceManager.GetString("TemplateNotFound", resourceCulture); }
		}

		/// <summary>Looks up a localized string similar to: '{0}' cannot be converted to a number.</summary>
		internal static string CannotConvertToNumber {
			get { return ResourceManager.GetString("CannotConvertToNumber", resourceCulture); }
		}

		/// <summary>Looks up a localized string similar to: Error reading data</summary>
		internal static string ErrorReadingData {
			get { return ResourceManager.GetString("ErrorReadingData", resourceCulture); }
		}

		/// <summary>Looks up a localized string similar to: Drill-down error</summary>
		internal static string ErrorDrillDown {
			get { return ResourceManager.GetString("ErrorDrillDown", resourceCulture); }
		}

		/// <summary>Looks up a localized string similar to: Drill-down parameter '{0}' not found.</summary>
		internal static string ErrorDrillParameter {
			get { return ResourceManager.GetString("ErrorDrillParameter", resourceCulture); }
		}

		/// <summary>Looks up a localized string similar to: The file is not a gauge template.</summary>
		internal static string ErrorImportingGauge {
			get { return ResourceManager.GetString("ErrorImportingGauge", resourceCulture); }
		}

		/// <summary>Looks up a localized string similar to: Windows error {0}.</summary>
		internal static string Win32Error {
			get { return ResourceManager.GetString("Win32Error", resourceCulture); }
		}

		/// <summary>Looks up a localized string similar to: Do not refresh</summary>
		internal static string DoNotRefresh {
			get { return ResourceManager.GetString("DoNotRefresh", resourceCulture); }
		}

		/// <summary>Looks up a localized string similar to: Name:</summary>
		internal static string AboutName {
			get { return ResourceManager.GetString("AboutName", resourceCulture); }
		}

		/// <summary>Looks up a localized string similar to: Company:</summary>
		internal static string AboutCompany {
			get { return ResourceManager.GetString("AboutCompany", resourceCulture); }
		}

		/// <summary>Looks up a localized string similar to: Version:</summary>
		internal static string AboutVersion {
			get { return ResourceManager.GetString("AboutVersion", resourceCulture); }
		}

		/// <summary>Looks up a localized string similar to: Serial:</summary>
		internal static string AboutSerial {
			get { return ResourceManager.GetString("AboutSerial", resourceCulture); }
		}

		/// <summary>Looks up a localized string similar to: {0} days left in the trial</summary>
		internal static string AboutTrial {
			get { return ResourceManager.GetString("AboutTrial", resourceCulture); }
		}

		/// <summary>Looks up a localized string similar to: The password is encrypted with your certificate; only holders of its private key can read </summary>
		internal static string DigitalSignature_Warning {
			get { return ResourceManager.GetString("DigitalSignature_Warning", resourceCulture); }
		}

		/// <summary>Looks up a localized string similar to: No certificate with a private key was found to encrypt the password.</summary>
		internal static string DigitalSignature_Error {
			get { return ResourceManager.GetString("DigitalSignature_Error", resourceCulture); }
		}

		/// <summary>Looks up a localized string similar to: Unknown publisher</summary>
		internal static string UnknownPublisher {
			get { return ResourceManager.GetString("UnknownPublisher", resourceCulture); }
		}

		/// <summary>Looks up a localized string similar to: This gadget is not signed.</summary>
		internal static string TrustError_NoSignature {
			get { return ResourceManager.GetString("TrustError_NoSignature", resourceCulture); }
		}

		/// <summary>Looks up a localized string similar to: Its publisher cannot be verified. Open it only if you trust where it came from.</summary>
		internal static string TrustError_NoSignatureExtra {
			get { return ResourceManager.GetString("TrustError_NoSignatureExtra", resourceCulture); }
		}

		/// <summary>Looks up a localized string similar to: The publisher of this gadget is not trusted.</summary>
		internal static string TrustError_UnknownPublisher {
			get { return ResourceManager.GetString("TrustError_UnknownPublisher", resourceCulture); }
		}

		/// <summary>Looks up a localized string similar to: The certificate that signed it is not in your trusted publishers. Open it only if you trus</summary>
		internal static string TrustError_UnknownPublisherExtra {
			get { return ResourceManager.GetString("TrustError_UnknownPublisherExtra", resourceCulture); }
		}

		/// <summary>Looks up a localized string similar to: This gadget has been changed since it was signed.</summary>
		internal static string TrustError_Tampered {
			get { return ResourceManager.GetString("TrustError_Tampered", resourceCulture); }
		}

		/// <summary>Looks up a localized string similar to: Its signature does not match its contents; it may have been tampered with.</summary>
		internal static string TrustError_TamperedExtra {
			get { return ResourceManager.GetString("TrustError_TamperedExtra", resourceCulture); }
		}

		internal static System.Drawing.Bitmap AboutBack {
			get { return (System.Drawing.Bitmap)ResourceManager.GetObject("AboutBack", resourceCulture); }
		}

		internal static System.Drawing.Bitmap AboutClose {
			get { return (System.Drawing.Bitmap)ResourceManager.GetObject("AboutClose", resourceCulture); }
		}

		internal static System.Drawing.Bitmap AboutCloseHover {
			get { return (System.Drawing.Bitmap)ResourceManager.GetObject("AboutCloseHover", resourceCulture); }
		}

		internal static System.Drawing.Bitmap ActiveTab_BottomEffect {
			get { return (System.Drawing.Bitmap)ResourceManager.GetObject("ActiveTab_BottomEffect", resourceCulture); }
		}

		internal static System.Drawing.Bitmap ActiveTab_BottomMask {
			get { return (System.Drawing.Bitmap)ResourceManager.GetObject("ActiveTab_BottomMask", resourceCulture); }
		}

		internal static System.Drawing.Bitmap ActiveTab_LeftEffect {
			get { return (System.Drawing.Bitmap)ResourceManager.GetObject("ActiveTab_LeftEffect", resourceCulture); }
		}

		internal static System.Drawing.Bitmap ActiveTab_LeftMask {
			get { return (System.Drawing.Bitmap)ResourceManager.GetObject("ActiveTab_LeftMask", resourceCulture); }
		}

		internal static System.Drawing.Bitmap ActiveTab_RightEffect {
			get { return (System.Drawing.Bitmap)ResourceManager.GetObject("ActiveTab_RightEffect", resourceCulture); }
		}

		internal static System.Drawing.Bitmap ActiveTab_RightMask {
			get { return (System.Drawing.Bitmap)ResourceManager.GetObject("ActiveTab_RightMask", resourceCulture); }
		}

		internal static System.Drawing.Bitmap Blue_ConnectionArea {
			get { return (System.Drawing.Bitmap)ResourceManager.GetObject("Blue_ConnectionArea", resourceCulture); }
		}

		internal static System.Drawing.Bitmap Blue_ConnectionTop {
			get { return (System.Drawing.Bitmap)ResourceManager.GetObject("Blue_ConnectionTop", resourceCulture); }
		}

		internal static System.Drawing.Bitmap Blue_GadgetArea {
			get { return (System.Drawing.Bitmap)ResourceManager.GetObject("Blue_GadgetArea", resourceCulture); }
		}

		internal static System.Drawing.Bitmap Blue_Settings {
			get { return (System.Drawing.Bitmap)ResourceManager.GetObject("Blue_Settings", resourceCulture); }
		}

		internal static System.Drawing.Bitmap Blue_Wizard {
			get { return (System.Drawing.Bitmap)ResourceManager.GetObject("Blue_Wizard", resourceCulture); }
		}

		internal static System.Drawing.Bitmap Blue_WizardGradientBottom {
			get { return (System.Drawing.Bitmap)ResourceManager.GetObject("Blue_WizardGradientBottom", resourceCulture); }
		}

		internal static System.Drawing.Bitmap Border5 {
			get { return (System.Drawing.Bitmap)ResourceManager.GetObject("Border5", resourceCulture); }
		}

		internal static System.Drawing.Bitmap Brown_ConnectionArea {
			get { return (System.Drawing.Bitmap)ResourceManager.GetObject("Brown_ConnectionArea", resourceCulture); }
		}

		internal static System.Drawing.Bitmap Brown_ConnectionTop {
			get { return (System.Drawing.Bitmap)ResourceManager.GetObject("Brown_ConnectionTop", resourceCulture); }
		}

		internal static System.Drawing.Bitmap Brown_GadgetArea {
			get { return (System.Drawing.Bitmap)ResourceManager.GetObject("Brown_GadgetArea", resourceCulture); }
		}

		internal static System.Drawing.Bitmap Brown_Settings {
			get { return (System.Drawing.Bitmap)ResourceManager.GetObject("Brown_Settings", resourceCulture); }
		}

		internal static System.Drawing.Bitmap Brown_Wizard {
			get { return (System.Drawing.Bitmap)ResourceManager.GetObject("Brown_Wizard", resourceCulture); }
		}

		internal static System.Drawing.Bitmap Brown_WizardGradientBottom {
			get { return (System.Drawing.Bitmap)ResourceManager.GetObject("Brown_WizardGradientBottom", resourceCulture); }
		}

		internal static System.Drawing.Bitmap CloseTab {
			get { return (System.Drawing.Bitmap)ResourceManager.GetObject("CloseTab", resourceCulture); }
		}

		internal static System.Drawing.Bitmap CloseTabHover {
			get { return (System.Drawing.Bitmap)ResourceManager.GetObject("CloseTabHover", resourceCulture); }
		}

		internal static System.Drawing.Bitmap DataError {
			get { return (System.Drawing.Bitmap)ResourceManager.GetObject("DataError", resourceCulture); }
		}

		internal static System.Drawing.Bitmap DataErrorFlat {
			get { return (System.Drawing.Bitmap)ResourceManager.GetObject("DataErrorFlat", resourceCulture); }
		}

		internal static System.Drawing.Bitmap ErrorLarge {
			get { return (System.Drawing.Bitmap)ResourceManager.GetObject("ErrorLarge", resourceCulture); }
		}

		internal static System.Drawing.Bitmap ErrorMedium {
			get { return (System.Drawing.Bitmap)ResourceManager.GetObject("ErrorMedium", resourceCulture); }
		}

		internal static System.Drawing.Bitmap ErrorSmall {
			get { return (System.Drawing.Bitmap)ResourceManager.GetObject("ErrorSmall", resourceCulture); }
		}

		internal static System.Drawing.Bitmap ErrorSmallest {
			get { return (System.Drawing.Bitmap)ResourceManager.GetObject("ErrorSmallest", resourceCulture); }
		}

		internal static System.Drawing.Bitmap GadgetNext {
			get { return (System.Drawing.Bitmap)ResourceManager.GetObject("GadgetNext", resourceCulture); }
		}

		internal static System.Drawing.Bitmap GadgetNextDisabled {
			get { return (System.Drawing.Bitmap)ResourceManager.GetObject("GadgetNextDisabled", resourceCulture); }
		}

		internal static System.Drawing.Bitmap GadgetNextHover {
			get { return (System.Drawing.Bitmap)ResourceManager.GetObject("GadgetNextHover", resourceCulture); }
		}

		internal static System.Drawing.Bitmap GadgetPrev {
			get { return (System.Drawing.Bitmap)ResourceManager.GetObject("GadgetPrev", resourceCulture); }
		}

		internal static System.Drawing.Bitmap GadgetPrevDisabled {
			get { return (System.Drawing.Bitmap)ResourceManager.GetObject("GadgetPrevDisabled", resourceCulture); }
		}

		internal static System.Drawing.Bitmap GadgetPrevHover {
			get { return (System.Drawing.Bitmap)ResourceManager.GetObject("GadgetPrevHover", resourceCulture); }
		}

		internal static System.Drawing.Bitmap Icons {
			get { return (System.Drawing.Bitmap)ResourceManager.GetObject("Icons", resourceCulture); }
		}

		internal static System.Drawing.Bitmap MainBitmap {
			get { return (System.Drawing.Bitmap)ResourceManager.GetObject("MainBitmap", resourceCulture); }
		}

		internal static System.Drawing.Bitmap Pattern {
			get { return (System.Drawing.Bitmap)ResourceManager.GetObject("Pattern", resourceCulture); }
		}

		internal static System.Drawing.Bitmap PlaceHolder {
			get { return (System.Drawing.Bitmap)ResourceManager.GetObject("PlaceHolder", resourceCulture); }
		}

		internal static System.Drawing.Bitmap ShieldError {
			get { return (System.Drawing.Bitmap)ResourceManager.GetObject("ShieldError", resourceCulture); }
		}

		internal static System.Drawing.Bitmap TabArea_ShadowSides {
			get { return (System.Drawing.Bitmap)ResourceManager.GetObject("TabArea_ShadowSides", resourceCulture); }
		}

		internal static System.Drawing.Bitmap TabArea_ShadowTop {
			get { return (System.Drawing.Bitmap)ResourceManager.GetObject("TabArea_ShadowTop", resourceCulture); }
		}

		internal static System.Drawing.Bitmap ThumbnailShadow {
			get { return (System.Drawing.Bitmap)ResourceManager.GetObject("ThumbnailShadow", resourceCulture); }
		}

		internal static System.Drawing.Bitmap ToolIcons {
			get { return (System.Drawing.Bitmap)ResourceManager.GetObject("ToolIcons", resourceCulture); }
		}

		internal static System.Drawing.Bitmap TopLeftHostControl {
			get { return (System.Drawing.Bitmap)ResourceManager.GetObject("TopLeftHostControl", resourceCulture); }
		}

		internal static System.Drawing.Icon MainIcon {
			get { return (System.Drawing.Icon)ResourceManager.GetObject("MainIcon", resourceCulture); }
		}
	}
}
