// Stand-in for the AviFile library (an AVI writer over Windows' Video for Windows), which is not here:
// it writes no file; only the members the program calls.
using System.Drawing;

namespace AviFile
{
    public class AviManager
    {
        public AviManager(string fileName, bool open)
        {
        }

        public VideoStream AddVideoStream(bool compress, double frameRate, Bitmap firstFrame)
        {
            return new VideoStream();
        }

        public void Close()
        {
        }
    }
}
