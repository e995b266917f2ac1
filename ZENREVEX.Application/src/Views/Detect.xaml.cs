/*
 * Code-behind that only loads the control's XAML-defined content.
 */
using System.Windows.Controls;

namespace ZENREVEX.Application.Views
{
    public partial class Detect : UserControl
    {
        public Detect()
        {
            InitializeComponent();
        }
    }
}
