/*
 * Hosts the main window and keeps its shape fixed while the user resizes it. The constructor
 * attaches the view model and the navigator. It forwards the window's closing and closed events to
 * the view model. Once the native handle exists, it installs an aspect-ratio hook.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using BrisaVo.App.Extensions;
using BrisaVo.SDK.Api;
using ZENREVEX.Application.Navigators;
using ZENREVEX.Application.Tools;

namespace ZENREVEX.Application.Views.Main
{
    public partial class MainWindow : Window, IShell
    {
        public bool _parametersSupplied;
        public AppNavigator _navigator;

        public MainWindow()
        {
            // Must run before anything touches named elements; the view model reads ChkVoicePrompt
            // later.
            InitializeComponent();

            var viewModel = Di.Get<MainWindowViewModel>();
            DataContext = viewModel;

            _navigator = Di.Get<AppNavigator>();
            // Passes this window, as its IShell, to the navigator.
            _navigator.Setup(this);

            Closing += viewModel.Window_Closing;
            // Disposes the view model's _tm only if one was created; a null _tm is skipped.
            Closed += (sender, e) => viewModel._tm?.Dispose();
            // Registered on SourceInitialized because the HwndSource the hook needs only exists
            // once the native window is created.
            SourceInitialized += (sender, e) => WindowAspectRatio.Register(this);
            // Begin is shown first; the view model's load (its start pause) runs once Begin is drawn, then Detect.
            Loaded += (sender, e) =>
            {
                Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, viewModel.OnViewLoaded);
                _navigator.Begin();
            };
        }

        public string OutputDirectory { get; set; }

        public void ShowChild(UserControl control)
        {
            // Replaces the content of Host, so only one child view is shown at a time.
            Host.Content = control;
        }
    }

    /// <summary>
    /// Locks the width-to-height ratio during drag-resizing by rewriting WM_WINDOWPOSCHANGING data
    /// on the Win32 message hook.
    /// </summary>
    internal class WindowAspectRatio
    {
        private double _aspectRatio;
        private int sizingEdge;
        private Window _window;

        private WindowAspectRatio(Window window)
        {
            // The ratio is taken from the size at registration, in WPF units. A window of 800 by
            // 600 gives 1.333.
            _aspectRatio = window.Width / window.Height;

            var hwndSource = (HwndSource)PresentationSource.FromVisual(window);
            hwndSource?.AddHook(DragHook);

            _window = window;
        }

        public static void Register(Window window)
        {
            new WindowAspectRatio(window);
        }

        /// <summary>
        /// WM_SIZING arrives before each WM_WINDOWPOSCHANGING of a drag and records which edge is
        /// dragged. WM_EXITSIZEMOVE clears it, so moves outside a resize hit no case.
        /// </summary>
        private IntPtr DragHook(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            const int WM_WINDOWPOSCHANGING = 0x0046;
            const int WM_SIZING = 0x0214;
            const int WM_EXITSIZEMOVE = 0x0232;

            if (msg == WM_WINDOWPOSCHANGING)
            {
                WINDOWPOS position = (WINDOWPOS)Marshal.PtrToStructure(lParam, typeof(WINDOWPOS));
                var toDevice = PresentationSource.FromVisual(_window)?.CompositionTarget?.TransformToDevice ?? Matrix.Identity;
                // The window size is converted to device pixels so it can be compared with the
                // WINDOWPOS values, which are in pixels.
                int width = (int)Math.Round(_window.Width * toDevice.M11), height = (int)Math.Round(_window.Height * toDevice.M22);

                // An unchanged size, such as a plain move, is left alone.
                if (position.cx - width == 0 && position.cy - height == 0)
                {
                    return IntPtr.Zero;
                }

                switch (sizingEdge)
                {
                    case 3:
                    case 6:
                    case 5:
                        // For the top, bottom and top-right edges, width follows height. At ratio
                        // 1.333, a cy of 750 gives a cx of 1000.
                        position.cx = (int)(position.cy * _aspectRatio);
                        break;
                    case 2:
                    case 1:
                    case 7:
                    case 8:
                        // For the left, right and bottom corners, height follows width.
                        position.cy = (int)(position.cx / _aspectRatio);
                        break;
                    case 4:
                        position.cx = (int)(position.cy * _aspectRatio);
                        // For the top-left corner, x shifts left by the width gained, so the right
                        // edge stays put. With Left 100, width 800 and a new cx of 1000, x becomes
                        // -100.
                        position.x = (int)Math.Round(_window.Left * toDevice.M11) - (position.cx - width);
                        break;
                }

                // Writes the adjusted struct back so Windows applies the corrected size.
                Marshal.StructureToPtr(position, lParam, true);
            }
            else if (msg == WM_SIZING)
            {
                sizingEdge = wParam.ToInt32();
            }
            else if (msg == WM_EXITSIZEMOVE)
            {
                sizingEdge = 0;
            }

            return IntPtr.Zero;
        }

        [StructLayout(LayoutKind.Sequential)]
        internal struct WINDOWPOS
        {
            public IntPtr hwnd;
            public IntPtr hwndInsertAfter;
            public int x;
            public int y;
            public int cx;
            public int cy;
            public int flags;
        }
    }
}
