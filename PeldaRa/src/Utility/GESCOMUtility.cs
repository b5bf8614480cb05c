using System;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using log4net;
using log4net.Config;
using OPI;
using System.Data.SQLite;

namespace PeldaRa
{
    /// <summary>
    /// Helpers shared by every part. This
    /// file holds the core members; other areas add theirs in their own partial file
    /// (e.g. GESCOMUtility.Pdf.cs).
    /// </summary>
    public static partial class GESCOMUtility
    {
        /// <summary>
        /// Configures log4net from the log4net section of the program's .config file. The log
        /// files' folder is available to that configuration as %property{BIN_FOLDER}.
        /// </summary>
        public static void InitLog4net(string binFolder, string configFilePath)
        {
            GlobalContext.Properties["BIN_FOLDER"] = binFolder;
            XmlConfigurator.ConfigureAndWatch(new FileInfo(configFilePath));
        }

        /// <summary>
        /// Decrypts a stored ERP database password (AES, key derived from the given passphrase,
        /// Base64 text). An empty password stays empty.
        /// </summary>
        public static string Decryption(string cipherText, string key)
        {
            if (string.IsNullOrEmpty(cipherText)) return cipherText;
            using (var aes = Aes.Create())
            {
                var derive = new Rfc2898DeriveBytes(key, Encoding.UTF8.GetBytes(key), 1000);
                aes.Key = derive.GetBytes(32);
                aes.IV = derive.GetBytes(16);
                var bytes = Convert.FromBase64String(cipherText);
                return Encoding.UTF8.GetString(aes.CreateDecryptor().TransformFinalBlock(bytes, 0, bytes.Length));
            }
        }

        /// <summary>
        /// Runs GESCOMOutPut.exe (next to this program) with the given command line, hidden, and
        /// waits for it: the history row of the output is written when this returns.
        /// </summary>
        public static void RunGESCOMOuputProcess(string args)
        {
            var startInfo = new ProcessStartInfo(GESCOMConst.BIN_FOLDER + GESCOMConst.GESCOMOutPutExe_NAME, args)
            {
                WindowStyle = ProcessWindowStyle.Hidden,
                CreateNoWindow = true,
                UseShellExecute = false
            };
            using (var process = System.Diagnostics.Process.Start(startInfo))
                process.WaitForExit();
        }

        /// <summary>
        /// Creates the local database (folder and tables of the shipped schema
        /// GESCOMConst.HISTORIC_SCHEMA_FILE) where they do not exist yet.
        /// </summary>
        public static void CreateHistoricDatabase()
        {
            try
            {
                Directory.CreateDirectory(GESCOMConst.HISTORIC_FOLDER);
                using (var connection = new SQLiteConnection(GESCOMConst.SQLITE_CONNECTION_STRING))
                {
                    connection.Open();
                    using (var cmd = new SQLiteCommand(File.ReadAllText(GESCOMConst.HISTORIC_SCHEMA_FILE), connection))
                        cmd.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                LogFileManager.Error("Echec de creation de la base " + GESCOMConst.SQLITE_DATABASE_FILE, typeof(GESCOMUtility), ex);
            }
        }
    }
}
