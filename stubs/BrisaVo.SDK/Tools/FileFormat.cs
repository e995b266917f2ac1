// Stand-in for the device maker's SDK: its file extensions (without the dot).
using System;
using System.IO;

namespace BrisaVo.SDK.Tools
{
    public static class FileFormat
    {
        /// <summary>
        /// A device with its settings.
        /// </summary>
        public const string Mxd = "mxd";
        /// <summary>
        /// A session.
        /// </summary>
        public const string Mxs = "mxs";
        /// <summary>
        /// A sensor calibration.
        /// </summary>
        public const string Mxc = "mxc";
        /// <summary>
        /// A pack of sessions.
        /// </summary>
        public const string Spd = "spd";

        public static bool IsCsv(string path)
        {
            return string.Equals(Path.GetExtension(path), ".csv", StringComparison.OrdinalIgnoreCase);
        }
    }
}
