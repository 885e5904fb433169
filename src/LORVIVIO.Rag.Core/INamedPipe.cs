namespace LORVIVIO.Rag.Core
{
    /// <summary>
    /// A connection to the game.
    /// </summary>
    public interface INamedPipe
    {
        bool HasData { get; }

        int NumBytesAvailable { get; }

        /// <summary>
        /// Reads up to count bytes; with block, waits for count bytes or the end of the
        /// connection. Returns the number of bytes read.
        /// </summary>
        int ReadData(byte[] buffer, int count, bool block);

        void WriteData(byte[] buffer, int count);
    }
}
