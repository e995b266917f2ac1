/*
 * Backs the instruction screen, whose two commands pass navigation to the main window's navigator:
 * back to video setup, or on to the recording screen. On load it clears the main window's
 * voice-prompt flag and matches the voice-prompt checkbox's visibility to it.
 */
using System.Windows.Input;
using ZENREVEX.Application.AppCore;
using ZENREVEX.Application.Views.Main;

namespace ZENREVEX.Application.Views
{
    public class InstructionViewModel : BaseViewModel
    {
        private readonly MainWindowViewModel _mainWindowViewModel;
        private bool _isUiBusy;
        public ICommand BackCommand { get; }
        public ICommand RecordCommand { get; }

        public InstructionViewModel()
        {
            // In the designer no services are resolved, so the commands and the main-window
            // reference stay null.
            if (InDesignMode())
                return;

            _isUiBusy = true;
            _mainWindowViewModel = Di.Get<MainWindowViewModel>();
            BackCommand = new Command(GoBack);
            RecordCommand = new Command(StartRecording);

            OnViewLoaded = Load;
        }

        private void Load()
        {
            _mainWindowViewModel._isVoicePromptVisible = false;
            UpdateAll();            
            // Hidden rather than Collapsed, so the checkbox keeps its layout space while not
            // shown.
            _mainWindowViewModel._mainWindow.ChkVoicePrompt.Visibility = !_mainWindowViewModel.IsVoicePromptVisible ? System.Windows.Visibility.Hidden : System.Windows.Visibility.Visible;
        }

        private void StartRecording()
        {
            _mainWindowViewModel.MainWindow._navigator.DisplayRecordingScreen();
        }

        public bool IsUiBusy
        {
            get => _isUiBusy;
            set => SetProperty(ref _isUiBusy, value);
        }

        private void GoBack()
        {
            _mainWindowViewModel.MainWindow._navigator.SetupVideo();
        }
    }
}
