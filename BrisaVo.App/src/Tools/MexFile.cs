/*
 * A file path with its content type, a derived name and deletion.
 */
using System.IO;

namespace BrisaVo.App.Tools
{
    public class MexFile
    {
        public string Path { get; set; }

        /// <summary>
        /// File name without directory or extension.
        /// </summary>
        public string Name => System.IO.Path.GetFileNameWithoutExtension(Path);

        public FileContentType ContentType { get; set; }

        public void Delete()
        {
            // A missing file is skipped rather than deleted.
            if (DoesExist())
                File.Delete(Path);
        }

        private bool DoesExist()
        {
            return File.Exists(Path);
        }
    }
}
