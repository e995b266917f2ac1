/*
 * Drives the final save-and-send step of a session. Save asks the shared MainWindowViewModel to
 * write the session to disk. Send picks an output folder and opens a modal SendSessionForm for the
 * attached device's serial number. Next and Close leave the step. Saved, sent and busy state is
 * mirrored into MainWindowViewModel so other views read the same values. Most steps write backing
 * fields directly and then call UpdateAll once, instead of going through each property setter.
 */
using BrisaVo.App.Logs;
using BrisaVo.SDK.Devices;
using ZENREVEX.Application.AppCore;
using ZENREVEX.Application.Controls.MessageDialog;
using ZENREVEX.Application.Views.Main;
using ZENREVEX.Application.Views.Registration;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace ZENREVEX.Application.Views;

public class SaveAndSendViewModel: BaseViewModel
{
    private readonly ILogger                      _logger;
    private readonly MainWindowViewModel          _mainWindowViewModel;
    private readonly IMessageDialog               _messageDialog;
    private          bool                         _isUiBusy;
    private          string                       _filePath;
    /// <summary>
    /// Output directory resolved by Load and again by Send; Send passes its string form to
    /// TransferFiles. When an output directory is configured it is also copied into the main view
    /// model's _ndr.
    /// </summary>
    private          DirectoryInfo                ndr;
    private          bool                         _isSaved;
    private          bool                         _isSent;
    private          bool                         _isSaveButtonEnabled;
    private          bool                         _isSendButtonEnabled;
    /// <summary>
    /// Load sets this true, a failed transfer sets it true and a successful transfer sets it false.
    /// </summary>
    private          bool                         _hideSendButton;


    public ICommand SaveCommand { get; }
    public ICommand SendCommand { get; }
    public ICommand NextCommand { get; }
    public ICommand CloseCommand { get; }

    /// <summary>
    /// In the designer the constructor returns before resolving services, so the commands stay null
    /// there. At runtime services come from the Di container and Load is registered as the
    /// view-loaded handler.
    /// </summary>
    public SaveAndSendViewModel()
    {
        if (InDesignMode())
        {
            return;
        }
        _messageDialog       = Di.Get<IMessageDialog>();
        _logger              = Di.Get<ILogger>();
        _mainWindowViewModel = Di.Get<MainWindowViewModel>();

        SaveCommand  = new Command(Save);
        SendCommand  = new Command(Send);
        NextCommand  = new Command(Next);
        CloseCommand = new Command(CloseApp);

        OnViewLoaded = Load;
    }

    /// <summary>
    /// Setter for the current filePath of the output file.
    /// </summary>
    private string FilePath
    {
        set => SetProperty(ref _filePath, value);
    }
    
    public bool IsSaved
    {
        get => _isSaved;
        set
        {
            SetProperty(ref _isSaved, value);
            // Keeps the main view model's flag in step, as the IsSent setter does, so other parts
            // of the app read the same state.
            _mainWindowViewModel.IsSaved = value;
        }
    }

    public bool IsSent
    {
        get => _isSent;
        set
        {
            SetProperty(ref _isSent, value);
            _mainWindowViewModel.IsSent = value;
        }
    }

    /// <summary>
    /// Backed by _isSaveButtonEnabled: Load sets it true, and after each save attempt it becomes
    /// the inverse of the saved result.
    /// </summary>
    public bool IsSaveStarted
    {
        get => _isSaveButtonEnabled;
        set => SetProperty(ref _isSaveButtonEnabled, value);
    }

    /// <summary>
    /// Backed by _isSendButtonEnabled: true once a save succeeds, false after a successful send,
    /// and true again after a failed send.
    /// </summary>
    public bool IsSaveCompleted
    {
        get => _isSendButtonEnabled;
        set => SetProperty(ref _isSendButtonEnabled, value);
    }

    public bool HideSendButton
    {
        get => _hideSendButton;
        set => SetProperty(ref _hideSendButton, value);
    }

    /// <summary>
    /// When the Save button is clicked this method is called.  This method calls the SaveToDisk which does the
    /// actual saving.
    /// </summary>
    public void Save()
    {
        // Invoke on the current thread's dispatcher runs the body synchronously, so Save returns
        // only after saving and any warning dialog have finished.
        Dispatcher.CurrentDispatcher.Invoke(() =>
        {
            try
            {
                _mainWindowViewModel.IsUiBusy = true;
                _isUiBusy                     = !_mainWindowViewModel.IsUiBusy;
                UpdateAll();
                // Exceptions from SaveToDisk are only logged at debug level; success is judged
                // afterwards from _mainWindowViewModel.IsSaved, not from whether an exception
                // occurred.
                _mainWindowViewModel.SaveToDisk();
            }
            catch (Exception e)
            {
                _logger.Debug(e.Message);
            }
            finally
            {
                _mainWindowViewModel.IsUiBusy = false;
                _isUiBusy = !_mainWindowViewModel.IsUiBusy;
                // The outcome is read back from the main view model, so a save that throws leaves
                // IsSaved at its previous value, which Load resets to false.
                _isSaved = _mainWindowViewModel.IsSaved;
                // Example: saved=true turns the save button off and send on; saved=false leaves
                // save on and send off.
                _isSaveButtonEnabled = !_isSaved;
                _isSendButtonEnabled = _isSaved;
                UpdateAll();
            }

            // The warning comes after the finally block, so the busy flag and button states are
            // already refreshed when the modal dialog opens.
            if (!_isSaved)
            {
                _messageDialog.Warning("Saving Issue", "\nThe session could not be saved.\nPlease check the output folder and try again.\n", skipLogging: false);
            }
        });
    }

