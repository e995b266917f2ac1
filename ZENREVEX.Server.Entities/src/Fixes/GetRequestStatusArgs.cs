/*
 * Request payload naming, by identifier, the fix request whose status is queried.
 */
namespace ZENREVEX.Server.Entities.Fixes
{
    public class GetRequestStatusArgs
    {
        public string FixRequestId { get; set; }
    }
}
