using IotConsent;
using Xunit;

namespace Iot.Tests
{
    public class ConsentTests
    {
        [Fact]
        public void ContactKey_DerivedFromMac_ParsesBackAndValidates()
        {
            // A MAC-derived code is three groups of four upper-case letters or digits.
            var derived = ContactCode.FromMacAddress("00-1A-2B-3C-4D-5E").ToString();

            Assert.Equal(ContactCode.ValidLength, derived.Length);
            Assert.Matches("^[0-9A-Z]{4}-[0-9A-Z]{4}-[0-9A-Z]{4}$", derived);
            Assert.True(new ContactCode(derived).IsValid);
            Assert.Equal(derived, new ContactCode(derived).ToString());
            Assert.True(new ContactCode("001T-XN61-ZQ57").IsValid);
            // Dashes are optional when a code is parsed.
            Assert.True(new ContactCode("001TXN61ZQ57").IsValid);
        }

        /// <summary>
        /// Null is expected to read as invalid, not to throw.
        /// </summary>
        [Theory]
        [InlineData("001T-XN61-ZQ58")] // wrong checksum digit
        [InlineData("010T-XN61-ZQ57")] // swapped digits
        [InlineData("001T-XN61")]      // too short
        [InlineData(null)]
        public void ContactKey_WithWrongCheckDigitsOrFormat_IsInvalid(string key)
        {
            Assert.False(new ContactCode(key).IsValid);
        }

        [Fact]
        public void ContactKey_FromInvalidMac_IsEmptyAndInvalid()
        {
            // A MAC that cannot be parsed gives an empty, invalid code instead of an exception.
            var code = ContactCode.FromMacAddress("N/A");
            Assert.False(code.IsValid);
            Assert.Equal(string.Empty, code.ToString());
        }
    }
}
