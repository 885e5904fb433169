namespace LORVIVIO.Rag.Core
{
    /// <summary>
    /// Sends packets to the game.
    /// </summary>
    public interface IPacketDispatcher
    {
        void SendPacket(RemotePacket packet);

        /// <summary>
        /// Sends in the background; packets go out in the order given.
        /// </summary>
        void SendPacketAsync(RemotePacket packet);
    }
}
