/*
 * Packages a recorded session for remote processing. A window collects weight, units, usage and
 * notes through its view model, merges them with contact details read in the constructor, writes
 * them to Contact.json and adds that file to the session zip. The send click copies the zip into a
 * Temp working folder and stores a connectivity probe in a static flag. SendSession then checks
 * permission for the serial number and hands the working folder to the transmitter. The
 * transmitter's result decides whether the window closes as sent, whether a returned MXD file is
 * saved and loaded, or whether the user is offered a folder to open, and the working copy of the
 * zip is deleted after each attempt.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using BrisaVo.App.Extensions;
using BrisaVo.App.Logs;
using Newtonsoft.Json;
using ZENREVEX.Application.AppCore;
using ZENREVEX.Application.Comm;
using ZENREVEX.Application.Controls.MessageDialog;
using ZENREVEX.Application.Tools;
using ZENREVEX.Application.Tools.GoogleDrive;
using ZENREVEX.Application.Views.Main;
using ZENREVEX.Server.Entities.Fixes;
using ZENREVEX.Server.Entities.Permission;
using static System.Threading.Thread;
using BoolExtension = ZENREVEX.Application.Extensions.BoolExtension;

namespace ZENREVEX.Application.Views.Registration
{
    /// <summary>
    /// Interaction logic for SendSessionForm.xaml
    /// </summary>
    public partial class SendSessionForm : Window
    {
        /// <summary>
        /// Folder holding the recorded session; the zip at this folder plus _strFile.zip is updated
        /// with contact data and is the source of the working copy.
        /// </summary>
        private readonly string _strPath;
        /// <summary>
        /// Temp folder beside the assembly; the transmitter is given this folder, and its copy of
        /// the zip is deleted after each send attempt.
        /// </summary>
        private readonly string _workDir;
        private readonly string _strFile;
        private readonly string _serialNumber;
        private readonly IFixSessionTransmitter _transmitter;
        /// <summary>
        /// Contact and session details, filled from ClientInfo.json in the constructor and from the
        /// view model on send, then serialized by SaveToLocal.
        /// </summary>
        private readonly FormEntries _fe;
        private readonly MainWindowViewModel _mainWindowViewModel;
        private readonly SaveAndSendViewModel _saveAndSendViewModel;
        private readonly IMessageDialog _messageDialog;
        private readonly ILogger _logger;

        /// <summary>
        /// Services are taken from the container first so they are assigned even when the settings
        /// file is absent and the constructor returns early, leaving the contact fields null.
        /// </summary>
        public SendSessionForm(string strPath, string strFile, string serialNumber)
        {
            InitializeComponent();
            _transmitter = Di.Get<IFixSessionTransmitter>();
            _mainWindowViewModel = Di.Get<MainWindowViewModel>();
            _saveAndSendViewModel = Di.Get<SaveAndSendViewModel>();
            _messageDialog = Di.Get<IMessageDialog>();
            _logger = Di.Get<ILogger>();
            _fe = new FormEntries();
            _strPath = strPath;
            _workDir = Path.Combine(ExtensionMethods.AssemblyDirectory, "Temp");
            _strFile = strFile;
            _serialNumber = serialNumber;
            var strSettingPath = Path.Combine(ExtensionMethods.AssemblyDirectory, "ClientInfo.json");
            if (!File.Exists(strSettingPath))
                return;
            // Only contact fields come from the settings file; Weight, Usage and Description are
            // set later from the view model in BtnSend_Click.
            var info = JsonConvert.DeserializeObject<RegistrationInfo>(File.ReadAllText(strSettingPath));
            _fe.Company = info.Company;
            _fe.Address1 = info.Address1;
            _fe.Address2 = info.Address2;
            _fe.City = info.City;
            _fe.State = info.State;
            _fe.Zip = info.Zip;
            _fe.Country = info.Country;
            _fe.Phone = info.Phone;
            _fe.Email = info.Email;
            _fe.Contact = info.Contact;
            _fe.PlaceOfPurchase = info.PlaceOfPurchase;
        }

        /// <summary>
        /// Writes a fresh copy of the form entries to Contact.json beside the assembly, replacing
        /// earlier contents; BtnSend_Click reads this exact path to put it into the session zip.
        /// </summary>
        private void SaveToLocal()
        {
            var serializeObject = JsonConvert.SerializeObject(new FormEntries
            {
                Company = _fe.Company,
                Address1 = _fe.Address1,
                Address2 = _fe.Address2,
                City = _fe.City,
                State = _fe.State,
                Zip = _fe.Zip,
                Country = _fe.Country,
                Phone = _fe.Phone,
                Email = _fe.Email,
                Contact = _fe.Contact,
                PlaceOfPurchase = _fe.PlaceOfPurchase,
                Weight = _fe.Weight,
                Usage = _fe.Usage,
                Description = _fe.Description
            });
            using (var outputFile = new StreamWriter(Path.Combine(ExtensionMethods.AssemblyDirectory, "Contact.json")))
            {
                outputFile.Write(serializeObject);
            }
        }

        /// <summary>
        /// Awaits the transmitter's cancellation, then marshals to the dispatcher to clear both
        /// sent flags and close the window with a false result.
        /// </summary>
        async void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            await _transmitter.Cancel().ConfigureAwait(false);
            Dispatcher?.Invoke(new Action(() =>
            {
                _mainWindowViewModel.IsSent = false;
                _saveAndSendViewModel.IsSent = false;
                DialogResult = false;
                Close();
            }));
        }

        /// <summary>
        /// The cast requires the DataContext to be a SendSessionViewModel; any other context throws
        /// InvalidCastException.
        /// </summary>
        private SendSessionViewModel GetViewModel() => (SendSessionViewModel)DataContext;

        /// <summary>
        /// Stores the probe outcome in the static HasConnection instead of returning it, so callers
        /// read the property after awaiting.
        /// </summary>
        private static async Task CheckInternetConnection(string url = "http://www.google.com")
        {
            HasConnection = await InternetConnectionHelper.TestWithWebRequest(url);
        }

        /// <summary>
        /// Static, so the latest probe result is shared by every instance of the window;
        /// SendSession reads it after each probe.
        /// </summary>
        private static bool HasConnection { get; set; }

        /// <summary>
        /// Copies entries from the view model, saves them, starts the progress indicator and
        /// disables the button, updates the zip, prepares the working copy, probes connectivity and
        /// sends; the finally block stops the progress and re-enables the button whatever the
        /// outcome.
        /// </summary>
        async void BtnSend_Click(object sender, RoutedEventArgs e)
        {
            var sendSessionViewModel = GetViewModel();
            // Weight is stored in pounds with invariant formatting, so 70 kg becomes about 154.32
            // regardless of the UI culture.
            _fe.Weight = sendSessionViewModel.GetWeightInLb().ToString(CultureInfo.InvariantCulture);
            _fe.Usage = sendSessionViewModel.Usage;
            _fe.Description = sendSessionViewModel.Description;
            SaveToLocal();
            Dispatcher?.Invoke(new Action(() =>
            {
                HttpProgress1.RunProgress();
                BtnSend.IsEnabled = false;
            }));

            using (var zipFile = new Ionic.Zip.ZipFile(Path.Combine(_strPath, _strFile + ".zip")))
            {
                zipFile.CompressionLevel = Ionic.Zlib.CompressionLevel.Level9;
                var filePath = Path.Combine(ExtensionMethods.AssemblyDirectory, "Contact.json");
                if (File.Exists(filePath))
                {
                    try
                    {
                        // Puts Contact.json at the zip root. If an entry of that name is already
                        // there, the duplicate-key message switches to UpdateFile so the newer
                        // details replace it; any other failure to add is ignored and the zip is
                        // saved without it.
                        zipFile.AddFile(filePath, @"\");
                    }
                    catch (Exception exception)
                    {
                        if (exception.Message.Contains("An item with the same key has already been added."))
                        {
                            zipFile.UpdateFile(filePath, @"\");
                        }
                    }
                }

                zipFile.Save();
            }

            if (!Directory.Exists(_workDir)) Directory.CreateDirectory(_workDir);

            // An existing working copy is kept, since File.Copy without overwrite throws when the
            // target exists.
            if (!File.Exists(Path.Combine(_workDir, _strFile + ".zip")))
            {
                File.Copy(Path.Combine(_strPath, _strFile + ".zip"), Path.Combine(_workDir, _strFile + ".zip"));
            }
            try
            {
                // The probe runs on the thread pool; ConfigureAwait(true) returns to the UI
                // context that SendSession and its dialogs use, and the 2.5 s pause comes before
                // sending.
                await Task.Run(() => CheckInternetConnection()).ConfigureAwait(true);
                Sleep(2500);
                await SendSession();
            }
            catch (SessionTransmissionException exception)
            {
                // Only transmitter errors reach here, because SendSession's own catch filters them
                // out and handles every other exception; error kinds not listed in the switch show
                // nothing.
                switch (exception.Error)
                {
                    case SessionTransmissionError.UploadTransmission:
                        _messageDialog.Warning("Server Connection Issue",
                            "The server is busy at the moment." + "\n\n" +
                            "Please try again later.", skipLogging: false);
                        break;
                    case SessionTransmissionError.SessionProcessing:
                        _messageDialog.Warning("Server Processing Issue",
                            "There is a delay in processing your session on the server." + "\n\n", skipLogging: false);
                        break;
                    case SessionTransmissionError.FixTransmission:
                        _messageDialog.Warning("Server Connection Issue",
                            $"There was a problem receiving your session on the server.", skipLogging: false);
                        break;
                }
            }
            finally
            {
                // Repeats SendSession's delete; File.Delete does nothing when the file is already
                // gone.
                File.Delete(Path.Combine(_workDir, _strFile + ".zip"));
                Dispatcher?.Invoke(new Action(() =>
                {
                    HttpProgress1.StopProgress();
                    BtnSend.IsEnabled = true;
                }));
            }
        }
        /// <summary>
        /// A missing internet connection only prompts the user; the permission check and
        /// transmission still run, and the catch below decides the final fallback.
        /// </summary>
        private async Task SendSession()
        {
            string sessionFilePath = Path.Combine(_strPath, _strFile + ".zip");
            if (!HasConnection)
            {
                const string message =
                    "Without Internet connection sending the session via ZenroDor Utility is not available." +
                    "\n\nAlternatively, it can be sent via email ''support@vendor.example''.\n" +
                    "Would you like to open location of the recorded session file to attach to your email?";
                OpenAdjustedFileLocation(sessionFilePath, "Saved session file location", message, "Information");
            }
            // Declared outside the try so the catch can tell whether the failure came before a
            // permission reply arrived.
            CheckPermissionResult checkWarranty = null;
            try
            {
                var vm = GetViewModel();
                checkWarranty = await _mainWindowViewModel.ServerCommunicator
                    .CheckPermission(new CheckPermissionArgs
                    {
                        SerialNumber = _serialNumber
                    }).ConfigureAwait(true);
                var warrantyCheckResult = checkWarranty?.UserMessage;
                // First throws if no connected device has this serial, and that exception lands in
                // the general catch below.
                string productId = _mainWindowViewModel.ConnectedDevices.First(x => x.Serial == _serialNumber).ProductId;
                // Devices whose product id is one of these three values are sent with
                // UseHeelAlgorithm set.
                bool heelAlgorithmDevice = new[] { "11", "16", "19" }.Contains(productId);
                // double.Parse uses the current culture, like CheckUsage's TryParse, so usage text
                // that passed validation parses here too.
                var fixResult = await _transmitter.Transmit(_serialNumber, _workDir, new CreateFixRequestArgs
                {
                    SerialNumber = _serialNumber,
                    UserWeightInLb = vm.GetWeightInLb(),
                    DeviceUsageInHours = double.Parse(vm.Usage),
                    Notes = vm.Description,
                    UseHeelAlgorithm = heelAlgorithmDevice
                });
                // A null result closes the window as not sent. A result with a file closes as sent
                // and saves that file only when the permission check gave no user message. Any
                // other result closes as sent and shows the review notice.
                switch (fixResult)
                {
                    case null:
                    {
                        CompleteTransmission(false);
                        break;
                    }
                    case {} when fixResult.File != null:
                    {
                        CompleteTransmission(true);
                        if (warrantyCheckResult == null) SaveMxd(fixResult.File);
                        break;
                    }
                    default:
                    {
                        CompleteTransmission(true);
                        // The permission message is dropped when it is empty or contains "1,
                        // 0001"; otherwise it leads the notice followed by a blank line. A null
                        // message leaves only two newlines before the notice text.
                        var message = $"{(warrantyCheckResult != null && (warrantyCheckResult.IsEmpty() || warrantyCheckResult.Contains("1, 0001")) ? string.Empty : warrantyCheckResult + "\n\n")}" +
                                      "We need more time to review your session. Once we review it, we will get back to you with our findings and recommendations, " +
                                      "usually within 1 to 2 business days.\n\nWe've downloaded the latest MXD file on record. Would you like to open the folder containing the MXD file?";
                        OpenAdjustedFileLocation(_mainWindowViewModel.FileName, "MXD File Saved", message, "Warning");
                        // Reports the failed fix, tagged "[FIX FAILED]", with the selected device
                        // and the session file path.
                        GoogleDrive.CreateTicket(_mainWindowViewModel.SelectedDevice, "[FIX FAILED]", sessionFilePath);
                        break;
                    }
                }
            }
            catch (Exception exception) when (!(exception is SessionTransmissionException))
            {
                // SessionTransmissionException is let through to BtnSend_Click; everything else,
                // including lookup and parse failures, is logged here. Only when the permission
                // check itself failed is the server address probed, and if it is unreachable the
                // user is offered the session file, the window closes as not sent, and the
                // original MXD location is offered next.
                if (checkWarranty == null)
                {
                    var utilityUrl = CommConfig.ServerAddress;
                    await Task.Run(() => CheckInternetConnection(utilityUrl)).ConfigureAwait(true);
                    Sleep(2500);
                    if (!HasConnection)
                    {
                        string message =
                            "Without connection to ZenroDor Utility server sending session from application is not available." +
                            "\n\n" +
                            "Alternatively, it can be send via email ''support@vendor.example''." +
                            "\n\n" +
                            "Would you like to open location of the recorded session file to attach to your email?";
                        OpenAdjustedFileLocation(sessionFilePath, "Saved session file location", message, "Warning");
                        
                        CompleteTransmission(false);
                        // Short pause between closing the window and showing the second dialog.
                        Sleep(750);
                        message =
                            "We have saved the original MXD file to your computer." +
                            "\n" +
                            "If you have any questions, please contact your support representative.\n\n" +
                            "Would you like to open the folder containing the MXD file?";
                        OpenAdjustedFileLocation(_mainWindowViewModel.FileName, "MXD File Saved", message, "Information");
                    }
                }
                _logger.Error(exception);
            }
            finally
            {
                // ReSharper disable once InvertIf
                string zipFilePath = Path.Combine(_workDir, _strFile + ".zip");
                // Removes the working copy even after a failure; BtnSend_Click's finally repeats
                // the delete.
                if (File.Exists(zipFilePath)) { File.Delete(zipFilePath); }
            }
        }

        /// <summary>
        /// Runs on the dispatcher because it touches the progress control and closes the window;
        /// the DialogResult value is what a ShowDialog caller receives.
        /// </summary>
        private void CompleteTransmission(bool result)
        {
            Dispatcher?.Invoke(() =>
            {
                HttpProgress1.StopProgress();
                _mainWindowViewModel.IsSent = result;
                _saveAndSendViewModel.IsSent = result;
                DialogResult = result;
                Close();
            });
        }

        /// <summary>
        /// Saves the server's MXD file under a name derived from the current one, makes it the main
        /// view model's file, reloads the device from it, offers its folder and uploads it;
        /// failures become warning dialogs rather than exceptions.
        /// </summary>
        private void SaveMxd(BrisaVo.App.Tools.FileContent file)
        {
            try
            {
                if (file == null)
                {
                    OpenAdjustedFileLocation(_mainWindowViewModel.FileName, "MXD File Saved", "Thank you for submitting your session. We have made some adjustments and downloaded the MXD file to your computer. Please upload the file to your software to review the changes. If you have any questions about uploading the file or the results, please contact your support representative. Would you like to open the folder containing the MXD file?", "Information");
                    return;
                }
                const string PATTERN = @"(?<!\d)(?:(?:20\d{2})(?:(?:(?:0[13578]|1[02])31)|(?:(?:0[1,3-9]|1[0-2])(?:29|30)))|(?:(?:20(?:0[48]|[2468][048]|[13579][26]))0229)|(?:20\d{2})(?:(?:0?[1-9])|(?:1[0-2]))(?:0?[1-9]|1\d|2[0-8]))(?!\d)";
                // When the names differ, the same pattern is matched in both; if the local name
                // matches, its matched text is replaced by the server name's matched text, so the
                // local naming is kept.
                if (_mainWindowViewModel.FileName != file.FileName)
                {
                    var regex = new System.Text.RegularExpressions.Regex(PATTERN);
                    var match = regex.Match(Path.GetFileName(_mainWindowViewModel.FileName));
                    var serverDateMatch = regex.Match(file.FileName);
                    if (match.Success)
                        file.FileName = Path.GetFileName(_mainWindowViewModel.FileName?.Replace(match.Value, serverDateMatch.Value));
                }

                string output = _mainWindowViewModel.MainWindow.OutputDirectory;
                // An output setting that names an .mxd file is reduced to its folder, so
                // C:\out\a.mxd gives C:\out.
                if (output?.EndsWith(".mxd", StringComparison.OrdinalIgnoreCase) == true)
                    output = Path.GetDirectoryName(output);

                string serverFile;
                // A non-empty output folder is created if needed; otherwise the Personal folder is
                // used. A null server file name throws InvalidOperationException, whose message
                // the first catch shows.
                if (output?.Length > 0)
                {
                    if (!Directory.Exists(output))
                        Directory.CreateDirectory(output);
                    serverFile = Path.Combine(output, file.FileName ?? throw new InvalidOperationException("MXD file was not downloaded successfully.\nPlease rerun."));
                }
                else
                {
                    serverFile = Path.Combine(new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.Personal)).FullName, file.FileName ?? throw new InvalidOperationException("MXD file was not downloaded successfully.\nPlease rerun."));
                }
                if (serverFile.Length > 0)
                {
                    // Overwrites any file of the same name, then repoints the main view model and
                    // reloads the device from the new file before offering its folder.
                    File.WriteAllBytes(serverFile, file.FileData);
                    _mainWindowViewModel.FileName = serverFile;
                    _mainWindowViewModel.LoadDevice(null, serverFile);
                    OpenAdjustedFileLocation(serverFile, "MXD File Saved", "Thank you for submitting your session. We have made some adjustments and downloaded the MXD file to your computer. Please upload the file to your software to review the changes. If you have any questions about uploading the file or the results, please contact your support representative. Would you like to open the folder containing the MXD file?", "Information");
                }
                GoogleDrive.Upload(_serialNumber, file);
            }
            catch (InvalidOperationException ex)
            {
                // InvalidOperationException carries a message meant for the user and is shown as
                // is; any other failure shows a generic rerun prompt and logs only its message.
                _messageDialog.Warning(ex.Message, skipLogging: false);
                _logger.Debug(ex.Message);
            }
            catch (Exception exception)
            {
                _messageDialog.Warning("\nSomething went wrong.\nPlease rerun.\n", skipLogging: false);
                _logger.Warning(exception.Message);
            }
        }

        /// <summary>
        /// Shows a yes/no dialog with the message padded by newlines; on Yes, Explorer opens the
        /// folder with filePath selected.
        /// </summary>
        private void OpenAdjustedFileLocation(string filePath, string caption, string message, string type)
        {
            var openResult = _messageDialog.ConfirmationBinary(caption, "\n" + message + "\n", type);
            if (openResult == MessageBoxResult.Yes)
                Process.Start(@"explorer.exe", "/select, " + filePath);
        }
    }

    /// <summary>
    /// Validates the form and gates SendCommand: each input setter runs its check, and each check
    /// updates an error visibility and re-queries the command.
    /// </summary>
    public class SendSessionViewModel : BaseViewModel
    {
        public SendSessionViewModel()
        {
            SendCommand = new Command(Send, CanSendBeExecuted, 1);
        }

        private const string UNITS_KG = "kg";

        /// <summary>
        /// The leading empty entry counts as no selection and keeps the units error shown.
        /// </summary>
        public List<string> Units { get; } = new List<string> {"", "lb", UNITS_KG};

        private string _weight;

        /// <summary>
        /// Revalidation runs only when the text actually changes.
        /// </summary>
        public string Weight
        {
            get => _weight;
            set
            {
                if (_weight != value)
                {
                    _weight = value;
                    OnPropertyChanged(nameof(Weight));
                    CheckWeight();
                }
            }
        }

        private string _usage;

        /// <summary>
        /// Unlike Weight, this setter notifies and revalidates on every assignment, even of the
        /// same value.
        /// </summary>
        public string Usage
        {
            get => _usage;
            set
            {
                _usage = value;
                OnPropertyChanged(nameof(Usage));
                CheckUsage();
            }
        }

        public string Description { get; set; }

        /// <summary>
        /// Visibility's default is Visible, so all three errors start shown and the send command
        /// stays disabled until each check has run.
        /// </summary>
        private Visibility _weightErrorVisibility;

        public Visibility WeightErrorVisibility
        {
            get => _weightErrorVisibility;
            set => SetProperty(ref _weightErrorVisibility, value);
        }

        private Visibility _unitsErrorVisibility;

        public Visibility UnitsErrorVisibility
        {
            get => _unitsErrorVisibility;
            set => SetProperty(ref _unitsErrorVisibility, value);
        }

        private Visibility _usageErrorVisibility;

        public Visibility UsageErrorVisibility
        {
            get => _usageErrorVisibility;
            set => SetProperty(ref _usageErrorVisibility, value);
        }

        private string _currentUnits;

        public string CurrentUnits
        {
            get => _currentUnits;
            set
            {
                SetProperty(ref _currentUnits, value);
                CheckUnits();
            }
        }

        /// <summary>
        /// The units error shows for null, empty or whitespace units, including the blank first
        /// list entry.
        /// </summary>
        public void CheckUnits()
        {
            UnitsErrorVisibility = BoolExtension.ToVisibility(string.IsNullOrWhiteSpace(_currentUnits));
                SendCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Any text that parses as a double in the current culture passes, including zero and
        /// negative values.
        /// </summary>
        public void CheckWeight()
        {
            var result = double.TryParse(Weight, out _);
            WeightErrorVisibility = BoolExtension.ToVisibilityInverse(result);
            SendCommand.RaiseCanExecuteChanged();
        }

        public void CheckUsage()
        {
            var result = double.TryParse(Usage, out _);
            UsageErrorVisibility = BoolExtension.ToVisibilityInverse(result);
            SendCommand.RaiseCanExecuteChanged();
        }

        public Command SendCommand { get; set; }

        /// <summary>
        /// Concatenates the raw text, so "70" and "kg" give "70kg".
        /// </summary>
        private void Send()
        {
            Result = Weight + CurrentUnits;
        }

        /// <summary>
        /// Sending is allowed only when none of the three error markers is visible.
        /// </summary>
        private bool CanSendBeExecuted()
        {
            return WeightErrorVisibility != Visibility.Visible && UnitsErrorVisibility != Visibility.Visible
                   && UsageErrorVisibility != Visibility.Visible;
        }

        private string _result;

        public string Result
        {
            get => _result;
            set => SetProperty(ref _result, value);
        }

        /// <summary>
        /// Kilograms are divided by 0.45359237 kg per pound, so 70 kg gives about 154.32 lb; lb,
        /// blank or any other units return the number unchanged. Throws FormatException if Weight
        /// does not parse.
        /// </summary>
        public double GetWeightInLb()
        {
            var dWeight = double.Parse(Weight);
            if (CurrentUnits == UNITS_KG) return dWeight / 0.45359237;
            return dWeight;
        }
    }
}
