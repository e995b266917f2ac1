/*
 * Request payload pairing a license identifier with machine information strings for
 * authentication.
 */
namespace ZENREVEX.Server.Entities.Authentication
{
    public class AuthenticateArgs
    {
        public string LicenseId { get; set; }
        public string MachineInfo { get; set; }
    }
}
