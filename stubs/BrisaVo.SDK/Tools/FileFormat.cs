// Stand-in for the device maker's SDK: its file extensions (without the dot): a device with its settings,
// a session, a sensor calibration and a pack of sessions.
using System;
using System.IO;

namespace BrisaVo.SDK.Tools
{
    public static class FileFormat
    {
        public const string Mxd = "mxd";
        public const string Mxs = "mxs";
        public const string Mxc = "mxc";
        public const string Spd = "spd";

        public static bool IsCsv(string path)
        {
            return string.Equals(Path.GetExtension(path), ".csv", StringComparison.OrdinalIgnoreCase);
        }
    }
}
