/*
 * Response payload reporting registration, whether the request was processed, and a message
 * string.
 */
namespace ZENREVEX.Server.Entities.Registration
{
    public class GetRegistrationStatusResult
    {
        public bool IsRegistered { get; set; }
        public bool IsRequestProcessed { get; set; }
        public string Message { get; set; }
    }
}
