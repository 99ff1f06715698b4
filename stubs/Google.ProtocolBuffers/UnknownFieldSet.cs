// Stand-in for protobuf-csharp-port's Google.ProtocolBuffers (2.4 API), which no served package gives:
// UnknownFieldSet, the fields a message read but does not know, kept as on the wire and written back.
using System.Collections.Generic;

namespace Google.ProtocolBuffers
{
    /// <summary>
    /// Fields of a message that its type does not declare, in the order they were read
    /// </summary>
    public sealed class UnknownFieldSet
    {
        private static readonly UnknownFieldSet defaultInstance = new UnknownFieldSet(new KeyValuePair<uint, byte[]>[0]);

        // tag, and the field's value bytes as on the wire
        private readonly KeyValuePair<uint, byte[]>[] fields;

        private UnknownFieldSet(KeyValuePair<uint, byte[]>[] fields)
        {
            this.fields = fields;
        }

        public static UnknownFieldSet DefaultInstance
        {
            get { return defaultInstance; }
        }

        public int SerializedSize
        {
            get
            {
                int size = 0;
                foreach (KeyValuePair<uint, byte[]> entry in fields)
                {
                    size += CodedOutputStream.ComputeRawVarintSize(entry.Key) + entry.Value.Length;
                }
                return size;
            }
        }

        public void WriteTo(CodedOutputStream output)
        {
            foreach (KeyValuePair<uint, byte[]> entry in fields)
            {
                output.WriteRawVarint(entry.Key);
                output.WriteRawBytes(entry.Value);
            }
        }

        public static Builder CreateBuilder(UnknownFieldSet original)
        {
            return new Builder().MergeFrom(original);
        }

        /// <summary>
        /// Collects unknown fields
        /// </summary>
        public sealed class Builder
        {
            private readonly List<KeyValuePair<uint, byte[]>> fields = new List<KeyValuePair<uint, byte[]>>();

            internal Builder MergeFrom(UnknownFieldSet other)
            {
                fields.AddRange(other.fields);
                return this;
            }

            internal void MergeFieldFrom(uint tag, CodedInputStream input)
            {
                fields.Add(new KeyValuePair<uint, byte[]>(tag, input.ReadRawField(tag)));
            }

            public UnknownFieldSet Build()
            {
                return fields.Count == 0 ? defaultInstance : new UnknownFieldSet(fields.ToArray());
            }
        }
    }
}
