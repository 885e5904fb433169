namespace LORVIVIO.Rag.Core
{
    /// <summary>
    /// A widget of a bank, kept in step with its counterpart in the game.
    /// </summary>
    public interface IWidget
    {
        uint Id { get; }

        WidgetGuid Guid { get; }

        /// <summary>
        /// The names from the bank down to this widget, joined by backslashes.
        /// </summary>
        string Path { get; }

        IWidgetGroup Parent { get; }

        /// <summary>
        /// Reads the create message; false when the widget could not take it.
        /// </summary>
        bool ProcessCreateMessage(RemotePacketEventArgs e);

        void ProcessMessage(RemotePacketEventArgs e);

        void Destroy();
    }
}
