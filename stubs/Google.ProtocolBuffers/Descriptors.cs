// Stand-in for protobuf-csharp-port's Google.ProtocolBuffers (2.4 API), which no served package gives:
// the descriptors the generated descriptor holders build, and their field accessor tables.
using System.Collections.Generic;

namespace Google.ProtocolBuffers.Descriptors
{
    /// <summary>
    /// Describes a .proto file by its message types
    /// </summary>
    public sealed class FileDescriptor
    {
        public FileDescriptor(params string[] messageTypeNames)
        {
            List<MessageDescriptor> messageTypes = new List<MessageDescriptor>();
            foreach (string messageTypeName in messageTypeNames)
            {
                messageTypes.Add(new MessageDescriptor(messageTypeName));
            }
            MessageTypes = messageTypes.AsReadOnly();
        }

        public IList<MessageDescriptor> MessageTypes { get; private set; }
    }

    /// <summary>
    /// Describes a message type
    /// </summary>
    public sealed class MessageDescriptor
    {
        internal MessageDescriptor(string fullName)
        {
            FullName = fullName;
        }

        public string FullName { get; private set; }
    }
}

namespace Google.ProtocolBuffers.FieldAccess
{
    using Google.ProtocolBuffers.Descriptors;

    /// <summary>
    /// Ties a generated message type to its descriptor
    /// </summary>
    public sealed class FieldAccessorTable<TMessage, TBuilder>
    {
        public FieldAccessorTable(MessageDescriptor descriptor)
        {
            Descriptor = descriptor;
        }

        public MessageDescriptor Descriptor { get; private set; }
    }
}
