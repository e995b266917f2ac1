// Stand-in for the TouchlessLib webcam library: the captured picture handed to OnImageCaptured.
using System;
using System.Drawing;

namespace TouchlessLib
{
    public class CameraEventArgs : EventArgs
    {
        public Bitmap Image { get; }
    }
}
