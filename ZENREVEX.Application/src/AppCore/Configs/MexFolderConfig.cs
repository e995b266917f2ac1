/*
 * Resolves the folders and files the application uses and creates directories on demand. App
 * builds a per-company, per-product folder under the machine-wide application data folder, using
 * names from the executing assembly's version info, and caches it. SessionZeroFix and the log path
 * sit beneath it. Temp, App and SessionZeroFix are computed once per instance, while PathToLogFile
 * is rebuilt on every read.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace ZENREVEX.Application.AppCore.Configs
{
    public class MexFolderConfig
    {
        public string Calibrations { get; set; } = @"\\192.168.0.12\Shared folders\ZenroDor\Engineering\Calibration Files\Sensor Calibration Files";
        public string Devices { get; set; }
        public string RemoteDevices { get; set; }

        public string Temp
        {
            get
            {
                if (_tempFolder == null)
                    _tempFolder = Path.GetTempPath();
                return _tempFolder;
            }
        }

        public string App
        {
            get
            {
                if (_app == null)
                {
                    string common = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

                    var info = ApplicationInfo();

                    var company = Path.Combine(common, info.CompanyName);
                    if (Directory.Exists(company) == false)
                        Directory.CreateDirectory(company);

                    // The folder name is the assembly's product name with one fixed substring
                    // replaced.
                    var folder = info.ProductName.Replace("SensorCalibrator", "BrisaVo");
                    var appPath = Path.Combine(company, folder);
                    if (Directory.Exists(appPath) == false)
                        Directory.CreateDirectory(appPath);

                    // The cached path always ends with a backslash.
                    if (appPath.EndsWith("\\") == false) appPath += "\\";
                
                    _app = appPath;
                }

                return _app;
            }
        }

        private static FileVersionInfo ApplicationInfo()
        {
            return FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
        }

        public string SessionZeroFix
        {
            get
            {
                if (_sessionZeroFix == null)
                {
                    var path = Path.Combine(App, "SessionZeroFix");
                    if (Directory.Exists(path) == false)
                        Directory.CreateDirectory(path);

                    // Adds a yy-MM-dd folder for the day of first access; because the result is
                    // cached, that same day folder is used for the rest of the instance's life.
                    path = Path.Combine(path, DateTime.Now.ToString("yy-MM-dd"));
                    if (Directory.Exists(path) == false)
                        Directory.CreateDirectory(path);

                    _sessionZeroFix = path;
                }

                return _sessionZeroFix;

            }
        }

        public string PathToLogFile
        {
            get
            {
                var now = DateTime.Now;
                var info = ApplicationInfo();
                // Not cached, so each read uses the current date and gives
                // ProductName_yyyy_MM_dd.log.
                var fileName = $"{info.ProductName}_{now:yyyy_MM_dd}.log";
                return Path.Combine(App, fileName);
            }
        }

        private string _app;
        private string _sessionZeroFix;
        private string _tempFolder;
    }
}
