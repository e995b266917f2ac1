/*
 * Response payload carrying downloaded MXD bytes, their file name, a success flag and a user
 * message.
 */
namespace ZENREVEX.Server.Entities.Fixes
{
    public class DownloadMxdResult
    {
        public byte[] MxdFileData { get; set; }
        public string FileName { get; set; }
        public bool Ok { get; set; }
        public string UserMessage { get; set; }
    }
}
