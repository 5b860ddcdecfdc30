/*
 * Finds which screen edge the Windows taskbar sits on. It locates the taskbar window by its class
 * name, asks the shell for the taskbar rectangle with SHAppBarMessage, and then infers the edge
 * from that rectangle's coordinates rather than from the uEdge field the shell fills in.
 */
using System;
using System.Runtime.InteropServices;

namespace GarreNo.Helper
{
    public class TaskbarPositionHelper
    {
        private const int ABM_GETTASKBARPOS = 5;

        public TaskbarPosition GetTaskBarPos()
        {
            var taskbarPos = TaskbarPosition.Unknown;

            IntPtr taskbarHandle = FindWindow("Shell_TrayWnd", null);

            var data = new APPBARDATA();
            // cbSize must hold the struct's marshalled size before the call.
            data.cbSize = Marshal.SizeOf(data);
            data.hWnd = taskbarHandle;

            // The return value is ignored; if the call leaves rc all zero, GetEdge reads that as
            // the right edge.
            SHAppBarMessage(ABM_GETTASKBARPOS, ref data);

            switch (GetEdge(data.rc))
            {
                case (int)ABEdge.ABE_LEFT:
                    taskbarPos = TaskbarPosition.Left;
                    break;
                case (int)ABEdge.ABE_RIGHT:
                    taskbarPos = TaskbarPosition.Right;
                    break;
                case (int)ABEdge.ABE_TOP:
                    taskbarPos = TaskbarPosition.Top;
                    break;
                case (int)ABEdge.ABE_BOTTOM:
                    taskbarPos = TaskbarPosition.Bottom;
                    break;
            }

            return taskbarPos;
        }

        /// <summary>
        /// Infers the edge from the rectangle. When top equals left, the bar sits at the screen
        /// corner: bottom &gt; right means left, bottom &lt; right means top. Otherwise, top &gt;
        /// left means bottom, and anything else means right. For example, on a 1920x1080 screen a
        /// bottom bar (left 0, top 1040, right 1920, bottom 1080) has top 1040 &gt; left 0, while a
        /// right bar (1880, 0, 1920, 1080) falls through to the right edge.
        /// </summary>
        private int GetEdge(RECT rc)
        {
            int retVal = -1;
            if (rc.top == rc.left && rc.bottom > rc.right)
            {
                retVal = (int)ABEdge.ABE_LEFT;
            }
            else if (rc.top == rc.left && rc.bottom < rc.right)
            {
                retVal = (int)ABEdge.ABE_TOP;
            }
            else if (rc.top > rc.left)
            {
                retVal = (int)ABEdge.ABE_BOTTOM;
            }
            else
            {
                retVal = (int)ABEdge.ABE_RIGHT;
            }
            
            return retVal;
        }

        public enum TaskbarPosition
        {
            Unknown,
            Left,
            Right,
            Top,
            Bottom
        }

        [DllImport("user32.dll", SetLastError = true)]
        private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        [DllImport("SHELL32", CallingConvention = CallingConvention.StdCall)]
        public static extern int SHAppBarMessage(int dwMessage, ref APPBARDATA pData);
    }
}
