using LORVIVIO.Rag.Core;

namespace LORVIVIO.Rag.Widgets
{
    /// <summary>
    /// Toggle widget of 8-bit unsigned integer data type.
    /// </summary>
    [WidgetGuid('t', 'g', 'b', 's')]
    public class WidgetToggleBitSet : WidgetToggle<byte>
    {
        #region Constructors
        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="id">Widget id.</param>
        /// <param name="resolver">Resolver.</param>
        /// <param name="dispatcher">Dispatcher.</param>
        public WidgetToggleBitSet(uint id, IWidgetResolver resolver, IPacketDispatcher dispatcher)
            : base(id, resolver, dispatcher)
        {
        }
        #endregion // Constructors

        /// <summary>
        /// The mask for this toggle is a single byte read from the create packet.
        /// </summary>
        protected override byte ReadMask(RemotePacket packet)
        {
            return packet.ReadByte();
        }
    }
}
