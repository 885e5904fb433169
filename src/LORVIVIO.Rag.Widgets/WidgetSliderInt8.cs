using LORVIVIO.Rag.Core;

namespace LORVIVIO.Rag.Widgets
{
    /// <summary>
    /// Slider widget of 8-bit signed integer data type.
    /// </summary>
    [WidgetGuid('s', 'l', 's', '8')]
    public class WidgetSliderInt8 : WidgetSlider<sbyte>
    {
        #region Constructors
        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="id">Widget id.</param>
        /// <param name="resolver">Resolver.</param>
        /// <param name="dispatcher">Dispatcher.</param>
        public WidgetSliderInt8(uint id, IWidgetResolver resolver, IPacketDispatcher dispatcher)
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
        protected override sbyte ReadValue(RemotePacket packet)
        {
            // The value is read as one signed byte, the same width that WriteValue below sends.
            return packet.ReadSByte();
        }

        /// <summary>
        /// Write value to builder.
        /// </summary>
        /// <param name="builder"></param>
        /// <param name="value"></param>
        protected override void WriteValue(RemotePacketBuilder builder, sbyte value)
        {
            // Write resolves to the sbyte overload, so this sends 1 byte, symmetric with
            // ReadValue.
            builder.Write(value);
        }
        #endregion // Protected Methods
    }
}
