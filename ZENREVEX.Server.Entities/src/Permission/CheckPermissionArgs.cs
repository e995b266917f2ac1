/*
 * Request payload asking for permission by device serial number string.
 */
namespace ZENREVEX.Server.Entities.Permission
{
    public class CheckPermissionArgs
    {
        public string SerialNumber { get; set; }
    }
}
