/*
 * Request payload naming, by identifier, the fix request whose upload is finished.
 */
namespace ZENREVEX.Server.Entities.Fixes
{
    public class FinishUploadArgs
    {
        public string FixRequestId { get; set; }
    }
}
