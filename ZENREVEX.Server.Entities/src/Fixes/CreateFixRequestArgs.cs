/*
 * Request payload for creating a fix request from a device serial number, user weight, usage time,
 * notes and a heel-algorithm switch.
 */
namespace ZENREVEX.Server.Entities.Fixes
{
    public class CreateFixRequestArgs
    {
        public string SerialNumber { get; set; }
        /// <summary>
        /// Units are carried only by the property names.
        /// </summary>
        public double UserWeightInLb { get; set; }
        public double DeviceUsageInHours { get; set; }
        public string Notes { get; set; }
        public bool UseHeelAlgorithm { get; set; }
    }
}
