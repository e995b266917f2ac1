/*
 * String emptiness checks in which a null or zero-length string counts as empty.
 */
namespace BrisaVo.App.Extensions
{
    public static class StringExtension
    {
        public static bool IsEmpty(this string s)
        {
            return string.IsNullOrEmpty(s);
        }

        public static bool IsNotEmpty(this string s)
        {
            return !string.IsNullOrEmpty(s);
        }
    }
}
