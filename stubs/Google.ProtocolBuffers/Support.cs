// Stand-in for protobuf-csharp-port's Google.ProtocolBuffers (2.4 API), which no served package gives:
// WireFormat, ExtensionRegistry, ThrowHelper and the ProtocolBufferGeneratedCode attribute.
using System;

namespace Google.ProtocolBuffers
{
    /// <summary>
    /// Tags and wire types
    /// </summary>
    public static class WireFormat
    {
        internal const int Varint = 0;
        internal const int Fixed64 = 1;
        internal const int LengthDelimited = 2;
        internal const int StartGroup = 3;
        internal const int EndGroup = 4;
        internal const int Fixed32 = 5;

        public static bool IsEndGroupTag(uint tag)
        {
            return GetTagWireType(tag) == EndGroup;
        }

        internal static int GetTagWireType(uint tag)
        {
            return (int)(tag & 7);
        }

        internal static uint MakeTag(int fieldNumber, int wireType)
        {
            return (uint)(fieldNumber << 3 | wireType);
        }
    }

    /// <summary>
    /// Registry of extensions; the generated messages here declare none
    /// </summary>
    public sealed class ExtensionRegistry
    {
        private static readonly ExtensionRegistry empty = new ExtensionRegistry();

        private ExtensionRegistry() { }

        public static ExtensionRegistry Empty
        {
            get { return empty; }
        }
    }

    /// <summary>
    /// Argument checks of the generated builders
    /// </summary>
    public static class ThrowHelper
    {
        public static void ThrowIfNull(object value, string name)
        {
            if (value == null)
            {
                throw new ArgumentNullException(name);
            }
        }
    }

    /// <summary>
    /// Marks code written by the protocol buffer generator
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ProtocolBufferGeneratedCodeAttribute : Attribute
    {
        public ProtocolBufferGeneratedCodeAttribute(string name, string version) { }
    }
}

// Imported by the program without using a type from it.
namespace Google.ProtocolBuffers.DescriptorProtos { }
