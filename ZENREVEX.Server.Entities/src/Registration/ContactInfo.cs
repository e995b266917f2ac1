/*
 * Plain data holder for a contact's name, email and phone number.
 */
namespace ZENREVEX.Server.Entities.Registration
{
    public class ContactInfo
    {
        public string Name { get; set; }
        public string Email { get; set; }
        public string PhoneNumber { get; set; }
    }
}
