// Stand-in for the device maker's SDK: the app imports this namespace, though nothing it calls lives here;
// this type only makes the namespace exist.
namespace BrisaVo.SDK.Extensions
{
    public static class SdkExtensions
    {
    }
}
