/*
 * Describes a shared folder path with optional remote credentials and checks that the folder can
 * be written. IsValidSharedFolder returns true only after it has created and deleted an empty,
 * uniquely named file in the folder. When remote access is on, it first connects with the stored
 * login, domain and password through UNCAccessWithCredentials, which is disposed when the check
 * ends. Each constructor gives UseRemoteFolder a new ObRemoteFolder instance.
 */
using OPI;
using System;
using System.IO;

namespace PeldaRa.Configuration
{
    public class SharedFolder
    {
        public SharedFolder()
        {
            Path = string.Empty;
            UseRemoteFolder = new ObRemoteFolder();
        }

        public SharedFolder(SharedFolder sharedFolder)
        {
            Path = sharedFolder.Path;
            UseRemoteFolder = new ObRemoteFolder(sharedFolder.UseRemoteFolder);
        }

        public SharedFolder(string sharedFolderStr, ObRemoteFolder useRemoteFolder)
        {
            Path = sharedFolderStr;
            UseRemoteFolder = new ObRemoteFolder(useRemoteFolder);
        }

        public string Path { get; set; }
        public ObRemoteFolder UseRemoteFolder { get; set; }
        
        public override string ToString()
        {
            return Path;
        }
        

        public bool IsValidSharedFolder()
        {
            try
            {
                // An empty path fails at once, before any logging or disk access.
                if (string.IsNullOrEmpty(Path))
                {
                    return false;
                }

                LogFileManager.Info("ValidateSharedFolder ", typeof(GescomConfiguration));

                if (UseRemoteFolder.AuthorizedRemoteFolder)
                {
                    // With remote access on, if any of the three credentials is empty the check
                    // returns false without touching the folder.
                    if (!string.IsNullOrEmpty(UseRemoteFolder.Login) &&
                        !string.IsNullOrEmpty(UseRemoteFolder.Pwd) &&
                        !string.IsNullOrEmpty(UseRemoteFolder.Domain))
                    {
                        LogFileManager.Info("NetUseWithCredentials ", typeof(SharedFolder));
                        using (var networkConnection = new UNCAccessWithCredentials())
                        {
                            if (networkConnection.NetUseWithCredentials(Path, UseRemoteFolder.Login, UseRemoteFolder.Domain, UseRemoteFolder.Pwd))
                            {
                                var directory = new DirectoryInfo(Path);
                                if (directory.Exists)
                                {
                                    // The name is a GUID in N format, 32 hex digits, so a clash
                                    // with an existing file is very unlikely. Creating and
                                    // deleting the file proves write and delete rights, not just
                                    // that the folder exists.
                                    var fileTest = new FileInfo(Path + @"\" + Guid.NewGuid().ToString("N"));
                                    fileTest.Create().Close();
                                    fileTest.Delete();
                                    return true;
                                }
                            }
                        }
                    }
                }
                else
                {
                    var directory = new DirectoryInfo(Path);
                    if (directory.Exists)
                    {
                        var fileTest = new FileInfo(Path + @"\" + Guid.NewGuid().ToString("N"));
                        fileTest.Create().Close();
                        fileTest.Delete();
                        return true;
                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                // Any failure, including failing to delete the probe file, is logged with the path
                // and reported as an invalid folder.
                LogFileManager.Error("Echec lors de validation partage dossier : " + Path, GetType(), ex);
                return false;
            }
        }

    }
}
