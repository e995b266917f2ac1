/*
 * Stands in for the vendor's utility server: serves registration, permission and fix requests
 * on the loopback address given as the argument, e.g. http://127.0.0.1:5077/.
 */
using System;
using System.Configuration;
using System.Threading;

namespace ZenrevexServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var address = args.Length > 0 ? args[0] : "http://127.0.0.1:5077/";
            var server = new UtilityServer(address, ConfigurationManager.AppSettings["MxdFolder"]);
            server.Start();
            Console.WriteLine($"Utility server stand-in on {address}, .mxd files from {server.MxdFolder}");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
