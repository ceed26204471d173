/*
 * Sets WinINet options through the native InternetSetOption call with handle 0; each public method
 * passes a fixed option number to SetOption, which marshals an optional 32-bit value into
 * unmanaged memory for that call.
 */
using System;
using System.Runtime.InteropServices;

namespace AlveMex.Forms.Platform.WPF
{
    public static class WinInetHelper
    {
        // ReSharper disable InconsistentNaming
        [DllImport("wininet.dll", EntryPoint = "InternetSetOption", SetLastError = true, CharSet = CharSet.Auto)]
        // ReSharper restore InconsistentNaming
        private static extern bool InternetSetOption(int internetHandle, int option, IntPtr buffer, int bufferLength);

        public static bool SupressCookiePersist()
        {
            return SetOption(81, 3);
        }

        public static bool EndBrowserSession()
        {
            return SetOption(42, null);
        }

        /// <summary>
        /// When value is null the buffer stays IntPtr.Zero and the length stays 0; otherwise a
        /// 4-byte buffer holds the integer.
        /// </summary>
        private static bool SetOption(int option, int? value)
        {
            var buffer = IntPtr.Zero;
            var length = 0;

            if (value != null)
            {
                length = 4;
                buffer = Marshal.AllocCoTaskMem(length);
                Marshal.WriteInt32(buffer, value.Value);
            }

            var result = InternetSetOption(0, option, buffer, length);
            // The buffer is freed right after the call, whatever the call returned; the null-value
            // path allocated nothing, so there is nothing to free.
            if (buffer != IntPtr.Zero) Marshal.FreeCoTaskMem(buffer);
            return result;
        }
    }
}
