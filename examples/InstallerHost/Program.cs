/*
 * Does an installer host's part for the Installer classes of an assembly (Mono's installutil
 * passes no parameters): InstallerHost.exe <assembly> install|uninstall [/key=value ...]
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.Linq;
using System.Reflection;

namespace InstallerHost
{
    class Program
    {
        static void Main(string[] args)
        {
            var context = new InstallContext();
            foreach (var pair in args.Skip(2).Select(a => a.TrimStart('/').Split(new[] { '=' }, 2)))
                context.Parameters[pair[0]] = pair[1];

            foreach (var type in Assembly.LoadFrom(args[0]).GetTypes().Where(t => t.GetCustomAttribute<RunInstallerAttribute>()?.RunInstaller == true))
            {
                var installer = (Installer)Activator.CreateInstance(type);
                installer.Context = context;
                var state = new Hashtable();
                if (args[1] == "uninstall")
                {
                    installer.Uninstall(state);
                    continue;
                }
                installer.Install(state);
                // .NET's Installer.Commit raises OnCommitting first; Mono's does not, so the host does.
                if (Type.GetType("Mono.Runtime") != null)
                    type.GetMethod("OnCommitting", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(installer, new object[] { state });
                installer.Commit(state);
            }
        }
    }
}
