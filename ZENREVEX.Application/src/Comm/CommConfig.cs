using System.Configuration;

namespace ZENREVEX.Application.Comm
{
    public static class CommConfig
    {
        /// <summary>
        /// Base address of the utility server, from the ServerAddress setting in App.config.
        /// </summary>
        public static string ServerAddress { get; set; } = ConfigurationManager.AppSettings["ServerAddress"];
    }
}
