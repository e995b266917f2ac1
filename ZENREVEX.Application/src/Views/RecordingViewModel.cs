/*
 * Records a session while capturing webcam video into a temporary AVI file. Load creates a session
 * named from the current time to the second and marks it running. It then starts the camera and,
 * after that, the session recorder, whose failure is shown in the error dialog. Each captured
 * frame is appended to the AVI stream and shown as WebCamImgSource. Stop stops the recorder,
 * detaches the camera and closes the AVI file under _videoLock. It then marks the session complete
 * and navigates on to save and send.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using AviFile;
using BrisaVo.App.Extensions;
using BrisaVo.App.VideoHandler;
using TouchlessLib;
using ZENREVEX.Application.AppCore;
using ZENREVEX.Application.AppCore.SessionPlayers;
using ZENREVEX.Application.AppCore.Tools;
using ZENREVEX.Application.Views.Main;

namespace ZENREVEX.Application.Views
{
    public class RecordingViewModel : BaseViewModel
    {
        private readonly MainWindowViewModel _mainWindowViewModel;
        private readonly IErrorDialog _errorDialog;
        /// <summary>
        /// Guards main._aviMgr and main._vs, so a frame is never added while TurnOffVideo is
        /// closing the file.
        /// </summary>
        private readonly object _videoLock = new object();
        /// <summary>
        /// Null until Load runs, so Stop before Load skips the recorder through the null check.
        /// </summary>
        private ISessionRecorder _recorder;
        private BitmapImage _webCamImgSource;

        public ICommand StopCommand { get; }

        public RecordingViewModel()
        {
            if (InDesignMode())
            {
                return;
            }

            _mainWindowViewModel = Di.Get<MainWindowViewModel>();
            _errorDialog = Di.Get<IErrorDialog>();

            StopCommand = new Command(Stop);

            OnViewLoaded = Load;
        }

        public BitmapImage WebCamImgSource
        {
            get => _webCamImgSource;
            private set => SetProperty(ref _webCamImgSource, value);
        }

        private void Load()
        {
            var main = _mainWindowViewModel;
            main._isVoicePromptVisible = false;
            UpdateAll();
            main._mainWindow.ChkVoicePrompt.Visibility = !main.IsVoicePromptVisible ? Visibility.Hidden : Visibility.Visible;

            // The session and the AVI file share this name, and two loads within the same second
            // would get the same one.
            var name = DateTime.Now.ToString("yyyyMMdd_HHmmss");
            var session = main.CreateSession(name);
            main._session = session.Data;
            main.IsComplete = false;
            main.IsRunning = true;

            StartVideo(name);

            _recorder = Di.Get<ISessionRecorder>();
            // The continuation runs only on a fault. GetBaseException unwraps the task's
            // AggregateException to the underlying error.
            _recorder.Start(session).ContinueWith(task => _errorDialog.Error(task.Exception.GetBaseException()),
                TaskContinuationOptions.OnlyOnFaulted);
        }

        // VideoView leaves the camera manager re-created, so the chosen camera is picked again by name.
        private void StartVideo(string name)
        {
            var main = _mainWindowViewModel;
            // Without a camera, Load still records the session but writes no video.
            if (main.SelectedCamera == null || main.SelectedCamera.Name == MainWindowViewModel.NO_CAMERA)
            {
                return;
            }

            // A null camera manager also yields a null camera, which ends video set-up.
            main._cam = main._tm?.Cameras.FirstOrDefault(x => x.ToString() == main.SelectedCamera.Name);
            if (main._cam == null)
            {
                return;
            }

            var resolution = main.SelectedCameraRes;
            // Width, height and frame rate are copied only when a resolution was chosen; otherwise
            // the camera keeps its own settings.
            if (!resolution.IsNone(resolution))
            {
                main._cam.CaptureWidth = resolution.Width;
                main._cam.CaptureHeight = resolution.Height;
                main._cam.Fps = resolution.Fps.ToUShort();
            }

            main._tm.CurrentCamera = main._cam;

            // The file goes to the temp folder; for a name N it becomes SensorEdgeUtility_N.avi
            // there.
            main._aviFileName = Path.Combine(Path.GetTempPath(), "SensorEdgeUtility_" + name + ".avi");
            main._aviMgr = new AviManager(main._aviFileName, false);
            // The handler is attached last, after the AVI manager exists, so every delivered frame
            // has a file to go to.
            main._cam.OnImageCaptured += OnImageCaptured;
        }

        private void OnImageCaptured(object sender, CameraEventArgs args)
        {
            // Each frame is copied once, and the same copy feeds both the AVI file and the
            // preview.
            var frame = new Bitmap(args.Image);
            lock (_videoLock)
            {
                var main = _mainWindowViewModel;
                // After TurnOffVideo has closed the file, late frames return here without being
                // written or previewed.
                if (main._aviMgr == null)
                {
                    return;
                }

                if (main._vs == null)
                {
                    // The first frame opens the stream at the selected frame rate and becomes its
                    // first frame; later frames are appended.
                    main._vs = main._aviMgr.AddVideoStream(false, main.SelectedCameraRes.Fps, frame);
                }
                else
                {
                    main._vs.AddFrame(frame);
                }
            }

            // The preview is built outside the lock, so its conversion does not delay
            // TurnOffVideo.
            WebCamImgSource = VideoManager.VideoFrame(frame);
        }

        private void Stop()
        {
            // Recording and video are stopped before the flags change and SaveAndSend runs.
            _recorder?.Stop();
            TurnOffVideo();

            _mainWindowViewModel.IsRunning = false;
            _mainWindowViewModel.IsComplete = true;
            _mainWindowViewModel.MainWindow._navigator.SaveAndSend();
        }

        public void TurnOffVideo()
        {
            var main = _mainWindowViewModel;
            if (main._cam != null)
            {
                // Unsubscribing first stops new frames before the file is closed.
                main._cam.OnImageCaptured -= OnImageCaptured;
            }

            // Taking the lock waits for a frame write in progress. Clearing _vs makes the next
            // recording open a new stream.
            lock (_videoLock)
            {
                main._aviMgr?.Close();
                main._aviMgr = null;
                main._vs = null;
            }
        }
    }
}
