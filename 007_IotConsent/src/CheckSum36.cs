/*
 * Computes one base-36 check digit: it adds the digits modulo 36, starting from 18, and then
 * subtracts the sum from 35.
 */
using System.Linq;

namespace IotConsent
{
    public static class CheckSum36
    {
        private const byte Seed = 18;

        public static byte CalculateCheckSum(byte[] number)
        {
            // Null input yields 35 - 18 = 17.
            return ComplementTo35(number?.Aggregate(Seed, (current, digit) =>(byte)((current + digit) % 36)) ?? Seed);
        }

        private static byte ComplementTo35(byte value)
        {
            return (byte) (35 - value);
        }
    }
}
