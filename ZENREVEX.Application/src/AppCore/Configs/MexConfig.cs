/*
 * Process-wide access point: App starts as a non-dev config until Set replaces it, and Folder is
 * one shared instance.
 */
namespace ZENREVEX.Application.AppCore.Configs
{
    public class MexConfig
    {
        public static MexAppConfig App { get; private set; }
        public static MexFolderConfig Folder { get; } = new MexFolderConfig();

        static MexConfig()
        {
            App = new MexAppConfig(false, "");
        }

        public static void Set(MexAppConfig config)
        {
            App = config;
        }
    }
}
