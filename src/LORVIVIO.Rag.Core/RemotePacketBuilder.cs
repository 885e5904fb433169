/*
 * Collects a payload in a memory stream through the Write overloads, each in BitConverter's byte
 * order, the same order RemotePacket reads with. ToRemotePacket puts the 12-byte header in front
 * of a copy of the payload written so far. Values must be written in the order the reader will
 * read them, because nothing marks where one value ends and the next begins.
 */
using System;
using System.IO;
using System.Text;

namespace LORVIVIO.Rag.Core
{
    /// <summary>
    /// Builds a RemotePacket: the values written make its payload, in the format RemotePacket
    /// reads them.
    /// </summary>
    public class RemotePacketBuilder
    {
        private readonly MemoryStream _payload = new MemoryStream();
        private readonly ushort _command;
        private readonly uint _guid;
        private readonly uint _id;

        public RemotePacketBuilder(ushort command, uint guid, uint id)
        {
            _command = command;
            _guid = guid;
            _id = id;
        }

        public void Write(bool value)
        {
            // A bool is one byte, 1 or 0; ReadBoolean takes any nonzero byte as true.
            Write((byte)(value ? 1 : 0));
        }

        public void Write(byte value)
        {
            _payload.WriteByte(value);
        }

        public void Write(sbyte value)
        {
            _payload.WriteByte((byte)value);
        }

        public void Write(short value)
        {
            WriteBytes(BitConverter.GetBytes(value));
        }

        public void Write(ushort value)
        {
            WriteBytes(BitConverter.GetBytes(value));
        }

        public void Write(int value)
        {
            WriteBytes(BitConverter.GetBytes(value));
        }

        public void Write(uint value)
        {
            WriteBytes(BitConverter.GetBytes(value));
        }

        public void Write(long value)
        {
            WriteBytes(BitConverter.GetBytes(value));
        }

        public void Write(ulong value)
        {
            WriteBytes(BitConverter.GetBytes(value));
        }

        public void Write(float value)
        {
            WriteBytes(BitConverter.GetBytes(value));
        }

        /// <summary>
        /// Writes the UTF-8 byte count as a ushort, then the bytes; null is written as "".
        /// </summary>
        public void Write(string value)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(value ?? string.Empty);
            // For example, "Bank" is written as the ushort 4 followed by its four UTF-8 bytes.
            Write((ushort)bytes.Length);
            WriteBytes(bytes);
        }

        public RemotePacket ToRemotePacket()
        {
            byte[] buffer = new byte[RemotePacket.HeaderLength + _payload.Length];
            // The header fields sit at offsets 0, 2, 4 and 8, where the RemotePacket constructor
            // reads them.
            Array.Copy(BitConverter.GetBytes(_command), 0, buffer, 0, 2);
            // The length field counts only the payload, not the header.
            Array.Copy(BitConverter.GetBytes((ushort)_payload.Length), 0, buffer, 2, 2);
            Array.Copy(BitConverter.GetBytes(_guid), 0, buffer, 4, 4);
            Array.Copy(BitConverter.GetBytes(_id), 0, buffer, 8, 4);
            _payload.ToArray().CopyTo(buffer, RemotePacket.HeaderLength);
            // Offset 0, because this buffer starts with the header.
            return new RemotePacket(buffer, 0);
        }

        private void WriteBytes(byte[] bytes)
        {
            _payload.Write(bytes, 0, bytes.Length);
        }
    }
}
