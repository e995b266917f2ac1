// Stand-in for the device maker's SDK: a sensor found on a port by the port scan.
namespace BrisaVo.SDK.Devices
{
    public class DeviceLocation
    {
        public DeviceLocation(string port, string serialNumber, string firmware, int index)
        {
            Port = port;
            SerialNumber = serialNumber;
        }

        public string Port { get; }
        public string SerialNumber { get; }
    }
}
