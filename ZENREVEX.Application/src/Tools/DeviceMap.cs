namespace ZENREVEX.Application.Tools
{
    // No table of product ids is in the code, so every id maps to the same name.
    public class DeviceMap
    {
        public string Name { get; private set; }

        public static DeviceMap Parse(string productId)
        {
            return new DeviceMap { Name = "Unknown model" };
        }
    }
}
