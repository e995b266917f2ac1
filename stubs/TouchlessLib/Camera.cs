// Stand-in for the TouchlessLib webcam library: a camera as its callers see it (no camera is ever found here).
using System;

namespace TouchlessLib
{
    public class Camera
    {
        public int CaptureWidth { get; set; }

        public int CaptureHeight { get; set; }

        public int Fps { get; set; }

        // No camera is found here, so none ever captures a picture.
        public event EventHandler<CameraEventArgs> OnImageCaptured
        {
            add { }
            remove { }
        }
    }
}
