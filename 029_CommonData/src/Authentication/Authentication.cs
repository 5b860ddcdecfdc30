/*
 * XORs byte buffers with a keystream from a 64-bit linear congruential generator kept in
 * _largeElement64. Each call reseeds the generator, so repeating the same call on the result
 * restores the original bytes. ImageEncryptDecrypt seeds from the keys stored by SetKey, and
 * DataEncryptDecrypt seeds from a fixed constant. SetKey must succeed before ImageEncryptDecrypt,
 * or the image is left unchanged.
 */
using CommonData;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Authentication
{
    public class Authentication
    {
        /// <summary>
        /// Maps a licensee name to a multiplier from 1 to 3; the image routine refuses any
        /// multiplier outside 1 to Count.
        /// </summary>
        readonly IDictionary<string, int> _licenseeDic = new Dictionary<string, int>
        {
            {PolarisImports.LicenseeSydavia, 1},
            {PolarisImports.LicenseeJalrotra, 2}, 
            {PolarisImports.LicenseeMaintenance, 3}
        };
        private const int PrimeNum1 = 1237;
        private const int PrimeNum2 = 2749;
        private const int PrimeNum3 = 223469;
        public const int LicenseKey = 24803;
        private ulong _largeElement64;
        private long _licenseeKey;
        private long _licenseKey;

        #region Public methods
        public bool SetKey(int licenseKey, string licensee)
        {
            if (licenseKey < 0 || string.IsNullOrEmpty(licensee))
            {
                return false;
            }
            // Stored before the lookup, so an unknown licensee still replaces the license key
            // while the previous licensee key stays.
            _licenseKey = licenseKey;
            int licenseeKey;
            bool success = _licenseeDic.TryGetValue(licensee, out licenseeKey);
            if (!success)
            {
                return false;
            }
            _licenseeKey = licenseeKey;
            return true;
        }

        public void ImageEncryptDecrypt(byte[] image, int nImageBytes)
        {
            if (image != null)
            {
                if (_licenseKey < 0 || _licenseKey > UInt32.MaxValue || _licenseeKey < 1 ||
                    _licenseeKey > _licenseeDic.Count())
                {
                    return;
                }
                // Seed example: license key 24803 with licensee key 2 gives 1237 + 49606 = 50843,
                // and the first mask is 50843 * 2749 + 223469 = 139990876.
                _largeElement64 = (ulong)(PrimeNum1 + _licenseKey * _licenseeKey);
                // Rounds up to whole 64-bit words: 10 bytes give 2 words, and the zero-padded last
                // 6 bytes are dropped again by the copy back.
                int nElements = (nImageBytes + 7) / 8;
                var imagelist = new UInt64[nElements];
                Buffer.BlockCopy(image, 0, imagelist, 0, nImageBytes);
                for (int i = 0; i < nElements; i++)
                {
                    imagelist[i] = imagelist[i] ^ NextKeyValue();
                }
                Buffer.BlockCopy(imagelist, 0, image, 0, nImageBytes);
            }
        }

        public void DataEncryptDecrypt(byte[] bytes)
        {
            if (bytes != null)
            {
                _largeElement64 = (ulong)(PrimeNum1);
                // Any bytes past the last whole 8-byte block are left as they are.
                int nElements = bytes.Length / 8; // always a multiple of 8.
                var intarray = new UInt64[nElements];
                Buffer.BlockCopy(bytes, 0, intarray, 0, intarray.Length * 8);
                for (int i = 0; i < nElements; i++)
                {
                    intarray[i] = intarray[i] ^ NextKeyValue();
                }
                Buffer.BlockCopy(intarray, 0, bytes, 0, intarray.Length * 8);
            }
        }
        #endregion

        #region Private methods
        private UInt64 NextKeyValue()
        {
            // Unchecked ulong arithmetic wraps modulo 2^64 instead of throwing.
            _largeElement64 = _largeElement64 * PrimeNum2 + PrimeNum3;
            return _largeElement64;
        }
        #endregion
    };
}
