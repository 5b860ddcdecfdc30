/*
 * Flags a field as required when its value is null, becomes a blank string, or equals an optional
 * placeholder value. The static helper returns the localized message or an empty string, and
 * Validate maps that onto a ValidationResult.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using GarreNo.Interface;
using GarreNo.Properties;

namespace GarreNo.ValidationRules;

public class RequiredValidationRule : IValidationRule
{
    public string FieldName { get; set; }

    public static string GetErrorMessage(string fieldName, object fieldValue, object nullValue = null)
    {
        var message = string.Empty;
        // A placeholder counts as missing: with nullValue 0 and fieldValue 0, boxed Equals is true
        // and the message is set.
        if (nullValue != null && nullValue.Equals(fieldValue))
            message = String.Format(Resources.IsRequired_0_txt, fieldName);
        if (fieldValue == null || string.IsNullOrWhiteSpace(fieldValue.ToString()))
            message = String.Format(Resources.IsRequired_0_txt, fieldName);

        return message;
    }

    public ValidationResult Validate(object value, CultureInfo cultureInfo)
    {
        // No placeholder is passed here, so only null or blank values fail.
        var errorMessage = GetErrorMessage(FieldName, value);
        if (!string.IsNullOrEmpty(errorMessage))
            return new ValidationResult(false, errorMessage);
        return ValidationResult.ValidResult;
    }
}
