// Example for Updater: checks an update server for versions newer than the current one, downloads them into
// the update folder and starts SyviRioUpdater.exe to install them into the application folder (with backup).
// Run from the output folder (InstallUpdate starts the updater by a relative name):
//   mono Updater.Example.exe <server url> <current version> <update folder> <application folder>
using System;
using System.Linq;
using Updater;

class Program
{
    static void Main(string[] args)
    {
        var manager = new UpdateManager(args[0]);
        if (!manager.CheckForUpdate(args[1]))
        {
            Console.WriteLine("no update");
            return;
        }
        Console.WriteLine("new versions: " + string.Join(", ", manager.UpdateInformation.AvailableVersions.Select(v => v.Number)));
        if (!manager.InitUpdate())
        {
            Console.WriteLine("update information unreadable");
            return;
        }
        Console.WriteLine("files: " + string.Join(", ", manager.UpdateInformation.ApplicationFiles.Select(f => f.DownloadPath)));
        Console.WriteLine("downloaded: " + manager.Download(args[2]));
        Console.WriteLine("updater started: " + manager.InstallUpdate(true, args[2], args[3]));
    }
}
