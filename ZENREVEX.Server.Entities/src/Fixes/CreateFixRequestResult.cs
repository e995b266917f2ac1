/*
 * Response payload returning the identifier string of a newly created fix request.
 */
namespace ZENREVEX.Server.Entities.Fixes
{
    public class CreateFixRequestResult
    {
        public string FixRequestId { get; set; }
    }
}
