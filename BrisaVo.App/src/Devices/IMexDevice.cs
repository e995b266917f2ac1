/*
 * Mat device contract: the SDK device plus a settings pack and a way to clone itself.
 */
using BrisaVo.App.Settings;
using BrisaVo.SDK.Devices;

namespace BrisaVo.App.Devices
{
    public interface IMexDevice : IDevice
    {
        SettingsPack SettingsPack { get; }
        IMexDevice Clone();
    }
}
