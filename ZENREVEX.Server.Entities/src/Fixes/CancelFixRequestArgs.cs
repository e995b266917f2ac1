/*
 * Request payload naming, by string identifier, the fix request to cancel.
 */
namespace ZENREVEX.Server.Entities.Fixes
{
    public class CancelFixRequestArgs
    {
        public string FixRequestId { get; set; }
    }
}
