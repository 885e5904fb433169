namespace RagInterface
{
    /// <summary>
    /// Mouse events; numbered on from KeyboardEvent.
    /// </summary>
    public enum MouseEvent
    {
        MouseMove = 2,
        LeftButtonDown = 3,
        LeftButtonUp = 4,
        RightButtonDown = 5,
        RightButtonUp = 6,
        MiddleButtonDown = 7,
        MiddleButtonUp = 8,
    }
}
