using System.Collections.Generic;
using System.IO;
using GarreNo.Model;
using Newtonsoft.Json;

namespace GarreNo.Services
{
    /// <summary>
    /// The countries offered in the account form, read once from countries.json (a JSON array of
    /// objects with DisplayName and a unique IsoTwoLetterCode).
    /// </summary>
    public class CountryCodeProvider
    {
        public CountryCodeProvider(string countriesFile)
        {
            CountryComboItems = JsonConvert.DeserializeObject<List<CountryComboItem>>(File.ReadAllText(countriesFile));
        }

        public IEnumerable<CountryComboItem> CountryComboItems { get; }
    }
}
