/*
 * Code-behind for a window style whose template buttons close, minimize or resize the window that
 * owns them, and each handler reaches that window through the clicked element's TemplatedParent.
 * The maximize/restore handler reads each monitor's current pixel width with EnumDisplaySettings
 * and divides it by the width Screen reports to get a scale ratio. It then uses that ratio to size
 * the window on its own monitor. Images named "Maximize" and "Restore" inside the button track
 * which state the window is in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using ZENREVEX.Application.Tools;

namespace ZENREVEX.Application.Views.Styles
{
    /// <summary>
    /// Interaction logic for WindowStyle.xaml
    /// </summary>
    public partial class CustomWindowStyle : ResourceDictionary
    {
        private const int CCHFORMNAME = 32;
        private const int CCHDEVICENAME = 32;

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        public static extern bool EnumDisplaySettings(string lpszDeviceName, int iModeNum, ref DEVMODE lpDevMode);

        /// <summary>
        /// Managed copy of the Win32 display DEVMODE, marshaled field by field in the order
        /// declared, so fields must not be reordered or change size.
        /// </summary>
        public struct DEVMODE
        {
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = CCHDEVICENAME)]
            public string dmDeviceName;
            public short dmSpecVersion;
            public short dmDriverVersion;
            public short dmSize;
            public short dmDriverExtra;
            public int dmFields;
            public int dmPositionX;
            public int dmPositionY;
            public ScreenOrientation dmDisplayOrientation;
            public int dmDisplayFixedOutput;
            public short dmColor;
            public short dmDuplex;
            public short dmYResolution;
            public short dmTTOption;
            public short dmCollate;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = CCHFORMNAME)]
            public string dmFormName;
            public short dmLogPixels;
            public int dmBitsPerPel;
            public int dmPelsWidth;
            public int dmPelsHeight;
            public int dmDisplayFlags;
            public int dmDisplayFrequency;
            public int dmICMMethod;
            public int dmICMIntent;
            public int dmMediaType;
            public int dmDitherType;
            public int dmReserved1;
            public int dmReserved2;
            public int dmPanningWidth;
            public int dmPanningHeight;
        };

        public CustomWindowStyle()
        {
            InitializeComponent();
        }

        private void CloseClick(object sender, RoutedEventArgs e)
        {
            // This works only when the button sits in a Window's template; otherwise the cast or
            // the Close call throws.
            var window = (Window)((FrameworkElement)sender).TemplatedParent;
            window.Close();
        }

        private void MaximizeRestoreClick(object sender, RoutedEventArgs e)
        {
            var window = (Window)((FrameworkElement)sender).TemplatedParent;
            var btn = (System.Windows.Controls.Button)sender;
            // Maps each monitor's device name to its current pixel width divided by the width
            // Screen reports, rounded to two places; for example, 3840 over 2560 gives 1.50.
            var values = new Dictionary<string, decimal>();
            foreach (var s in Screen.AllScreens)
            {
                DEVMODE defaultDevMode = new DEVMODE();
                // Win32 needs dmSize set to the struct's size before the call, so it knows which
                // DEVMODE layout it is filling.
                defaultDevMode.dmSize = (short)System.Runtime.InteropServices.Marshal.SizeOf(typeof(DEVMODE));
                CustomWindowStyle.EnumDisplaySettings(s.DeviceName, -1, ref defaultDevMode);
                decimal dpi = Math.Round(decimal.Divide(defaultDevMode.dmPelsWidth, s.Bounds.Width), 2);
                values.Add(s.DeviceName, dpi);

            }

            // Nothing happens when the window is maximized or minimized; only the Normal state is
            // resized by hand.
            if (window.WindowState == WindowState.Normal)
            {
                var screen = window.GetScreen();
                values.TryGetValue(screen.DeviceName, out var tmp);
                double dpiScreen = (double)tmp;
                // The work area is divided by the ratio and rounded up: a 2560-wide work area at
                // 1.50 gives ceil(1706.67) = 1707.
                double screenWidth = (int)Math.Ceiling(screen.WorkingArea.Width / dpiScreen);
                double screenHeight = (int)Math.Ceiling(screen.WorkingArea.Height / dpiScreen);

                // A visible Restore image means the window currently fills the screen, so this
                // branch shrinks it; First throws if the button's Grid lacks either named image.
                if (((Grid)btn.Content).Children.OfType<Image>().First(x => x.Name == "Restore").Visibility ==
                    Visibility.Visible)
                {
                    window.Width = screenWidth / 2;
                    window.Height = screenHeight / 2;
                    // Centers the half-size window: with the numbers above, Width is 853.5 and
                    // Left is Bounds.Left plus (1707 x 1.5 - 1280) / 2 = 640.25.
                    window.Top = screen.Bounds.Top + (((screenHeight * dpiScreen) - (screen.WorkingArea.Height / 2)) / 2);
                    window.Left = screen.Bounds.Left + (((screenWidth * dpiScreen) - (screen.WorkingArea.Width / 2)) / 2);

                    ((Grid)btn.Content).Children.OfType<Image>().First(x => x.Name == "Maximize").Visibility =
                        Visibility.Visible;
                    ((Grid)btn.Content).Children.OfType<Image>().First(x => x.Name == "Restore").Visibility =
                        Visibility.Collapsed;
                }
                else
                {
                    // Fills the work area by multiplying back by the ratio, e.g. 1707 x 1.5 =
                    // 2560.5. It pins the corner to the screen bounds and then swaps the visible
                    // image, so the next click shrinks the window.
                    window.Width = screenWidth * dpiScreen;
                    window.Height = screenHeight * dpiScreen;

                    window.Top = screen.Bounds.Top;
                    window.Left = screen.Bounds.Left;

                    ((Grid)btn.Content).Children.OfType<Image>().First(x => x.Name == "Maximize").Visibility =
                        Visibility.Collapsed;
                    ((Grid)btn.Content).Children.OfType<Image>().First(x => x.Name == "Restore").Visibility =
                        Visibility.Visible;
                }
            }
        }

        private void MinimizeClick(object sender, RoutedEventArgs e)
        {
            var window = (Window)((FrameworkElement)sender).TemplatedParent;
            window.WindowState = WindowState.Minimized;
        }
    }
}
