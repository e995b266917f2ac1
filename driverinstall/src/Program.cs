/*
 * Console tool that preinstalls every .inf file found in a fixed Driver folder under the
 * machine-wide application data folder. For each file it runs the Setup API section installer on
 * its DefaultInstall section, registers the file with SetupCopyOEMInf and prints the result, then
 * stages the package through DIFxAPI and prints a message if that fails. If the folder is missing,
 * Directory.GetFiles throws out of Main.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;

namespace driverinstall
{

    class Program
    {
        /// <summary>
        /// Set by Main; empty until then.
        /// </summary>
        static string path = string.Empty;
        /// <summary>
        /// Returns zero on success; Main treats any other value as failure.
        /// </summary>
        [DllImport("DIFXApi.dll", CharSet = CharSet.Unicode, ExactSpelling = false, CallingConvention = CallingConvention.Winapi)]
        public static extern int DriverPackagePreinstall(string DriverPackageInfPath, int Flags);

        /// <summary>
        /// Unicode binds the W export, which reads the UTF-16 command line "section reboot-mode inf-path";
        /// reboot mode 132 takes files from the .inf's folder and asks before a needed reboot.
        /// </summary>
        [DllImport("setupapi.dll", CharSet = CharSet.Unicode,
        CallingConvention = CallingConvention.StdCall)]
        public static extern void InstallHinfSection(
                                [In] IntPtr hwnd,
                                [In] IntPtr ModuleHandle,
                                [In, MarshalAs(UnmanagedType.LPWStr)]
							   string CmdLineBuffer,
                                int nCmdShow);

        [DllImport("setupapi.dll")]
        public static extern bool SetupCopyOEMInf(string SourceInfFileName, string OEMSourceMediaLocation, int OEMSourceMediaType, int CopyStyle, string DestinationInfFileName, int DestinationInfFileNameSize, int RequiredSize, string DestinationInfFileNameComponent);

        static void Main(string[] args)
        {
            path = Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData);
            // The appended part ends with a backslash, so the result is the folder that GetFiles
            // searches.
            path += @"\ZenroDor\ZenroDor Utility\Driver\";

            string[] infFiles = Directory.GetFiles(path, "*.inf");
            if (infFiles.Length > 0)
            {
                foreach (var inf in infFiles)
                {
                    InstallHinfSection(System.IntPtr.Zero, System.IntPtr.Zero, "DefaultInstall 132 " + inf, 0);
                    // Prints True or False for the SetupCopyOEMInf call on this file.
                    Console.WriteLine(SetupCopyOEMInf(inf, null, 0, 0, null, 0, 0, null).ToString());
                    if (DriverPackagePreinstall(inf, 0) != 0)
                    {
                        Console.WriteLine("Driver installation failed.");
                    }

                }
            }

        }
    }
}
