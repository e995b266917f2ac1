/*
 * Runs the webcam preview step. On load it builds a camera list headed by a no-camera entry, adds
 * each detected camera with its capture modes, selects the first real camera and streams frames
 * into WebCamImgSource. The TouchlessMgr, the active camera and the chosen camera and mode live on
 * the shared MainWindowViewModel. Changing the camera or mode replaces the manager with a new one,
 * reopens the camera by name with the chosen mode and subscribes OnImageCaptured again. Back and
 * Instructions unsubscribe, close the frame source and reset the manager before navigating.
 */
using BrisaVo.App.Logs;
using BrisaVo.App.Extensions;
using ZENREVEX.Application.AppCore;
using ZENREVEX.Application.Tools;
using ZENREVEX.Application.Views.Main;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;
using BrisaVo.App.VideoHandler;
using ZENREVEX.Application.Controls.MessageDialog;
using TouchlessLib;
using Application = System.Windows.Application;
using Rectangle = System.Windows.Shapes.Rectangle;
using Size = System.Windows.Size;
using Image = System.Drawing.Image;

namespace ZENREVEX.Application.Views;

public class VideoViewViewModel:BaseViewModel
{
    private readonly ILogger                 _logger;
    private readonly IMessageDialog          _messageDialog;
    private readonly MainWindowViewModel _mainWindowViewModel;
    private          CameraSourceList        _selectedCamera;
    private          AvailRes _selectedCameraRes;
    private          ObservableCollection<CameraSourceList>  _cameraList;
    /// <summary>
    /// Static, so the last captured frame is shared by every instance of this view model.
    /// </summary>
    private static   Image?                  _latestFrame;
    private          BitmapImage         _webCamImgSource;
    private          BitmapImage         _blankImage;
    private          bool                _isUiBusy;
    private          bool                _isEnabled;
    private          bool                _isVisible;

    /// <summary>
    /// Outside the designer it resolves services, starts with IsUiBusy true and wires the commands;
    /// Load is registered to run when the view is loaded.
    /// </summary>
    public VideoViewViewModel()
    {
        if (InDesignMode())
        {
            return;
        }
        
        _logger              = Di.Get<ILogger>();
        _messageDialog       = Di.Get<IMessageDialog>();
        _isUiBusy            = true;
        _mainWindowViewModel = Di.Get<MainWindowViewModel>();

        StartPreviewCommand  = new Command(StartPreview);
        StopPreviewCommand   = new Command(StopPreview);
        InstructionCommand   = new Command(ShowInstruction);
        BackCommand          = new Command(GoBack);

        OnViewLoaded         = Load;
    }

    private void Load()
    {
        _mainWindowViewModel._isVoicePromptVisible = false;
        UpdateAll();
        _mainWindowViewModel._mainWindow.ChkVoicePrompt.Visibility = !_mainWindowViewModel.IsVoicePromptVisible ? Visibility.Hidden : Visibility.Visible;
        CameraList = new ObservableCollection<CameraSourceList>();

        AvailResList = new ObservableCollection<AvailRes>();

        // The no-camera placeholder sits at index 0 with one empty mode; StartPreview falls back
        // to it when a camera cannot be started.
        CameraList.Add(new CameraSourceList { Name = MainWindowViewModel.NO_CAMERA, AvailRes = new List<AvailRes>()
        {
            new AvailRes("", 0, 0, 0)
        }, });
        AvailResList.Add(CameraList[0].AvailRes[0]);

        // SetupVideo appends the detected cameras after the placeholder.
        SetupVideo();

        _blankImage = new BitmapImage();
        _blankImage.BeginInit();
        _blankImage.UriSource        = new Uri(@"pack://application:,,,/ZENREVEX;component/Images/blank.png", UriKind.RelativeOrAbsolute);
        _blankImage.DecodePixelWidth = 188;
        _blankImage.EndInit();

        _webCamImgSource = _blankImage;

        // With at least one detected camera the first one is chosen, otherwise the placeholder.
        // This assignment and the mode assignment below each stop and restart the camera through
        // their setters, before the explicit restart further down.
        SelectedCamera = CameraList.Count >= 2 ? CameraList.First(cam => cam.Name != MainWindowViewModel.NO_CAMERA) : CameraList.FirstOrDefault();

        // Picks the first mode of the same camera that the line above selected.
        SelectedCameraRes = CameraList.Count >= 2
            ? CameraList.First(cam => cam.Name != MainWindowViewModel.NO_CAMERA).AvailRes[0]
            : CameraList.Count == 0
                ? new AvailRes()
                : CameraList.First().AvailRes[0];

        _mainWindowViewModel.SelectedCamera = SelectedCamera;

        if (SelectedCamera == null) return;

        StopCamera();
        StartCamera(SelectedCamera.Name);
        StartPreview();
    }

