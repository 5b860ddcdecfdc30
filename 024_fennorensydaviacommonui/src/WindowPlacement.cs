using System.Text;
using System.Windows;
using System.Windows.Interop;
using System.Xml;
using System.Xml.Serialization;
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace fennoren.sydavia.common.ui
{
    /// <summary>
    /// Fields are public so that XmlSerializer reads and writes them.
    /// </summary>
    [Serializable]
    public struct Rect
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;

        public Rect(int left, int top, int right, int bottom)
        {
            this.Left = left;
            this.Top = top;
            this.Right = right;
            this.Bottom = bottom;
        }
    }

    /// <summary>
    /// Win32 POINT; public fields so that XmlSerializer reads and writes them.
    /// </summary>
    [Serializable]
    public struct Point
    {
        public int X;
        public int Y;
    }

    /// <summary>
    /// Win32 WINDOWPLACEMENT in its native field order, so it marshals to user32 as it is.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public struct Windowplacement
    {
        public int length;
        public int flags;
        public int showCmd;
        public Point minPosition;
        public Point maxPosition;
        public Rect normalPosition;
    }

    /// <summary>
    /// This class provides functionality to save and restore a window's position. In order to handle changes in the desktop resolution and devices the
    /// functionality is modeled after the WINDOWPLACEMENT implementation
    /// </summary>
    public static class WindowPlacement
    {
        // Constants for WindowPlacement code
        private const int SW_SHOWNORMAL = 1;
        /// <summary>
        /// Win32 show-command values. A placement saved while minimized is restored as normal.
        /// </summary>
        private const int SW_SHOWMINIMIZED = 2;

        /// <summary>
        /// SetPlacement re-encodes with this same UTF-8 encoding, and GetPlacement decodes with it,
        /// so the round trip uses one encoding.
        /// </summary>
        private static readonly Encoding Encoding = new System.Text.UTF8Encoding();
        /// <summary>
        /// Built once and shared by both methods.
        /// </summary>
        private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(Windowplacement));

        [DllImport("user32.dll")]
        private static extern bool SetWindowPlacement(IntPtr hWnd, [In] ref Windowplacement lpwndpl);

        [DllImport("user32.dll")]
        private static extern bool GetWindowPlacement(IntPtr hWnd, out Windowplacement lpwndpl);

        /// <summary>
        /// Sets the placement of the window on screen.
        /// </summary>
        /// <param name="windowHandle"> The window handle of the window.</param>
        /// <param name="placementXml"> The placement of the window on screen.</param>
        public static void SetPlacement(IntPtr windowHandle, string placementXml)
        {
            // Null or empty input leaves the window where it is.
            if(string.IsNullOrEmpty(placementXml))
            {
                return;
            }

            byte[] xmlBytes = Encoding.GetBytes(placementXml);

            // XmlSerializer reports malformed or foreign XML as InvalidOperationException. That
            // exception is swallowed, so the window keeps its current placement.
            try
            {
                Windowplacement placement;
                using(MemoryStream memoryStream = new MemoryStream(xmlBytes))
                {
                    placement = (Windowplacement)Serializer.Deserialize(memoryStream);
                }

                // The length is taken from the struct size, not from the stored XML, so it always
                // matches what the API expects.
                placement.length = Marshal.SizeOf(typeof(Windowplacement));
                // Flags from the saved data are never applied.
                placement.flags = 0;
                // A window saved while minimized reopens in normal state.
                placement.showCmd = (placement.showCmd == SW_SHOWMINIMIZED ? SW_SHOWNORMAL : placement.showCmd);
                // The result is discarded, so a failed call leaves the current placement
                // unchanged.
                _ = SetWindowPlacement(windowHandle, ref placement);
            }
            catch(InvalidOperationException)
            {
                // ignored
            }
        }

        /// <summary>
        /// Gets the placement of the window on screen to the given window.
        /// </summary>
        /// <param name="windowHandle"> The window handle.</param>
        /// <returns>A string that represents the placement of the window on screen.</returns>
        public static string GetPlacement(IntPtr windowHandle)
        {
            _ = GetWindowPlacement(windowHandle, out var placement);

            using(MemoryStream memoryStream = new MemoryStream())
            {
                using(XmlTextWriter xmlTextWriter = new XmlTextWriter(memoryStream, Encoding.UTF8))
                {
                    Serializer.Serialize(xmlTextWriter, placement);
                    var xmlBytes = memoryStream.ToArray();

                    // Decoded with the same encoding that SetPlacement uses to turn the text back
                    // into bytes.
                    return Encoding.GetString(xmlBytes);
                }
            }
        }

        /// <summary>
        /// Sets the placement of a given window.
        /// </summary>
        /// <param name="window"> The window (instance).</param>
        /// <param name="placementXml"> The placement of the window on screen.</param>
        public static void SetPlacement(this Window window, string placementXml)
        {
            // The handle is zero until the window's native source exists, so call this once the
            // window has been initialized.
            SetPlacement(new WindowInteropHelper(window).Handle, placementXml);
        }

        /// <summary>
        /// Gets the placement of the window on screen to the given window.
        /// </summary>
        /// <param name="window"> The window (instance).</param>
        /// <returns>A string that represents the placement of the window on screen.</returns>
        public static string GetPlacement(this Window window)
        {
            return GetPlacement(new WindowInteropHelper(window).Handle);
        }
    }
}
