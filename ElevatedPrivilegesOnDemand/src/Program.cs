/*
 * Runs in two stages. Without --engage it relaunches its own executable through the shell with the
 * runas verb and waits. The relaunched copy sees --engage, runs dism to enable the MSMQ-Server
 * feature, and waits for it.
 */
namespace ElevatedPrivilegesOnDemand
{
    using System.Diagnostics;
    using System.Linq;
    using System.Reflection;
    using System.Security.Principal;

    internal class Program
    {
        private static void Main(string[] args)
        {
            Core.Settings = ApplicationSettingsParser.Parse(args);

            // With no arguments or with -?, the program exits at once, so a plain launch does
            // nothing.
            if (Core.Settings.UsageFlag || args.Length == 0)
            {
                return;
            }

            if (!Core.Settings.EngageFlag)
            {
                // Passes the original arguments on with --engage appended, so the child takes the
                // second branch instead of relaunching again; the arguments are joined by spaces
                // without quoting.
                ProcessStartInfo info = new ProcessStartInfo(Assembly.GetEntryAssembly().Location, string.Join(" ", args.Concat(new[] { "--engage" })))
                {
                    UseShellExecute = true,
                    Verb = "runas"
                };
                Process process = new Process
                {
                    EnableRaisingEvents = true,
                    StartInfo = info
                };

                process.Start();
                process.WaitForExit();

                return;
            }

            if (Core.Settings.EngageFlag)
            {
                ProcessStartInfo info = new ProcessStartInfo(@"C:\Windows\System32\dism.exe", string.Join(" ", new [] { "/online", "/norestart", "/enable-feature", "/ignorecheck", "/featurename:\"MSMQ-Server\"", "/All" }))
                {
                    UseShellExecute = true,
                    Verb = "runas"
                };
                Process process = new Process
                {
                    EnableRaisingEvents = true,
                    StartInfo = info
                };

                process.Start();
                process.WaitForExit();
            }
        }
    }
}
