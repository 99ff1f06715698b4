// Namespaces the product's files import without using a type from them. A namespace reaches
// other assemblies only through a type in it, so each holds one internal marker.
namespace ToolHelper.SQLOperation { internal static class NamespaceMarker { } }
namespace ToolHelper.Netword { internal static class NamespaceMarker { } }
namespace ToolHelper.Public { internal static class NamespaceMarker { } }
namespace ToolHelper.NodeTypeTools { internal static class NamespaceMarker { } }
namespace ToolHelper.MessageBox { internal static class NamespaceMarker { } }
namespace ToolHelper.DiskHelper { internal static class NamespaceMarker { } }
namespace ToolHelper.ProgressBarClass.CircleProgress { internal static class NamespaceMarker { } }
namespace ToolHelper.SyncToolHelper { internal static class NamespaceMarker { } }
namespace ToolHelper.Common.HostDevice { internal static class NamespaceMarker { } }
