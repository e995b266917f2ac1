/*
 * Read-only application settings: the dev mode and brand name as passed in, plus versions read
 * once from the executing assembly's file version.
 */
using System;
using System.Diagnostics;
using System.Reflection;

namespace ZENREVEX.Application.AppCore.Configs
{
    public class MexAppConfig
    {
        public MexAppConfig(bool devMode, string brandName)
        {
            DevMode = devMode;
            BrandName = brandName;
            BuildVersion = GetBuildVersion();
            RevisionVersion = GetRevisionVersion(BuildVersion);
        }

        public string BrandName { get;  }
        public bool DevMode { get; }
        public string BuildVersion { get; }
        public string RevisionVersion { get; }

        private string GetBuildVersion()
        {
            return FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion;
        }

        private string GetRevisionVersion(string build)
        {
            var lastPointPosition = build.LastIndexOf('.');
            if (lastPointPosition < 0)
                return build;
            return build.Substring(0, lastPointPosition);
        }

    }
}
