using BrisaVo.App.Tools;

namespace ZENREVEX.Application.Comm
{
    public class FixTransmissionResult
    {
        /// <summary>
        /// The corrected .mxd; null when the server did not finish the fix in time.
        /// </summary>
        public FileContent File { get; set; }
    }
}
