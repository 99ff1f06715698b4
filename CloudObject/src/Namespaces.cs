// Namespaces the program imports without using a type from them. A namespace reaches
// other assemblies only through a type in it, so each holds one internal marker.
namespace CloudObject.Service { internal static class NamespaceMarker { } }
namespace CloudObject.Service.Local { internal static class NamespaceMarker { } }
namespace CloudObject.Utilities { internal static class NamespaceMarker { } }
