namespace ZENREVEX.Application.Tools
{
    // No table of product ids is in the code, so every id maps to the same name.
    public class DeviceMap
    {
        public string ProductId { get; private set; }
        public string Name { get; private set; }

        public static DeviceMap Parse(string productId)
        {
            return new DeviceMap { ProductId = productId, Name = "Unknown model" };
        }
    }
}
