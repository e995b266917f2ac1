using System.Drawing;
using System.Net;
using BrisaVo.SDK.Devices;
using BrisaVo.SDK.Serialization;

namespace BrisaVo.App.Devices
{
    [SerializationGuid("9DEEC836-D6CD-4F89-ACA9-0E2ABA7A4129")]
    [SerializationVersion(1)]
    public class MexSettings : DeviceSettings
    {
        public MexSettings(string serialNumber, Size frameSize, int fps) : base(serialNumber, frameSize, fps)
        {
            BatchModeFps = fps;
        }

        protected MexSettings(MxSerializationInfo info) : base(info)
        {
            ReadingMode = (MexReadingMode)info.GetInt32("readingMode");
            BatchModeFps = info.GetInt32("batchModeFps");
            SenselArea = info.Get("senselArea", 1.0);
        }

        public MexReadingMode ReadingMode { get; set; }

        public int BatchModeFps { get; }

        /// <summary>
        /// Area of one sensel in square inches, so psi over a sensel times the area is pounds.
        /// </summary>
        public double SenselArea { get; set; } = 1;

        /// <summary>
        /// A network device is reached at an IP address ("address:port") instead of a serial port.
        /// </summary>
        public bool IsNetworkDevice()
        {
            return IPAddress.TryParse(Port?.Split(':')[0] ?? "", out _);
        }

        public override void GetObjectData(MxSerializationInfo info)
        {
            base.GetObjectData(info);
            info.AddValue("readingMode", (int)ReadingMode);
            info.AddValue("batchModeFps", BatchModeFps);
            info.AddValue("senselArea", SenselArea);
        }
    }
}
