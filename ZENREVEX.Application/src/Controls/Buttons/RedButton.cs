/*
 * Button whose background is set to a solid red brush when it is constructed.
 */
using System.Windows.Controls;
using System.Windows.Media;

namespace ZENREVEX.Application.Controls.Buttons
{
    public class RedButton : Button
    {
        public RedButton()
        {
            Background = Brushes.Red;
        }
    }
}