    /// <summary>
    /// The setter pushes the mode to the main view model and restarts capture with it.
    /// SelectedCamera must already be set, because its Name is read here.
    /// </summary>
    public AvailRes SelectedCameraRes
    {
        get => _selectedCameraRes;
        set
        {
            SetProperty(ref _selectedCameraRes, value);

            _mainWindowViewModel.SelectedCameraRes = value;
            StopCamera();
            StartCamera(SelectedCamera.Name);
            StartPreview();
        }
    }
    public ObservableCollection<AvailRes> AvailResList { get; set; }


    public ICommand StartPreviewCommand { get; }
    public ICommand StopPreviewCommand { get; }
    public ICommand InstructionCommand { get; }
    public ICommand BackCommand { get; }
    public ObservableCollection<CameraSourceList> CameraList
    {
        get => _cameraList;
        set => SetProperty(ref _cameraList, value);
    }

    public CameraSourceList SelectedCamera
    {
        get => _selectedCamera;
        set
        {
            // A null selection is ignored, so the running camera and its mode stay as they are.
            if (value == null) return;
            SetProperty(ref _selectedCamera, value);
            _mainWindowViewModel.SelectedCamera = value;

            // These flags are written to their backing fields; StopCamera, called below, ends with
            // UpdateAll.
            _isEnabled = value.Name != MainWindowViewModel.NO_CAMERA;
            _isVisible = value.Name != MainWindowViewModel.NO_CAMERA;

            AvailResList.Clear();
            AvailResList.AddRange(value.AvailRes);
            // Stores the camera's first mode under the SelectedCameraRes name without calling that
            // property's setter, so the camera restarts once, in the lines below, rather than
            // twice.
            SetProperty(ref _selectedCameraRes, value.AvailRes[0], nameof(SelectedCameraRes));

            StopCamera();
            StartCamera(value.Name);
            StartPreview();
        }
    }

    public bool IsUiBusy
    {
        get => _isUiBusy;
        set => SetProperty(ref _isUiBusy, value);
    }

    public bool IsEnabled
    {
        get => _isEnabled;
        set => SetProperty(ref _isEnabled, value);
    }

    public bool IsVisible
    {
        get => _isVisible;
        set => SetProperty(ref _isVisible, value);
    }

