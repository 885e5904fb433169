using System.IO;
using System.IO.Compression;

namespace LORVIVIO.Rag.Compression
{
    /// <summary>
    /// One compressed packet of bank data: a DEFLATE payload and the size it inflates to.
    /// </summary>
    public class CompressionPacket
    {
        private readonly byte[] _compressedData;
        private readonly int _decompressedSize;

        public CompressionPacket(byte[] compressedData, int decompressedSize)
        {
            _compressedData = compressedData;
            _decompressedSize = decompressedSize;
        }

        public byte[] DecompressData()
        {
            using (DeflateStream deflate = new DeflateStream(new MemoryStream(_compressedData), CompressionMode.Decompress))
            using (MemoryStream output = new MemoryStream(_decompressedSize))
            {
                deflate.CopyTo(output);
                return output.ToArray();
            }
        }
    }
}
