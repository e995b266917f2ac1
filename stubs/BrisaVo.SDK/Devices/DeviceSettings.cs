// Stand-in for the device maker's SDK: the settings a device is saved with in its .mxd file.
using System.Drawing;
using BrisaVo.SDK.Calibration;
using BrisaVo.SDK.Serialization;

namespace BrisaVo.SDK.Devices
{
    [SerializationGuid("E510E606-C723-4860-A0D7-A08065696689")]
    [SerializationVersion(1)]
    public class DeviceSettings : IMxSerializable
    {
        public DeviceSettings(string serialNumber, Size frameSize, int fps)
        {
            SerialNumber = serialNumber;
            FrameSize = frameSize;
            Fps = fps;
        }

        protected DeviceSettings(MxSerializationInfo info)
        {
            Port = info.GetString("port");
            SerialNumber = info.GetString("serialNumber");
            FrameSize = new Size(info.GetInt32("width"), info.GetInt32("height"));
            Fps = info.GetInt32("fps");
            Cal = (ISensorCalibration)info.GetValue("cal");
            UseSensorCalibration = info.GetBoolean("useSensorCalibration");
        }

        /// <summary>
        /// The serial port; a dual device joins its two ports with '|'.
        /// </summary>
        public string Port { get; set; }
        public string SerialNumber { get; }
        public Size FrameSize { get; }
        /// <summary>
        /// Frames per second the sensor is read at.
        /// </summary>
        public int Fps { get; }
        public ISensorCalibration Cal { get; }
        public bool UseSensorCalibration { get; set; }

        public virtual void GetObjectData(MxSerializationInfo info)
        {
            info.AddValue("port", Port);
            info.AddValue("serialNumber", SerialNumber);
            info.AddValue("width", FrameSize.Width);
            info.AddValue("height", FrameSize.Height);
            info.AddValue("fps", Fps);
            info.AddValue("cal", Cal);
            info.AddValue("useSensorCalibration", UseSensorCalibration);
        }
    }
}
