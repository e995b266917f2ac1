// Stand-in for the TouchlessLib webcam library, on a machine with no camera: it finds no cameras.
using System;
using System.Collections.Generic;

namespace TouchlessLib
{
    public class TouchlessMgr : IDisposable
    {
        public IList<Camera> Cameras { get; } = new List<Camera>();

        public Camera CurrentCamera { get; set; }

        public void Dispose()
        {
        }
    }
}
