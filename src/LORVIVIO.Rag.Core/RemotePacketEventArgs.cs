using System;
using System.Collections.Generic;

namespace LORVIVIO.Rag.Core
{
    /// <summary>
    /// A remote packet on its way to a widget, with whether it was handled and what went wrong.
    /// </summary>
    public class RemotePacketEventArgs : EventArgs
    {
        private readonly List<string> _errorMessages = new List<string>();

        public RemotePacketEventArgs(RemotePacket packet)
        {
            Packet = packet;
        }

        public RemotePacket Packet { get; private set; }

        public bool Handled { get; set; }

        public IEnumerable<string> ErrorMessages
        {
            get { return _errorMessages; }
        }

        public void AddErrorMessage(string format, params object[] args)
        {
            _errorMessages.Add(string.Format(format, args));
        }
    }
}
