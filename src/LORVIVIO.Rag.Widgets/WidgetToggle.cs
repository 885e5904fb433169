using System;
using LORVIVIO.Rag.Core;

namespace LORVIVIO.Rag.Widgets
{
    /// <summary>
    /// Widget toggle class.
    /// </summary>
    public abstract class WidgetToggle<T> : Widget
    {
        #region Variables
        /// <summary>
        /// Toggled property.
        /// </summary>
        private bool _toggled;

        /// <summary>
        /// Original value.
        /// </summary>
        private bool _originalValue;

        /// <summary>
        /// Toggle mask.
        /// </summary>
        private T _mask;
        #endregion // Variables

        #region Constructors
        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="id">Widget id.</param>
        /// <param name="resolver">Resolver.</param>
        /// <param name="dispatcher">Dispatcher.</param>
        protected WidgetToggle(uint id, IWidgetResolver resolver, IPacketDispatcher dispatcher)
            : base(id, resolver, dispatcher)
        {
        }
        #endregion // Constructors

        #region Properties
        /// <summary>
        /// Toggled property.
        /// </summary>
        public bool Toggled
        {
            get { return _toggled; }
            set
            {
                // A value set from an incoming message is not sent back to the game.
                if (SetProperty(ref _toggled, value) && !ProcessingMessage)
                    SendChangedMessage();
            }
        }

        /// <summary>
        /// Original value.
        /// </summary>
        public bool OriginalValue
        {
            get { return _originalValue; }
        }
        #endregion // Properties

        #region Protected Methods
        /// <summary>
        /// Process a message.
        /// </summary>
        /// <param name="e">Remote packet event args object containing the packet.</param>
        protected override void ProcessMessageCore(RemotePacketEventArgs e)
        {
            if (e.Packet.Command == (ushort)BankCommand.PacketChanged)
            {
                ProcessChangedMessage(e);
            }
            else
            {
                base.ProcessMessageCore(e);
            }
        }

        /// <summary>
        /// Process a create message.
        /// </summary>
        /// <param name="e">Remote packet event args object containing the packet.</param>
        public override bool ProcessCreateMessage(RemotePacketEventArgs e)
        {
            if (!base.ProcessCreateMessage(e))
                return false;

            // The create payload is the toggled state followed by a mask, whose width the subclass
            // sets in ReadMask.
            _toggled = e.Packet.ReadBoolean();
            _originalValue = _toggled;
            // The mask is read only so the packet is consumed in order; nothing in this class uses
            // it afterwards.
            _mask = this.ReadMask(e.Packet);
            return true;
        }

        /// <summary>
        /// Reads the toggle mask from a packet.
        /// </summary>
        /// <returns>Toggle mask</returns>
        protected abstract T ReadMask(RemotePacket packet);
        #endregion // Protected Methods

        #region Private Methods
        /// <summary>
        /// Process a changed message.
        /// </summary>
        /// <param name="e">Remote packet event args object containing the packet.</param>
        private void ProcessChangedMessage(RemotePacketEventArgs e)
        {
            // Changed packets carry only the boolean, and no mask.
            this.Toggled = e.Packet.ReadBoolean();
        }

        /// <summary>
        /// Sends a changed message to the game.
        /// </summary>
        private void SendChangedMessage()
        {
            RemotePacketBuilder packetBuilder = new RemotePacketBuilder((ushort)BankCommand.PacketChanged, this.Guid.ToInteger(), Id);
            packetBuilder.Write(this.Toggled);
            this.Dispatcher.SendPacketAsync(packetBuilder.ToRemotePacket());
        }
        #endregion // Private Methods
    }
}
