/*
 * Console entry point that builds a Driver folder path under the machine's common application data
 * folder, looks up the name its BrisaVo_cdc.inf package was published under in the driver store
 * (oem<N>.inf) and asks setupapi to remove that package.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;


namespace driveruninstall
{
    class Program
    {
        [DllImport("Setupapi.dll", EntryPoint = "SetupUninstallOEMInf", CharSet = CharSet.Unicode,
                   CallingConvention = CallingConvention.StdCall)]
        public static extern bool SetupUninstallOEMInf(
                [In][MarshalAs(UnmanagedType.LPWStr)]
                    String InfFileName,
                 [In]
                     IntPtr Flags,
                [In]
                     IntPtr Reserved);

        [DllImport("Setupapi.dll")]
        public static extern bool SetupCopyOEMInf(String SourceInfFileName, String OEMSourceMediaLocation, int OEMSourceMediaType, int CopyStyle, StringBuilder DestinationInfFileName, int DestinationInfFileNameSize, IntPtr RequiredSize, IntPtr DestinationInfFileNameComponent);

        static String path = string.Empty;
        static void Main(string[] args)
        {
            //main for dirver uinstalllation pupose            
            path = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            path += "\\ZenroDor\\ZenroDor Utility\\Driver\\";           
            // SP_COPY_REPLACEONLY copies nothing: it gives the published path, whose file name
            // SetupUninstallOEMInf takes. The return value is discarded, so the process exits the
            // same way whether removal succeeds or fails.
            StringBuilder published = new StringBuilder(260);
            if (SetupCopyOEMInf(path+ "\\BrisaVo_cdc.inf", null, 0, DriverUninstall.SP_COPY_REPLACEONLY, published, published.Capacity, IntPtr.Zero, IntPtr.Zero))
                SetupUninstallOEMInf(Path.GetFileName(published.ToString()), IntPtr.Zero, IntPtr.Zero);
        }
    }
}
