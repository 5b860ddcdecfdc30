/*
 * One country entry for a combo box: display text plus an ISO two-letter code.
 */
namespace GarreNo.Model
{
    public class CountryComboItem
    {
        public string DisplayName { get; set; }
        public string IsoTwoLetterCode { get; set; }
    }
}
