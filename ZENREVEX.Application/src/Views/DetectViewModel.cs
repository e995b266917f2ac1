/*
 * Finds a connected device and prepares it for use, keeping all shared state on
 * MainWindowViewModel. Both the view's load and DetectCommand run Load. Load detects devices,
 * selects the first one and warns if there is none. With no device loaded, it looks for a device
 * file: an .mxd passed in, else one fetched by serial through GoogleDrive.Download. When no file
 * is found it opens registration. Otherwise it loads the device and moves on to video set-up.
 * TestInternetAvailability checks general connectivity first and the server second.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using BrisaVo.App.Logs;
using ZENREVEX.Application.AppCore;
using ZENREVEX.Application.Comm;
using ZENREVEX.Application.Controls.MessageDialog;
using ZENREVEX.Application.Tools;
using ZENREVEX.Application.Tools.GoogleDrive;
using ZENREVEX.Application.Views.Main;
using ZENREVEX.Application.Views.Registration;

namespace ZENREVEX.Application.Views
{
    public class DetectViewModel : BaseViewModel
    {
        private readonly MainWindowViewModel _mainWindowViewModel;
        private readonly IMessageDialog _messageDialog;
        private readonly ILogger _logger;

        public ICommand DetectCommand { get; }

        public DetectViewModel()
        {
            // In the designer the constructor returns early, so services, DetectCommand and
            // OnViewLoaded all stay unset.
            if (InDesignMode())
            {
                return;
            }

            _mainWindowViewModel = Di.Get<MainWindowViewModel>();
            _messageDialog = Di.Get<IMessageDialog>();
            _logger = Di.Get<ILogger>();

            DetectCommand = new Command(Load);

            OnViewLoaded = Load;
        }

        private void Load()
        {
            var main = _mainWindowViewModel;
            main._isVoicePromptVisible = false;
            UpdateAll();
            // Hidden, unlike Collapsed, keeps the checkbox's layout space while it is invisible.
            main._mainWindow.ChkVoicePrompt.Visibility = !main.IsVoicePromptVisible ? Visibility.Hidden : Visibility.Visible;

            main.ConnectedDevices = main.DeviceDetector.Detect();
            main.DeviceList = main.ConnectedDevices;
            // FirstOrDefault gives null for an empty detection result, which leads to the warning
            // below.
            main.SelectedDevice = main.ConnectedDevices.FirstOrDefault();
            if (main.SelectedDevice == null)
            {
                _messageDialog.Warning("No Device Detected",
                    "\nNo BrisaVo device found.\nPlease connect properly configured BrisaVo device.\n", false);
                return;
            }

            // The file lookup and registration run only while no device is loaded yet. With a
            // device already loaded, the current FileName is loaded again directly.
            if (main._device == null && !FindMxd(main.SelectedDevice.Serial))
            {
                Register(main.SelectedDevice.Serial);
                return;
            }

            // Video set-up follows only a successful load; on failure the view stays where it is.
            if (LoadDevice())
            {
                main.MainWindow._navigator.SetupVideo();
            }
        }

        // The .mxd given on the command line, else the device's file on the drive, saved beside the sessions.
        private bool FindMxd(string serial)
        {
            var main = _mainWindowViewModel;
            var argument = main.MainWindow.OutputDirectory;
            // The argument counts only when it ends in .mxd, in any case, and names an existing
            // file; any other non-empty value is used only to pick the save folder.
            if (argument?.EndsWith(".mxd", StringComparison.OrdinalIgnoreCase) == true && File.Exists(argument))
            {
                main.FileName = argument;
                return true;
            }

            try
            {
                var mxd = GoogleDrive.Download(serial);
                if (mxd?.FileData == null || mxd.FileData.Length == 0)
                {
                    return false;
                }

                // For example, an argument of C:\Out\run1 saves into C:\Out; a null or empty
                // argument saves into the user's personal (Documents) folder.
                var folder = argument?.Length > 0
                    ? Path.GetDirectoryName(argument)
                    : Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                var path = Path.Combine(folder, mxd.FileName);
                // An existing file with the same name is overwritten.
                File.WriteAllBytes(path, mxd.FileData);
                main.FileName = path;
                return true;
            }
            catch (Exception e)
            {
                // The error is logged and false is returned, so Load falls back to registration.
                _logger.Error(e, "Getting the device file failed.");
                return false;
            }
        }

        // On success the form saves the returned .mxd, sets FileName and goes on to the video set-up itself.
        private void Register(string serial)
        {
            var form = new RegistrationForm(ExtensionMethods.AssemblyDirectory, "ClientInfo", serial, _mainWindowViewModel)
            {
                Owner = _mainWindowViewModel.MainWindowWindow
            };

            // ShowDialog returns a nullable bool, so a cancelled or closed form does nothing. Only
            // a completed form whose file then fails to load hands control back to the navigator's
            // Detect.
            if (form.ShowDialog() == true && !LoadDevice())
            {
                _mainWindowViewModel.MainWindow._navigator.Detect();
            }
        }

        private bool LoadDevice()
        {
            // A null result is taken as failure and leaves IsConnected unchanged.
            if (_mainWindowViewModel.LoadDevice(null, _mainWindowViewModel.FileName) == null)
            {
                return false;
            }

            _mainWindowViewModel.IsConnected = true;
            return true;
        }

        public async void TestInternetAvailability(string code)
        {
            // The server is tested only after the general check passes, so at most one warning
            // appears, with the code appended after a blank line. Nothing is shown when both
            // checks pass.
            if (!await InternetConnectionHelper.TestWithWebRequest("http://www.google.com"))
            {
                _messageDialog.Warning("Internet Connectivity Issue",
                    "\nThere is no Internet connection.\n\n" + code, false);
            }
            else if (!await InternetConnectionHelper.TestWithWebRequest(CommConfig.ServerAddress))
            {
                _messageDialog.Warning("Utility Server Connectivity Issue",
                    "\nCannot establish connection to the Utility Server.\n\n" + code, false);
            }
        }
    }
}
