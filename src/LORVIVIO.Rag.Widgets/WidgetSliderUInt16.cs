using LORVIVIO.Rag.Core;

namespace LORVIVIO.Rag.Widgets
{
    /// <summary>
    /// Slider widget of 16-bit unsigned integer data type.
    /// </summary>
    [WidgetGuid('s', 'l', 'u', '1')]
    public class WidgetSliderUInt16 : WidgetSlider<ushort>
    {
        #region Constructors
        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="id">Widget id.</param>
        /// <param name="resolver">Resolver.</param>
        /// <param name="dispatcher">Dispatcher.</param>
        public WidgetSliderUInt16(uint id, IWidgetResolver resolver, IPacketDispatcher dispatcher)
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
        protected override ushort ReadValue(RemotePacket packet)
        {
            // The value is read as a 16-bit unsigned integer, the same width that WriteValue below
            // sends to the game.
            return packet.ReadUInt16();
        }

        /// <summary>
        /// Write value to builder.
        /// </summary>
        /// <param name="builder"></param>
        /// <param name="value"></param>
        protected override void WriteValue(RemotePacketBuilder builder, ushort value)
        {
            // Write resolves to the ushort overload, so this sends 2 bytes, symmetric with
            // ReadValue.
            builder.Write(value);
        }
        #endregion // Protected Methods
    }
}
