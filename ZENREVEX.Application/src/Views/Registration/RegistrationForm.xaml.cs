/*
 * A WPF dialog that collects company, address and contact details, prefilled from a saved JSON
 * file, and sends them with a serial number to a registration server. Pressing Send runs two
 * connectivity checks, first a default internet host and then the configured server address. Each
 * check stores its result in the static HasConnection property, which the handler reads after
 * awaiting. The entries are saved locally on a failed check and again before the request is sent.
 * On success the returned data file is written under the user's Documents folder and the dialog
 * closes with DialogResult true; other exits close it or leave it open.
 */
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using BrisaVo.App.Logs;
using Newtonsoft.Json;
using ZENREVEX.Application.Comm;
using ZENREVEX.Application.Controls.MessageDialog;
using ZENREVEX.Application.Tools;
using ZENREVEX.Application.Views.Main;
using ZENREVEX.Server.Entities.Registration;
using Directory = System.IO.Directory;
using File = System.IO.File;
using Path = System.IO.Path;

namespace ZENREVEX.Application.Views.Registration
{
    /// <summary>
    ///     Interaction logic for RegistrationForm.xaml
    /// </summary>
    public partial class RegistrationForm : Window
    {
        /// <summary>
        /// Folder and base name (without ".json") of the saved registration file the constructor
        /// prefills from.
        /// </summary>
        public readonly string StrPath;
        public readonly string StrFile;

        /// <summary>
        /// Sent as SerialNumber in the register request built by GetRegistrationArgs.
        /// </summary>
        private readonly string _serialNumber;
        private readonly ServerCommunicator _serverCommunicator;
        /// <summary>
        /// Supplies the detect view model, the server communicator and the navigator, and receives
        /// FileName after a successful registration.
        /// </summary>
        private readonly MainWindowViewModel _mainWindowViewModel;
        private readonly DetectViewModel _detectViewModel;
        private readonly IMessageDialog _messageDialog;
        private readonly ILogger _logger;

        public RegistrationForm(string strPath, string strFileName, string serialNumber,
            MainWindowViewModel mainWindowViewModel)
        {
            InitializeComponent();

            StrPath = strPath;
            StrFile = strFileName;
            _serialNumber = serialNumber;
            _mainWindowViewModel = mainWindowViewModel;

            _detectViewModel = _mainWindowViewModel._detectViewModel;

            _messageDialog = Di.Get<IMessageDialog>();

            _logger = Di.Get<ILogger>();
            // The communicator already held by the main view model is preferred; only when it is
            // null is one obtained from Di.Get.
            _serverCommunicator = _mainWindowViewModel.ServerCommunicator ?? Di.Get<ServerCommunicator>();

            // The binding source is set before any file access, so when the file is missing or
            // holds JSON null the form stays bound to an empty FormEntries.
            var formEntries = new FormEntries();
            DataContext = formEntries;
            var strFilePath = Path.Combine(strPath, strFileName + ".json");

            if (!File.Exists(strFilePath)) return;

            // There is no catch here, so malformed JSON or a read failure throws out of the
            // constructor to whoever creates the form.
            var registrationInfo = JsonConvert.DeserializeObject<RegistrationInfo>(File.ReadAllText(strFilePath));
            if (registrationInfo == null) return;

            formEntries.Company = registrationInfo.Company;
            formEntries.Address1 = registrationInfo.Address1;
            formEntries.Address2 = registrationInfo.Address2;
            formEntries.City = registrationInfo.City;
            formEntries.State = registrationInfo.State;
            formEntries.Zip = registrationInfo.Zip;
            formEntries.Country = registrationInfo.Country;
            formEntries.Phone = registrationInfo.Phone;
            formEntries.Email = registrationInfo.Email;
            formEntries.Contact = registrationInfo.Contact;
            formEntries.PlaceOfPurchase = registrationInfo.PlaceOfPurchase;
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            Dispatcher?.BeginInvoke(new Action(() =>
            {
                DialogResult = false;
                Close();
            }));
        }


        /// <summary>
        /// The result is stored in HasConnection rather than returned, so callers must await this
        /// before reading the property.
        /// </summary>
        private static async Task CheckInternetConnection(string url = "http://www.google.com")
        {
            HasConnection = await InternetConnectionHelper.TestWithWebRequest(url);
        }

        /// <summary>
        /// Static, so every RegistrationForm instance reads and writes the same value.
        /// </summary>
        private static bool HasConnection { get; set; }

