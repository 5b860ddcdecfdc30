/*
 * Limits a bound string to MaxLength characters. The static helper builds the localized limit
 * message or returns an empty string, and Validate turns a non-empty message into a failed result.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using GarreNo.Interface;
using GarreNo.Properties;

namespace GarreNo.ValidationRules;

public class StringLengthValidationRule : IValidationRule
{
    public static string GetErrorMessage(string fieldName, string fieldValue, int maxLength)
    {
        var message = string.Empty;
        // For null, the lifted comparison is false, so null or non-string values pass. With
        // maxLength 5, "abcdef" (6) fails and "abcde" passes.
        if (fieldValue?.Length > maxLength)
            message = String.Format(Resources.MaxCharacterLimit_0_1_txt, fieldName, maxLength);

        return message;
    }

    public int MaxLength { get; set; }
    public string FieldName { get; set; }

    public ValidationResult Validate(object value, CultureInfo cultureInfo)
    {
        var validationMessage = GetErrorMessage(FieldName, value as string, MaxLength);
        return String.IsNullOrEmpty(validationMessage) ? ValidationResult.ValidResult : new ValidationResult(false, validationMessage);
    }
}
