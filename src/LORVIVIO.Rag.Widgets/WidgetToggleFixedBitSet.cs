using LORVIVIO.Rag.Core;

namespace LORVIVIO.Rag.Widgets
{
    /// <summary>
    /// Toggle widget of 32-bit unsigned integer data type.
    /// </summary>
    [WidgetGuid('t', 'g', 'f', 'b')]
    public class WidgetToggleFixedBitSet : WidgetToggle<uint>
    {
        #region Constructors
        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="id">Widget id.</param>
        /// <param name="resolver">Resolver.</param>
        /// <param name="dispatcher">Dispatcher.</param>
        public WidgetToggleFixedBitSet(uint id, IWidgetResolver resolver, IPacketDispatcher dispatcher)
            : base(id, resolver, dispatcher)
        {
        }
        #endregion // Constructors

        protected override uint ReadMask(RemotePacket packet)
        {
            // The mask for this toggle is four bytes, read as an unsigned 32-bit value from the
            // create packet.
            return packet.ReadUInt32();
        }
    }
}
