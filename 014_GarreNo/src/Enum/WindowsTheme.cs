/*
 * Names the two operating-system themes: light and dark.
 */
namespace GarreNo.Enum
{
    public enum WindowsTheme
    {
        Light, Dark
    }
}
