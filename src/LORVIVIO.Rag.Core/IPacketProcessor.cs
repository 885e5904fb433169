namespace LORVIVIO.Rag.Core
{
    /// <summary>
    /// Reads data from a pipe (Update) and acts on it (Process); each returns whether it did work.
    /// </summary>
    public interface IPacketProcessor
    {
        bool Update();

        bool Process();
    }
}
