using LORVIVIO.Rag.Core;

namespace LORVIVIO.Rag.Widgets
{
    /// <summary>
    /// Slider widget of float data type.
    /// </summary>
    [WidgetGuid('s', 'l', 'f', 'l')]
    public class WidgetSliderFloat : WidgetSlider<float>
    {
        #region Constructors
        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="id">Widget id.</param>
        /// <param name="resolver">Resolver.</param>
        /// <param name="dispatcher">Dispatcher.</param>
        public WidgetSliderFloat(uint id, IWidgetResolver resolver, IPacketDispatcher dispatcher)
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
        protected override float ReadValue(RemotePacket packet)
        {
            // The 32-bit float read and the write below must use the same wire format the game
            // uses for this slider type.
            return packet.ReadFloat();
        }

        /// <summary>
        /// Write value to builder.
        /// </summary>
        /// <param name="builder"></param>
        /// <param name="value"></param>
        protected override void WriteValue(RemotePacketBuilder builder, float value)
        {
            // Write resolves to the float overload, so this sends 4 bytes to match what ReadValue
            // expects.
            builder.Write(value);
        }
        #endregion // Protected Methods
    }
}
