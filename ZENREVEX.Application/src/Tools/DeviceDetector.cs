using System.Collections.Generic;
using System.Linq;
using BrisaVo.SDK.Devices;

namespace ZENREVEX.Application.Tools
{
    public class DeviceDetector
    {
        private readonly IDevicePortFinder _portFinder;

        public DeviceDetector(IDevicePortFinder portFinder)
        {
            _portFinder = portFinder;
        }

        // One entry per port found; the port scan tells no product id.
        public List<DeviceEntity> Detect()
        {
            return _portFinder.Find()
                .Select(x => new DeviceEntity { Port = x.Port, Serial = x.SerialNumber, ProductId = string.Empty })
                .ToList();
        }
    }
}