    /// <summary>
    /// Resolves the target folder the same way Load does, then runs the transfer through the main
    /// view model's UiThread helper and records the outcome. Errors are logged, and the finally
    /// block clears the busy flag whether or not the transfer threw.
    /// </summary>
    private void Send()
    {
        
        try
        {
            _mainWindowViewModel.IsUiBusy = true;
            _isUiBusy = !_mainWindowViewModel.IsUiBusy;
            UpdateAll();

            if (_mainWindowViewModel.MainWindow.OutputDirectory?.Length > 0)
            {
                // If the input file includes a directory path, extract it
                var directoryPath = _mainWindowViewModel.MainWindow.OutputDirectory;
                // Path.GetDirectoryName drops the last segment, e.g. C:\out\run1 gives C:\out; it
                // returns null for a root such as C:\, and the configured value is then used
                // unchanged.
                var newPath = Path.GetDirectoryName(directoryPath) ?? directoryPath;

                ndr = new DirectoryInfo(newPath);
                _mainWindowViewModel._ndr = ndr;
            }
            else
            {
                // With no configured directory the user's Documents folder is used, and unlike the
                // branch above the main view model's _ndr is left unchanged.
                var defaultPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                ndr = new DirectoryInfo(defaultPath);
            }

            _mainWindowViewModel.UiThread.Execute(() =>
            {
                // Once a send has succeeded, further clicks skip the transfer and do not open the
                // form again.
                if (!IsSent)
                {
                    if (TransferFiles(ndr.ToString()))
                    {
                        // On success the send button is disabled and the button-hide flag is
                        // cleared. On failure send stays enabled and the hide flag is set. In both
                        // cases the main view model is marked not running and complete.
                        _isSent              = true;
                        _isSendButtonEnabled = false;
                        _mainWindowViewModel._isRunning = false;
                        _mainWindowViewModel._isComplete = true;
                        _hideSendButton      = false;
                    }
                    else
                    {
                        _isSent              = false;
                        _isSendButtonEnabled = true;
                        _mainWindowViewModel._isRunning = false;
                        _mainWindowViewModel._isComplete = true;
                        _hideSendButton      = true;
                    }
                    UpdateAll();
                }

            });

        }
        catch (Exception e)
        {
            _logger.Debug(e.Message);
        }
        finally
        {
            _mainWindowViewModel.IsUiBusy = false;
            _isUiBusy = !_mainWindowViewModel.IsUiBusy;
            UpdateAll();
        }
    }

    /// <summary>
    /// Clears the main view model's complete flag, then starts over through the navigator's Begin.
    /// </summary>
    private void Next()
    {
        _mainWindowViewModel._isComplete = false;
        _mainWindowViewModel.MainWindow._navigator.Begin();
    }

    private void CloseApp()
    {
        // Closing the main window is routed through the UiThread helper, as Send does for its
        // transfer.
        _mainWindowViewModel.UiThread.Execute(_mainWindowViewModel.MainWindowWindow.Close);
    }

    public bool IsUiBusy
    {
        get => _isUiBusy;
        set => SetProperty(ref _isUiBusy, value);
    }