        private async void BtnSend_Click(object sender, RoutedEventArgs e)
        {
            // Task.Run unwraps the returned Task, so the await covers the whole check;
            // ConfigureAwait(true) resumes on the UI thread, which the dialog, controls and Save
            // below rely on.
            await Task.Run(() => CheckInternetConnection()).ConfigureAwait(true);
            Thread.Sleep(2500);
            if (HasConnection == false)
            {
                // On this first failure the dialog stays open, so the user can retry after the
                // local save.
                _messageDialog.Warning("Internet Connectivity Issue",
                    "\nThere is no Internet connection.\n\nPlease check Internet connection prior to submitting your information.\n\nYour registration information has been saved locally.\n\n\t\t\t\t\t00006",
                    false);

                new LocalRegistrationInfo(this).Save();
                return;
            }

            var utilityUrl = CommConfig.ServerAddress;
            // Reset before the second check, which overwrites the value with its own result.
            HasConnection = true;

            await Task.Run(() => CheckInternetConnection(utilityUrl)).ConfigureAwait(true);
            Thread.Sleep(2500);
            if (HasConnection == false)
            {
                // Close is only queued through BeginInvoke, so the Save below still reads the
                // form's text boxes before the window closes.
                CloseDialog();
                _messageDialog.Warning("Utility Server Connectivity Issue",
                    "Cannot establish connection to the Utility Server.\n\nYour registration information has been saved locally.\n\n" +
                    "\t\t\t\t\t00007", false);
                new LocalRegistrationInfo(this).Save();
                _mainWindowViewModel.MainWindow._navigator.SetupVideo();
                return;
            }

            try
            {
                // Invoke runs synchronously, so the progress indicator is running and Send is
                // disabled before the request starts, blocking a second press.
                Dispatcher?.Invoke(
                    new Action(() =>
                    {
                        HttpProgress1.RunProgress();
                        BtnSend.IsEnabled = false;
                    }));

                // Saved before the request, so the entries persist whatever the server answers.
                new LocalRegistrationInfo(this).Save();

                // RegRes is assigned only when SendRegistration returns; if it throws, the
                // property keeps its earlier value.
                RegRes = await SendRegistration().ConfigureAwait(true);
            }
            catch (WebException webException)
            {
                // Exceptions from Register are not caught inside SendRegistration, so they arrive
                // here; the progress indicator is not stopped before the dialog closes.
                _detectViewModel.TestInternetAvailability(" E00003");
                _logger.Debug($"{webException.Message}");
                CloseDialog();
            }
            catch (Exception error)
            {
                _logger.Debug($"{error.Message}");
                _messageDialog.Error(error, $"An error occurred: \n{error.InnerException}\n{error.Message}");
                CloseDialog();
            }
        }

        /// <summary>
        /// Reads the current text through RegistrationInfo.Create and maps it into nested Address
        /// and Contact objects, creating them with ??= only when the RegisterArgs constructor left
        /// them null. If the mapping throws, the error is shown and the partly filled args are
        /// still returned and sent.
        /// </summary>
        private RegisterArgs GetRegistrationArgs(string serialNumber)
        {
            var info = RegistrationInfo.Create(this);

            var registerArgs = new RegisterArgs
            {
                SerialNumber = serialNumber,
                Company = info.Company
            };

            try
            {
                registerArgs.Address ??= new AddressInfo();
                registerArgs.Address.StreetAddress1 = info.Address1;
                registerArgs.Address.StreetAddress2 = info.Address2;
                registerArgs.Address.City = info.City;
                registerArgs.Address.State = info.State;
                registerArgs.Address.Zip = info.Zip;
                registerArgs.Address.Country = info.Country;

                registerArgs.Contact ??= new ContactInfo();
                registerArgs.Contact.PhoneNumber = info.Phone;
                registerArgs.Contact.Email = info.Email;
                registerArgs.Contact.Name = info.Contact;

                registerArgs.PlaceOfPurchase = info.PlaceOfPurchase;
            }
            catch (Exception error)
            {
                _messageDialog.Error(error,
                    $"An error occurred: \n{error.InnerException}\n{error.Message}\n\nE0000-01");
                _logger.Error($"{error.Message}");
            }

            return registerArgs;
        }

