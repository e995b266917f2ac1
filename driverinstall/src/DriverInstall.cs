/*
 * Runs as an installer custom action that writes every step to InstallLog.txt in the folder named
 * by the COMMONAPPDATAFOLDER parameter, creating the file first when it is absent. Install records
 * each parameter passed by the setup. OnCommitting deletes a saved-state file beside the install
 * target. Commit hands every .inf file in the Driver folder next to the target to SetupCopyOEMInf
 * and logs whether each call succeeded. Rollback and Uninstall only add a line. Every write opens
 * the file in append mode and closes it again, so entries from all phases collect in one file.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Permissions;

namespace driverinstall
{
    /// <summary>
    /// Marked so that installer hosts find and run this class when the assembly is given as a
    /// custom action.
    /// </summary>
    [RunInstaller(true)]
    public class DriverInstall : Installer
    {
        /// <summary>
        /// Holds the Container made in InitializeComponent; Dispose releases it.
        /// </summary>
        private IContainer components;

        /// <summary>
        /// Returns true when Windows accepts the .inf file; Commit turns that result into the
        /// Success or Failure text of each log line.
        /// </summary>
        [DllImport("setupapi.dll")]
        public static extern bool SetupCopyOEMInf(string SourceInfFileName, string OEMSourceMediaLocation, int OEMSourceMediaType, int CopyStyle, string DestinationInfFileName, int DestinationInfFileNameSize, int RequiredSize, string DestinationInfFileNameComponent);

        public DriverInstall()
        {
            InitializeComponent();
        }

        [SecurityPermissionAttribute(SecurityAction.Demand)]
        public override void Install(IDictionary stateSaver)
        {
            // The base class runs first, so any nested installers finish before the parameters are
            // logged.
            base.Install(stateSaver);

            string[] CustomActionParameters = new string[0];
            // Context.Parameters is a StringDictionary that stores keys in lower case, so the
            // logged names appear lower-cased and the upper-case lookups below still match;
            // resizing the empty array to the key count gives CopyTo room for every key.
            Array.Resize(ref CustomActionParameters, Context.Parameters.Count);
            Context.Parameters.Keys.CopyTo(CustomActionParameters, 0);

            // A missing COMMONAPPDATAFOLDER parameter yields null here and DirectoryInfo throws;
            // no handler surrounds this, so the install step fails.
            var logPath = new DirectoryInfo(Context.Parameters["COMMONAPPDATAFOLDER"]).FullName;
            if (!File.Exists(Path.Combine(logPath, "InstallLog.txt")))
            {
                // File.Create returns an open stream, which is closed at once so the StreamWriter
                // below can open the same file.
                File.Create(Path.Combine(logPath, "InstallLog.txt")).Close();

            }
            foreach (var param in CustomActionParameters)
            {
                using (var log = new StreamWriter(Path.Combine(logPath, "InstallLog.txt"), true))
                {
                    // Each line holds a 12-hour timestamp with AM/PM, the phase, the parameter key
                    // in brackets and its value.
                    log.WriteLine(string.Format("{0:MM/dd/yyyy hh:mm:ss tt}", DateTime.Now) + " DriverInstall :: Install :: [" + param + "] :: " + Context.Parameters[param]);
                    log.Flush();
                    log.Close();
                }
            }
        }

        [SecurityPermissionAttribute(SecurityAction.Demand)]
        public override void Commit(IDictionary savedState)
        {
            var logPath = new DirectoryInfo(Context.Parameters["COMMONAPPDATAFOLDER"]).FullName;
            if (!File.Exists(Path.Combine(logPath, "InstallLog.txt")))
            {
                File.Create(Path.Combine(logPath, "InstallLog.txt")).Close();

            }
            // Everything from base.Commit onward is inside the try, so a failing commit, a missing
            // Driver folder or a malformed targetdir is written to the log and not passed back to
            // the setup.
            try
            {
                base.Commit(savedState);

                string installPath = Context.Parameters["targetdir"];
                // Cuts targetdir at its last backslash: "C:\App\" becomes "C:\App" and
                // "C:\App\Sub" also becomes "C:\App"; a value with no backslash makes Substring
                // throw, and the catch below logs it.
                installPath = installPath.Substring(0, installPath.LastIndexOf('\\'));
                // GetFiles throws DirectoryNotFoundException when the Driver folder is absent; an
                // empty folder just skips the loop.
                string[] infFiles = Directory.GetFiles(installPath + "\\Driver", "*.inf");
                if (infFiles.Length > 0)
                {
                    foreach (var inf in infFiles)
                    {
                        using (var log = new StreamWriter(Path.Combine(logPath, "InstallLog.txt"), true))
                        {
                            // SetupCopyOEMInf is called inside the log line, so each file is
                            // registered and its result recorded in one step.
                            log.WriteLine(string.Format("{0:MM/dd/yyyy hh:mm:ss tt}", DateTime.Now) + " DriverInstall :: Commit :: " + inf + " :: " + (SetupCopyOEMInf(inf, null, 0, 0, null, 0, 0, null) ? "Success" : "Failure"));
                            log.Flush();
                            log.Close();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                using (var log = new StreamWriter(Path.Combine(logPath, "InstallLog.txt"), true))
                {
                    log.WriteLine(string.Format("{0:MM/dd/yyyy hh:mm:ss tt}", DateTime.Now) + " DriverInstall :: Commit :: " + ex.Message);
                    log.Flush();
                    log.Close();
                }
            }
        }

        [SecurityPermissionAttribute(SecurityAction.Demand)]
        public override void Rollback(IDictionary savedState)
        {
            // The base rollback runs before the log line, so an exception from it leaves no
            // Rollback entry.
            base.Rollback(savedState);

            var logPath = new DirectoryInfo(Context.Parameters["COMMONAPPDATAFOLDER"]).FullName;
            if (!File.Exists(Path.Combine(logPath, "InstallLog.txt")))
            {
                File.Create(Path.Combine(logPath, "InstallLog.txt")).Close();

            }
            using (var log = new StreamWriter(Path.Combine(logPath, "InstallLog.txt"), true))
            {
                log.WriteLine(string.Format("{0:MM/dd/yyyy hh:mm:ss tt}", DateTime.Now) + " DriverInstall :: Rollback");
                log.Flush();
                log.Close();
            }
        }

        [SecurityPermissionAttribute(SecurityAction.Demand)]
        public override void Uninstall(IDictionary savedState)
        {
            // As in Rollback, the log entry is written only after the base class returns.
            base.Uninstall(savedState);

            var logPath = new DirectoryInfo(Context.Parameters["COMMONAPPDATAFOLDER"]).FullName;
            if (!File.Exists(Path.Combine(logPath, "InstallLog.txt")))
            {
                File.Create(Path.Combine(logPath, "InstallLog.txt")).Close();

            }
            using (var log = new StreamWriter(Path.Combine(logPath, "InstallLog.txt"), true))
            {
                log.WriteLine(string.Format("{0:MM/dd/yyyy hh:mm:ss tt}", DateTime.Now) + "  DriverInstall :: Uninstall");
                log.Flush();
                log.Close();
            }
        }

        [SecurityPermission(SecurityAction.Demand)]
        protected override void OnCommitting(IDictionary savedState)
        {
            var logPath = new DirectoryInfo(Context.Parameters["COMMONAPPDATAFOLDER"]).FullName;
            if (!File.Exists(Path.Combine(logPath, "InstallLog.txt")))
            {
                File.Create(Path.Combine(logPath, "InstallLog.txt")).Close();

            }
            try
            {
                string installPath = Context.Parameters["targetdir"];
                installPath = installPath.Substring(0, installPath.LastIndexOf('\\'));
                // The saved-state file is sought in the same parent folder that Commit uses, and
                // it is deleted before base.OnCommitting raises the Committing event.
                if (File.Exists(Path.Combine(installPath, "driverinstall.InstallState")))
                {
                    File.Delete(Path.Combine(installPath, "driverinstall.InstallState"));
                }
                base.OnCommitting(savedState);

                using (var log = new StreamWriter(Path.Combine(logPath, "InstallLog.txt"), true))
                {
                    log.WriteLine(string.Format("{0:MM/dd/yyyy hh:mm:ss tt}", DateTime.Now) + "  DriverInstall :: OnCommitting");
                    log.Flush();
                    log.Close();
                }
            }
            catch (Exception ex)
            {

                // Errors here are only logged and not rethrown, so committing goes on.
                using (var log = new StreamWriter(Path.Combine(logPath, "InstallLog.txt"), true))
                {
                    log.WriteLine(string.Format("{0:MM/dd/yyyy hh:mm:ss tt}", DateTime.Now) + "  DriverInstall :: OnCommitting :: Error :: " + ex.Message);
                    log.Flush();
                    log.Close();
                }
            }
        }

        /// <summary>
        /// Releases the designer container only on an explicit Dispose, not from a finalizer.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
        }
    }
}
