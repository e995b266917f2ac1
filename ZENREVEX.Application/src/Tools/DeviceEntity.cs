/*
 * Port and serial number of one detected device; DeviceDetector sets ProductId to empty.
 */
namespace ZENREVEX.Application.Tools
{
    public class DeviceEntity
    {
        public string Port { get; set; }
        public string Serial { get; set; }
        public string ProductId { get; set; }
    }
}
