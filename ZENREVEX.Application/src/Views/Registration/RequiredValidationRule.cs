/*
 * Fails with a required-field message naming FieldName when the value is null or its ToString
 * result is empty, and passes everything else.
 */
using System.Globalization;
using System.Windows.Controls;

namespace ZENREVEX.Application.Views.Registration
{
    public class RequiredValidationRule : ValidationRule
    {
        public string FieldName { get; set; } = "Field";

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            string sValue = string.Empty;
            if (value != null)
            {
                sValue = value.ToString();
            }

            // Whitespace counts as content: a value of " " passes, because only IsNullOrEmpty is
            // checked.
            if (string.IsNullOrEmpty(sValue))
            {
                var error = "\"" + FieldName + "\" is a required field.";
                return new ValidationResult(false, error);
            }
            return new ValidationResult(true, null);
        }
    }
}
