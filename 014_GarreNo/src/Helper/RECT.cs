/*
 * Holds a screen rectangle as edge coordinates; SHAppBarMessage fills it inside APPBARDATA.
 */
namespace GarreNo.Helper
{
    public struct RECT
    {
        public int left;
        public int top;
        public int right;
        public int bottom;
    }
}
