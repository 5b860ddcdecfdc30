/*
 * Internal contract with the same Validate signature as WPF's ValidationRule, returning its
 * ValidationResult.
 */
using System.Globalization;
using System.Windows.Controls;

namespace GarreNo.Interface
{
    interface IValidationRule
    {
        ValidationResult Validate(object value, CultureInfo cultureInfo);
    }
}
