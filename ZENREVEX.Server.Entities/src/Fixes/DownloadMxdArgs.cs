/*
 * Request payload naming, by identifier, the fix request whose MXD file is downloaded.
 */
namespace ZENREVEX.Server.Entities.Fixes
{
    public class DownloadMxdArgs
    {
        public string FixRequestId { get; set; }
    }
}
