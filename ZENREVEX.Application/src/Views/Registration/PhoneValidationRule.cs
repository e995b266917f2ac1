/*
 * Checks a bound value as a phone number. Null or empty text fails as required. Other text fails
 * as invalid unless FormValidationUtils.IsPhoneValid accepts it, and both messages name FieldName.
 */
using System.Globalization;
using System.Windows.Controls;

namespace ZENREVEX.Application.Views.Registration
{
    public class PhoneValidationRule : ValidationRule
    {
        public string FieldName { get; set; } = "Field";

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            string sValue = string.Empty;
            if (value != null)
            {
                sValue = value.ToString();
            }

            if (!string.IsNullOrEmpty(sValue))
            {
                if (FormValidationUtils.IsPhoneValid(sValue))
                {
                    return new ValidationResult(true, null);
                }
                // This is reached only for non-empty text that the phone check rejects, including
                // text that is only whitespace.
                var errorValid = "\"" + FieldName + "\" is invalid.";
                return new ValidationResult(false, errorValid);
            }
            var error = "\"" + FieldName + "\" is required.";
            return new ValidationResult(false, error);
        }
    }
}
