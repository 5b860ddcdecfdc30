/*
 * Field order matches what SHAppBarMessage expects, since C# structs default to sequential layout
 * when marshalled.
 */
using System;

namespace GarreNo.Helper
{
    public struct APPBARDATA
    {
        public int cbSize;
        public IntPtr hWnd;
        public int uCallbackMessage;
        public int uEdge;
        public RECT rc;
        public bool lParam;
    }
}
