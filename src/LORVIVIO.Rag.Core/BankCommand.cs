namespace LORVIVIO.Rag.Core
{
    /// <summary>
    /// Command of a remote packet, as the game and the tool number them.
    /// </summary>
    public enum BankCommand
    {
        Create,
        Destroy,
        PacketChanged,
        PacketChangedInt32,
        PacketCreated,
        PacketRowCreate,
        PacketColumnCreate,
        PacketStringCreate,
        PacketFloatCreate,
        PacketS8Create,
        PacketU8Create,
        PacketS16Create,
        PacketU16Create,
        PacketS32Create,
        PacketU32Create,
        PacketS64Create,
        PacketU64Create,
    }
}
