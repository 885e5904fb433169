/*
 * Creates a Win32 "static" child window as big as the control and hands its messages to the hooks
 * below. WndProc decodes each message's wParam and lParam first: a virtual-key code becomes a WPF
 * Key, a client position is read from lParam, and a wheel position is converted from screen to
 * client coordinates. A button press also gives the child window keyboard focus before the hook
 * runs. Every message, whether or not it is in the switch, then goes on to the base WndProc.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;

namespace LORVIVIO.Editor.Controls
{
    /// <summary>
    /// Hosts the child window that the game draws into, and turns that window's keyboard and
    /// mouse messages into the protected virtual methods, which do nothing here.
    /// </summary>
    public class RsGameViewportHost : HwndHost
    {
        #region Constants
        /// <summary>
        /// Window style bits, OR-ed together in BuildWindowCore, with the values user32 defines for
        /// them.
        /// </summary>
        private const int WS_CHILD = 0x40000000;
        private const int WS_VISIBLE = 0x10000000;
        private const int SS_NOTIFY = 0x00000100;
        /// <summary>
        /// Message ids that WndProc turns into hook calls; any other id skips the switch.
        /// </summary>
        private const int WM_KEYDOWN = 0x0100;
        private const int WM_KEYUP = 0x0101;
        private const int WM_MOUSEMOVE = 0x0200;
        private const int WM_LBUTTONDOWN = 0x0201;
        private const int WM_LBUTTONUP = 0x0202;
        private const int WM_RBUTTONDOWN = 0x0204;
        private const int WM_RBUTTONUP = 0x0205;
        private const int WM_MBUTTONDOWN = 0x0207;
        private const int WM_MBUTTONUP = 0x0208;
        private const int WM_MOUSEWHEEL = 0x020A;
        #endregion // Constants

        #region HwndHost Overrides
        /// <summary>
        /// The size is taken from ActualWidth and ActualHeight when the window is built, cut to
        /// whole pixels.
        /// </summary>
        protected override HandleRef BuildWindowCore(HandleRef hwndParent)
        {
            // SS_NOTIFY makes the static window take mouse messages instead of passing them on.
            IntPtr hwnd = CreateWindowEx(0, "static", string.Empty, WS_CHILD | WS_VISIBLE | SS_NOTIFY,
                0, 0, (int)ActualWidth, (int)ActualHeight, hwndParent.Handle, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
            // The HandleRef pairs the handle with this host, so the host stays reachable while the
            // handle is in use.
            return new HandleRef(this, hwnd);
        }

        protected override void DestroyWindowCore(HandleRef hwnd)
        {
            // Destroys the child window that BuildWindowCore created, when HwndHost asks for it.
            DestroyWindow(hwnd.Handle);
        }

        /// <summary>
        /// The hooks run on the window's thread, before the base handler sees the message; handled
        /// is left as it came in.
        /// </summary>
        protected override IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            switch (msg)
            {
                case WM_KEYDOWN:
                    // wParam carries the virtual-key code, for example 0x41, which KeyInterop maps
                    // to Key.A.
                    OnWindowsKeyDownMessage(KeyInterop.KeyFromVirtualKey(wParam.ToInt32()));
                    break;
                case WM_KEYUP:
                    OnWindowsKeyUpMessage(KeyInterop.KeyFromVirtualKey(wParam.ToInt32()));
                    break;
                case WM_MOUSEMOVE:
                    OnWindowsMouseMoveMessage(PositionOf(lParam));
                    break;
                case WM_MOUSEWHEEL:
                    // The wheel message gives the position on the screen and the delta in the
                    // high word of wParam.
                    POINT point = new POINT { X = (short)lParam.ToInt64(), Y = (short)(lParam.ToInt64() >> 16) };
                    // The point is changed in place, relative to this child window.
                    ScreenToClient(hwnd, ref point);
                    // The wheel delta is signed: wParam 0x00780000 shifts down to 0x0078, which is
                    // 120, one notch forward; a notch back gives -120.
                    OnWindowsMouseWheelMessage(new Point(point.X, point.Y), (short)(wParam.ToInt64() >> 16));
                    break;
                case WM_LBUTTONDOWN:
                    // Taking focus on a click makes the key messages that follow come to this
                    // window.
                    SetFocus(hwnd);
                    OnWindowsMouseDownMessage(PositionOf(lParam), MouseButton.Left);
                    break;
                case WM_LBUTTONUP:
                    OnWindowsMouseUpMessage(PositionOf(lParam), MouseButton.Left);
                    break;
                case WM_RBUTTONDOWN:
                    SetFocus(hwnd);
                    OnWindowsMouseDownMessage(PositionOf(lParam), MouseButton.Right);
                    break;
                case WM_RBUTTONUP:
                    OnWindowsMouseUpMessage(PositionOf(lParam), MouseButton.Right);
                    break;
                case WM_MBUTTONDOWN:
                    SetFocus(hwnd);
                    OnWindowsMouseDownMessage(PositionOf(lParam), MouseButton.Middle);
                    break;
                case WM_MBUTTONUP:
                    OnWindowsMouseUpMessage(PositionOf(lParam), MouseButton.Middle);
                    break;
            }
            // Passing every message on lets the base handler act on it as well, whatever the hook
            // did.
            return base.WndProc(hwnd, msg, wParam, lParam, ref handled);
        }
        #endregion // HwndHost Overrides

        #region Window Message Handlers
        /// <summary>
        /// Hooks that do nothing here; a subclass overrides the ones it needs.
        /// </summary>
        protected virtual void OnWindowsKeyDownMessage(Key key)
        {
        }

        protected virtual void OnWindowsKeyUpMessage(Key key)
        {
        }

        protected virtual void OnWindowsMouseMoveMessage(Point pos)
        {
        }

        /// <summary>
        /// A positive delta means the wheel turned forward, a negative one backward.
        /// </summary>
        protected virtual void OnWindowsMouseWheelMessage(Point pos, int delta)
        {
        }

        protected virtual void OnWindowsMouseDownMessage(Point pos, MouseButton button)
        {
        }

        protected virtual void OnWindowsMouseUpMessage(Point pos, MouseButton button)
        {
        }
        #endregion // Window Message Handlers

        #region Private Methods
        /// <summary>
        /// The client position in a mouse message's lParam: x in the low word, y in the high word,
        /// both signed.
        /// </summary>
        private static Point PositionOf(IntPtr lParam)
        {
            long value = lParam.ToInt64();
            // Casting to short keeps the sign: lParam 0x0032FFF6 gives x = -10 and y = 50, so
            // points left of or above the window come out negative.
            return new Point((short)value, (short)(value >> 16));
        }

        /// <summary>
        /// Sequential layout makes the struct match the Win32 POINT, two 32-bit ints x then y, so
        /// it can be passed by ref.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct POINT
        {
            public int X;
            public int Y;
        }

        /// <summary>
        /// CharSet.Unicode binds to the wide version of CreateWindowEx, with UTF-16 class and
        /// window names.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern IntPtr CreateWindowEx(int exStyle, string className, string windowName, int style,
            int x, int y, int width, int height, IntPtr parent, IntPtr menu, IntPtr instance, IntPtr param);

        [DllImport("user32.dll")]
        private static extern bool DestroyWindow(IntPtr hwnd);

        [DllImport("user32.dll")]
        private static extern bool ScreenToClient(IntPtr hwnd, ref POINT point);

        [DllImport("user32.dll")]
        private static extern IntPtr SetFocus(IntPtr hwnd);
        #endregion // Private Methods
    }
}
