/*
 * Opens view models as dialogs, windows or controls with optional arguments; Setup takes the
 * shell, and Back and ShutDown control navigation.
 */
using ZENREVEX.Application.AppCore;
using ZENREVEX.Application.Views.Main;

namespace ZENREVEX.Application.Navigators
{
    public interface IViewNavigator
    {
        void ShowDialog<T>(object args = null) where T : IViewModel;
        void Show<T>(object args = null) where T : IViewModel;
        T CreateControl<T>(object args = null) where T : IViewModel;

        void Back();
        void ShowMainWindow<T>() where T : IViewModel;

        void Setup(IShell shell);
        void ShutDown();
    }
}
