using System.ComponentModel;
using Newtonsoft.Json;
using Xunit;
using ZENREVEX.Application.Tools;
using ZENREVEX.Application.Views.Registration;

namespace Backend.Tests.Views
{
    public class RegistrationEntriesTests
    {
        private static FormEntries Filled()
        {
            return new FormEntries
            {
                Contact = "Ann Lee", Company = "Acme", Email = "ann@acme.example", Phone = "+1 (555) 010-2030",
                Address1 = "1 Main St", City = "Springfield", State = "IL", Zip = "62701", Country = "US",
                PlaceOfPurchase = "Store"
            };
        }

        [Fact]
        public void FilledRegistrationFormHasNoErrors()
        {
            IDataErrorInfo entries = Filled();

            foreach (var field in new[] { "Contact", "Company", "Email", "Phone", "Address1", "Address2", "City",
                         "State", "Zip", "Country", "PlaceOfPurchase" })
            {
                Assert.Null(entries[field]);
            }
        }

        [Theory]
        [InlineData("Contact", "", "\"Contact\" is a required field.")]
        [InlineData("Email", "ann.acme.example", "\"Email\" is invalid.")]
        [InlineData("Phone", "555-01", "\"Phone\" is invalid.")]
        public void RegistrationFieldIsChecked(string field, string value, string error)
        {
            var entries = Filled();
            typeof(FormEntries).GetProperty(field).SetValue(entries, value);

            Assert.Equal(error, ((IDataErrorInfo)entries)[field]);
        }

        [Fact]
        public void ContactFileRoundTripsWithOnlyTheEntries()
        {
            var entries = Filled();
            entries.Weight = "154";

            var json = JsonConvert.SerializeObject(entries);
            var read = JsonConvert.DeserializeObject<FormEntries>(json);

            Assert.DoesNotContain("Error", json);
            Assert.Equal("ann@acme.example", read.Email);
            Assert.Equal("154", read.Weight);
            Assert.Null(read.Description);
        }

        [Theory]
        [InlineData("555-0102", true)]
        [InlineData("1234567890123456", false)]
        [InlineData("555-CALL-NOW", false)]
        public void PhoneIsValidated(string phone, bool valid)
        {
            Assert.Equal(valid, FormValidationUtils.IsPhoneValid(phone));
        }
    }
}
