/*
 * Drives the main window. It loads a device definition (MXD) and pairs it with a connected device
 * through the serial number in the file name. It saves the recorded session together with its
 * video, definition and log into a zip archive, and clears temporary files. It asks for
 * confirmation before closing, choosing the prompt from the session state flags. Most state lives
 * in public fields that other views read and set, such as _device, _session, _aviFileName and the
 * IsRunning/IsComplete/IsSaved/IsSent/IsConnected flags. Several methods read that state through
 * Di.Get<MainWindowViewModel>(), the instance the constructor registers. The connected-device list
 * must be filled before LoadDevice, and _session must be set before SaveToDisk.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using AviFile;
using Ionic.Zip;
using Ionic.Zlib;
using BrisaVo.App.Devices;
using BrisaVo.App.Extensions;
using BrisaVo.App.Logs;
using BrisaVo.App.Masks;
using BrisaVo.App.Sessions;
using BrisaVo.SDK.Api;
using BrisaVo.SDK.Devices;
using BrisaVo.SDK.Tools.Csv;
using ZENREVEX.Application.AppCore;
using ZENREVEX.Application.AppCore.Configs;
using ZENREVEX.Application.AppCore.Files;
using ZENREVEX.Application.AppCore.Serialization;
using ZENREVEX.Application.AppCore.Sessions;
using ZENREVEX.Application.Comm;
using ZENREVEX.Application.Controls.MessageDialog;
using ZENREVEX.Application.Navigators;
using ZENREVEX.Application.Tools;
using TouchlessLib;

namespace ZENREVEX.Application.Views.Main
{
    public class MainWindowViewModel : BaseViewModel
    {
        /// <summary>
        /// Load and SaveToDisk often write this field directly and then call UpdateAll, instead of
        /// going through the IsUiBusy setter.
        /// </summary>
        private bool _isUiBusy;
        public readonly IUiThread UiThread;

        private readonly IMessageDialog _messageDialog;
        private readonly ILogger _logger;

        public readonly MainWindow _mainWindow;
        public readonly DetectViewModel _detectViewModel;

        private string _fileName;
        /// <summary>
        /// Holds the loaded device. LoadDevice loads a new definition only while this is null.
        /// </summary>
        public IMexDevice _device;
        /// <summary>
        /// Assigned only when the loaded device is exactly a BrisaVoReader; otherwise the earlier
        /// value stays.
        /// </summary>
        public MexSettings _deviceParameters;
        public int _originalFps;
        private readonly IDevicePortFinder _portFinder;
        private List<DeviceEntity> _deviceList;
        private List<DeviceEntity> _connectedDevices;
        private DeviceEntity _selectedDevice;
        public TouchlessMgr _tm;
        public Camera _cam;
        public AviManager _aviMgr;
        public VideoStream _vs;
        /// <summary>
        /// The temporary video recorded for the session. SaveToDisk copies it beside the session
        /// file, and the cleanup methods delete it.
        /// </summary>
        public string _aviFileName;
        private CameraSourceList _selectedCamera;
        private AvailRes _selectedCameraRes;

        public ISessionData _session;
        public bool _isComplete;
        public bool _isRunning;
        public bool _isConnected;
        public int _progress;
        public const int MAX_COUNTER_STEPS = 10;
        public int MAX_POSITION_NUMBERS = 8;
        public int _imgNum;
        public bool _isSaved;

        private string _outputDirectory;
        public DirectoryInfo _ndr;
        public bool _isVoicePromptAvailable;
        public bool _isVoicePromptVisible;
        /// <summary>
        /// Text shown in place of a camera name.
        /// </summary>
        public const string NO_CAMERA = "-No Camera-";

        /// <summary>
        /// Lists of serial numbers kept as text. Some entries sit in more than one list, such as
        /// "1555", and "2079-2080" is one combined entry.
        /// </summary>
        public List<string> DualL;
        public List<string> BpProL;
        public List<string> HpProL;
        public List<string> DualSingleSnL;
        public List<string> DualSmSingleSnL;
        public List<string> DualLgSingleSnL;
        public List<string> DynamixSingleSnL;

        public MainWindowViewModel()
        {
            // In the designer, every dependency stays null and no load handler is set.
            if (InDesignMode())
            {
                return;
            }

            // Registers this instance so later Di.Get<MainWindowViewModel>() calls, including the
            // one in MainWindow's constructor and those inside this class, return it.
            Di.Set(this);

            // This relies on WPF having already made the window under construction the
            // application's main window; the cast throws if some other window type holds that
            // slot.
            _mainWindow = (MainWindow)System.Windows.Application.Current.MainWindow;
            _detectViewModel = Di.Get<DetectViewModel>();
            _portFinder = SdkServiceLocator.DevicePortFinderFactory().Create();
            ServerCommunicator = Di.Get<ServerCommunicator>();
            _messageDialog = Di.Get<IMessageDialog>();
            _logger = Di.Get<ILogger>();

            UiThread = Di.Get<IUiThread>();

            BpProL = new List<string>
            {
                "2052", "2075", "2093", "2094", "2095", "2096", "2097", "2098", "2099", "2100", "2101", "2102",
                "2107", "2201", "2202", "2203", "2204", "2205", "2206", "2207", "2208", "2210", "2211", "2247",
                "2248", "2250"
            };

            HpProL = new List<string>
            {
                "2091"
            };

            DualSingleSnL = new List<string>
            {
                "1774", "1798", "1804", "1831", "1830", "1796", "1829", "1823", "1940", "924", "1922", "1950",
                "1832", "1803", "1909", "1913", "1826", "1805", "1876", "1880", "1890", "1862", "1750", "1927",
                "1912", "1920", "1975", "1968", "1928", "2010", "2020", "1983", "1914", "1973", "1966", "2009",
                "1963", "1555"
            };
            DynamixSingleSnL = new List<string>
            {
                "1555", "1592"
            };
            DualSmSingleSnL = new List<string>
            {
                "1774", "1776", "1798", "1785", "1804", "1786", "1831", "1797", "1830", "1802", "1796", "1794",
                "1829", "1827", "1823", "1947", "1940", "1921", "924", "1439", "1922", "1939", "1950", "1949",
                "1832", "1801", "1803", "1768", "1909", "1941", "1913", "1828", "1826", "1825", "1805", "1800"
            };
            DualLgSingleSnL = new List<string>
            {
                "1876", "1871", "1880", "1861", "1890", "1891", "1862", "1942", "1750", "1934", "1927", "1763",
                "1912", "1764", "1920", "1931", "1975", "1946", "1968", "1964", "1928", "1925", "2010", "2011",
                "2020", "2021", "1983", "1987", "1914", "1926", "1973", "1953", "1966", "1969", "2009", "2019",
                "2079", "2080", "2079-2080"
            };

            // MainWindow's Loaded handler queues this at ContextIdle, so Load runs after the Begin
            // view is drawn.
            OnViewLoaded = Load;
        }


        public Window MainWindowWindow => _mainWindow;

        public MainWindow MainWindow => _mainWindow;

        public DirectoryInfo Ndr
        {
            get => _ndr;
            set => SetProperty(ref _ndr, value);
        }

        public string OutputDirectory
        {
            get => _outputDirectory;
            set => SetProperty(ref _outputDirectory, value);
        }

        public bool IsVoicePromptAvailable
        {
            get => _isVoicePromptAvailable;
            set => SetProperty(ref _isVoicePromptAvailable, value);
        }

        public bool IsUiBusy
        {
            get => _isUiBusy;
            set => SetProperty(ref _isUiBusy, value);
        }

        public string FileName
        {
            get => _fileName;
            set => SetProperty(ref _fileName, value);
        }

        public bool IsSaved
        {
            get => _isSaved;
            set => SetProperty(ref _isSaved, value);
        }

        public bool IsComplete
        {
            get => _isComplete;
            set => SetProperty(ref _isComplete, value);
        }

        public bool IsRunning
        {
            get => _isRunning;
            set => SetProperty(ref _isRunning, value);
        }

        public bool IsConnected
        {
            get => _isConnected;
            set => SetProperty(ref _isConnected, value);
        }

        public ServerCommunicator ServerCommunicator { get; }

        /// <summary>
        /// Runs on the UI thread, so the three-second Sleep blocks input and rendering for that
        /// time. Fields are written directly, and a single UpdateAll afterwards publishes them.
        /// </summary>
        private void Load()
        {
            try
            {
                _isUiBusy = true;

                // Takes the window's output directory only when parameters were supplied and it is
                // non-empty; otherwise the current value is kept.
                if (MainWindow._parametersSupplied && MainWindow.OutputDirectory.Length > 0)
                {
                    _outputDirectory = MainWindow.OutputDirectory;
                }

                System.Threading.Thread.Sleep(3000);
            }
            catch (Exception e)
            {
                _logger.Error(e, "Error during load: \n");
            }
            finally
            {
                _isUiBusy = false;
            }

            _isVoicePromptVisible = false;

            UpdateAll();

            // The visibility is set by hand because the field was written above without the
            // property setter, which normally does this. Hidden keeps the checkbox's layout space.
            _mainWindow.ChkVoicePrompt.Visibility = !IsVoicePromptVisible ? Visibility.Hidden : Visibility.Visible;
        }

        public List<DeviceEntity> DeviceList
        {
            get => _deviceList;
            set => SetProperty(ref _deviceList, value);
        }

        public List<DeviceEntity> ConnectedDevices
        {
            get => _connectedDevices;
            set => SetProperty(ref _connectedDevices, value);
        }

        public DeviceEntity SelectedDevice
        {
            get => _selectedDevice;
            set => SetProperty(ref _selectedDevice, value);
        }

        public CameraSourceList SelectedCamera
        {
            get => _selectedCamera;
            set => SetProperty(ref _selectedCamera, value);
        }

        public AvailRes SelectedCameraRes
        {
            get => _selectedCameraRes;
            set => SetProperty(ref _selectedCameraRes, value);
        }

        /// <summary>
        /// Each read builds a new detector over the shared port finder.
        /// </summary>
        public DeviceDetector DeviceDetector => new DeviceDetector(_portFinder);

        public bool IsSent { get; set; }

        public bool IsVoicePromptVisible
        {
            get => _isVoicePromptVisible;
            set
            {
                SetProperty(ref _isVoicePromptVisible, value);
                MainWindow.ChkVoicePrompt.Visibility = !_isVoicePromptVisible
                    ? Visibility.Hidden
                    : Visibility.Visible;
            }
        }

        /// <summary>
        /// Returns the location of the connected device that matches the definition's serial
        /// number, or null after showing a warning. With no device loaded yet, it loads from
        /// mxdData when given, else from the FileName path. It then sets the reading mode to Speed
        /// and records the frame rate. With a device already loaded, it only pairs again using
        /// FileName.
        /// </summary>
        public DeviceLocation LoadDevice(byte[] mxdData, string mxdFileName)
        {
            DeviceLocation location;
            try
            {
                if (_device == null)
                {
                    var mxdLoader = SdkServiceLocator.MxdFileLoader();
                    if (mxdData == null || mxdData.Length == 0)
                        _device = mxdLoader.Load<IMexDevice>(FileName);
                    else
                    {
                        FileName = mxdFileName;
                        _device = mxdLoader.Load<IMexDevice>(mxdData, FileName);
                    }

                    if (_device.GetType() == typeof(BrisaVoReader))
                        _deviceParameters = (MexSettings)_device.Settings;

                    _deviceParameters.ReadingMode = MexReadingMode.Speed;
                    _originalFps = _deviceParameters.BatchModeFps;

                    // An empty mxdFileName falls back to FileName when finding the serial number.
                    location = PairMxdFileAndDevice(mxdFileName.IsEmpty() ? FileName : mxdFileName);

                    if (location != null)
                        ProcessPortAndSerial(location.Port);
                }
                else
                {
                    location = PairMxdFileAndDevice(FileName);

                    if (location != null)
                        ProcessPortAndSerial(location.Port);
                }
            }
            catch (WarningException e)
            {
                _messageDialog.Warning("No Device Detected",
                    "\n" + e.Message + "\n",
                    false);
                _logger.Warning(e.Message);
                return null;
            }
            catch (Exception e)
            {
                _messageDialog.Warning("Port Conflict",
                    "\nDevice port is being used by other program. \nPlease make sure no other programs are using the port and/or device.\n",
                    false);
                _logger.Error(e);
                return null;
            }

            // Bindings refresh only on success.
            UpdateAll();
            return location;
        }

        /// <summary>
        /// Builds locations from _connectedDevices, each with firmware text "7.00" and 0. For every
        /// entry whose serial is empty, it replaces the whole list with a fresh port scan, twice.
        /// It then returns the first location whose serial text equals the serial taken from the
        /// file name, exactly.
        /// </summary>
        private DeviceLocation PairMxdFileAndDevice(string fileName)
        {
            string snProspect = GetSerialNumberFromFileName(fileName);

            var connectedList = _connectedDevices
                .Select(x => new DeviceLocation(x.Port, x.Serial, "7.00", 0)).ToList();

            foreach (var sn in connectedList.Select(deviceLocation => deviceLocation.SerialNumber).ToList())
            {
                for (int i = 0; i < 2; i++)
                {
                    if (sn.ToString().IsEmpty())
                        connectedList = _portFinder.Find().ToList();
                }
            }

            DeviceLocation matchingLocation = connectedList.FirstOrDefault(x => x.SerialNumber.ToString() == snProspect);

            // This case is reported by LoadDevice as "No Device Detected".
            if (matchingLocation == null)
                throw new WarningException("No properly configured BrisaVo device found." +
                                           "\nPlease connect properly configured BrisaVo device.");
            return matchingLocation;
        }

        /// <summary>
        /// A DeviceList entry's Port can hold several ports joined by '|'. Every entry whose ports
        /// include loadedPort adds its full Port string, and the trailing bar is cut off. With
        /// entries "COM3|COM4" and "COM7" and loaded port "COM4", the result is "COM3|COM4". With
        /// no match, loadedPort is used as is.
        /// </summary>
        public void ProcessPortAndSerial(string loadedPort)
        {
            try
            {
                var ports = DeviceList
                    .Where(x => x.Port.Split('|').ToList().Contains(loadedPort))
                    .Aggregate(string.Empty,
                        (current, dev) => current + dev.Port + "|");

                _deviceParameters.Port = ports.Length > 0 ? ports.Substring(0, ports.Length - 1) : loadedPort;
            }
            catch (Exception e)
            {
                _logger.Error(e);
            }
        }

        /// <summary>
        /// Extracting the serial number from the filename
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        private static string GetSerialNumberFromFileName(string fileName)
        {
            var regex = new Regex(@"(\d{3,5})", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
            // Only the file name part is searched, so digits in folder names are ignored. A null
            // name gives an empty result.
            string file = fileName != null ? Path.GetFileName(fileName) : string.Empty;

            MatchCollection matches = regex.Matches(file);
            string approvedSn = string.Empty;
            // Only the first run of three to five digits is used; a longer run is split by the
            // regex. Three digits are padded with a zero ("924" becomes "0924"), four are kept,
            // and five lose the first digit ("12345" becomes "2345"). No digits give an empty
            // string.
            if (matches.Count > 0)
            {
                if (matches[0].Length == 3)
                {
                    approvedSn = "0" + matches[0];
                }

                if (matches[0].Length == 4)
                {
                    approvedSn = matches[0].ToString();
                }

                if (matches[0].Length == 5)
                {
                    approvedSn = matches[0].ToString().Substring(1, 4);
                }
            }

            return approvedSn;
        }

        /// <summary>
        /// _device must already be loaded.
        /// </summary>
        public ISession CreateSession(string name)
        {
            return Di.Get<SessionFactory>().Create(
                _device, _device.GetDeviceInfo(), name);
        }

        /// <summary>
        /// Writes {session}.mxs and moves the temporary video to {session}.mxs.avi in the output
        /// folder. It packs both into {session}.zip and then deletes the loose copies, so only the
        /// archive stays. _isSaved is set only when that whole path finishes. The busy flag is
        /// cleared in every case.
        /// </summary>
        public void SaveToDisk()
        {
            var model = Di.Get<MainWindowViewModel>();

            try
            {
                _isUiBusy = true;
                UpdateAll();

                UiThread.Execute(() =>
                    {
                        DirectoryInfo ndr;

                        if (MainWindow.OutputDirectory?.Length > 0)
                        {
                            string path = MainWindow.OutputDirectory;
                            // The directory part of OutputDirectory is used: "C:\Data\Out" gives
                            // "C:\Data". GetDirectoryName returns null for a root, so the path
                            // itself is used then. Only this branch updates _ndr; otherwise the
                            // user's Documents folder is used.
                            string directory = Path.GetDirectoryName(path) ?? path;

                            ndr = new DirectoryInfo(directory);
                            _ndr = ndr;
                        }
                        else
                        {
                            ndr = new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.Personal));
                        }

                        string mxsFile = Path.Combine(ndr.ToString(), $"{model._session.Name}.mxs");
                        string aviSaveFile = Path.Combine(ndr.ToString(), $"{model._session.Name}.mxs.avi");

                        new SessionFile(new SessionCsvSerializer(new CsvParser())).Save(mxsFile,
                            new Session(model._session));

                        if (!string.IsNullOrEmpty(_aviFileName) && File.Exists(_aviFileName))
                        {
                            try
                            {
                                // File.Copy does not overwrite, so an existing {session}.mxs.avi
                                // makes this fail. The warning is shown and the temporary file is
                                // kept.
                                File.Copy(_aviFileName, aviSaveFile);
                                File.Delete(_aviFileName);
                            }
                            catch (Exception e)
                            {
                                const string message = "Failed to save and delete from save button click.";
                                _messageDialog.Warning("Saving Issue", message + "\nException: \n" + e.Message,
                                    false);
                                _logger.Error(e, message);
                            }
                        }

                        // Invoking on the current thread's own dispatcher runs CompressFiles
                        // inline, before the deletes below.
                        Dispatcher.CurrentDispatcher.Invoke(() => CompressFiles(ndr));

                        if (File.Exists(mxsFile)) File.Delete(mxsFile);
                        if (File.Exists(aviSaveFile)) File.Delete(aviSaveFile);

                        _isSaved = true;
                        UpdateAll();
                    }
                );
            }
            catch (Exception e)
            {
                _logger.Error(e);
            }
            finally
            {
                _isUiBusy = false;
                UpdateAll();
            }
        }

        /// <summary>
        /// Opens the existing {session}.zip in ndr or creates it. It adds or replaces, at the
        /// archive root, the session file, the video if present, the definition named by FileName
        /// and the log file if present. It then saves.
        /// </summary>
        private void CompressFiles(DirectoryInfo ndr)
        {
            var model = Di.Get<MainWindowViewModel>();

            using (var zip =
                   new ZipFile(Path.Combine(ndr.FullName, model._session.Name + ".zip")))
            {
                zip.CompressionLevel = CompressionLevel.BestCompression;

                //MXS
                string mxsName = model._session.Name + ".mxs";
                string pathMxs = Path.Combine(ndr.FullName, mxsName);
                // Entries already in an older archive of the same name are updated, not added
                // twice.
                if (zip.EntryFileNames.Contains(mxsName))
                    zip.UpdateItem(pathMxs, "\\");
                else
                    zip.AddFile(pathMxs, "\\");

                //AVI
                string aviName = mxsName + ".avi";
                string pathAvi = Path.Combine(ndr.FullName, aviName);
                if (File.Exists(pathAvi))
                {
                    if (zip.EntryFileNames.Contains(aviName))
                        zip.UpdateItem(pathAvi, "\\");
                    else
                        zip.AddFile(pathAvi, "\\");
                }

                //MXD
                string pathMxd = Path.Combine(ndr.FullName, model.FileName);
                string mxdName = pathMxd.Substring(pathMxd.LastIndexOf("\\", StringComparison.Ordinal) + 1);
                if (zip.EntryFileNames.Contains(mxdName))
                    zip.UpdateItem(pathMxd, "\\");
                else
                    zip.AddFile(pathMxd, "\\");

                // Log
                string filePath = MexConfig.Folder.PathToLogFile;
                // The entry name is the text after the last backslash. An empty log path gives an
                // empty name, and the File.Exists check below then skips it.
                string logFile = filePath.Length > 0
                    ? filePath.Substring(filePath.LastIndexOf("\\", StringComparison.Ordinal) + 1)
                    : string.Empty;

                if (File.Exists(filePath))
                {
                    if (zip.EntryFileNames.Contains(logFile))
                        zip.UpdateItem(filePath, "\\");
                    else
                        zip.AddFile(filePath, "\\");
                }

                zip.Save();
            }
        }

        /// <summary>
        /// Deletes the session's temporary video if one is named and exists. Errors are logged, not
        /// thrown.
        /// </summary>
        public void TempAviFileCleanup()
        {
            try
            {
                if (string.IsNullOrEmpty(_aviFileName)) return;

                if (_aviFileName?.Length <= 0) return;
                if (!File.Exists(_aviFileName)) return;

                if (_aviFileName != null) File.Delete(_aviFileName);
            }
            catch (Exception e)
            {
                _logger.Error(e, "Cleaning up temporary video file has failed.");
            }
        }

        /// <summary>
        /// Deletes temporary-folder files named SensorEdgeUtility_*.avi. The extension match is
        /// case-sensitive, and a failure on one file is logged without stopping the rest.
        /// </summary>
        public void CleanupAll()
        {
            var di = new DirectoryInfo(Path.GetTempPath());
            var files = di.GetFiles().AsQueryable()
                .Where(x => x.Name.StartsWith("SensorEdgeUtility_") && x.Extension == ".avi");

            foreach (var file in files)
            {
                try
                {
                    file.Delete();
                }
                catch (Exception e)
                {
                    _logger.Error(e, "Cleaning up temporary video file has failed.");
                }
            }
        }

        /// <summary>
        /// Deletes every .zip in the Temp folder beside the assembly, logging each failure and
        /// going on.
        /// </summary>
        public void CleanupOld()
        {
            var di = new DirectoryInfo(Path.Combine(ExtensionMethods.AssemblyDirectory, "Temp"));
            var files = di.GetFiles().AsQueryable()
                .Where(x => x.Extension == ".zip");

            foreach (var file in files)
            {
                try
                {
                    file.Delete();
                }
                catch (Exception e)
                {
                    _logger.Error(e, "Cleaning up old archive file has failed.");
                }
            }
        }

        /// <summary>
        /// Prompts only when a device and a session both exist. The branches are tried in order and
        /// at most one runs, each needing IsConnected: a recording still running, then a recording
        /// stopped but unsent, then a session unsaved and unsent, then one saved but unsent. In
        /// every prompt, None or OK lets the window close without further action.
        /// </summary>
        public void Window_Closing(object sender, CancelEventArgs e)
        {
            var model = Di.Get<MainWindowViewModel>();
            var recViewModel = Di.Get<RecordingViewModel>();

            if (model._device != null && model._session != null)
            {
                if (model.IsRunning && !model.IsComplete && model.IsConnected)
                {
                    var result = _messageDialog.Confirmation("Session Recording Interrupted",
                        "\nSession is being recorded. Are you sure you want to exit without completing the session. All data will be lost.\n");
                    _logger.Log("Session recording interrupted.");
                    switch (result)
                    {
                        case MessageBoxResult.None:
                        case MessageBoxResult.OK:
                            break;
                        case MessageBoxResult.Yes:
                            // Confirming the exit stops the video and deletes the temporary file
                            // before the window closes.
                            recViewModel.TurnOffVideo();
                            TempAviFileCleanup();
                            _logger.Log("Recording interrupted.");
                            break;
                        case MessageBoxResult.Cancel:
                        case MessageBoxResult.No:
                            // Cancelling here keeps the window open and the recording going.
                            e.Cancel = true;
                            _logger.Log("Recording continued.");
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                }
                else if (!model.IsRunning && !model.IsComplete && !model.IsSent && model.IsConnected)
                {
                    var result = _messageDialog
                        .Confirmation("Session Recording Stopped",
                            "\nSession was stopped. Are you sure you want to close the utility?\n");
                    _logger.Log("Session recording stopped.");
                    switch (result)
                    {
                        case MessageBoxResult.None:
                        case MessageBoxResult.OK:
                            break;
                        case MessageBoxResult.Yes:
                            recViewModel.TurnOffVideo();
                            TempAviFileCleanup();
                            _logger.Log("Session recording stopped, exiting...");

                            break;
                        case MessageBoxResult.Cancel:
                        case MessageBoxResult.No:
                            e.Cancel = true;
                            _logger.Log("Session recording stopped, opting to starting over...");
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                }
                else if (!model.IsSaved && !model.IsSent && model.IsConnected)
                {
                    var result = _messageDialog
                        .Confirmation("Exiting Without Saving",
                            "\nWould you like to save session prior to closing application?\n");
                    _logger.Log("Exiting Without Saving.");
                    switch (result)
                    {
                        case MessageBoxResult.None:
                        case MessageBoxResult.OK:
                            break;
                        case MessageBoxResult.Yes:
                            // Closing is cancelled while saving and sending start, so the user has
                            // to close again afterwards.
                            e.Cancel = true;
                            var navigator = Di.Get<AppNavigator>();
                            _logger.Log("Opted to save...");
                            navigator.SaveAndSend();
                            break;
                        case MessageBoxResult.No:
                            TempAviFileCleanup();
                            _logger.Log("Opted not to save...");
                            break;
                        case MessageBoxResult.Cancel:
                            e.Cancel = true;
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                }
                else if (!model.IsSent && model.IsConnected)
                {
                    // Picks the output folder by the same rules as SaveToDisk, except that this
                    // needs _parametersSupplied, and stores it in _ndr.
                    if (MainWindow._parametersSupplied && MainWindow.OutputDirectory.Length > 0)
                    {
                        var path = MainWindow.OutputDirectory;

                        var directory = Path.GetDirectoryName(path) ?? path;
                        _ndr = new DirectoryInfo(directory);
                    }
                    else
                    {
                        _ndr = new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.Personal));
                    }

                    UpdateAll();

                    var utilityUrl = CommConfig.ServerAddress;
                    // The UI thread blocks until the server check finishes, then waits another 2.5
                    // seconds before reading HasConnection.
                    Task.Run(() => CheckInternetConnection(utilityUrl)).Wait();
                    System.Threading.Thread.Sleep(2500);

                    if (HasConnection)
                    {
                        var result = _messageDialog
                            .Confirmation("Session Not Sent",
                                "\nWould you like to send session prior to closing application?\n");
                        _logger.Log("Sending session after saving, exiting...");
                        switch (result)
                        {
                            case MessageBoxResult.None:
                            case MessageBoxResult.OK:
                                break;
                            case MessageBoxResult.Yes:
                                e.Cancel = true;
                                _logger.Log("Opted to send...");
                                // Starts sending through the send view's command; closing stays
                                // cancelled.
                                Di.Get<SaveAndSendViewModel>().SendCommand.Execute(null);
                                break;
                            case MessageBoxResult.No:
                                TempAviFileCleanup();
                                _logger.Log("Opted not to send...");
                                break;
                            case MessageBoxResult.Cancel:
                                e.Cancel = true;
                                break;
                            default:
                                throw new ArgumentOutOfRangeException();
                        }
                    }
                    else
                    {
                        // With no connection, the window closes without asking.
                        _logger.Log(
                            "Not sending due to SE Utility server connectivity issue...");
                    }
                }
            }
        }


        /// <summary>
        /// Opens the port at 19200 baud, 8 data bits, no parity, one stop bit, with a one-second
        /// read timeout. Open is outside the try, so a failure to open reaches the caller. Returns
        /// true only when new ids were written. Any read, parse or write error is logged, returns
        /// false, and the port is still closed.
        /// </summary>
        public bool FixProductAndClientId(string _port, string _product, string _client)
        {
            bool retVal = false;

            SerialPort _serial_port = new SerialPort(_port, 19200, Parity.None, 8, StopBits.One) { ReadTimeout = 1000 };

            if (!_serial_port.IsOpen)
                _serial_port.Open();

            Char[] ans = new Char[128];

            try
            {
                Thread.Sleep(100);

                // Get unit id
                _serial_port.WriteLine("w");
                Thread.Sleep(100);
                // Characters that don't arrive stay '\0', so a short reply makes the parse below
                // throw, and the exception is logged.
                _serial_port.Read(ans, 0, 128);

                // If unit id doesn't match the filename, fix it
                if (int.Parse(ans[8].ToString() + ans[9].ToString(), NumberStyles.HexNumber).ToString() != _product)
                {
                    // The client is written as two decimal digits ("7" becomes "07") and the
                    // product as two uppercase hex digits ("18" becomes "12"). The 250 ms pause
                    // separates the two commands.
                    string unitClient = int.Parse(_client).ToString("D2");
                    string unitProduct = int.Parse(_product).ToString("X2");

                    _serial_port.Write("w05" + unitClient);
                    Thread.Sleep(250);
                    _serial_port.Write("w04" + unitProduct);
                    retVal = true;
                }
            }
            catch (Exception e)
            {
                _logger.Log(e.Message);
            }

            _serial_port.Close();
            return retVal;
        }


        /// <summary>
        /// Static, so it holds the result of the latest check from any instance; Window_Closing
        /// reads it after the check.
        /// </summary>
        private static bool HasConnection { get; set; }

        public static int REPETITIONS = 1;

        /// <summary>
        /// Stores whether the given address answered a web request.
        /// </summary>
        private static async Task CheckInternetConnection(string url = @"http://www.google.com")
        {
            HasConnection = await InternetConnectionHelper.TestWithWebRequest(url);
        }
    }
}
