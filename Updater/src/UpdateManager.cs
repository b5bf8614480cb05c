/*
 * Runs an update in steps that share one UpdateInformation object. CheckForUpdate reads
 * versions.xml under InformationFilePath and stores the versions newer than the current one.
 * InitUpdate fetches each of those versions' own XML and merges their file and dependency lists.
 * Download copies every listed file into a local folder and writes installinfo.xml there.
 * InstallUpdate then launches a separate updater process. Each step reads what the step before it
 * stored, so they are meant to run in that order, and each public step logs failures and returns
 * false rather than throwing.
 */
using PeldaRa.Update;
using OPI;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

namespace Updater
{
    public class UpdateManager
    {
        /// <summary>
        /// One WebClient instance serves every download made by this object.
        /// </summary>
        WebClient _webClient;
        private UpdateInformation _updateInformation;
        /// <summary>
        /// Holds the version list parsed by the last CheckForUpdate call that received a non-empty
        /// document.
        /// </summary>
        private ApplicationVersions _applicationVersions;

        public UpdateManager()
        {
            _updateInformation = new UpdateInformation();
            _webClient = new WebClient();
        }
        public UpdateManager(string baseUrl)
        {
            _updateInformation = new UpdateInformation(baseUrl, null);
            _webClient = new WebClient();
        }
        public UpdateManager(string path, System.Collections.Generic.List<ApplicationVersion> versions)
        {
            _updateInformation = new UpdateInformation(path, versions);
            _webClient = new WebClient();
        }
        public UpdateInformation UpdateInformation => _updateInformation;
        public bool CheckForUpdate(string currentVersion)
        {
            try
            {
                string xml = _webClient.DownloadString(UpdateInformation.InformationFilePath + "/versions.xml");
                if (!string.IsNullOrEmpty(xml))
                {
                    _applicationVersions = new ApplicationVersions();
                    _applicationVersions.Load(xml);
                }

                // AvailableVersions is replaced rather than appended to, so a later call discards
                // earlier results; the method returns true only when at least one newer version
                // was found.
                UpdateInformation.AvailableVersions = _applicationVersions.GetNewVersions(currentVersion);
                return UpdateInformation.AvailableVersions.Count > 0;
            }
            catch (WebException ex)
            {
                LogFileManager.Error("Unable to connect to update server", GetType(), ex);
                return false;
            }
            catch (Exception e)
            {
                LogFileManager.Error("Unable to check for update", GetType(), e);
                return false;

            }

        }

