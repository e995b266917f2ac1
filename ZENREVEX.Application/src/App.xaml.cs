/*
 * Starts the application: it registers dependencies, then opens the main window and passes the
 * first command-line argument, if there is one, as the output directory.
 */
using System.Windows;
using ZENREVEX.Application.AppCore.Configs;
using ZENREVEX.Application.Views.Main;

namespace ZENREVEX.Application
{
    public partial class App : System.Windows.Application
    {
        // ZENREVEX.exe [output folder or .mxd file]
        private void OnStartup(object sender, StartupEventArgs e)
        {
            DiModule.Register();

            var mainWindow = new MainWindow();
            // Any argument counts as supplied, but only the first one is used.
            mainWindow._parametersSupplied = e.Args.Length > 0;
            mainWindow.OutputDirectory = mainWindow._parametersSupplied ? e.Args[0] : string.Empty;
            mainWindow.Show();
        }
    }
}
