using LORVIVIO.Rag.Core;

namespace LORVIVIO.Rag.Widgets
{
    /// <summary>
    /// Slider widget of 32-bit signed integer data type.
    /// </summary>
    [WidgetGuid('s', 'l', 's', '3')]
    public class WidgetSliderInt32 : WidgetSlider<int>
    {
        #region Constructors
        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="id">Widget id.</param>
        /// <param name="resolver">Resolver.</param>
        /// <param name="dispatcher">Dispatcher.</param>
        public WidgetSliderInt32(uint id, IWidgetResolver resolver, IPacketDispatcher dispatcher)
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
        protected override int ReadValue(RemotePacket packet)
        {
            // The value is read as a 32-bit signed integer, the same width that WriteValue below
            // sends.
            return packet.ReadInt32();
        }

        /// <summary>
        /// Write value to builder.
        /// </summary>
        /// <param name="builder"></param>
        /// <param name="value"></param>
        protected override void WriteValue(RemotePacketBuilder builder, int value)
        {
            // Write resolves to the int overload, so this sends 4 bytes, symmetric with ReadValue.
            builder.Write(value);
        }
        #endregion // Protected Methods
    }
}
