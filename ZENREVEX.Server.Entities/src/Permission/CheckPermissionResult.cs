/*
 * Response payload with a success flag, a permission-granted flag and a user message.
 */
namespace ZENREVEX.Server.Entities.Permission
{
    public class CheckPermissionResult
    {
        public bool Ok { get; set; }
        public bool IsPermissionGranted { get; set; }
        public string UserMessage { get; set; }
    }
}
