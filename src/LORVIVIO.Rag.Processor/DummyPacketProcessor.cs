/*
 * Drains whatever bytes the pipe has and discards them, reporting only whether any were read;
 * Update does nothing.
 */
using System;
using LORVIVIO.Rag.Core;

namespace LORVIVIO.Rag.Processor
{
    public class DummyPacketProcessor : IPacketProcessor
    {
        public DummyPacketProcessor(INamedPipe namedPipe)
        {
            if (namedPipe == null)
            {
                throw new ArgumentNullException("namedPipe");
            }
            _namedPipe = namedPipe;
        }

        /// <summary>
        /// Any exception from the pipe gives false, the same result as when no data is waiting.
        /// </summary>
        public bool Process()
        {
            try
            {
                if (_namedPipe.HasData)
                {
                    Byte[] buffer = new Byte[_namedPipe.NumBytesAvailable];
                    _namedPipe.ReadData(buffer, buffer.Length, false);
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
            return false;
        }

        public bool Update()
        {
            // Returns true on every call, without touching the pipe.
            return true;
        }

        private readonly INamedPipe _namedPipe;
    }
}
