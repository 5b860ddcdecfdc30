/*
 * A contact code is ten base-36 digits followed by two check digits, one from DammAlgorithm36 and
 * one from CheckSum36. Parsed text such as ABCD-EFGH-IJKL supplies its last two characters as the
 * stored checks. A MAC address gets both checks computed from its digits. IsValid recomputes both
 * checks and compares them with the stored ones, and ToString renders the dashed form.
 */
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using fennoren.common;

namespace IotConsent
{
    public class ContactCode
    {
        /// <summary>
        /// Holds digit values 0 to 35. It is null when the input was rejected, which makes IsValid
        /// false and ToString empty.
        /// </summary>
        private readonly byte[] _code;
        public static int ValidLength = 14;

        private readonly byte _dammCheck;
        private readonly byte _checksum;

        /// <summary>
        /// Derives both check digits from the given digits instead of reading them from text.
        /// </summary>
        private ContactCode(byte[] code)
        {
            _code = code;
            _dammCheck = CalculateDammCheck();
            _checksum = CalculateCheckSum();
        }

        private byte CalculateDammCheck()
        {
            return DammAlgorithm36.CalculateCheckSum(_code);
        }

        private byte CalculateCheckSum()
        {
            return CheckSum36.CalculateCheckSum(_code);
        }

        public ContactCode(string code)
        {
            var trimmedCode = code?.Trim();

            // When the match fails, the fields keep their defaults, so _code stays null.
            if (IsValidFormattedCode(trimmedCode))
            {
                var codeNoDashes = trimmedCode.Replace("-", string.Empty);
                // Once the dashes are removed, characters 0 to 9 are the digits, character 10 is
                // the Damm check and character 11 is the checksum.
                _code = codeNoDashes.Substring(0, 10).Select(FromBase36).ToArray();
                _dammCheck = FromBase36(codeNoDashes[10]);
                _checksum = FromBase36(codeNoDashes[11]);
            }
        }

        public static bool IsValidFormattedCode(string code)
        {
            return code != null &&
                   new Regex("[A-Z0-9]{4}-?[A-Z0-9]{4}-?[A-Z0-9]{4}")
                       .Match(code).Success;
        }

        private static byte FromBase36(char ch)
        {
            if (ch >= '0' && ch <= '9')
            {
                return (byte)(ch - '0');
            }
            if (ch >= 'A' && ch <= 'Z')
            {
                return (byte)(ch - 'A' + 10);
            }
            if (ch >= 'a' && ch <= 'z')
            {
                return (byte)(ch - 'a' + 10);
            }
            // Any character outside 0-9 and A-Z, in either case, maps to 0.
            return 0;
        }

        public bool IsValid => _code != null &&
                               CalculateDammCheck() == _dammCheck &&
                               CalculateCheckSum() == _checksum;

        public static ContactCode FromMacAddress(string macAddress)
        {
            string code = macAddress.Trim();
            if (MacAddrUtil.IsInvalidMacAddress(code))
            {
                return new ContactCode((byte[])null);
            }

            var codeNoDashes = code.Replace("-", string.Empty);

            // Reads the hex digits as one number. For a 12-digit address the value is below 2^48,
            // which fits in ten base-36 digits because 36^10 is larger.
            ulong converted = 0;
            foreach (char ch in codeNoDashes)
            {
                converted = converted*16 + FromHex(ch);
            }
            var codeBytes = new byte[10];
            // Fills from the right, so an address worth 0x25 (37) ends in the digits 1, 1 after
            // leading zeros.
            for (int i= 9; i >= 0; i--)
            {
                codeBytes[i] = (byte)(converted % 36);
                converted = converted / 36;
            }

            return new ContactCode(codeBytes);
        }

        private static uint FromHex(char ch)
        {
            if (ch >= '0' && ch <= '9')
            {
                return (uint)(ch - '0');
            }
            if (ch >= 'A' && ch <= 'F')
            {
                return (uint)(ch - 'A' + 10);
            }
            if (ch >= 'a' && ch <= 'f')
            {
                return (uint)(ch - 'a' + 10);
            }
            return 0;
        }

        private static readonly char[] ByteCodes = { 
                '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F', 'G', 'H', 'I', 'J', 'K', 'L', 'M', 'N', 'O', 'P', 'Q', 'R', 'S', 'T', 'U', 'V', 'W', 'X', 'Y', 'Z'
        };

        public override string ToString()
        {
            if (_code == null)
            {
                return string.Empty;
            }

            var sb = _code.Aggregate(new StringBuilder(10), (s, b) => s.Append(ByteCodes[b]));

            // The second insert at 9 counts the first dash, which gives XXXX-XXXX-XX before the
            // two check characters are appended.
            sb.Insert(4, '-');
            sb.Insert(9, '-');
            sb.Append(ByteCodes[_dammCheck]).Append(ByteCodes[_checksum]);

            return sb.ToString();
        }
    }
}
