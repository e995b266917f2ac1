/*
 * Reads player display settings from a device and picks the raw or calibrated variant of the
 * threshold range and the colour palette by the settings' ShowCalibrated flag. GetPlayerSettings
 * tolerates devices that are not IMexDevice. The range and palette helpers dereference its result,
 * so they need a device whose settings pack and player settings are present.
 */
using BrisaVo.App.Calibration;
using BrisaVo.App.Devices;
using BrisaVo.App.Settings;
using BrisaVo.App.Visualization;
using BrisaVo.SDK.Devices;

namespace BrisaVo.App.Extensions
{
    public static class DeviceExtension
    {
        public static SessionPlayerSettings GetPlayerSettings(this IDevice device)
        {
            // Yields null instead of throwing when the device is not an IMexDevice or has no
            // settings pack.
            return (device as IMexDevice)?.SettingsPack?.PlayerSettings;
        }

        public static ThresholdRange GetActiveRange(this IMexDevice device)
        {
            if (device.GetPlayerSettings().ShowCalibrated == false)
            {
                return device.SettingsPack.PlayerSettings.RangeRaw;
            }
            return device.SettingsPack.PlayerSettings.RangeCal;
        }

        public static ColorPalette GetActivePalette(this IMexDevice device)
        {
            if (device.GetPlayerSettings().ShowCalibrated == false)
            {
                return device.SettingsPack.PlayerSettings.PaletteRaw;
            }
            return device.SettingsPack.PlayerSettings.PaletteCal;
        }

        public static ICalibrationComponent GetCalibrationComponent(this IMexDevice device)
        {
            return CalibrationComponentFactory.Create(device);
        }
    }
}
