/*
 * Checks a bound value as a phone number with libphonenumber, parsing with "US" as the default
 * region so numbers without a country prefix are read as US numbers.
 */
using GarreNo.Interface;
using GarreNo.Properties;
using PhoneNumbers;
using System.Globalization;
using System.Windows.Controls;

namespace GarreNo.ValidationRules;

public class PhoneNumberValidationRule : IValidationRule
{
    public ValidationResult Validate(object value, CultureInfo cultureInfo)
    {
        var number = value?.ToString();
        if (!string.IsNullOrWhiteSpace(number))
            try
            {
                var util = PhoneNumberUtil.GetInstance();
                var pn = util.Parse(number, "US");
                if (util.IsValidNumber(pn))
                    return ValidationResult.ValidResult;
                return new ValidationResult(false, Resources.InvalidPhonenumber_txt);
            }
            catch (NumberParseException ex)
            {
                // Parse failures return the library's own exception text rather than the localized
                // message.
                return new ValidationResult(false, ex.Message);
            }

        // Null, empty or whitespace input returns null instead of a ValidationResult.
        return null;
    }
}
