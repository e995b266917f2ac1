/*
 * Validates a combo box selection. A null value fails with a required-field message naming
 * FieldName, and so does a ComboBoxItem whose Content is null or converts to an empty string. Any
 * other value passes, including objects that are not ComboBoxItems.
 */
using System.Globalization;
using System.Windows.Controls;

namespace ZENREVEX.Application.Views.Registration
{
    public class ComboBoxError : ValidationRule
    {
        public string FieldName { get; set; } = "Field";

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            if (value == null || (value as ComboBoxItem) != null)
            {
                if (string.IsNullOrEmpty((value as ComboBoxItem)?.Content?.ToString()))
                {
                    var errorValue = "\"" + FieldName + "\" is a required field.";
                    return new ValidationResult(false, errorValue);
                }
            }
            else
            {
                return new ValidationResult(true, null);
            }
            return new ValidationResult(true, null);
        }
    }
}
