namespace Clouder.Data
{
    // Only imported by the program; a type keeps the namespace in the assembly.
    internal static class NamespaceMarker { }
}
