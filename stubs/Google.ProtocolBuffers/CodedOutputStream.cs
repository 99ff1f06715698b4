// Stand-in for protobuf-csharp-port's Google.ProtocolBuffers (2.4 API), which no served package gives:
// CodedOutputStream, the writer of the wire format, and the Compute*Size functions.
using System.IO;
using System.Text;

namespace Google.ProtocolBuffers
{
    /// <summary>
    /// Writes fields in the protocol buffer wire format
    /// </summary>
    public sealed class CodedOutputStream
    {
        private readonly Stream output;

        internal CodedOutputStream(Stream output)
        {
            this.output = output;
        }

        public void WriteString(int fieldNumber, string value)
        {
            WriteBytes(fieldNumber, new ByteString(Encoding.UTF8.GetBytes(value)));
        }

        public void WriteBytes(int fieldNumber, ByteString value)
        {
            WriteTag(fieldNumber, WireFormat.LengthDelimited);
            WriteRawVarint((uint)value.Length);
            WriteRawBytes(value.bytes);
        }

        public void WriteMessage(int fieldNumber, IMessage value)
        {
            WriteTag(fieldNumber, WireFormat.LengthDelimited);
            WriteRawVarint((uint)value.SerializedSize);
            value.WriteTo(this);
        }

        public void WriteUInt32(int fieldNumber, uint value)
        {
            WriteTag(fieldNumber, WireFormat.Varint);
            WriteRawVarint(value);
        }

        public void WriteInt32(int fieldNumber, int value)
        {
            WriteTag(fieldNumber, WireFormat.Varint);
            WriteRawVarint((ulong)(long)value);
        }

        internal void WriteRawVarint(ulong value)
        {
            while (value > 0x7F)
            {
                output.WriteByte((byte)(value | 0x80));
                value >>= 7;
            }
            output.WriteByte((byte)value);
        }

        internal void WriteRawBytes(byte[] bytes)
        {
            output.Write(bytes, 0, bytes.Length);
        }

        private void WriteTag(int fieldNumber, int wireType)
        {
            WriteRawVarint(WireFormat.MakeTag(fieldNumber, wireType));
        }

        public static int ComputeStringSize(int fieldNumber, string value)
        {
            int length = Encoding.UTF8.GetByteCount(value);
            return ComputeTagSize(fieldNumber) + ComputeRawVarintSize((uint)length) + length;
        }

        public static int ComputeBytesSize(int fieldNumber, ByteString value)
        {
            return ComputeTagSize(fieldNumber) + ComputeBytesSizeNoTag(value);
        }

        public static int ComputeBytesSizeNoTag(ByteString value)
        {
            return ComputeRawVarintSize((uint)value.Length) + value.Length;
        }

        public static int ComputeMessageSize(int fieldNumber, IMessage value)
        {
            int size = value.SerializedSize;
            return ComputeTagSize(fieldNumber) + ComputeRawVarintSize((uint)size) + size;
        }

        public static int ComputeUInt32Size(int fieldNumber, uint value)
        {
            return ComputeTagSize(fieldNumber) + ComputeRawVarintSize(value);
        }

        public static int ComputeInt32Size(int fieldNumber, int value)
        {
            return ComputeTagSize(fieldNumber) + ComputeRawVarintSize((ulong)(long)value);
        }

        internal static int ComputeRawVarintSize(ulong value)
        {
            int size = 1;
            while (value > 0x7F)
            {
                size++;
                value >>= 7;
            }
            return size;
        }

        private static int ComputeTagSize(int fieldNumber)
        {
            return ComputeRawVarintSize(WireFormat.MakeTag(fieldNumber, 0));
        }
    }
}
