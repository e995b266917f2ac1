// Stand-in for the device maker's SDK: makes the port scan.
namespace BrisaVo.SDK.Devices
{
    public class DevicePortFinderFactory
    {
        public IDevicePortFinder Create()
        {
            return new DevicePortFinder();
        }
    }
}
