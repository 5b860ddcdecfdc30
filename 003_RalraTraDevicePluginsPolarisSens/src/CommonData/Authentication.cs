/*
 * Scrambles byte buffers in place by XOR-ing each 8-byte block with successive values of a 64-bit
 * linear congruential sequence, so running the same call twice restores the input. Image buffers
 * are seeded from the values stored by SetKey, which must succeed first, while data buffers start
 * from a fixed seed. Both routines reset and advance the shared _largeElement64, so calls on one
 * instance must not overlap.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RalraTra.DevicePlugins.PolarisSensors.CommonData
{
    public class Authentication
    {
        /// <summary>
        /// Licensee names map to multipliers 1 to Count; ImageEncryptDecrypt does nothing for any
        /// value outside that range, so entries must stay numbered contiguously.
        /// </summary>
        private readonly IDictionary<string, int> _licenseeDic = new Dictionary<string, int>
        {
            {"SYDAVIASensors", 1},
            {"JalroTraSensors", 2},
            {"MAINTENANCE", 3}
        };

        private const int PrimeNum1 = 1237;
        private const int PrimeNum2 = 2749;
        private const int PrimeNum3 = 223469;

        public const int LicenseKey = 24803;
        private ulong _largeElement64;
        private long _licenseeKey;
        private long _licenseKey;

        public bool SetKey(int licenseKey, string licensee)
        {
            if (licenseKey < 0)
                return false;

            if (licensee == string.Empty)
                return false;

            // The key is stored before the licensee lookup, so a failed lookup still replaces it
            // while keeping the previous licensee.
            _licenseKey = licenseKey;

            if (!_licenseeDic.TryGetValue(licensee, out var iresult))
                return false;

            _licenseeKey = iresult;
            return true;
        }

        public void ImageEncryptDecrypt(byte[] image, int nImageBytes)
        {
            if(image == null)
                return;

            if (_licenseKey < 0 || _licenseKey > 4294967295 ||
                _licenseeKey < 1 || _licenseeKey > _licenseeDic.Count())
            {
                return;
            }

            // Seed example: key 5 and licensee 2 give 1237 + 10 = 1247, so the first block is
            // XOR-ed with 1247 * 2749 + 223469 = 3651472.
            _largeElement64 = (ulong)(PrimeNum1 + (_licenseKey * _licenseeKey));

            // Rounds up to whole blocks: 10 bytes give 2 blocks, and only the first 10 bytes are
            // copied back, so a partial last block is still scrambled.
            var iterations = (nImageBytes + 7) / 8;

            var iptr = new ulong[iterations];

            Buffer.BlockCopy(image, 0, iptr, 0, nImageBytes);

            for (var i = 0; i < iterations; ++i)
                iptr[i] ^= NextKeyValue();

            Buffer.BlockCopy(iptr, 0 , image, 0, nImageBytes);
        }

        public void DataEncryptDecrypt(byte[] bytes)
        {
            if (bytes == null)
                return;

            _largeElement64 = PrimeNum1;

            // Only whole blocks are processed; with 20 bytes the last 4 stay unchanged.
            var iterations = bytes.Length / 8;

            var iptr = new ulong[iterations];

            Buffer.BlockCopy(bytes, 0, iptr, 0, iptr.Length * 8);

            for (var i = 0; i < iterations; ++i)
                iptr[i] ^= NextKeyValue();

            Buffer.BlockCopy(iptr, 0, bytes, 0, iptr.Length * 8);
        }

        private ulong NextKeyValue()
        {
            _largeElement64 = (_largeElement64 * PrimeNum2) + PrimeNum3;
            return _largeElement64;
        }
    }
}
