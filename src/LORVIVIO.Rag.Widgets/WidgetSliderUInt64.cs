using LORVIVIO.Rag.Core;

namespace LORVIVIO.Rag.Widgets
{
    /// <summary>
    /// Slider widget of 64-bit unsigned integer data type.
    /// </summary>
    [WidgetGuid('s', 'l', 'u', '6')]
    public class WidgetSliderUInt64 : WidgetSlider<ulong>
    {
        #region Constructors
        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="id">Widget id.</param>
        /// <param name="resolver">Resolver.</param>
        /// <param name="dispatcher">Dispatcher.</param>
        public WidgetSliderUInt64(uint id, IWidgetResolver resolver, IPacketDispatcher dispatcher)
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
        protected override ulong ReadValue(RemotePacket packet)
        {
            // The value is read as a 64-bit unsigned integer, the same width that WriteValue below
            // sends to the game.
            return packet.ReadUInt64();
        }

        /// <summary>
        /// Write value to builder.
        /// </summary>
        /// <param name="builder"></param>
        /// <param name="value"></param>
        protected override void WriteValue(RemotePacketBuilder builder, ulong value)
        {
            // Write resolves to the ulong overload, so this sends 8 bytes, symmetric with
            // ReadValue.
            builder.Write(value);
        }
        #endregion // Protected Methods
    }
}
