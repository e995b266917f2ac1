// Stand-in for the device maker's SDK: the scan of the serial ports, over the simulated sensors (see
// SimulatedSensor for the setting that names them).
using System.Collections.Generic;
using System.Linq;

namespace BrisaVo.SDK.Devices
{
    public class DevicePortFinder : IDevicePortFinder
    {
        public IEnumerable<DeviceLocation> Find()
        {
            return SimulatedSensor.Ports()
                .Select((x, i) => new DeviceLocation(x.Key, x.Value, "7.00", i))
                .ToList();
        }
    }
}
