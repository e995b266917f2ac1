/*
 * Checks a bound value as an email address. Null or empty text fails as required, and non-empty
 * text fails as invalid when FormValidationUtils.IsEmailValid rejects it.
 */
using System.Globalization;
using System.Windows.Controls;

namespace ZENREVEX.Application.Views.Registration
{
    public class EmailValidationRule : ValidationRule
    {
        public string FieldName { get; set; } = "Field";

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            string sValue = string.Empty;
            if (value != null)
            {
                sValue = value.ToString();
            }

            // Whitespace-only text is not empty here, so it reaches the email check instead of
            // getting the required message.
            if (!string.IsNullOrEmpty(sValue))
            {
                if (FormValidationUtils.IsEmailValid(sValue))
                {
                    return new ValidationResult(true, null);
                }
                var errorValid = "\"" + FieldName + "\" is invalid.";
                return new ValidationResult(false, errorValid);
            }
            var error = "\"" + FieldName + "\" is required.";
            return new ValidationResult(false, error);
        }
    }
}
