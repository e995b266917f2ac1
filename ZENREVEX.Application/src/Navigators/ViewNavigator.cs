/*
 * Shows a view model's screen in the shell by building its view from a fixed type map and binding
 * the view model taken from Di. Setup must pass in the shell before Show is called. Dialogs and
 * back navigation are not supported and throw.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using ZENREVEX.Application.AppCore;
using ZENREVEX.Application.Views;
using ZENREVEX.Application.Views.Main;

namespace ZENREVEX.Application.Navigators
{
    public class ViewNavigator : IViewNavigator
    {
        private IShell _shell;

        public void Setup(IShell shell)
        {
            _shell = shell;
        }

        public void Show<T>(object args = null) where T : IViewModel
        {
            _shell.ShowChild(CreateView<T>());
        }

        public void ShowDialog<T>(object args = null) where T : IViewModel
        {
            throw new NotSupportedException("No dialog is shown for " + typeof(T).Name);
        }

        /// <summary>
        /// args is ignored; the control is whatever Di.Get returns for T.
        /// </summary>
        public T CreateControl<T>(object args = null) where T : IViewModel
        {
            return Di.Get<T>();
        }

        public void Back()
        {
            throw new NotSupportedException("No screen history is kept");
        }

        /// <summary>
        /// Ignores T and shows the existing main window, if there is one.
        /// </summary>
        public void ShowMainWindow<T>() where T : IViewModel
        {
            System.Windows.Application.Current.MainWindow?.Show();
        }

        public void ShutDown()
        {
            System.Windows.Application.Current.Shutdown();
        }

        // The view gets the view model kept by Di (not one its XAML may create) and runs its OnViewLoaded.
        private static UserControl CreateView<T>() where T : IViewModel
        {
            var viewTypes = new Dictionary<Type, Type>
            {
                { typeof(DetectViewModel), typeof(Detect) },
                { typeof(VideoViewViewModel), typeof(VideoView) },
                { typeof(InstructionViewModel), typeof(Views.Instruction.Instruction) },
                { typeof(RecordingViewModel), typeof(Recording) },
                { typeof(SaveAndSendViewModel), typeof(SaveAndSend) }
            };
            var viewModel = Di.Get<T>();
            // A view model missing from the map throws KeyNotFoundException here, so each new
            // screen needs an entry in viewTypes.
            var view = (UserControl)Activator.CreateInstance(viewTypes[typeof(T)]);
            view.DataContext = viewModel;
            // Loaded fires each time the view joins a loaded visual tree, so OnViewLoaded can run
            // more than once for the same view.
            view.Loaded += (sender, e) => viewModel.OnViewLoaded?.Invoke();
            return view;
        }
    }
}
