/*
 * Connects to a pipe on the local machine, then a background thread copies every chunk it reads
 * into a shared byte list, and ReadData takes bytes from the front of that list. The list is also
 * the lock for the connected flag, and the reader pulses it after each chunk and when the stream
 * ends, so blocked reads wake up. Writes lock the stream instead, so writing never waits on
 * reading.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Threading;

namespace LORVIVIO.Rag.Core
{
    /// <summary>
    /// The client end of a named pipe to the game. A background thread keeps what arrives, so
    /// HasData and NumBytesAvailable answer at once.
    /// </summary>
    public class NamedPipe : INamedPipe, IDisposable
    {
        private readonly NamedPipeClientStream _stream;
        private readonly List<byte> _received = new List<byte>();
        /// <summary>
        /// Starts true because the constructor connects before the reader starts; only the reader
        /// clears it, once the stream ends.
        /// </summary>
        private bool _connected = true;

        /// <summary>
        /// Connects to the pipe, waiting up to connectTimeout milliseconds for the game to serve it.
        /// </summary>
        public NamedPipe(string pipeName, int connectTimeout)
        {
            _stream = new NamedPipeClientStream(".", pipeName, PipeDirection.InOut);
            // If no server answers within the timeout, Connect throws and the reader thread is
            // never started.
            _stream.Connect(connectTimeout);
            new Thread(ReadLoop) { IsBackground = true, Name = "NamedPipe " + pipeName }.Start();
        }

        public bool HasData
        {
            get { return NumBytesAvailable > 0; }
        }

        public int NumBytesAvailable
        {
            get { lock (_received) { return _received.Count; } }
        }

        /// <summary>
        /// False once the game has closed its end.
        /// </summary>
        public bool IsConnected
        {
            get { lock (_received) { return _connected; } }
        }

        public int ReadData(byte[] buffer, int count, bool block)
        {
            lock (_received)
            {
                // A loop rather than one wait, because each chunk may bring fewer than count
                // bytes; after a disconnect it returns whatever is left, possibly fewer than
                // count.
                while (block && _connected && _received.Count < count)
                {
                    Monitor.Wait(_received);
                }
                int read = Math.Min(count, _received.Count);
                // Bytes are taken from the front, so they come out in the order they arrived.
                _received.CopyTo(0, buffer, 0, read);
                _received.RemoveRange(0, read);
                return read;
            }
        }

        public void WriteData(byte[] buffer, int count)
        {
            // Locking the stream keeps writes from several threads from interleaving on the pipe.
            lock (_stream)
            {
                _stream.Write(buffer, 0, count);
                _stream.Flush();
            }
        }

        public void Dispose()
        {
            _stream.Dispose();
        }

        private void ReadLoop()
        {
            byte[] chunk = new byte[4096];
            try
            {
                int read;
                // Read returns 0 when the game closes its end, which ends the loop.
                while ((read = _stream.Read(chunk, 0, chunk.Length)) > 0)
                {
                    lock (_received)
                    {
                        _received.AddRange(new ArraySegment<byte>(chunk, 0, read));
                        Monitor.PulseAll(_received);
                    }
                }
            }
            catch (IOException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
            // Reached after the end of the stream or a caught exception; PulseAll releases any
            // reader waiting in ReadData.
            lock (_received)
            {
                _connected = false;
                Monitor.PulseAll(_received);
            }
        }
    }
}
