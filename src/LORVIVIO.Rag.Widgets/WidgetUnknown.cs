using LORVIVIO.Rag.Core;

namespace LORVIVIO.Rag.Widgets
{
    /// <summary>
    /// Stands for a widget type that no class is registered for; it keeps the GUID and skips the
    /// payloads it cannot read.
    /// </summary>
    public class WidgetUnknown : Widget
    {
        #region Constructors
        public WidgetUnknown(uint id, IWidgetResolver resolver, IPacketDispatcher dispatcher, WidgetGuid guid)
            : base(id, resolver, dispatcher)
        {
            Guid = guid;
        }
        #endregion // Constructors

        #region Public Methods
        public override bool ProcessCreateMessage(RemotePacketEventArgs e)
        {
            if (!base.ProcessCreateMessage(e))
                return false;

            e.Packet.ReadToEnd();
            return true;
        }
        #endregion // Public Methods

        #region Protected Methods
        protected override void ProcessMessageCore(RemotePacketEventArgs e)
        {
            e.Packet.ReadToEnd();
        }
        #endregion // Protected Methods
    }
}
