// Namespaces the program imports without using a type from them. An empty namespace does not reach
// other assemblies, so each holds one internal marker type.
namespace CloudModernUI.Controls { internal static class NamespaceMarker { } }
namespace CloudModernUI.ExtendFunction.CloudCategory { internal static class NamespaceMarker { } }
namespace CloudModernUI.AttachedProperties.Fontawesome { internal static class NamespaceMarker { } }
namespace CloudModernUI.Resources.Languages { internal static class NamespaceMarker { } }
namespace CloudModernUI.ViewModel.BaseViewModel { internal static class NamespaceMarker { } }
