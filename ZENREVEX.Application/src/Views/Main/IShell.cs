/*
 * Window host that shows a WPF UserControl as its child.
 */
using System.Windows.Controls;

namespace ZENREVEX.Application.Views.Main
{
    public interface IShell
    {
        void ShowChild(UserControl control);
    }
}
