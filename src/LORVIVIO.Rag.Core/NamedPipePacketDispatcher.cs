using System.Threading.Tasks;

namespace LORVIVIO.Rag.Core
{
    /// <summary>
    /// Writes packets, header and payload, to a pipe.
    /// </summary>
    public class NamedPipePacketDispatcher : IPacketDispatcher
    {
        private readonly INamedPipe _pipe;
        private readonly object _lock = new object();
        /// <summary>
        /// The last background send; each new one runs after it, so they keep their order.
        /// </summary>
        private Task _lastSend = Task.FromResult(0);

        public NamedPipePacketDispatcher(INamedPipe pipe)
        {
            _pipe = pipe;
        }

        public void SendPacket(RemotePacket packet)
        {
            byte[] bytes = packet.ToArray();
            lock (_lock)
            {
                _pipe.WriteData(bytes, bytes.Length);
            }
        }

        public void SendPacketAsync(RemotePacket packet)
        {
            lock (_lock)
            {
                _lastSend = _lastSend.ContinueWith(previous => SendPacket(packet));
            }
        }
    }
}
