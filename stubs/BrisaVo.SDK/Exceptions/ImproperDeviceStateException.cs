// Stand-in for the device maker's SDK: a device asked to act in a state that doesn't allow it.
namespace BrisaVo.SDK.Exceptions
{
    public class ImproperDeviceStateException : MexException
    {
        public ImproperDeviceStateException(string message) : base(message)
        {
        }
    }
}
