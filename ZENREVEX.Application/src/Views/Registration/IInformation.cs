/*
 * Read-only registration details: company, two address lines, city, state, zip, country, phone,
 * email, contact and place of purchase.
 */
namespace ZENREVEX.Application.Views.Registration
{
    public interface IInformation
    {
        string Company { get; }
        string Address1 { get; }
        string Address2 { get; }
        string City { get; }
        string State { get; }
        string Zip { get; }
        string Country { get; }
        string Phone { get; }
        string Email { get; }
        string Contact { get; }
        string PlaceOfPurchase { get; }
    }
}
