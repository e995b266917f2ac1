/*
 * Carries a single success flag for a server API response, false unless set.
 */
namespace ZENREVEX.Server.Entities
{
    public class ApiResult
    {
        public bool Ok { get; set; }
    }
}
