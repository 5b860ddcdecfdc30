/*
 * Checks that a bound value parses as an email address by constructing a MailAddress from it. Any
 * exception is turned into the localized invalid-email error, including the one for a non-string
 * value, which arrives as null.
 */
using System.Globalization;
using System.Net.Mail;
using System.Windows.Controls;
using GarreNo.Interface;
using GarreNo.Properties;

namespace GarreNo.ValidationRules;

public class EmailValidationRule : IValidationRule
{
    public string FieldName { get; set; }

    public ValidationResult Validate(object value, CultureInfo cultureInfo)
    {
        try
        {
            new MailAddress(value as string);
            return ValidationResult.ValidResult;
        }
        catch
        {
            return new ValidationResult(false, Resources.InvalidEmail_txt);
        }
    }
}
