// Stand-in for the device maker's SDK: what a session keeps of the device it was recorded on.
using System.Drawing;

namespace BrisaVo.SDK.Devices
{
    public class DeviceInfo : IDeviceInfo
    {
        public DeviceInfo(Size frameSize)
        {
            FrameSize = frameSize;
        }

        public Size FrameSize { get; }
    }
}
