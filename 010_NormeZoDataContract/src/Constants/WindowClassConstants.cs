/*
 * Holds three window class name strings as constants.
 */
namespace NormeZo.DataContract.Constants
{
    public static class WindowClassConstants
    {
        public const string WindowClassSYDAVIA = "GATE_sydavia";
        public const string WindowClassINTEGRA = "GATE_Integra";
        public const string WindowClassMONITOR = "GATE_JalrotraMonitor";
    }
}
