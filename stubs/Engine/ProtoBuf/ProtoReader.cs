// Stand-in for protobuf-net's ProtoBuf.ProtoReader (the served protobuf-net has no ProtoReader(Stream)); reads the protobuf wire format.
using System;
using System.IO;
using System.Text;

namespace ProtoBuf
{
    public enum WireType
    {
        Variant = 0,
        Fixed64 = 1,
        String = 2,
        StartGroup = 3,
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

        public WireType WireType
        {
            get { return wireType; }
        }

        public int ReadFieldHeader()
        {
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

        public long ReadInt64()
        {
            switch (wireType)
            {
                case WireType.Variant:
                    return (long)ReadVarint();
                case WireType.Fixed32:
                    return BitConverter.ToInt32(ReadRaw(4), 0);
                case WireType.Fixed64:
                    return BitConverter.ToInt64(ReadRaw(8), 0);
                default:
                    throw WireTypeError();
            }
        }

        public int ReadInt32()
        {
            return checked((int)ReadInt64());
        }

        public uint ReadUInt32()
        {
            switch (wireType)
            {
                case WireType.Variant:
                    return checked((uint)ReadVarint());
                case WireType.Fixed32:
                    return BitConverter.ToUInt32(ReadRaw(4), 0);
                case WireType.Fixed64:
                    return checked((uint)BitConverter.ToUInt64(ReadRaw(8), 0));
                default:
                    throw WireTypeError();
            }
        }

        public bool ReadBoolean()
        {
            return ReadUInt32() != 0;
        }

        public double ReadDouble()
        {
            switch (wireType)
            {
                case WireType.Fixed32:
                    return BitConverter.ToSingle(ReadRaw(4), 0);
                case WireType.Fixed64:
                    return BitConverter.ToDouble(ReadRaw(8), 0);
                default:
                    throw WireTypeError();
            }
        }

        public float ReadSingle()
        {
            return (float)ReadDouble();
        }

        public byte[] ReadBytes()
        {
            if (wireType != WireType.String)
            {
                throw WireTypeError();
            }
            return ReadRaw(checked((int)ReadVarint()));
        }

        public string ReadString()
        {
            return Encoding.UTF8.GetString(ReadBytes());
        }

        public void SkipField()
        {
            switch (wireType)
            {
                case WireType.Variant:
                    ReadVarint();
                    break;
                case WireType.Fixed32:
                    ReadRaw(4);
                    break;
                case WireType.Fixed64:
                    ReadRaw(8);
                    break;
                case WireType.String:
                    ReadRaw(checked((int)ReadVarint()));
                    break;
                case WireType.StartGroup:
                    var group = fieldNumber;
                    while (ReadFieldHeader() > 0)
                    {
                        SkipField();
                    }
                    if (wireType != WireType.EndGroup || fieldNumber != group)
                    {
                        throw new InvalidDataException("Unexpected end of group " + group);
                    }
                    break;
                default:
                    throw WireTypeError();
            }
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
            var read = 0;
            while (read < count)
            {
                var n = source.Read(buffer, read, count - read);
                if (n <= 0)
                {
                    throw new EndOfStreamException();
                }
                read += n;
            }
            return buffer;
        }

        InvalidOperationException WireTypeError()
        {
            return new InvalidOperationException("Invalid wire-type " + wireType + " for field " + fieldNumber);
        }
    }
}
