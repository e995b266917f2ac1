/*
 * Pairs a file name with its raw bytes for handing file content around.
 */
namespace BrisaVo.App.Tools
{
    public class FileContent
    {
        public string FileName { get; set; }
        public byte[] FileData { get; set; }
    }
}
