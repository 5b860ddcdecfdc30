using System;
using System.Globalization;
using Newtonsoft.Json;

namespace IotMessages
{
    /// <summary>
    /// opt in message fo NSR equipment
    /// </summary>
    [JsonObject]
    public class OptInMessage : IEquatable<OptInMessage>
    {
        /// <summary>
        /// Stored already upper-cased; see ContactKey.
        /// </summary>
        private string _contactKey;
            
        /// <summary>
        /// OptInMessage constructor (for ease in creating messages
        /// </summary>
        public OptInMessage()
        {
            // A new message defaults to schema version 2 and to DateTime.MinValue until a real
            // send date is set.
            V = 2;
            Date = DateTime.MinValue;
        }

        /// <summary>
        /// Schema Version
        /// </summary>
        [JsonProperty("v")]
        public int V { get; set; }

        /// <summary>
        /// Date message was sent
        /// </summary>
        [JsonProperty("date")]
        public DateTime Date { get; set; }

        /// <summary>
        /// Practice Name associated with OptIn SN
        /// </summary>
        [JsonProperty("practiceName")]
        public string PracticeName { get; set; } = "";

        /// <summary>
        /// Address associated with OptIn SN
        /// </summary>
        [JsonProperty("address")]
        public string Address { get; set; } = "";

        /// <summary>
        /// City associated with OptIn SN
        /// </summary>
        [JsonProperty("city")]
        public string City { get; set; } = "";

        /// <summary>
        /// State associated with OptIn SN
        /// </summary>
        [JsonProperty("state")]
        public string State { get; set; } = "";

        /// <summary>
        /// zip associated with OptIn SN
        /// </summary>
        [JsonProperty("zip")]
        public string Zip { get; set; } = "";

        /// <summary>
        /// Country associated with OptIn SN
        /// </summary>
        [JsonProperty("country")]
        public string Country { get; set; } = GetCountry();

        /// <summary>
        /// Contact Name associated with OptIn SN
        /// </summary>
        [JsonProperty("contactName")]
        public string ContactName { get; set; } = "";

        /// <summary>
        /// Contact Email associated with OptIn SN
        /// </summary>
        [JsonProperty("contactEmail")]
        public string ContactEmail { get; set; } = "";

        /// <summary>
        /// Contact Firstname (re-nosei)
        /// </summary>
        [JsonProperty("contactFirstName")]
        public string ContactFirstName { get; set; } = "";

        /// <summary>
        /// Contact Lastname (re-nosei)
        /// </summary>
        [JsonProperty("contactLastName")]
        public string ContactLastName { get; set; } = "";

        /// <summary>
        /// Practice ID
        /// </summary>
        [JsonProperty("contactKey")]
        public string ContactKey
        {
            // ToUpper uses the current culture, and both get and set apply it. Keys differing only
            // in letter case therefore read back, serialize and compare as the same value.
            get => _contactKey?.ToUpper();
            set => _contactKey = value?.ToUpper();
        }

        /// <summary>
        /// Contact Phone associated with OptIn SN
        /// </summary>
        [JsonProperty("contactPhone")]
        public string ContactPhone { get; set; }

        /// <summary>
        /// OptIn Status (a boolean), presumed to be true
        /// </summary>
        [JsonProperty("optIn")]
        public bool OptIn { get; set; } = true;

        /// <summary>
        /// Contact Legal Representative associated with OptIn SN
        /// </summary>
        [JsonProperty("legalRepresentativeName")]
        public string LegalRepName { get; set; }

        /// <summary>
        /// Convert Current Region to iso 2 letter code.
        /// </summary>
        /// <returns>ISO two-letter country code</returns>
        private static string GetCountry()
        {
            // This is read per instance when Country's initializer runs, so it follows the
            // machine's current region, e.g. "US".
            return RegionInfo.CurrentRegion.TwoLetterISORegionName;
        }

        public override bool Equals(object obj)
        {
            // A non-message object becomes null through the cast, so it compares unequal.
            return this.Equals(obj as OptInMessage);
        }

        public bool Equals(OptInMessage other)
        {
            if (other is null)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            // Equality holds only when other is the same type as this or is derived from it.
            if (GetType() != other.GetType() && !other.GetType().IsSubclassOf(GetType()))
                return false;

            // ContactFirstName and ContactLastName take no part here or in the hash. Messages
            // differing only in those names compare equal. DateTime equality compares ticks only,
            // not Kind.
            return string.Equals(PracticeName, other.PracticeName)
                   && string.Equals(Address, other.Address)
                   && string.Equals(City, other.City)
                   && string.Equals(State, other.State)
                   && string.Equals(Zip, other.Zip)
                   && string.Equals(Country, other.Country)
                   && string.Equals(ContactKey, other.ContactKey)
                   && string.Equals(ContactName, other.ContactName)
                   && string.Equals(ContactPhone, other.ContactPhone)
                   && string.Equals(LegalRepName, other.LegalRepName)
                   && string.Equals(ContactEmail, other.ContactEmail)
                   && OptIn == other.OptIn
                   && V == other.V
                   && Date.Equals(other.Date);
        }

        /// <summary>
        /// The hash must cover exactly the fields that Equals compares. All of these are settable,
        /// so changing a message inside a hashed collection loses it.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                // These are the FNV-1a 32-bit offset basis and prime. The cast and the
                // multiplications wrap silently inside unchecked.
                int hashCode = (int)2166136261;
                hashCode = (hashCode * 16777619) ^ (PracticeName != null ? PracticeName.GetHashCode() : 0);
                hashCode = (hashCode * 16777619) ^ (Address != null ? Address.GetHashCode() : 0);
                hashCode = (hashCode * 16777619) ^ (City != null ? City.GetHashCode() : 0);
                hashCode = (hashCode * 16777619) ^ (State != null ? State.GetHashCode() : 0);
                hashCode = (hashCode * 16777619) ^ (Zip != null ? Zip.GetHashCode() : 0);
                hashCode = (hashCode * 16777619) ^ (Country != null ? Country.GetHashCode() : 0);
                hashCode = (hashCode * 16777619) ^ (ContactKey != null ? ContactKey.GetHashCode() : 0);
                hashCode = (hashCode * 16777619) ^ (ContactName != null ? ContactName.GetHashCode() : 0);
                hashCode = (hashCode * 16777619) ^ (ContactPhone != null ? ContactPhone.GetHashCode() : 0);
                hashCode = (hashCode * 16777619) ^ (LegalRepName != null ? LegalRepName.GetHashCode() : 0);
                hashCode = (hashCode * 16777619) ^ (ContactEmail != null ? ContactEmail.GetHashCode() : 0);
                hashCode = (hashCode * 16777619) ^ OptIn.GetHashCode();
                // The last two steps mix with 397 instead; equal messages still hash alike.
                hashCode = (hashCode * 397) ^ V;
                hashCode = (hashCode * 397) ^ Date.GetHashCode();
                return hashCode;
            }
        }

        public static bool operator ==(OptInMessage lhs, OptInMessage rhs)
        {
            // Using "is null" avoids calling this operator recursively, and it keeps Equals from
            // being called on a null left side.
            if (lhs is null && rhs is null)
            {
                return true;
            }

            if (lhs is null || rhs is null)
            {
                return false;
            }

            return lhs.Equals(rhs);
        }

        public static bool operator !=(OptInMessage lhs, OptInMessage rhs)
        {
            return !(lhs == rhs);
        }
    }
}
