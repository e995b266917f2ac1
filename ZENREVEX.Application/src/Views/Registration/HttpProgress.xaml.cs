/*
 * Shows and hides a progress control. StopProgress uses Hidden, not Collapsed, so the control
 * keeps its layout space.
 */
using System.Windows;
using System.Windows.Controls;


namespace ZENREVEX.Application.Views.Registration
{
    public partial class HttpProgress : UserControl
    {
        public HttpProgress()
        {
            InitializeComponent();
        }

        public void RunProgress()
        {
            this.Visibility = Visibility.Visible;
        }

        public void StopProgress()
        {
            this.Visibility = Visibility.Hidden;
        }
    }
}
