using System.Windows;
using System.Windows.Controls;

namespace ZENREVEX.Application.Views
{
    /// <summary>
    /// Logique d'interaction pour Begin.xaml
    /// </summary>
    public partial class Begin : UserControl
    {
        public Begin()
        {
            InitializeComponent();
        }
    }
}
