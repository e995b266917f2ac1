/*
 * Holds the registration form's fields for data binding and reports errors per field through
 * IDataErrorInfo. All properties keep their values in one dictionary keyed by property name, and
 * each setter raises PropertyChanged for that name. Validation checks that required fields are not
 * empty and that Email and Phone pass FormValidationUtils.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using ZENREVEX.Application.Views.Registration;

namespace ZENREVEX.Application.Tools
{
    public class FormEntries : INotifyPropertyChanged, IDataErrorInfo
    {
        // The registration fields that must be filled, with the names their labels show.
        private static readonly Dictionary<string, string> _required = new Dictionary<string, string>
        {
            { nameof(Contact), "Contact" }, { nameof(Company), "Company" }, { nameof(Email), "Email" },
            { nameof(Phone), "Phone" }, { nameof(Address1), "Address" }, { nameof(City), "City" },
            { nameof(State), "State" }, { nameof(Zip), "Zip" }, { nameof(Country), "Country" },
            { nameof(PlaceOfPurchase), "Place of purchase" }
        };

        /// <summary>
        /// Fields that were never set read as null, which the required check treats the same as
        /// empty.
        /// </summary>
        private readonly Dictionary<string, string> _values = new Dictionary<string, string>();

        public event PropertyChangedEventHandler PropertyChanged;

        public string Company { get => Get(); set => Set(value); }
        public string Address1 { get => Get(); set => Set(value); }
        public string Address2 { get => Get(); set => Set(value); }
        public string City { get => Get(); set => Set(value); }
        public string State { get => Get(); set => Set(value); }
        public string Zip { get => Get(); set => Set(value); }
        public string Country { get => Get(); set => Set(value); }
        public string Phone { get => Get(); set => Set(value); }
        public string Email { get => Get(); set => Set(value); }
        public string Contact { get => Get(); set => Set(value); }
        public string PlaceOfPurchase { get => Get(); set => Set(value); }
        public string Weight { get => Get(); set => Set(value); }
        public string Usage { get => Get(); set => Set(value); }
        public string Description { get => Get(); set => Set(value); }

        /// <summary>
        /// No form-wide error is reported, only errors for single fields.
        /// </summary>
        string IDataErrorInfo.Error => null;

        string IDataErrorInfo.this[string columnName]
        {
            get
            {
                // Fields outside _required, such as Address2, Weight, Usage and Description, never
                // report an error.
                if (!_required.TryGetValue(columnName, out var label))
                {
                    return null;
                }

                var value = Get(columnName);
                if (string.IsNullOrEmpty(value))
                {
                    // For an empty Address1 this reads "Address" is a required field., using the
                    // label rather than the property name.
                    return "\"" + label + "\" is a required field.";
                }

                // && binds tighter than ||, so this means (Email and invalid) or (Phone and
                // invalid); other fields skip the format checks.
                if (columnName == nameof(Email) && !FormValidationUtils.IsEmailValid(value)
                    || columnName == nameof(Phone) && !FormValidationUtils.IsPhoneValid(value))
                {
                    return "\"" + label + "\" is invalid.";
                }

                return null;
            }
        }

        /// <summary>
        /// CallerMemberName fills in the calling property's name, so a new field needs only Get()
        /// and Set(value) in its accessors.
        /// </summary>
        private string Get([CallerMemberName] string name = null)
        {
            return _values.TryGetValue(name, out var value) ? value : null;
        }

        private void Set(string value, [CallerMemberName] string name = null)
        {
            // PropertyChanged fires on every set, even when the value is unchanged.
            _values[name] = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
