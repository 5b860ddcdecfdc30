/*
 * Holds one installed product entry. Equality and hash use only ProductCode, Name and Version, so
 * entries that differ only in install date or publisher count as equal.
 */
using System;

namespace fennoren.common
{
    public class SoftwareInfo : IEquatable<SoftwareInfo>
    {
        public string ProductCode { get; set; }
        public string Name { get; set; }
        public string Version { get; set; }
        public string InstallDate { get; set; }
        public string Publisher { get; set; }

        public bool Equals(SoftwareInfo other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Each string comparison is ordinal and case-sensitive.
            return ProductCode.Equals(other.ProductCode) && Name.Equals(other.Name) && Version.Equals(other.Version);
        }

        public override int GetHashCode() 
        {
            int hashName = Name == null ? 0 : Name.GetHashCode();
            int hashProductCode = ProductCode == null ? 0 : ProductCode.GetHashCode();
            int hashVersion = Version == null ? 0 : Version.GetHashCode();

            // XOR of the same three fields gives equal entries equal hashes, with null counted as
            // 0.
            return hashName ^ hashProductCode ^ hashVersion;
        }
    }
}
