/*
 * Installer custom action whose stage overrides share one pattern: resolve the folder from the
 * COMMONAPPDATAFOLDER context parameter, make sure UninstallLog.txt exists there, run the base
 * stage, then append a timestamped line naming the stage, or the exception message if anything
 * threw. Exceptions are caught and logged, so no stage fails the installer. OnCommitting cleans
 * the InstallState file and any .json files from the parent of targetdir. Uninstall force-removes
 * the package of every .inf in the Driver folder beside that parent, by the name it was published
 * under in the driver store, and logs each result, then logs every context parameter.
 */
using System;
using System.Collections.Generic;
using System.Configuration.Install;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.ComponentModel;
using System.IO;
using System.Text;

namespace driveruninstall
{
    /// <summary>
    /// RunInstaller(true) lets installer hosts such as InstallUtil or setup custom actions find and
    /// create this class.
    /// </summary>
    [RunInstaller(true)]
    public class DriverUninstall : System.Configuration.Install.Installer
    {
        private System.ComponentModel.IContainer components;
        public DriverUninstall()
            : base()
        {
            //This call is required by the designer.
            InitializeComponent();
        }
        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand)]
        public override void Install(System.Collections.IDictionary stateSaver)
        {
            base.Install(stateSaver);
        }
        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand)]
        public override void Commit(System.Collections.IDictionary savedState)
        {
            // COMMONAPPDATAFOLDER must be present, because this lookup runs before the try and a
            // failure here reaches the caller without being logged.
            String path = new DirectoryInfo(Context.Parameters["COMMONAPPDATAFOLDER"]).FullName;
            // Close releases the handle from File.Create at once, so the StreamWriter below can
            // open the same file in append mode.
            if (!File.Exists(Path.Combine(path, "UninstallLog.txt")))
                File.Create(Path.Combine(path, "UninstallLog.txt")).Close();
            try
            {
                // The base stage runs first, so if it throws, the success line is skipped and the
                // catch logs the message instead.
                base.Commit(savedState);

                using (StreamWriter sw = new StreamWriter(Path.Combine(path, "UninstallLog.txt"), true))
                {
                    // The timestamp uses a month/day/year order with a 12-hour clock and an AM/PM
                    // marker.
                    sw.WriteLine(String.Format("{0:MM/dd/yyyy hh:mm:ss tt}", DateTime.Now) + " DriverUninstall :: Commit");
                    sw.Flush();
                    sw.Close();
                }
            }
            catch (Exception ex)
            {
                using (StreamWriter sw = new StreamWriter(Path.Combine(path, "UninstallLog.txt"), true))
                {
                    sw.WriteLine(String.Format("{0:MM/dd/yyyy hh:mm:ss tt}", DateTime.Now) + " DriverUninstall :: Commit :: Error :: " + ex.Message);
                    sw.Flush();
                    sw.Close();
                }
            }
        }
        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand)]
        public override void Rollback(System.Collections.IDictionary savedState)
        {
            String path = new DirectoryInfo(Context.Parameters["COMMONAPPDATAFOLDER"]).FullName;
            if (!File.Exists(Path.Combine(path, "UninstallLog.txt")))
                File.Create(Path.Combine(path, "UninstallLog.txt")).Close();
            try
            {
                // Rollback follows the same log-and-swallow pattern as Commit, so a rollback error
                // is recorded but not rethrown.
                base.Rollback(savedState);

                using (StreamWriter sw = new StreamWriter(Path.Combine(path, "UninstallLog.txt"), true))
                {
                    sw.WriteLine(String.Format("{0:MM/dd/yyyy hh:mm:ss tt}", DateTime.Now) + " DriverUninstall :: Rollback");
                    sw.Flush();
                    sw.Close();
                }
            }
            catch (Exception ex)
            {
                using (StreamWriter sw = new StreamWriter(Path.Combine(path, "UninstallLog.txt"), true))
                {
                    sw.WriteLine(String.Format("{0:MM/dd/yyyy hh:mm:ss tt}", DateTime.Now) + " DriverUninstall :: Rollback :: Error ::" + ex.Message);
                    sw.Flush();
                    sw.Close();
                }
            }
        }
        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand)]
        public override void Uninstall(System.Collections.IDictionary savedState)
        {
            String path = new DirectoryInfo(Context.Parameters["COMMONAPPDATAFOLDER"]).FullName;
            if (!File.Exists(Path.Combine(path, "UninstallLog.txt")))
                File.Create(Path.Combine(path, "UninstallLog.txt")).Close();
            try
            {
                base.Uninstall(savedState);

                String installPath = this.Context.Parameters["targetdir"];
                // Cutting at the last backslash removes a trailing separator, so a targetdir of
                // C:\App\ becomes C:\App\Driver. A targetdir of C:\App, with no trailing
                // separator, would become C:\Driver.
                installPath = installPath.Substring(0, installPath.LastIndexOf('\\')) + @"\Driver";

                //lets look for the files in the folder
                String[] infFiles = Directory.GetFiles(installPath, "*.inf");
                // If there are no .inf files, the method returns here, and the parameter dump
                // below is skipped as well.
                if (infFiles.Length == 0)
                    return;

                foreach (string filePath in infFiles)
                {
                    FileInfo file = new FileInfo(filePath);
                    StringBuilder published = new StringBuilder(260);

                    using (StreamWriter sw = new StreamWriter(Path.Combine(path, "UninstallLog.txt"), true))
                    {
                        // SetupCopyOEMInf with SP_COPY_REPLACEONLY copies nothing: it gives the path
                        // the package was published under (oem<N>.inf), and SetupUninstallOEMInf
                        // takes that file name with the force-delete flag. A package not in the store
                        // or not removed is logged as Failure, and a failure does not stop the loop.
                        sw.WriteLine(String.Format("{0:MM/dd/yyyy hh:mm:ss tt}", DateTime.Now) + " DriverUninstall :: Uninstall :: " + file.Name.Replace(installPath, string.Empty) + " :: " + ((SetupCopyOEMInf(filePath, null, 0, SP_COPY_REPLACEONLY, published, published.Capacity, IntPtr.Zero, IntPtr.Zero) && SetupUninstallOEMInf(Path.GetFileName(published.ToString()), SetupUoInfFlags.SUOI_FORCEDELETE, IntPtr.Zero)) ? "Success" : "Failure"));
                        sw.Flush();
                        sw.Close();
                    }
                }

                string[] custom = new string[] { };
                // CopyTo needs a destination at least as long as the key collection, so the empty
                // array is first resized to Keys.Count.
                Array.Resize(ref custom, Context.Parameters.Keys.Count);
                Context.Parameters.Keys.CopyTo(custom, 0);

                // Every parameter the installer passed in is written as [key] :: value, which
                // records the inputs this uninstall ran with.
                foreach (string key in custom)
                {
                    using (StreamWriter sw = new StreamWriter(Path.Combine(path, "UninstallLog.txt"), true))
                    {
                        sw.WriteLine(String.Format("{0:MM/dd/yyyy hh:mm:ss tt}", DateTime.Now) + " DriverUninstall :: Uninstall :: [" + key + "] :: " + Context.Parameters[key]);
                        sw.Flush();
                        sw.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                using (StreamWriter sw = new StreamWriter(Path.Combine(path, "UninstallLog.txt"), true))
                {
                    sw.WriteLine(String.Format("{0:MM/dd/yyyy hh:mm:ss tt}", DateTime.Now) + "  DriverUninstall :: Uninstall :: Error :: " + ex.Message);
                    sw.Flush();
                    sw.Close();
                }
            }
        }

        /// <summary>
        /// SetLastError keeps the Win32 error code, so after a false return it can be read with
        /// Marshal.GetLastWin32Error.
        /// </summary>
        [DllImport("Setupapi.dll", EntryPoint = "SetupUninstallOEMInf", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        private
            static extern bool SetupUninstallOEMInf(String InfFileName,
            SetupUoInfFlags Flags,
            IntPtr Reserved);

        internal const int SP_COPY_REPLACEONLY = 0x2;

        [DllImport("Setupapi.dll")]
        private static extern bool SetupCopyOEMInf(String SourceInfFileName, String OEMSourceMediaLocation, int OEMSourceMediaType, int CopyStyle, StringBuilder DestinationInfFileName, int DestinationInfFileNameSize, IntPtr RequiredSize, IntPtr DestinationInfFileNameComponent);

        /// <summary>
        /// OnCommitting runs before Commit, so the cleanup below happens before the Committing
        /// event and the commit itself.
        /// </summary>
        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand)]
        protected override void OnCommitting(System.Collections.IDictionary savedState)
        {
            String path = new DirectoryInfo(Context.Parameters["COMMONAPPDATAFOLDER"]).FullName;
            if (!File.Exists(Path.Combine(path, "UninstallLog.txt")))
                File.Create(Path.Combine(path, "UninstallLog.txt")).Close();
            try
            {
                //lets delete InstallState file as it that was hosted in installation folder, and not in ProgramData folder
                String installPath = this.Context.Parameters["targetdir"];
                // The same trim is used as in Uninstall, but with no Driver suffix, so C:\App\
                // becomes C:\App.
                installPath = installPath.Substring(0, installPath.LastIndexOf('\\'));
                if (File.Exists(Path.Combine(installPath, "driveruninstall.InstallState")))
                    File.Delete(Path.Combine(installPath, "driveruninstall.InstallState"));

                //Delete the .json files that were created in the installation folder
                String[] jsonFiles = Directory.GetFiles(installPath, "*.json");
                foreach (var item in jsonFiles)
                {
                    // The existence check skips a file that disappeared after the directory
                    // listing, so File.Delete is only called on files still present.
                    if (File.Exists(item))
                    {
                        File.Delete(item);
                    }
                }

                // The base call comes after the deletions, so a failed deletion skips it and only
                // the error is logged.
                base.OnCommitting(savedState);

                using (StreamWriter sw = new StreamWriter(Path.Combine(path, "UninstallLog.txt"), true))
                {
                    sw.WriteLine(String.Format("{0:MM/dd/yyyy hh:mm:ss tt}", DateTime.Now) + "  DriverUninstall :: OnCommitting");
                    sw.Flush();
                    sw.Close();
                }
            }
            catch (Exception ex)
            {
                using (StreamWriter sw = new StreamWriter(Path.Combine(path, "UninstallLog.txt"), true))
                {
                    sw.WriteLine(String.Format("{0:MM/dd/yyyy hh:mm:ss tt}", DateTime.Now) + "  DriverUninstall :: OnCommitting :: Error :: " + ex.Message);
                    sw.Flush();
                    sw.Close();
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            // components is created in InitializeComponent and disposed only on the explicit
            // disposing path.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }

        /// <summary>
        /// These flag values are passed to SetupUninstallOEMInf as a uint, and SUOI_FORCEDELETE is
        /// the value Uninstall uses.
        /// </summary>
        public enum SetupUoInfFlags : uint
        {
            NONE = 0x00000000,
            SUOI_FORCEDELETE = 0x00000001
        }
    }
}
