/*
 * Registers the app's service implementations with the Di container: Register maps interfaces to
 * concrete types, and RegisterLogger stores a logger instance that is already built.
 */
using BrisaVo.App.Logs;
using BrisaVo.App.Serialization;
using BrisaVo.App.Tools;
using BrisaVo.SDK.Api;
using BrisaVo.SDK.Tools.Csv;

namespace ZENREVEX.Application.AppCore.Configs
{
    public class DiAppConfig
    {
        public static void Register()
        {
            Di.Set<IHttpTool, HttpTool>();
            Di.Set<IJsonSerializer, JsonSerializer>();
            Di.Set<ICsvParser, CsvParser>();
        }

        public static void RegisterLogger(ILogger logger)
        {
            Di.RegisterInstance(logger);
        }
    }
}
