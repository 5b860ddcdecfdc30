/*
 * Names the three application themes that can be chosen.
 */
namespace GarreNo.Enum
{
    public enum AppTheme
    {
        Win7, Light, Dark
    }
}
