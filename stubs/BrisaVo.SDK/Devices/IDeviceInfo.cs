// Stand-in for the device maker's SDK: what a session keeps of the device it was recorded on.
using System.Drawing;

namespace BrisaVo.SDK.Devices
{
    public interface IDeviceInfo
    {
        Size FrameSize { get; }
    }
}
