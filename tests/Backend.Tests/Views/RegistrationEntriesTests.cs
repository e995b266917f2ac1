/*
 * Tests FormEntries validation through the IDataErrorInfo indexer. A fully filled form returns
 * null for every field, while a blank contact, an email without an at sign and a too-short phone
 * each give a specific message.
 */
using System.ComponentModel;
using Xunit;
using ZENREVEX.Application.Tools;

namespace Backend.Tests.Views
{
    public class RegistrationEntriesTests
    {
        /// <summary>
        /// Fills every field except Address2, which the first test still expects to report no
        /// error.
        /// </summary>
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
            // Reflection replaces one valid property, chosen by name, with the bad value.
            typeof(FormEntries).GetProperty(field).SetValue(entries, value);

            Assert.Equal(error, ((IDataErrorInfo)entries)[field]);
        }
    }
}