        private async Task<RegisterResult> SendRegistration()
        {
            var registerArgs = GetRegistrationArgs(_serialNumber);
            // Awaited outside the try, so network failures propagate to BtnSend_Click's handlers
            // instead of the catch below.
            var regRes = await _serverCommunicator.Register(registerArgs);

            try
            {
                if (regRes.Ok == false)
                {
                    // An error value other than the four listed shows no warning, but the dialog
                    // is still closed.
                    switch (regRes.Error)
                    {
                        case RegisterSnError.Forbidden:
                            _messageDialog.Warning("Registration Issue", "\nPlease register by phone.\n\nE0000-3",
                                false);
                            break;

                        case RegisterSnError.AlreadyRegistered:
                            _messageDialog.Warning("Registration Issue",
                                "\nPlease register by phone.\n\nE0000-2", false);
                            break;

                        case RegisterSnError.SnDoesNotExist:
                            _messageDialog.Warning("Registration Issue",
                                "\nSomething went wrong.\n Please try again later.\n\nE0000-1", false);
                            break;

                        case RegisterSnError.None:
                            _messageDialog.Warning("Registration Issue", "\nSomething went wrong.\n Please try again later.\n\nE0000-0",
                                false);
                            break;
                    }

                    CloseDialog();
                    return regRes;
                }

                // LoadMxd handles its own errors, so the video setup and UnlockUi still run even
                // when writing the file failed.
                LoadMxd(regRes);

                _mainWindowViewModel.MainWindow._navigator.SetupVideo();
                UnlockUi();
                return regRes;
            }
            catch (Exception error)
            {
                _messageDialog.Error(error, $"An error occurred: \n{error.InnerException}\n{error.Message}\n\nE0000-02");
                _logger.Error(error);
                return regRes;
            }
        }

        /// <summary>
        /// Last server result, readable by the caller after the dialog closes; it is never cleared.
        /// </summary>
        public RegisterResult RegRes { get; set; }

        /// <summary>
        /// The try only covers queuing the action; exceptions inside the queued action are raised
        /// later on the dispatcher, not caught here.
        /// </summary>
        private void UnlockUi()
        {
            try
            {
                Dispatcher?.BeginInvoke(new Action(() =>
                {
                    HttpProgress1.StopProgress();
                    DialogResult = true;
                    Close();
                }));
            }
            catch (Exception error)
            {
                _messageDialog.Error(error,
                    $"An error occurred: \n{error.InnerException}\n{error.Message}\n\nE0000-03");
                _logger.Error(error);
            }
        }

        /// <summary>
        /// Closes without setting DialogResult, unlike UnlockUi and BtnCancel_Click.
        /// </summary>
        private void CloseDialog()
        {
            try
            {
                Dispatcher?.BeginInvoke(new Action(Close));
            }
            catch (Exception error)
            {
                _messageDialog.Error(error,
                    $"An error occurred: \n{error.InnerException}\n{error.Message}\n\nE0000-04");
                _logger.Error(error);
            }
        }


        private void LoadMxd(RegisterResult regRes)
        {
            try
            {
                var docsPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

                if (!Directory.Exists(docsPath)) Directory.CreateDirectory(docsPath);

                var docsRoot = Path.GetFullPath(docsPath).TrimEnd(Path.DirectorySeparatorChar) +
                               Path.DirectorySeparatorChar;
                var path = Path.GetFullPath(Path.Combine(docsPath, regRes.MxdFileName));
                if (!path.StartsWith(docsRoot, StringComparison.OrdinalIgnoreCase))
                    throw new InvalidOperationException(
                        $"The measurement file name '{regRes.MxdFileName}' is not valid.");

                File.WriteAllBytes(path, regRes.MxdFileData);
                _mainWindowViewModel.FileName = path;
            }
            catch (Exception error)
            {
                _messageDialog.Error(error,
                    $"An error occurred: \n{error.InnerException}\n{error.Message}\n\nE0000-05");
                _logger.Error(error);
            }
        }

        /// <summary>
        /// The cast requires the handler to be attached only to TextBox elements. e.Action is not
        /// checked, so the tooltip is also set to the error content when an error is removed.
        /// </summary>
        private void Validation_Error(object sender, ValidationErrorEventArgs e)
        {
            var textBox = (TextBox)sender;
            textBox.ToolTip = e.Error.ErrorContent;
        }
    }

    /// <summary>
    /// Flat snapshot of the eleven form fields, matching the shape of the JSON file the constructor
    /// deserializes.
    /// </summary>
    public class RegistrationInfo : IInformation
    {
        public string Company { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Zip { get; set; }
        public string Country { get; set; }
        public string Phone { get; set; }
        public string Email { get; set; }
        public string Contact { get; set; }
        public string PlaceOfPurchase { get; set; }


        /// <summary>
        /// Reads the controls directly, so it must run on the UI thread; SendRegistration calls it
        /// after BtnSend_Click has resumed there.
        /// </summary>
        public static RegistrationInfo Create(RegistrationForm form)
        {
            return new RegistrationInfo
            {
                Company = form.TxtCompany.Text,
                Address1 = form.TxtAddress.Text,
                Address2 = form.TxtAddress2.Text,
                City = form.TxtCity.Text,
                State = form.TxtState.Text,
                Zip = form.TxtZip.Text,
                Country = form.TxtCountry.Text,
                Phone = form.TxtPhone.Text,
                Email = form.TxtEmail.Text,
                Contact = form.TxtContact.Text,
                PlaceOfPurchase = form.TxtPlaceOfPurchase.Text
            };
        }
    }
}
