// Stand-in for the AviFile library (an AVI writer over Windows' Video for Windows): a video stream that
// takes frames and writes nothing.
using System.Drawing;

namespace AviFile
{
    public class VideoStream
    {
        public void AddFrame(Bitmap frame)
        {
        }

        public void GetFrameClose()
        {
        }
    }
}