    /// <summary>
    /// Creates the shared TouchlessMgr if needed and adds one CameraSourceList per detected camera.
    /// The two recognised camera names get fixed mode lists; any other camera gets a single 320x240
    /// at 30 fps mode.
    /// </summary>
    private void SetupVideo()
    {
        if (_mainWindowViewModel._tm == null)
        {
            try
            {
                _mainWindowViewModel._tm = new TouchlessMgr();
            }
            catch (Exception e)
            {
                // If the manager cannot be created and the error has a non-empty message, the
                // error is logged and the process exits with code 0.
                if (e.Message.Length > 0)
                {
                    _logger.Error(e);
                    Environment.Exit(0);
                }
            }
        }

        if (_mainWindowViewModel._tm != null && (_mainWindowViewModel._tm.Cameras.Count > 0))
        {
            // Holds the first detected camera without a mode list; Load later replaces it through
            // the SelectedCamera setter.
            _selectedCamera = new CameraSourceList { Name = _mainWindowViewModel._tm.Cameras[0].ToString() };
            foreach (var cam in _mainWindowViewModel._tm.Cameras)
            {
                if (cam.ToString().Equals("Integrated Camera"))
                {
                    CameraList.Add(new CameraSourceList { Name        = cam.ToString(), AvailRes = new List<AvailRes>
                    {
                        new AvailRes("640x480@30fps", 640, 480, 30),
                        new AvailRes("320x240@30fps", 320, 240, 30),
                    } });
                    // AvailResList is cleared and refilled for each camera, so after the loop it
                    // holds the modes of the last camera listed.
                    AvailResList.Clear();
                    AvailResList.AddRange(CameraList.First(cam => cam.Name == "Integrated Camera").AvailRes);
                }
                else if (cam.ToString().Equals("HD USB Camera"))
                {
                    CameraList.Add(new CameraSourceList { Name        = cam.ToString(), AvailRes = new List<AvailRes>
                    {
                        new AvailRes("1920x1080@30fps", 1920, 1080, 31),
                        new AvailRes("1280x720@60fps", 1280, 720, 60),
                        new AvailRes("640x480@120fps", 640, 480, 120.101),
                    } });
                    AvailResList.Clear();
                    AvailResList.AddRange(CameraList.First(cam => cam.Name == "HD USB Camera").AvailRes);
                }
                else
                {
                    CameraList.Add(new CameraSourceList { Name        = cam.ToString(), AvailRes = new List<AvailRes>
                    {
                        new AvailRes("320x240@30fps", 320, 240, 30),
                    } });
                    AvailResList.Clear();
                    AvailResList.Add(new AvailRes("320x240@30fps", 320, 240, 30));
                }
            }
        }
        WebCamImgSource = _blankImage;
        UpdateAll();
    }

    /// <summary>
    /// Finds the detected camera whose name matches, stores it as the main view model's _cam,
    /// applies the selected mode unless it is the placeholder, and makes it the manager's current
    /// camera. An empty name or an empty camera list returns with _cam untouched, and an unmatched
    /// name leaves _cam null. A null name throws at the Length check.
    /// </summary>
    private void StartCamera(string selectedCamera)
    {
        if (selectedCamera.Length <= 0)
        {
            return;
        }

        if (_mainWindowViewModel._tm.Cameras.Count == 0)
        {
            return;
        }

        _mainWindowViewModel._cam = null;
        foreach (var cam in _mainWindowViewModel._tm.Cameras)
        {
            if (cam.ToString() != selectedCamera) continue;
            _mainWindowViewModel._cam = cam;
            break;
        }

        if (_mainWindowViewModel._cam == null)
        {
            return;
        }

        if (!SelectedCameraRes.IsNone(SelectedCameraRes))
        {
            _mainWindowViewModel._cam.CaptureWidth = SelectedCameraRes.Width;
            _mainWindowViewModel._cam.CaptureHeight = SelectedCameraRes.Height;
            // The rate goes through the ToUShort extension, e.g. 30.0 becomes 30.
            _mainWindowViewModel._cam.Fps = SelectedCameraRes.Fps.ToUShort();

            _mainWindowViewModel.SelectedCameraRes = SelectedCameraRes;
        }
        
        try
        {
            // Only an InvalidComObjectException is caught here. Other exceptions reach the caller,
            // where StartPreview looks for the "Unable to start camera." message.
            _mainWindowViewModel._tm.CurrentCamera = _mainWindowViewModel._cam;
        }
        catch (InvalidComObjectException ex)
        {
            _logger.Error(ex);
        }

        UpdateAll();
    }

    public BitmapImage WebCamImgSource
    {
        get => _webCamImgSource;
        private set => SetProperty(ref _webCamImgSource, value);
    }

    private void GoBack()
    {
        StopPreview();
        TurnOffVideo();
        _mainWindowViewModel.MainWindow._navigator.Detect();
    }

    private void ShowInstruction()
    {
        StopPreview();
        TurnOffVideo();
        _mainWindowViewModel.MainWindow._navigator.ShowInstruction();
    }

