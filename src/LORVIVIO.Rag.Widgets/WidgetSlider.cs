using LORVIVIO.Rag.Core;

namespace LORVIVIO.Rag.Widgets
{
    /// <summary>
    /// Base slider widget class; the subclass reads and writes the values of its data type.
    /// </summary>
    public abstract class WidgetSlider<T> : Widget
    {
        #region Variables
        private T _value;

        private T _originalValue;

        private T _minValue;

        private T _maxValue;

        private T _step;
        #endregion // Variables

        #region Constructors
        protected WidgetSlider(uint id, IWidgetResolver resolver, IPacketDispatcher dispatcher)
            : base(id, resolver, dispatcher)
        {
        }
        #endregion // Constructors

        #region Properties
        /// <summary>
        /// Value; a value set on the tool's side is sent to the game.
        /// </summary>
        public T Value
        {
            get { return _value; }
            set
            {
                if (SetProperty(ref _value, value) && !ProcessingMessage)
                    SendChangedMessage();
            }
        }

        /// <summary>
        /// The value the widget was created with.
        /// </summary>
        public T OriginalValue
        {
            get { return _originalValue; }
        }

        public T MinValue
        {
            get { return _minValue; }
        }

        public T MaxValue
        {
            get { return _maxValue; }
        }

        public T Step
        {
            get { return _step; }
        }
        #endregion // Properties

        #region Public Methods
        /// <summary>
        /// Reads value, minimum, maximum and step.
        /// </summary>
        /// <param name="e">Remote packet event args object containing the packet.</param>
        public override bool ProcessCreateMessage(RemotePacketEventArgs e)
        {
            if (!base.ProcessCreateMessage(e))
                return false;

            _value = ReadValue(e.Packet);
            _originalValue = _value;
            _minValue = ReadValue(e.Packet);
            _maxValue = ReadValue(e.Packet);
            _step = ReadValue(e.Packet);
            return true;
        }
        #endregion // Public Methods

        #region Protected Methods
        protected override void ProcessMessageCore(RemotePacketEventArgs e)
        {
            if (e.Packet.Command == (ushort)BankCommand.PacketChanged)
            {
                Value = ReadValue(e.Packet);
            }
            else
            {
                base.ProcessMessageCore(e);
            }
        }

        protected abstract T ReadValue(RemotePacket packet);

        protected abstract void WriteValue(RemotePacketBuilder builder, T value);
        #endregion // Protected Methods

        #region Private Methods
        private void SendChangedMessage()
        {
            RemotePacketBuilder packetBuilder = new RemotePacketBuilder((ushort)BankCommand.PacketChanged, Guid.ToInteger(), Id);
            WriteValue(packetBuilder, _value);
            Dispatcher.SendPacketAsync(packetBuilder.ToRemotePacket());
        }
        #endregion // Private Methods
    }
}
