using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace LORVIVIO.Rag.Compression
{
    /// <summary>
    /// Splits pipe data into compressed packets. Each is an 8-byte little-endian header, the
    /// compressed size then the decompressed size (uint each), followed by the DEFLATE bytes.
    /// </summary>
    public class CompressionFactory
    {
        public const int HeaderLength = 8;

        /// <summary>
        /// Returns every complete packet at the start of data; readOffset is set just past the
        /// last one, 0 when none is complete.
        /// </summary>
        public IEnumerable<CompressionPacket> Read(byte[] data, out int readOffset)
        {
            List<CompressionPacket> packets = new List<CompressionPacket>();
            int offset = 0;
            while (data.Length - offset >= HeaderLength)
            {
                uint compressedSize = BitConverter.ToUInt32(data, offset);
                int decompressedSize = (int)BitConverter.ToUInt32(data, offset + 4);
                if (compressedSize > data.Length - offset - HeaderLength)
                {
                    break;
                }
                byte[] compressedData = new byte[compressedSize];
                Array.Copy(data, offset + HeaderLength, compressedData, 0, compressedData.Length);
                packets.Add(new CompressionPacket(compressedData, decompressedSize));
                offset += HeaderLength + compressedData.Length;
            }
            readOffset = offset;
            return packets;
        }

        /// <summary>
        /// Makes one compressed packet, header included, of data, in the format Read takes.
        /// </summary>
        public static byte[] Compress(byte[] data)
        {
            MemoryStream compressed = new MemoryStream();
            using (DeflateStream deflate = new DeflateStream(compressed, CompressionMode.Compress, true))
            {
                deflate.Write(data, 0, data.Length);
            }
            byte[] packet = new byte[HeaderLength + compressed.Length];
            BitConverter.GetBytes((uint)compressed.Length).CopyTo(packet, 0);
            BitConverter.GetBytes((uint)data.Length).CopyTo(packet, 4);
            Array.Copy(compressed.GetBuffer(), 0, packet, HeaderLength, compressed.Length);
            return packet;
        }
    }
}
