namespace RagInterface
{
    /// <summary>
    /// Keyboard events; numbered apart from MouseEvent, so the first field of an input record
    /// tells the two kinds apart.
    /// </summary>
    public enum KeyboardEvent
    {
        KeyDown = 0,
        KeyUp = 1,
    }
}
