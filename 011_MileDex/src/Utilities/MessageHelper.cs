using System;
using System.Runtime.InteropServices;

namespace MileDex.Utilities
{
    /// <summary>
    /// Finds a top-level window by its class name and sends it a text with WM_COPYDATA, the way the
    /// imaging programs take their automation commands.
    /// </summary>
    public class MessageHelper
    {
        private const int WM_COPYDATA = 0x004A;

        [StructLayout(LayoutKind.Sequential)]
        private struct COPYDATASTRUCT
        {
            public IntPtr dwData;
            public int cbData;
            public IntPtr lpData;
        }

        [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, ref COPYDATASTRUCT lParam);

        /// <summary>
        /// The handle of the first top-level window of that class, or 0 when there is none.
        /// </summary>
        public IntPtr GetWindowId(string windowClassName)
        {
            return FindWindow(windowClassName, null);
        }

        /// <summary>
        /// Sends the text as a zero-terminated UTF-16 string with wParam as the message's wParam;
        /// returns the receiver's answer.
        /// </summary>
        public IntPtr SendWindowsStringMessage(IntPtr hWnd, int wParam, string message)
        {
            var text = Marshal.StringToHGlobalUni(message);
            try
            {
                var data = new COPYDATASTRUCT
                {
                    dwData = IntPtr.Zero,
                    cbData = (message.Length + 1) * 2,
                    lpData = text
                };
                return SendMessage(hWnd, WM_COPYDATA, (IntPtr)wParam, ref data);
            }
            finally
            {
                Marshal.FreeHGlobal(text);
            }
        }
    }
}
