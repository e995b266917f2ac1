/*
 * Button whose background is set to a solid green brush when it is constructed.
 */
using System.Windows.Controls;
using System.Windows.Media;

namespace ZENREVEX.Application.Controls.Buttons
{
    public class GreenButton : Button
    {
        public GreenButton()
        {
            Background = Brushes.Green;
        }
    }
}
