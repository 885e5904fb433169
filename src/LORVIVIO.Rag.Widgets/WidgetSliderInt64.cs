using LORVIVIO.Rag.Core;

namespace LORVIVIO.Rag.Widgets
{
    /// <summary>
    /// Slider widget of 64-bit signed integer data type.
    /// </summary>
    [WidgetGuid('s', 'l', 's', '6')]
    public class WidgetSliderInt64 : WidgetSlider<long>
    {
        #region Constructors
        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="id">Widget id.</param>
        /// <param name="resolver">Resolver.</param>
        /// <param name="dispatcher">Dispatcher.</param>
        public WidgetSliderInt64(uint id, IWidgetResolver resolver, IPacketDispatcher dispatcher)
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
        protected override long ReadValue(RemotePacket packet)
        {
            // The value is read as a 64-bit signed integer, the same width that WriteValue below
            // sends.
            return packet.ReadInt64();
        }

        /// <summary>
        /// Write value to builder.
        /// </summary>
        /// <param name="builder"></param>
        /// <param name="value"></param>
        protected override void WriteValue(RemotePacketBuilder builder, long value)
        {
            // Write resolves to the long overload, so this sends 8 bytes, symmetric with
            // ReadValue.
            builder.Write(value);
        }
        #endregion // Protected Methods
    }
}
