/*
 * Console entry point that builds a Driver folder path under the machine's common application data
 * folder and asks setupapi to remove one named .inf package there.
 */
using System;
using System.Runtime.InteropServices;


namespace driveruninstall
{
    class Program
    {
        [DllImport("Setupapi.dll", EntryPoint = "SetupUninstallOEMInf",
                   CallingConvention = CallingConvention.StdCall)]
        public static extern bool SetupUninstallOEMInf(
                [In][MarshalAs(UnmanagedType.LPWStr)]
                    String CmdLineBuffer,
                 [In]
                     IntPtr hwnd,
                [In]
                     IntPtr ModuleHandle);

        static String path = string.Empty;
        static void Main(string[] args)
        {
            //main for dirver uinstalllation pupose            
            path = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            path += "\\ZenroDor\\ZenroDor Utility\\Driver\\";           
            // The return value is discarded, so the process exits the same way whether removal
            // succeeds or fails.
            SetupUninstallOEMInf(path+ "\\BrisaVo_cdc.inf", IntPtr.Zero, IntPtr.Zero);            
        }
    }
}
