// The updater program that Updater.UpdateManager.InstallUpdate starts.
// Arguments as InstallUpdate passes them: "true" <update folder> <application folder> <backup "True"/"False">.
// Copies each ApplicationFile of <update folder>\installinfo.xml to its DestinationPath under the application
// folder; with backup, the file it replaces is kept first in <update folder>\Backup.
using System.IO;
using PeldaRa;
using PeldaRa.Update;

namespace SyviRioUpdater
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string updateFolder = args[1], appFolder = args[2];
            bool isBackUp = bool.Parse(args[3]);
            var information = new UpdateInformation(Path.Combine(updateFolder, "installinfo.xml"), null);
            information.Load();
            foreach (var file in information.ApplicationFiles)
            {
                var folder = file.DestinationPath == GESCOMConst.BASE_FOLDER ? string.Empty : file.DestinationPath;
                var destination = Path.Combine(appFolder, folder, file.FileName);
                if (isBackUp && File.Exists(destination))
                {
                    var backup = Path.Combine(updateFolder, "Backup", folder, file.FileName);
                    Directory.CreateDirectory(Path.GetDirectoryName(backup));
                    File.Copy(destination, backup, true);
                }
                Directory.CreateDirectory(Path.GetDirectoryName(destination));
                File.Copy(Path.Combine(updateFolder, file.FileName), destination, true);
            }
        }
    }
}
