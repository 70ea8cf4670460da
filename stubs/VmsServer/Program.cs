// Stands in for the local VMS agent and the distribution server: starts StandInServer on the
// address of its App.config and serves until the process is stopped.
using System;
using System.Configuration;
using System.Threading;

namespace VmsServer
{
    internal static class Program
    {
        private static void Main()
        {
            using (var server = new StandInServer(ConfigurationManager.AppSettings))
            {
                server.Start();
                Console.WriteLine($"Serving {ConfigurationManager.AppSettings["Prefix"]} until stopped (Ctrl+C).");
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