        public bool InitUpdate()
        {
            try
            {
                // download update versions xml file
                foreach (var updateVersion in UpdateInformation.AvailableVersions)
                {
                    // With InformationFilePath B and version number 1.2, this fetches
                    // B/1.2/1.2.xml.
                    var data = _webClient.DownloadString(string.Format(UpdateInformation.InformationFilePath + "/{0}/{0}.xml", updateVersion.Number));
                    try
                    {
                        var updateInformation = ObjectXMLSerializer<UpdateInformation>.XmlToObject(data);
                        foreach (var item in updateInformation.ApplicationFiles)
                        {
                            // A version with its own UrlUpdate gets that prefix, as in
                            // U/1.2/app.dll; otherwise the path stays relative (1.2/app.dll) and
                            // Download later prefixes it with InformationFilePath.
                            if (!string.IsNullOrEmpty(updateVersion.UrlUpdate))
                                item.DownloadPath = updateVersion.UrlUpdate + "/" + updateVersion.Number + "/" + item.FileName;
                            else
                                item.DownloadPath = updateVersion.Number + "/" + item.FileName;
                        }

                        MergeUpdateInfo(updateInformation);
                    }
                    catch (Exception ex)
                    {
                        // A failure in any one version stops the loop and returns false, while
                        // entries merged from earlier versions stay in UpdateInformation.
                        LogFileManager.Error("Anable to init update", GetType(), ex);
                        return false;
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                LogFileManager.Error("Anable to init update", GetType(), ex);
                return false;
            }
        }
        /// <summary>
        /// Adds one version's dependencies and application files, skipping any whose FileName is
        /// already present, so the first merged entry for a name keeps its download path.
        /// </summary>
        private void MergeUpdateInfo(UpdateInformation updateInformation)
        {
            try
            {
                foreach (var file in updateInformation.Dependencies)
                {
                    var count = UpdateInformation.Dependencies.Where(dep=> file.FileName == dep.FileName).Count();
                    if (count == 0)
                        UpdateInformation.Dependencies.Add(file);
                }
                foreach (var file in updateInformation.ApplicationFiles)
                {
                    var count = UpdateInformation.ApplicationFiles.Where(applicationFile=> applicationFile.FileName == file.FileName).Count();
                    if (count == 0)
                        UpdateInformation.ApplicationFiles.Add(file);
                }
            }
            catch (Exception)
            {
                // The error is logged and not rethrown, so InitUpdate goes on with the next
                // version.
                LogFileManager.Error("Anable to merge update information", GetType(), null);
            }
        }
        public bool Download(string updateDirectory)
        {
            try
            {
                if (!Directory.Exists(updateDirectory))
                {
                    var di = new DirectoryInfo(updateDirectory);
                    // The extension creates each missing parent level first, so a deep target
                    // folder can be created in one call.
                    di.CreateDirectory();                    
                }

                foreach (var file in UpdateInformation.ApplicationFiles)
                {
                    var finalPath = UpdateInformation.InformationFilePath + "/" + file.DownloadPath;
                    // A relative DownloadPath keeps the InformationFilePath prefix; one that
                    // parses as an absolute URI, such as a path built from a full UrlUpdate, is
                    // used unchanged.
                    var uri = new Uri(file.DownloadPath,UriKind.RelativeOrAbsolute);
                    if (uri.IsAbsoluteUri)
                        finalPath = file.DownloadPath;
                    // Each file is saved under its FileName, which GetPathInDirectory requires to
                    // resolve inside the update folder.
                    _webClient.DownloadFile(finalPath, GetPathInDirectory(updateDirectory, file.FileName));
                }

                // The merged information is written only after the loop finishes, and any
                // exception before that returns false and leaves the files fetched so far on disk.
                ObjectXMLSerializer<UpdateInformation>.Save(UpdateInformation, updateDirectory + "\\installinfo.xml");
                return true;
            }
            catch (Exception)
            {
                LogFileManager.Error("Anable to download update", GetType(), null);
                return false;
            }
        }

        public bool InstallUpdate(bool isBackUp, string pathUpdate, string appPath)
        {
            try
            {
                // The arguments are, in order, a literal true, the update folder, the application
                // path and the backup flag as True or False, each quoted by QuoteArgument.
                var arguments = "\"true\"";
                arguments += " " + QuoteArgument(pathUpdate);
                arguments += " " + QuoteArgument(appPath);
                arguments += " " + QuoteArgument(isBackUp.ToString());

                ProcessStartInfo start = new ProcessStartInfo("SyviRioUpdater.exe",
                    arguments);

                Process process = new Process
                {
                    StartInfo = start
                };

                // Returns true as soon as the process starts, without waiting for it or checking
                // its result.
                process.Start();
                return true;
            }
            catch (Exception ex)
            {
                LogFileManager.Error("Anable to istall update", GetType(), ex);
                return false;
            }
        }

        private static string GetPathInDirectory(string directory, string fileName)
        {
            var basePath = Path.GetFullPath(directory);
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
                basePath += Path.DirectorySeparatorChar;
            var fullPath = Path.GetFullPath(Path.Combine(basePath, fileName));
            if (!fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
                throw new InvalidOperationException("File path is outside the update directory: " + fileName);
            return fullPath;
        }

        /// <summary>
        /// Quotes value by the Windows command-line convention, in which backslashes are literal
        /// unless they precede a quote, so pending backslashes are doubled before an escaped quote
        /// and before the closing quote.
        /// </summary>
        private static string QuoteArgument(string value)
        {
            var builder = new StringBuilder("\"");
            var backslashes = 0;
            // A null value yields an empty quoted argument.
            foreach (var c in value ?? string.Empty)
            {
                if (c == '\\')
                {
                    backslashes++;
                }
                else if (c == '"')
                {
                    // For input a\"b, the one pending backslash becomes three and is followed by
                    // the quote, giving "a\\\"b".
                    builder.Append('\\', backslashes * 2 + 1);
                    builder.Append('"');
                    backslashes = 0;
                }
                else
                {
                    // Backslashes that are not followed by a quote are written unchanged.
                    builder.Append('\\', backslashes);
                    builder.Append(c);
                    backslashes = 0;
                }
            }
            // A trailing C:\dir\ becomes "C:\dir\\", so the last backslash does not escape the
            // closing quote.
            builder.Append('\\', backslashes * 2);
            builder.Append('"');
            return builder.ToString();
        }
    }
}
