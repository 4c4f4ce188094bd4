// Stand-in for protobuf-net's ProtoBuf.ProtoReader (the served protobuf-net has no ProtoReader(Stream)); reads the protobuf wire format.
using System;
using System.IO;
using System.Text;

namespace ProtoBuf
{
    /// <summary>
    /// Lacks protobuf-net's StartGroup, SignedVariant and None; a key of type 3 still reads, as an
    /// unnamed value that ReadInt32 and ReadString reject.
    /// </summary>
    public enum WireType
    {
        Variant = 0,
        Fixed64 = 1,
        String = 2,
        EndGroup = 4,
        Fixed32 = 5
    }

    public sealed class ProtoReader : IDisposable
    {
        Stream source;
        int fieldNumber;
        WireType wireType;

        public ProtoReader(Stream source)
        {
            this.source = source;
        }

        public int ReadFieldHeader()
        {
            // Needs a seekable stream for Position and Length; protobuf-net's reader also works on
            // streams that cannot seek.
            if (source.Position >= source.Length)
            {
                fieldNumber = 0;
                return 0;
            }
            var key = ReadVarint();
            fieldNumber = (int)(key >> 3);
            wireType = (WireType)(key & 7);
            if (fieldNumber <= 0)
            {
                throw new InvalidDataException("Invalid field in source data: " + fieldNumber);
            }
            if (wireType == WireType.EndGroup)
            {
                return 0;
            }
            return fieldNumber;
        }

        public int ReadInt32()
        {
            switch (wireType)
            {
                case WireType.Variant:
                    return checked((int)(long)ReadVarint());
                case WireType.Fixed32:
                    return BitConverter.ToInt32(ReadRaw(4), 0);
                case WireType.Fixed64:
                    return checked((int)BitConverter.ToInt64(ReadRaw(8), 0));
                default:
                    throw WireTypeError();
            }
        }

        public string ReadString()
        {
            if (wireType != WireType.String)
            {
                throw WireTypeError();
            }
            return Encoding.UTF8.GetString(ReadRaw(checked((int)ReadVarint())));
        }

        public void Dispose()
        {
            source = null;
        }

        ulong ReadVarint()
        {
            ulong result = 0;
            for (int shift = 0; shift < 64; shift += 7)
            {
                var b = source.ReadByte();
                if (b < 0)
                {
                    throw new EndOfStreamException();
                }
                result |= (ulong)(b & 0x7F) << shift;
                if ((b & 0x80) == 0)
                {
                    return result;
                }
            }
            throw new InvalidDataException("Malformed varint");
        }

        byte[] ReadRaw(int count)
        {
            var buffer = new byte[count];
            source.ReadExactly(buffer);
            return buffer;
        }

        InvalidOperationException WireTypeError()
        {
            return new InvalidOperationException("Invalid wire-type " + wireType + " for field " + fieldNumber);
        }
    }
}
