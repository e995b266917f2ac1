/*
 * Request payload querying registration status by device serial number string.
 */
namespace ZENREVEX.Server.Entities.Registration
{
    public class GetRegistrationStatusArgs
    {
        public string SerialNumber { get; set; }
    }
}
