/*
 * Serializes devices with the SDK binary serializer, either to a byte array or to a file. Save
 * without a path builds the file path from the device's FileName: a rooted name is used as it is,
 * otherwise the name is placed in the configured Devices folder.
 */
using System.IO;
using BrisaVo.App.Devices;
using BrisaVo.SDK.Devices;
using BrisaVo.SDK.Api;
using BrisaVo.SDK.Tools;
using ZENREVEX.Application.AppCore.Configs;

namespace ZENREVEX.Application.AppCore.Extensions
{
    public static class DeviceExtension
    {
        public static void Save(this IDevice device)
        {
            if (device == null)
            {
                return;
            }

            var filePath = GetDeviceFilePath(device);
            Save(device, filePath);
        }

        public static byte[] ToArray(this IDevice device)
        {
            var serializer = SdkServiceLocator.Serializer();
            using (var mem = new MemoryStream())
            {
                serializer.Serialize(mem, device);
                return mem.ToArray();
            }
        }

        public static void Save(this IDevice device, string filePath)
        {
            if (device == null)
            {
                return;
            }

            var serializer = SdkServiceLocator.Serializer();
            // File.Create overwrites any existing file at that path.
            using (var file = File.Create(filePath))
            {
                serializer.Serialize(file, device);
            }
        }

        private static string GetDeviceFilePath(IDevice device)
        {
            if (Path.IsPathRooted(device.FileName))
            {
                return device.FileName;
            }

            // A FileName of "left" becomes "left." followed by the Mxd format, combined with
            // MexConfig.Folder.Devices.
            var fileName = device.FileName + "." + FileFormat.Mxd;
            return Path.Combine(MexConfig.Folder.Devices, fileName);
        }

        public static bool IsNetworkDevice(this IDevice device)
        {
            // True only when the device is an IMexDevice whose Settings is a MexSettings reporting
            // a network device; any failed cast gives false.
            return ((device as IMexDevice)?.Settings as MexSettings)?.IsNetworkDevice() == true;
        }
    }
}
