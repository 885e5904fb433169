using LORVIVIO.Rag.Core;

namespace LORVIVIO.Rag.Widgets
{
    /// <summary>
    /// Widget image viewer class.
    /// </summary>
    [WidgetGuid('i', 'm', 'g', 'v')]
    public class WidgetImageViewer : Widget
    {
        #region Variables
        /// <summary>
        /// Filename property.
        /// </summary>
        private string _filename;
        #endregion // Variables

        #region Constructors
        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="id">Widget id.</param>
        /// <param name="resolver">Resolver.</param>
        /// <param name="dispatcher">Dispatcher.</param>
        public WidgetImageViewer(uint id, IWidgetResolver resolver, IPacketDispatcher dispatcher)
            : base(id, resolver, dispatcher)
        {
        }
        #endregion // Constructors

        #region Properties
        /// <summary>
        /// Filename property.
        /// </summary>
        public string Filename
        {
            get { return _filename; }
            set
            {
                if (SetProperty(ref _filename, value) && !ProcessingMessage)
                    SendChangedMessage();
            }
        }
        #endregion // Properties

        #region Protected Methods
        /// <summary>
        /// Process a message.
        /// </summary>
        /// <param name="e"></param>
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
        #endregion // Protected Methods

        #region Private Methods
        /// <summary>
        /// Process a changed message.
        /// </summary>
        /// <param name="e">Remote packet event args object containing the packet.</param>
        private void ProcessChangedMessage(RemotePacketEventArgs e)
        {
            // The game can resend the current name. Then SetProperty sees no change, so the
            // explicit notify below still refreshes any listener.
            string newfilename = e.Packet.ReadString();
            bool filenameChanged = (newfilename != Filename);
            Filename = newfilename;
            if (!filenameChanged)
                NotifyPropertyChanged("Filename");
        }

        /// <summary>
        /// Sends a changed message to the game.
        /// </summary>
        private void SendChangedMessage()
        {
            RemotePacketBuilder packetBuilder = new RemotePacketBuilder((ushort)BankCommand.PacketChanged, this.Guid.ToInteger(), Id);
            packetBuilder.Write(this._filename);
            this.Dispatcher.SendPacketAsync(packetBuilder.ToRemotePacket());
        }
        #endregion // Private Methods
    }
}
