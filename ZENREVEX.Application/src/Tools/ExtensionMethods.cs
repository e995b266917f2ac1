/*
 * Helpers that give the running assembly's folder and find which monitor shows a WPF window.
 */
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Interop;

namespace ZENREVEX.Application.Tools
{
    public static class ExtensionMethods
    {
        public static string AssemblyDirectory => Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

        public static Screen GetScreen(this Window window)
        {
            // Screen.FromHandle picks the monitor that holds the largest part of the window.
            return Screen.FromHandle(new WindowInteropHelper(window).Handle);
        }
    }
}
