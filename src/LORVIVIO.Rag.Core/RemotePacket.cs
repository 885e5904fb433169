using System;
using System.IO;
using System.Text;

namespace LORVIVIO.Rag.Core
{
    /// <summary>
    /// One message of the bank protocol: a 12-byte little-endian header (command, payload length,
    /// widget GUID, widget id) followed by the payload, which is read in order.
    /// </summary>
    public class RemotePacket
    {
        public const int HeaderLength = 12;

        private readonly byte[] _buffer;
        private readonly int _payloadStart;
        private int _readOffset;

        public RemotePacket(byte[] buffer, int offset)
        {
            _buffer = buffer;
            _payloadStart = offset + HeaderLength;
            Command = BitConverter.ToUInt16(buffer, offset);
            Length = BitConverter.ToUInt16(buffer, offset + 2);
            Guid = BitConverter.ToUInt32(buffer, offset + 4);
            Id = BitConverter.ToUInt32(buffer, offset + 8);
        }

        public ushort Command { get; private set; }

        /// <summary>
        /// Payload bytes, header not included.
        /// </summary>
        public ushort Length { get; private set; }

        public uint Guid { get; private set; }

        public uint Id { get; private set; }

        /// <summary>
        /// Payload bytes read so far.
        /// </summary>
        public int ReadOffset
        {
            get { return _readOffset; }
        }

        public bool WasAllDataRead()
        {
            return _readOffset == Length;
        }

        public bool ReadBoolean()
        {
            return ReadByte() != 0;
        }

        public byte ReadByte()
        {
            return _buffer[Take(1)];
        }

        public sbyte ReadSByte()
        {
            return (sbyte)ReadByte();
        }

        public short ReadInt16()
        {
            return BitConverter.ToInt16(_buffer, Take(2));
        }

        public ushort ReadUInt16()
        {
            return BitConverter.ToUInt16(_buffer, Take(2));
        }

        public int ReadInt32()
        {
            return BitConverter.ToInt32(_buffer, Take(4));
        }

        public uint ReadUInt32()
        {
            return BitConverter.ToUInt32(_buffer, Take(4));
        }

        public long ReadInt64()
        {
            return BitConverter.ToInt64(_buffer, Take(8));
        }

        public ulong ReadUInt64()
        {
            return BitConverter.ToUInt64(_buffer, Take(8));
        }

        public float ReadFloat()
        {
            return BitConverter.ToSingle(_buffer, Take(4));
        }

        /// <summary>
        /// A string is its UTF-8 byte count as a ushort, then those bytes.
        /// </summary>
        public string ReadString()
        {
            int count = ReadUInt16();
            return Encoding.UTF8.GetString(_buffer, Take(count), count);
        }

        /// <summary>
        /// Returns the payload bytes not read yet.
        /// </summary>
        public byte[] ReadToEnd()
        {
            int count = Length - _readOffset;
            byte[] rest = new byte[count];
            Array.Copy(_buffer, Take(count), rest, 0, count);
            return rest;
        }

        /// <summary>
        /// The header and the payload, as they go over the pipe.
        /// </summary>
        public byte[] ToArray()
        {
            byte[] bytes = new byte[HeaderLength + Length];
            Array.Copy(_buffer, _payloadStart - HeaderLength, bytes, 0, bytes.Length);
            return bytes;
        }

        /// <summary>
        /// Moves the read offset past count bytes and returns where they start in the buffer.
        /// </summary>
        private int Take(int count)
        {
            if (_readOffset + count > Length)
            {
                throw new EndOfStreamException(string.Format("Reading {0} bytes at offset {1} runs past the {2}-byte payload.", count, _readOffset, Length));
            }
            int start = _payloadStart + _readOffset;
            _readOffset += count;
            return start;
        }
    }
}