    /// <summary>
    /// Unsubscribes the frame handler and closes the frame source on _vs if there is one, logging
    /// any error. The manager is reset only when cameras were detected.
    /// </summary>
    private void TurnOffVideo()
    {
        if (_mainWindowViewModel._cam != null)
        {
            _mainWindowViewModel._cam.OnImageCaptured -= OnImageCaptured;
        }
        try
        {
            _mainWindowViewModel._vs?.GetFrameClose();
        }
        catch (Exception e)
        {
            _logger.Error(e);
        }

        if (_mainWindowViewModel._tm?.Cameras.Count > 0)
        {
            StopCamera();
        }
    }

    /// <summary>
    /// Disposes the current manager and replaces it with a new TouchlessMgr, so StartCamera must
    /// run afterwards to pick a camera from the new manager. The preview shows the blank image
    /// meanwhile.
    /// </summary>
    private void StopCamera()
    {
        _mainWindowViewModel._tm?.Dispose();
        _mainWindowViewModel._tm            = new TouchlessMgr();
        WebCamImgSource = _blankImage;
        UpdateAll();
    }

    /// <summary>
    /// Ensures a manager exists and reopens the selected camera when the manager has no current
    /// camera. It then subscribes OnImageCaptured; removing the handler before adding it keeps a
    /// single subscription across repeated calls.
    /// </summary>
    private void StartPreview()
    {
        try
        {
            if (_mainWindowViewModel._tm == null)
            {
                _mainWindowViewModel._tm = new TouchlessMgr();
            }

            if (_mainWindowViewModel._tm.CurrentCamera == null)
            {
                StopCamera();
                StartCamera(SelectedCamera.Name);
                _mainWindowViewModel._cam = _mainWindowViewModel._tm.CurrentCamera;
            }

            if (_mainWindowViewModel._cam == null)
            {
                return;
            }

            _mainWindowViewModel._cam.OnImageCaptured -= OnImageCaptured;
            _mainWindowViewModel._cam.OnImageCaptured += OnImageCaptured;
            return;
        }
        catch (Exception e)
        {
            if (e.Message.StartsWith("Unable to start camera."))
            {
                _messageDialog.Warning("Camera Issue",
                    $"\nUnable to turn on selected camera.\nPlease check if it is not being used by another application.\nTurning video off.\n",
                    skipLogging: false);
                // Falling back to the placeholder runs the SelectedCamera setter. StartCamera
                // returns at once for its empty name, and the nested StartPreview then finds no
                // camera and returns.
                SelectedCamera = CameraList[0];
            }
            _logger.Error(e);
            return;
        }
        finally
        {
            UpdateAll();
        }
    }

    /// <summary>
    /// Unsubscribes frames and resets the manager, then reopens the selected camera without
    /// subscribing, so no frames reach the preview until StartPreview runs again.
    /// </summary>
    private void StopPreview()
    {
        try
        {
            if (_mainWindowViewModel._cam != null)
            {
                _mainWindowViewModel._cam.OnImageCaptured -= OnImageCaptured;
            }
            StopCamera();
            if (_mainWindowViewModel._tm == null)
            {
                _mainWindowViewModel._tm = new TouchlessMgr();
            }

            if (_mainWindowViewModel._tm.CurrentCamera == null)
            {
                try
                {
                    StartCamera(SelectedCamera?.Name);
                }
                catch (Exception e)
                {
                    _logger.Error(e);
                }
            }
            UpdateAll();
        }
        catch (Exception e)
        {
            _logger.Error(e);
        }
    }

    /// <summary>
    /// Each frame is cloned and copied into a new Bitmap, both disposed when the handler ends, and
    /// VideoManager.VideoFrame converts that copy into the preview image. A clone that is not an
    /// Image throws InvalidOperationException.
    /// </summary>
    private void OnImageCaptured(object sender, CameraEventArgs args)
    {
        _latestFrame = args.Image;

        using var clone = _latestFrame.Clone() as Image ?? throw new InvalidOperationException();
        using var bmp   = new Bitmap(clone);

        WebCamImgSource = VideoManager.VideoFrame(bmp);

        UpdateAll();
    }
}