    /// <summary>
    /// Runs when the view loads. It hides the voice prompt checkbox and resets the saved and sent
    /// flags here and on the main view model. It then resolves the output directory and derives the
    /// .mxs file path from the session name.
    /// </summary>
    private void Load()
    {
        _mainWindowViewModel._isVoicePromptVisible = false;
        UpdateAll();
        // The checkbox is Hidden when IsVoicePromptVisible is false and Visible otherwise.
        _mainWindowViewModel._mainWindow.ChkVoicePrompt.Visibility = !_mainWindowViewModel.IsVoicePromptVisible ? Visibility.Hidden : Visibility.Visible;

        try
        {
            _mainWindowViewModel.IsUiBusy = false;
            _isUiBusy                     = !_mainWindowViewModel.IsUiBusy;
            _isSaved                      = false;
            _isSent                       = false;
            _isSaveButtonEnabled          = true;
            _mainWindowViewModel.IsSaved  = false;
            _mainWindowViewModel.IsSent   = false;
            _hideSendButton               = true;

            UpdateAll();

            // A configured output directory is honoured only when parameters were supplied to the
            // main window; otherwise the Documents folder is used.
            if (_mainWindowViewModel.MainWindow._parametersSupplied)
            {
                if (_mainWindowViewModel.MainWindow.OutputDirectory?.Length > 0)
                {
                    // If the input file includes a directory path, extract it
                    var directoryPath = _mainWindowViewModel.MainWindow.OutputDirectory;
                    var newPath = Path.GetDirectoryName(directoryPath) ?? directoryPath;

                    ndr = new DirectoryInfo(newPath);
                    _mainWindowViewModel._ndr = ndr;
                }
                else
                {
                    var defaultPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                    ndr = new DirectoryInfo(defaultPath);
                }
            }
            else
            {
                var defaultPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                ndr = new DirectoryInfo(defaultPath);
            }

            // Example: folder C:\out and session Run1 give C:\out\Run1.mxs. FilePath has no
            // getter, so the value is stored in _filePath and not read back in this class.
            FilePath = Path.Combine(ndr.FullName, _mainWindowViewModel._session.Name + ".mxs");

        }
        catch (Exception e)
        {
            // A failure here is logged and leaves ndr as it was, possibly null; Send reassigns ndr
            // before using it.
            _logger.Error(e.Message);
        }
    }


    /// <summary>
    /// Finds the device serial number, then shows the modal send form for the target folder,
    /// session name and serial. Returns true only when the dialog result is true, and false for a
    /// missing serial or any exception inside the try.
    /// </summary>
    private bool TransferFiles(string targetDirectory)
    {
        // In the case of the Dual, we need to extract the correct serial numbver
        string deviceSerialNumber;
        // A port string containing '|' takes the serial from the device's file name instead of
        // asking the device.
        if (!_mainWindowViewModel._device.Port.Contains("|"))
        {
            deviceSerialNumber = _mainWindowViewModel._device.GetSerialNumber();
        }
        else
        {
            deviceSerialNumber = ExtractSerialFromFileName(_mainWindowViewModel._device.FileName);
        }

        if (string.IsNullOrEmpty(deviceSerialNumber))
        {
            _messageDialog.Warning("No Devices Attached", $"\nThere are no devices attached to the system.\n", skipLogging: false);
            return false;
        }

        // For a joined serial such as 12-34, the part before the dash (12) replaces it when
        // DualSingleSnL contains that part; otherwise the joined value is kept. A dash at index 0
        // is not split.
        if (deviceSerialNumber?.IndexOf("-") > 0)
        {
            var snToCheck = deviceSerialNumber.Substring(0, deviceSerialNumber.IndexOf("-", StringComparison.Ordinal));
            deviceSerialNumber = _mainWindowViewModel.DualSingleSnL.Contains(snToCheck)
                ? snToCheck
                : deviceSerialNumber;
        }

        try
        {
            _mainWindowViewModel.IsUiBusy = true; 
            UpdateAll();

            var form = new SendSessionForm(targetDirectory, _mainWindowViewModel._session.Name, deviceSerialNumber)
            {
                Owner = _mainWindowViewModel.MainWindowWindow
            };

            // Both form dimensions are scaled by the main window's width-to-height ratio: a
            // 1200x800 window gives 1.5, so a 400x300 form becomes 600x450.
            var ratio    =  _mainWindowViewModel.MainWindowWindow.Width / _mainWindowViewModel.MainWindowWindow.Height;
            form.Width   *= ratio;
            form.Height  *= ratio;
            form.BringIntoView();
            form.UpdateLayout();
            var result = form.ShowDialog();

            // A null dialog result counts as not sent.
            _mainWindowViewModel.IsSent = result != null && (bool) result;
            IsSent                      = result != null && (bool) result;

            _mainWindowViewModel.IsUiBusy = false;
            UpdateAll();

            return result ?? false;
        }
        catch (Exception e)
        {
            _logger.Error(e);
            return false;
        }
    }

    /// <summary>
    /// Example: "X_SN0012_SN0034_log" keeps the SN parts, strips the SN prefix and parses each part
    /// as an integer, which drops leading zeros, giving "12-34". A null name gives "", which
    /// TransferFiles treats as no device. A non-numeric SN part makes Convert.ToInt32 throw
    /// FormatException.
    /// </summary>
    private string ExtractSerialFromFileName(string fileName)
    {
        if (fileName == null) return "";
        // Deconstructing the file name into a list of serial numbers
        var snL = fileName.Split('_').ToList()
            .Where(x => x.StartsWith("SN")).ToList()
            .Select(x => Convert.ToInt32(x.Replace("SN", "")).ToString()).ToList();

        return string.Join("-", snL);
    }
}
