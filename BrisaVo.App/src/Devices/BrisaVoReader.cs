using BrisaVo.App.Settings;
using BrisaVo.SDK.Devices;
using BrisaVo.SDK.Serialization;

namespace BrisaVo.App.Devices
{
    /// <summary>
    /// The sensor mat on its serial port, read through the SDK's device.
    /// </summary>
    [SerializationGuid("2B9E1CC8-9465-4224-91B4-F4E47B0B4520")]
    [SerializationVersion(1)]
    public class BrisaVoReader : SensorDevice, IMexDevice
    {
        public BrisaVoReader(MexSettings settings) : base(settings)
        {
        }

        protected BrisaVoReader(MxSerializationInfo info) : base(info)
        {
        }

        public SettingsPack SettingsPack { get; private set; } = new SettingsPack();

        /// <summary>
        /// The same mat with its own reading state; it shares the settings.
        /// </summary>
        public IMexDevice Clone()
        {
            return new BrisaVoReader((MexSettings)Settings) { FileName = FileName, SettingsPack = SettingsPack };
        }
    }
}
