/*
 * Moves the shell through a fixed set of screens, creating each view through the view navigator on
 * the UI thread. Setup must run first, since it hands the shell both to this class and to the view
 * navigator.
 */
using System;
using System.Windows.Threading;
using ZENREVEX.Application.AppCore;
using ZENREVEX.Application.State;
using ZENREVEX.Application.Views;
using ZENREVEX.Application.Views.Main;

namespace ZENREVEX.Application.Navigators
{
    public class AppNavigator
    {
        private readonly IViewNavigator _viewNavigator;
        private readonly IUiThread _uiThread;
        private IShell _shell;

        public AppNavigator(IViewNavigator viewNavigator, IDispatcher dispatcher, IUiThread uiThread)
        {
            _viewNavigator = viewNavigator;
            _uiThread = uiThread;
        }

        public void Setup(IShell shell)
        {
            _shell = shell;
            _viewNavigator.Setup(shell);
        }

        // Begin has no view model and no command of its own: it is shown, and Detect follows once it is drawn.
        public void Begin()
        {
            _uiThread.Execute(() => _shell.ShowChild(new Views.Begin()));
            // ContextIdle is below render and input priority, so Detect runs only after the
            // dispatcher has drawn Begin and finished its pending work.
            System.Windows.Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new Action(Detect));
        }

        public void Detect()
        {
            Show<DetectViewModel>();
        }

        public void SetupVideo()
        {
            Show<VideoViewViewModel>();
        }

        public void ShowInstruction()
        {
            Show<InstructionViewModel>();
        }

        public void DisplayRecordingScreen()
        {
            Show<RecordingViewModel>();
        }

        public void SaveAndSend()
        {
            Show<SaveAndSendViewModel>();
        }

        /// <summary>
        /// Running through the UI thread lets these methods be called from any thread, since views
        /// are WPF controls.
        /// </summary>
        private void Show<T>() where T : IViewModel
        {
            _uiThread.Execute(() => _viewNavigator.Show<T>());
        }
    }
}
