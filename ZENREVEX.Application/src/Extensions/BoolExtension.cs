/*
 * Maps a bool to WPF visibility both ways: true shows the element in the plain form and hides it
 * in the inverse form. Hidden keeps the element's layout space, unlike Collapsed.
 */
namespace ZENREVEX.Application.Extensions
{
    public static class BoolExtension
    {
        public static System.Windows.Visibility ToVisibility(this bool val)
        {
            if(val == false)
                return System.Windows.Visibility.Hidden;
            else
                return System.Windows.Visibility.Visible;
        }

        public static System.Windows.Visibility ToVisibilityInverse(this bool val)
        {
            if (val == false)
                return System.Windows.Visibility.Visible;
            else
                return System.Windows.Visibility.Hidden;
        }
    }
}
