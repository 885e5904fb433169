using System.Windows.Input;

namespace RagInterface
{
    /// <summary>
    /// Takes the viewport's input events and sends them to the game.
    /// </summary>
    public interface IInputDispatcher
    {
        void QueueKeyboardEvent(KeyboardEvent evt, Key key);

        /// <summary>
        /// x and y are in the same units as width and height, the size of the view.
        /// </summary>
        void QueueMouseEvent(MouseEvent evt, double x, double y, int wheelDelta, double width, double height);
    }
}
