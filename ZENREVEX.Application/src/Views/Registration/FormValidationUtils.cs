/*
 * Checks registration input: a loose email shape test, and a phone test that pairs a character
 * regex with a digit count.
 */
using System.Linq;
using System.Text.RegularExpressions;

namespace ZENREVEX.Application.Views.Registration
{
    public static class FormValidationUtils
    {
        private static readonly Regex _email = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s]+$");
        private static readonly Regex _phone = new Regex(@"^\+?[\d\s\-().]+$");

        public static bool IsEmailValid(string email)
        {
            return email != null && _email.IsMatch(email);
        }

        // Digits with the usual separators and an optional leading +; 7 to 15 digits.
        public static bool IsPhoneValid(string phone)
        {
            if (phone == null || !_phone.IsMatch(phone))
            {
                return false;
            }

            // For example, +1 (555) 123-4567 has 11 digits and passes; a string of separators only
            // matches the regex but has no digits and fails.
            int digits = phone.Count(char.IsDigit);
            return digits >= 7 && digits <= 15;
        }
    }
}
