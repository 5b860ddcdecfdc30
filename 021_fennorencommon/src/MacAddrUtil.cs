/*
 * Formats and checks hardware (MAC) addresses as 12 hex digits, either bare or split by dashes
 * into six two-digit groups. GetFirstMacAddress reads the network interfaces and formats the
 * address it picks through AddDashes. IsInvalidMacAddress is an extension method that accepts
 * either form.
 */
using System.Linq;
using System.Net.NetworkInformation;
using System.Text.RegularExpressions;

namespace fennoren.common
{
    public static class MacAddrUtil
    {
        private static readonly Regex HexRegex = new Regex("^[0-9A-Fa-f]*$");

        /// <summary>
        /// Returns the first interface with a non-empty hardware address, formatted with dashes,
        /// e.g. "001A2B3C4D5E" becomes "00-1A-2B-3C-4D-5E". Operational state is not checked.
        /// </summary>
        public static string GetFirstMacAddress()
        {
            var interfaces = NetworkInterface.GetAllNetworkInterfaces();
            var firstAddress = interfaces
                .Where(nic => !string.IsNullOrEmpty(nic.GetPhysicalAddress().ToString()))
                .Select(nic => nic.GetPhysicalAddress().ToString())
                .FirstOrDefault();

            // Only the first non-empty address is considered; if it is not exactly 12 characters
            // the result is "N/A", even when a later interface has a 12-character address.
            if (string.IsNullOrWhiteSpace(firstAddress) || firstAddress.Length != 12)
            {
                return "N/A";
            }

            return AddDashes(firstAddress);
        }

        private static string AddDashes(string macSquished)
        {
            return macSquished.Substring(0, 2) + "-"
                   + macSquished.Substring(2, 2) + "-"
                   + macSquished.Substring(4, 2) + "-"
                   + macSquished.Substring(6, 2) + "-"
                   + macSquished.Substring(8, 2) + "-"
                   + macSquished.Substring(10, 2);
        }

        public static bool IsInvalidMacAddress(this string addr)
        {
            // A null input leaves addrNoDashes null, and null compared with 12 is unequal, so null
            // is reported invalid.
            var addrNoDashes = addr?.Replace("-", string.Empty);
            
            if (addrNoDashes?.Length != 12)
            {
                return true;
            }

            // Only two shapes pass: no dashes, or five dashes at indexes 2, 5, 8, 11 and 14, as in
            // "00-1A-2B-3C-4D-5E"; the hex check then runs on the 12 remaining characters.
            var dashCount = addr.Split('-').Length - 1;
            switch (dashCount)
            {
                case 0:
                case 5:
                    if (dashCount == 5)
                    {
                        if (addr[2] != '-' || addr[5] != '-' || addr[8] != '-' || addr[11] != '-' || addr[14] != '-')
                        {
                            return true;
                        }
                    }

                    return !HexRegex.Match(addrNoDashes).Success;
                default:
                    return true;
            }
        }
    }
}
