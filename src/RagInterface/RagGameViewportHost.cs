/*
 * Forwards keyboard and mouse messages received by the game viewport to an input dispatcher as
 * queued events. Each override does nothing while no dispatcher is set, so input that arrives
 * before one is assigned is dropped rather than buffered. Mouse positions are sent together with
 * the control's current ActualWidth and ActualHeight, which the dispatcher uses to turn the pixel
 * position into a fraction of the viewport.
 */
using System.Windows;
using System.Windows.Input;
using LORVIVIO.Editor.Controls;
using LORVIVIO.Base.Logging;

namespace RagInterface
{
    public class RagGameViewportHost : RsGameViewportHost
    {

        #region Private Fields
        private IInputDispatcher _inputDispatcher;
        #endregion // Private Fields

        #region Public Properties
        /// <summary>
        /// Gets or sets the current input dispatcher to use.  Input WILL NOT
        /// be dispatched while this value is null.
        /// </summary>
        public IInputDispatcher InputDispatcher
        {
            get { return _inputDispatcher; }
            set { _inputDispatcher = value; }
        }
        #endregion // Public Properties

        #region Overrides
        /// <summary>
        /// Key down and key up are sent as separate events carrying the same WPF key, which the
        /// dispatcher converts to a virtual-key code.
        /// </summary>
        protected override void OnWindowsKeyDownMessage(Key key)
        {
            if (_inputDispatcher != null)
            {
                _inputDispatcher.QueueKeyboardEvent(KeyboardEvent.KeyDown, key);
            }
        }
        #endregion

        protected override void OnWindowsKeyUpMessage(Key key)
        {
            if (_inputDispatcher != null)
            {
                _inputDispatcher.QueueKeyboardEvent(KeyboardEvent.KeyUp, key);
            }
        }

        /// <summary>
        /// Moves carry a wheel delta of 0. The size is read at the time of each message, so the
        /// same pixel position maps to a different fraction after the viewport is resized.
        /// </summary>
        protected override void OnWindowsMouseMoveMessage(Point pos)
        {
            if (_inputDispatcher != null)
            {
                _inputDispatcher.QueueMouseEvent(MouseEvent.MouseMove, pos.X, pos.Y, 0, this.ActualWidth, this.ActualHeight);
            }
        }

        /// <summary>
        /// The wheel delta travels in the same mouse record as the position, in its 16-bit wheel
        /// field.
        /// </summary>
        protected override void OnWindowsMouseWheelMessage(Point pos, int delta)
        {
            if (_inputDispatcher != null)
            {
                _inputDispatcher.QueueMouseEvent(MouseEvent.MouseMove, pos.X, pos.Y, delta, this.ActualWidth, this.ActualHeight);
            }
        }

        /// <summary>
        /// Only the left, right and middle buttons produce an event; other buttons, such as the
        /// extended X buttons, are ignored.
        /// </summary>
        protected override void OnWindowsMouseDownMessage(Point pos, MouseButton button)
        {
            if (_inputDispatcher != null)
            {
                if (button == MouseButton.Left)
                {
                    _inputDispatcher.QueueMouseEvent(MouseEvent.LeftButtonDown, pos.X, pos.Y, 0, this.ActualWidth, this.ActualHeight);
                }
                else if (button == MouseButton.Right)
                {
                    _inputDispatcher.QueueMouseEvent(MouseEvent.RightButtonDown, pos.X, pos.Y, 0, this.ActualWidth, this.ActualHeight);
                }
                else if (button == MouseButton.Middle)
                {
                    _inputDispatcher.QueueMouseEvent(MouseEvent.MiddleButtonDown, pos.X, pos.Y, 0, this.ActualWidth, this.ActualHeight);
                }
            }
        }

        /// <summary>
        /// Mirrors the button-down mapping, so every forwarded press has a matching release event
        /// kind.
        /// </summary>
        protected override void OnWindowsMouseUpMessage(Point pos, MouseButton button)
        {
            if (_inputDispatcher != null)
            {
                if (button == MouseButton.Left)
                {
                    _inputDispatcher.QueueMouseEvent(MouseEvent.LeftButtonUp, pos.X, pos.Y, 0, this.ActualWidth, this.ActualHeight);
                }
                else if (button == MouseButton.Right)
                {
                    _inputDispatcher.QueueMouseEvent(MouseEvent.RightButtonUp, pos.X, pos.Y, 0, this.ActualWidth, this.ActualHeight);
                }
                else if (button == MouseButton.Middle)
                {
                    _inputDispatcher.QueueMouseEvent(MouseEvent.MiddleButtonUp, pos.X, pos.Y, 0, this.ActualWidth, this.ActualHeight);
                }
            }
        }
    } // RagGameViewportHost
} // RagInterface namespace
