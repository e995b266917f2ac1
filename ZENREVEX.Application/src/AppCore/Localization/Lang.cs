/*
 * Holds user-visible message texts as static string fields grouped into Message and Error. The
 * fields are public and writable, so other code can replace them at run time. ProgramIsTerminating
 * and UnauthorizedSoftwareModification have no initial text and stay null until assigned.
 */
namespace ZENREVEX.Application.AppCore.Localization
{
    public static class Lang
    {
        public static class Message
        {
            public static string ProgramIsTerminating;
            private static string _fileCannotBeOpen = "File {filePath} can not be open.";
            /// <summary>
            /// Builds the placeholder "{filePath}" from the parameter name and substitutes it, so
            /// FileCannotBeOpen("a.mx") returns "File a.mx can not be open."
            /// </summary>
            public static string FileCannotBeOpen(string filePath) => _fileCannotBeOpen.Replace($"{{{nameof(filePath)}}}", filePath);

            public static string CalibrationFormatIsBroken = "Calibration format is broken.";
            public static string FileFormatIsntSupported = "This file format isn't supported.";
            public static string SelectionsAreNotDefined = "Selections are not defined.";
            /// <summary>
            /// The \r\n splits this text over two lines.
            /// </summary>
            public static string MexReachedTheMemoryLimit = "BrisaVo reached the memory limit and session recording was stopped.\r\nClose any open sessions to record again.";
            public static string SessionIsTooBig = "The session is too big to be loaded. Try to remove other sessions to free up some memory.";
            public static string IssueWithDeviceConnection = "BrisaVo cannot receive data from the device. Please, reset the communication port for the device.";
            public static string UnauthorizedSoftwareModification;
            public static string AreYouSureToRemoveSession = "The current session will be removed from the sessions list. Are you sure?";
            public static string WouldYouLikeToOpenPortSettings = "Would you like to adjust port settings?";

        }

        public static class Error
        {
            public static string SavingSession = "Error while saving session. See the program log for details.";
            public static string UnexpectedError = "An unexpected error occurred. Save your pending work and restart the program. See the log file for details.";
        }
    }

}
