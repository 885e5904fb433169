using LORVIVIO.Rag.Core;

namespace LORVIVIO.Rag.Widgets
{
    /// <summary>
    /// Slider widget of 8-bit unsigned integer data type.
    /// </summary>
    [WidgetGuid('s', 'l', 'u', '8')]
    public class WidgetSliderUInt8 : WidgetSlider<byte>
    {
        #region Constructors
        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="id">Widget id.</param>
        /// <param name="resolver">Resolver.</param>
        /// <param name="dispatcher">Dispatcher.</param>
        public WidgetSliderUInt8(uint id, IWidgetResolver resolver, IPacketDispatcher dispatcher)
            : base(id, resolver, dispatcher)
        {
        }
        #endregion // Constructors

        #region Protected Methods
        /// <summary>
        /// Read value from packet.
        /// </summary>
        /// <param name="packet"></param>
        /// <returns></returns>
        protected override byte ReadValue(RemotePacket packet)
        {
            // The value is read as one unsigned byte, the same width that WriteValue below sends
            // to the game.
            return packet.ReadByte();
        }

        /// <summary>
        /// Write value to builder.
        /// </summary>
        /// <param name="builder"></param>
        /// <param name="value"></param>
        protected override void WriteValue(RemotePacketBuilder builder, byte value)
        {
            // Write resolves to the byte overload, so this sends 1 byte, symmetric with ReadValue.
            builder.Write(value);
        }
        #endregion // Protected Methods
    }
}
