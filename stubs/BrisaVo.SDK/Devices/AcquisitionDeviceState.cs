// Stand-in for the device maker's SDK: where a device is in its connect / start / stop cycle.
namespace BrisaVo.SDK.Devices
{
    public enum AcquisitionDeviceState
    {
        Disconnected,
        Connected,
        Running,
        /// <summary>
        /// Reading failed; the error is the device's LastError.
        /// </summary>
        Faulted
    }
}
