using LORVIVIO.Rag.Core;

namespace LORVIVIO.Rag.Widgets
{
    /// <summary>
    /// Slider widget of 32-bit unsigned integer data type.
    /// </summary>
    [WidgetGuid('s', 'l', 'u', '3')]
    public class WidgetSliderUInt32 : WidgetSlider<uint>
    {
        #region Constructors
        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="id">Widget id.</param>
        /// <param name="resolver">Resolver.</param>
        /// <param name="dispatcher">Dispatcher.</param>
        public WidgetSliderUInt32(uint id, IWidgetResolver resolver, IPacketDispatcher dispatcher)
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
        protected override uint ReadValue(RemotePacket packet)
        {
            // The value is read as a 32-bit unsigned integer, the same width that WriteValue below
            // sends to the game.
            return packet.ReadUInt32();
        }

        /// <summary>
        /// Write value to builder.
        /// </summary>
        /// <param name="builder"></param>
        /// <param name="value"></param>
        protected override void WriteValue(RemotePacketBuilder builder, uint value)
        {
            // Write resolves to the uint overload, so this sends 4 bytes, symmetric with
            // ReadValue.
            builder.Write(value);
        }
        #endregion // Protected Methods
    }
}
