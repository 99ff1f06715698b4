// Stand-in for protobuf-csharp-port's Google.ProtocolBuffers (2.4 API), which no served package gives:
// ByteString, the immutable bytes of a bytes field.
namespace Google.ProtocolBuffers
{
    /// <summary>
    /// Immutable byte sequence
    /// </summary>
    public sealed class ByteString
    {
        public static readonly ByteString Empty = new ByteString(new byte[0]);

        internal readonly byte[] bytes;

        internal ByteString(byte[] bytes)
        {
            this.bytes = bytes;
        }

        public int Length
        {
            get { return bytes.Length; }
        }

        public static ByteString CopyFrom(byte[] bytes)
        {
            return new ByteString((byte[])bytes.Clone());
        }

        public byte[] ToByteArray()
        {
            return (byte[])bytes.Clone();
        }
    }
}
