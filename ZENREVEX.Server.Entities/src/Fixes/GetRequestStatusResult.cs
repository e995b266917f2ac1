/*
 * Response payload with a success flag and whether the fix result is ready.
 */
namespace ZENREVEX.Server.Entities.Fixes
{
    public class GetRequestStatusResult
    {
        public bool Ok { get; set; }
        public bool IsFixResultReady { get; set; }
    }
}
