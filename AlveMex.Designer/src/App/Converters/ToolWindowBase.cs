/*
 * Base window for tool windows. Once the native handle exists, Win32 calls change its frame so it
 * has no minimize, maximize or icon but does have a help button. A help click from the title bar
 * opens documentation for the stored target type.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace App.Converters
{
    public class ToolWindowBase : Window
    {
        /// <summary>
        /// Set by SetTargetType and passed to the documentation opener on a help click; it is null
        /// until set.
        /// </summary>
        private Type _targetType;

        [DllImport("user32.dll")]
        private static extern uint GetWindowLong(IntPtr hwnd, int index);
        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hwnd, int index, uint value);
        [DllImport("user32.dll")]
        private static extern bool SetWindowPos(IntPtr hwnd, IntPtr hwndInsertAfter, int x, int y, int width, int height, uint flags);
        [DllImport("User32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        public ToolWindowBase()
        {
        }

        public Type GetTargetType()
        {
            return _targetType;
        }

        public void SetTargetType(Type type)
        {
            _targetType = type;
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);

            // disable maximize and minimize
            var hwnd = new WindowInteropHelper(this).Handle;
            var value = GetWindowLong(hwnd, -16);
            // Clears WS_MINIMIZEBOX (0x20000) and WS_MAXIMIZEBOX (0x10000) in the style read
            // through GWL_STYLE (-16).
            value = value & ~0x00020000u & ~0x00010000u;
            SetWindowLong(hwnd, -16, value);

            var exValue = GetWindowLong(hwnd, -20);
            // Adds WS_EX_CONTEXTHELP (0x400), the title-bar question-mark button, and
            // WS_EX_DLGMODALFRAME (0x1) to the extended style.
            exValue = exValue | 0x00000400 | 0x00000001;
            SetWindowLong(hwnd, -20, exValue);

            // WM_SETICON (128) with a null icon for the small (0) and the big (1) slot removes the
            // window icon.
            SendMessage(hwnd, 128, (IntPtr)0, IntPtr.Zero);
            SendMessage(hwnd, 128, (IntPtr)1, IntPtr.Zero);

            // SWP_NOSIZE, SWP_NOMOVE, SWP_NOZORDER and SWP_FRAMECHANGED redraw the frame with the
            // new styles and keep position, size and Z order.
            SetWindowPos(hwnd, IntPtr.Zero, 0, 0, 0, 0, 0x0001 | 0x0002 | 0x0004 | 0x0020);

            ((HwndSource)PresentationSource.FromVisual(this)).AddHook(WinProc);
        }

        private IntPtr WinProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // WM_SYSCOMMAND (0x112) whose wParam, with the low four bits masked, equals
            // SC_CONTEXTHELP (0xF180) is the question-mark click. Marking it handled stops Windows
            // from entering its own help mode.
            if (msg == 0x0112 && ((int)wParam & 0xFFF0) == 0xF180)
            {
                LinkOpener.OpenTypeDocumentation(GetTargetType());
                handled = true;
            }

            return IntPtr.Zero;
        }
    }
}
