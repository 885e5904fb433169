using LORVIVIO.Rag.Core;

namespace LORVIVIO.Rag.Widgets
{
    /// <summary>
    /// Slider widget of 16-bit signed integer data type.
    /// </summary>
    [WidgetGuid('s', 'l', 's', '1')]
    public class WidgetSliderInt16 : WidgetSlider<short>
    {
        #region Constructors
        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="id">Widget id.</param>
        /// <param name="resolver">Resolver.</param>
        /// <param name="dispatcher">Dispatcher.</param>
        public WidgetSliderInt16(uint id, IWidgetResolver resolver, IPacketDispatcher dispatcher)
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
        protected override short ReadValue(RemotePacket packet)
        {
            // The value is read as a 16-bit signed integer, the same width and sign that
            // WriteValue below sends.
            return packet.ReadInt16();
        }

        /// <summary>
        /// Write value to builder.
        /// </summary>
        /// <param name="builder"></param>
        /// <param name="value"></param>
        protected override void WriteValue(RemotePacketBuilder builder, short value)
        {
            // Write resolves to the short overload, so this sends 2 bytes, symmetric with
            // ReadValue.
            builder.Write(value);
        }
        #endregion // Protected Methods
    }
}
