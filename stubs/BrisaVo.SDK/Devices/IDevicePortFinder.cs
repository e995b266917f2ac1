// Stand-in for the device maker's SDK: the scan of the serial ports for sensors.
using System.Collections.Generic;

namespace BrisaVo.SDK.Devices
{
    public interface IDevicePortFinder
    {
        IEnumerable<DeviceLocation> Find();
    }
}
