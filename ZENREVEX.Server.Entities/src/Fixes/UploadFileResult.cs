/*
 * Response payload for a file upload with a success flag and string error code.
 */
namespace ZENREVEX.Server.Entities.Fixes
{
    public class UploadFileResult
    {
        public bool Ok { get; set; }
        public string ErrorCode { get; set; }
    }
}
