// Stand-in for protobuf-csharp-port's Google.ProtocolBuffers (2.4 API), which no served package gives:
// CodedInputStream, the reader of the wire format.
using System;
using System.IO;
using System.Text;

namespace Google.ProtocolBuffers
{
    /// <summary>
    /// Reads fields in the protocol buffer wire format from a buffer
    /// </summary>
    public sealed class CodedInputStream
    {
        private readonly byte[] buffer;
        private int position;
        private int limit;

        internal CodedInputStream(byte[] buffer)
        {
            this.buffer = buffer;
            limit = buffer.Length;
        }

        /// <summary>
        /// The next field's tag, or 0 at the end of the message
        /// </summary>
        public uint ReadTag()
        {
            return position == limit ? 0 : (uint)ReadRawVarint();
        }

        public string ReadString()
        {
            int length = ReadLength();
            string value = Encoding.UTF8.GetString(buffer, position, length);
            position += length;
            return value;
        }

        public ByteString ReadBytes()
        {
            int length = ReadLength();
            return new ByteString(ReadRawBytes(position, length));
        }

        public uint ReadUInt32()
        {
            return (uint)ReadRawVarint();
        }

        public int ReadInt32()
        {
            return (int)ReadRawVarint();
        }

        public void ReadMessage(IBuilder builder, ExtensionRegistry extensionRegistry)
        {
            int length = ReadLength();
            int oldLimit = limit;
            limit = position + length;
            builder.WeakMergeFrom(this, extensionRegistry);
            if (position != limit)
            {
                throw new InvalidDataException("Embedded message ended before its length");
            }
            limit = oldLimit;
        }

        /// <summary>
        /// Reads the value of a field with the given tag and returns its bytes as on the wire
        /// </summary>
        internal byte[] ReadRawField(uint tag)
        {
            int start = position;
            SkipField(tag);
            return ReadRawBytes(start, position - start);
        }

        private void SkipField(uint tag)
        {
            switch (WireFormat.GetTagWireType(tag))
            {
                case WireFormat.Varint:
                    ReadRawVarint();
                    break;
                case WireFormat.Fixed64:
                    Skip(8);
                    break;
                case WireFormat.LengthDelimited:
                    Skip(ReadLength());
                    break;
                case WireFormat.StartGroup:
                    uint inner;
                    while (!WireFormat.IsEndGroupTag(inner = ReadTag()))
                    {
                        if (inner == 0) throw Truncated();
                        SkipField(inner);
                    }
                    break;
                case WireFormat.Fixed32:
                    Skip(4);
                    break;
                default:
                    throw new InvalidDataException("Invalid wire type in tag " + tag);
            }
        }

        private int ReadLength()
        {
            ulong length = ReadRawVarint();
            if (length > (ulong)(limit - position)) throw Truncated();
            return (int)length;
        }

        private ulong ReadRawVarint()
        {
            ulong value = 0;
            for (int shift = 0; shift < 64; shift += 7)
            {
                if (position == limit) throw Truncated();
                byte b = buffer[position++];
                value |= (ulong)(b & 0x7F) << shift;
                if (b < 0x80) return value;
            }
            throw new InvalidDataException("Malformed varint");
        }

        private void Skip(int count)
        {
            if (count > limit - position) throw Truncated();
            position += count;
        }

        private byte[] ReadRawBytes(int start, int count)
        {
            byte[] bytes = new byte[count];
            Buffer.BlockCopy(buffer, start, bytes, 0, count);
            position = start + count;
            return bytes;
        }

        private static Exception Truncated()
        {
            return new InvalidDataException("Message truncated");
        }

        /// <summary>
        /// Reads a varint length from the stream and then that many bytes
        /// </summary>
        internal static byte[] ReadDelimited(Stream input)
        {
            int length = 0;
            for (int shift = 0; ; shift += 7)
            {
                int b = input.ReadByte();
                if (b < 0) throw new EndOfStreamException();
                length |= (b & 0x7F) << shift;
                if (b < 0x80) break;
            }
            byte[] data = new byte[length];
            for (int read = 0, n; read < length; read += n)
            {
                n = input.Read(data, read, length - read);
                if (n <= 0) throw new EndOfStreamException();
            }
            return data;
        }
    }
}
