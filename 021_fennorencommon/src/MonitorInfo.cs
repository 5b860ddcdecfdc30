using System.Windows.Forms;

namespace fennoren.common
{
    /// <summary>
    /// Colour depth and resolution of one screen.
    /// </summary>
    public class MonitorInfo
    {
        public int Bpp { get; }

        public int HorizontalResolution { get; }

        public int VerticalResolution { get; }

        public MonitorInfo(Screen screen)
        {
            Bpp = screen.BitsPerPixel;
            // Bounds is the full screen area in pixels, taskbar included.
            HorizontalResolution = screen.Bounds.Width;
            VerticalResolution = screen.Bounds.Height;
        }
    }
}
