/*
 * Holds integer constants for message format versions one and two.
 */
namespace IotMessages
{
    public static class IotMessageVersion
    {
        public const int Ver1 = 1;
        public const int Ver2 = 2;
    }
}
