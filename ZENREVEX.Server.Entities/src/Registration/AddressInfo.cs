/*
 * Plain data holder for a postal address with two street lines and no validation.
 */
namespace ZENREVEX.Server.Entities.Registration
{
    public class AddressInfo
    {
        public string StreetAddress1 { get; set; }
        public string StreetAddress2 { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Zip { get; set; }
        public string Country { get; set; }
    }
}
