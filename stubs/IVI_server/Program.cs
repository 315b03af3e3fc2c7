// Stand-in for the vendor's IVI server: a process named "IVI_server" that runs until it is stopped (Ctrl+C, a
// line "exit" on its input, or kill), so that 019's check for the running server (AnritsuIVIserverAbfrage) finds it.
// It serves nothing: the ANVNA stand-in simulates the server's instrument in-process.
// Start: "IVI_server.exe" on Windows, "mono IVI_server.exe" here (Mono reports the process under that name).
using System;
using System.Threading;

namespace IVI_server
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            ManualResetEvent ende = new ManualResetEvent(false);
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                ende.Set();
            };
            Thread eingabe = new Thread(() =>
            {
                string zeile;
                while ((zeile = Console.In.ReadLine()) != null)
                {
                    if (zeile.Trim() == "exit")
                    {
                        ende.Set();
                    }
                }
            });
            eingabe.IsBackground = true;
            eingabe.Start();
            Console.WriteLine("IVI_server stand-in running");
            ende.WaitOne();
            return 0;
        }
    }
}
