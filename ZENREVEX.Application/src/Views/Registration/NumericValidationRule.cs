/*
 * Accepts any value whose text parses as a double. Null, empty or non-numeric text is rejected
 * with a message naming FieldName.
 */
using System.Globalization;
using System.Windows.Controls;

namespace ZENREVEX.Application.Views.Registration
{
    public class NumericValidationRule : ValidationRule
    {
        public string FieldName { get; set; } = "Field";

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            var error = "\"" + FieldName + "\" is a numeric field.";
            // This TryParse overload reads decimal and group separators by the thread's current
            // culture, not by the cultureInfo argument.
            if (!double.TryParse(value?.ToString(), out var num))
            {
                return new ValidationResult(false, error);
            }
            return new ValidationResult(true, null);
        }
    }
}
