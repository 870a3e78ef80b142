// Stands in for the OpenNETCF namespaces that the mobile client imports but calls nothing from
// (OpenNETCF.Drawing, OpenNETCF.Net, OpenNETCF.Windows.Forms, OpenNETCF.Win32): each holds one
// internal marker so that its using directive resolves.
namespace OpenNETCF.Drawing { internal static class NamespaceMarker { } }
namespace OpenNETCF.Net { internal static class NamespaceMarker { } }
namespace OpenNETCF.Windows.Forms { internal static class NamespaceMarker { } }
namespace OpenNETCF.Win32 { internal static class NamespaceMarker { } }
