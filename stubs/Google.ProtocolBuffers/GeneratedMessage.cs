// Stand-in for protobuf-csharp-port's Google.ProtocolBuffers (2.4 API), which no served package gives:
// IMessage, IBuilder and the bases of the generated messages and their builders.
using System;
using System.Collections.Generic;
using System.IO;
using Google.ProtocolBuffers.Descriptors;
using Google.ProtocolBuffers.FieldAccess;

namespace Google.ProtocolBuffers
{
    /// <summary>
    /// A message that can be written in the wire format
    /// </summary>
    public interface IMessage
    {
        MessageDescriptor DescriptorForType { get; }
        bool IsInitialized { get; }
        int SerializedSize { get; }
        void WriteTo(CodedOutputStream output);
    }

    /// <summary>
    /// A builder that can merge a message from the wire format
    /// </summary>
    public interface IBuilder
    {
        IBuilder WeakMergeFrom(CodedInputStream input, ExtensionRegistry extensionRegistry);
    }

    /// <summary>
    /// Base of the generated messages
    /// </summary>
    public abstract class GeneratedMessage<TMessage, TBuilder> : IMessage
        where TMessage : GeneratedMessage<TMessage, TBuilder>
        where TBuilder : GeneratedBuilder<TMessage, TBuilder>
    {
        private UnknownFieldSet unknownFields = UnknownFieldSet.DefaultInstance;

        protected abstract TMessage ThisMessage { get; }
        protected abstract FieldAccessorTable<TMessage, TBuilder> InternalFieldAccessors { get; }
        public abstract TMessage DefaultInstanceForType { get; }
        public abstract bool IsInitialized { get; }
        public abstract int SerializedSize { get; }
        public abstract void WriteTo(CodedOutputStream output);
        public abstract TBuilder ToBuilder();
        public abstract TBuilder CreateBuilderForType();

        public MessageDescriptor DescriptorForType
        {
            get { return InternalFieldAccessors.Descriptor; }
        }

        public UnknownFieldSet UnknownFields
        {
            get { return unknownFields; }
            internal set { unknownFields = value; }
        }

        public byte[] ToByteArray()
        {
            MemoryStream stream = new MemoryStream(SerializedSize);
            WriteTo(new CodedOutputStream(stream));
            return stream.ToArray();
        }
    }

    /// <summary>
    /// Base of the generated builders
    /// </summary>
    public abstract class GeneratedBuilder<TMessage, TBuilder> : IBuilder
        where TMessage : GeneratedMessage<TMessage, TBuilder>
        where TBuilder : GeneratedBuilder<TMessage, TBuilder>
    {
        protected abstract TBuilder ThisBuilder { get; }
        protected abstract TMessage MessageBeingBuilt { get; }
        public abstract MessageDescriptor DescriptorForType { get; }
        public abstract TMessage DefaultInstanceForType { get; }
        public abstract TBuilder Clear();
        public abstract TBuilder Clone();
        public abstract TMessage BuildPartial();
        public abstract TBuilder MergeFrom(TMessage other);
        public abstract TBuilder MergeFrom(CodedInputStream input);
        public abstract TBuilder MergeFrom(CodedInputStream input, ExtensionRegistry extensionRegistry);

        /// <summary>
        /// Merges a message of another type: the generated builders merge their own type themselves
        /// </summary>
        public virtual TBuilder MergeFrom(IMessage other)
        {
            throw new ArgumentException("Cannot merge a " + other.DescriptorForType.FullName + " into a " + DescriptorForType.FullName);
        }

        public TBuilder MergeFrom(ByteString data)
        {
            return MergeFrom(data, ExtensionRegistry.Empty);
        }

        public TBuilder MergeFrom(ByteString data, ExtensionRegistry extensionRegistry)
        {
            return MergeFrom(new CodedInputStream(data.bytes), extensionRegistry);
        }

        public TBuilder MergeFrom(byte[] data)
        {
            return MergeFrom(data, ExtensionRegistry.Empty);
        }

        public TBuilder MergeFrom(byte[] data, ExtensionRegistry extensionRegistry)
        {
            return MergeFrom(new CodedInputStream(data), extensionRegistry);
        }

        public TBuilder MergeFrom(Stream input)
        {
            return MergeFrom(input, ExtensionRegistry.Empty);
        }

        public TBuilder MergeFrom(Stream input, ExtensionRegistry extensionRegistry)
        {
            MemoryStream data = new MemoryStream();
            input.CopyTo(data);
            return MergeFrom(data.ToArray(), extensionRegistry);
        }

        public TBuilder MergeDelimitedFrom(Stream input)
        {
            return MergeDelimitedFrom(input, ExtensionRegistry.Empty);
        }

        public TBuilder MergeDelimitedFrom(Stream input, ExtensionRegistry extensionRegistry)
        {
            return MergeFrom(CodedInputStream.ReadDelimited(input), extensionRegistry);
        }

        public UnknownFieldSet UnknownFields
        {
            get { return MessageBeingBuilt.UnknownFields; }
            set { MessageBeingBuilt.UnknownFields = value; }
        }

        public TBuilder MergeUnknownFields(UnknownFieldSet unknownFields)
        {
            UnknownFields = UnknownFieldSet.CreateBuilder(UnknownFields).MergeFrom(unknownFields).Build();
            return ThisBuilder;
        }

        public TMessage Build()
        {
            if (!MessageBeingBuilt.IsInitialized)
            {
                throw new InvalidOperationException("Message " + DescriptorForType.FullName + " is missing required fields");
            }
            return BuildPartial();
        }

        public TMessage BuildParsed()
        {
            if (!MessageBeingBuilt.IsInitialized)
            {
                throw new InvalidDataException("Parsed message " + DescriptorForType.FullName + " is missing required fields");
            }
            return BuildPartial();
        }

        protected void AddRange<T>(IEnumerable<T> source, IList<T> destination)
        {
            foreach (T item in source)
            {
                destination.Add(item);
            }
        }

        protected void ParseUnknownField(CodedInputStream input, UnknownFieldSet.Builder unknownFields, ExtensionRegistry extensionRegistry, uint tag)
        {
            unknownFields.MergeFieldFrom(tag, input);
        }

        IBuilder IBuilder.WeakMergeFrom(CodedInputStream input, ExtensionRegistry extensionRegistry)
        {
            return MergeFrom(input, extensionRegistry);
        }
    }
}
