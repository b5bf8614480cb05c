using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using OPI;
using PeldaRa.Configuration;
using static PeldaRa.GESCOMEnum;

namespace PeldaRa
{
    /// <summary>
    /// History rules above DBHelperHistory: status icon, the copy of a failed document kept in the
    /// CANCEL folder of the shared folder, the status of a split parent from its parts, and the
    /// resending of outputs. FileIndex of a row holds the quoted GESCOMOutPut command line of its
    /// output (argument 7 is the document path).
    /// </summary>
    public static class HelperHistory
    {
        private static readonly string[] SuccessStatus = { StatusDocument.Success.ToString(), StatusDocument.InputArchived.ToString(), StatusDocument.Validé.ToString() };
        private static readonly string[] RunningStatus = { StatusDocument.InProgress.ToString(), StatusDocument.InsertionSgbd.ToString() };

        /// <summary>Titles of the documents SendFile left alone because they must be validated first.</summary>
        public static List<string> FilesToValidate { get; } = new List<string>();

        public static string GetImageByStatus(StatusDocument status)
        {
            string image;
            if (SuccessStatus.Contains(status.ToString()) || status == StatusDocument.ok) image = "ok";
            else if (RunningStatus.Contains(status.ToString())) image = "inprogress";
            else if (status == StatusDocument.WaitingValidation) image = "validation";
            else if (status == StatusDocument.Warning || status == StatusDocument.Ignored) image = "warning";
            else if (status == StatusDocument.info) image = "info";
            else image = "ko";
            return "..\\Resources\\Images\\status_" + image + ".png";
        }

        /// <summary>
        /// Keeps a copy of the row's document in the CANCEL folder, from where it is resent or
        /// validated, and points the row's command line at that copy. The document is the one of
        /// the command line, else the row's title in the temporary folder (validation folder when
        /// fromValidation) or in the shared folder.
        /// </summary>
        public static void SendFileToCancel(HistoryItem historyItem, bool fromValidation, bool overwrite)
        {
            try
            {
                string sharedFolder = GescomConfiguration.Instance.SharedFolder.Path;
                string cancelFolder = Path.Combine(sharedFolder, GESCOMConst.CANCEL_FOLDER);
                List<string> args = GetArguments(historyItem.FileIndex);
                string source = args.Count > 7 ? args[7] : Path.Combine(sharedFolder, fromValidation ? GESCOMConst.ValidationTemp : GESCOMConst.TEMP_FILE, historyItem.Title ?? string.Empty);
                if (!File.Exists(source)) source = Path.Combine(sharedFolder, historyItem.Title ?? string.Empty);
                string target = Path.Combine(cancelFolder, Path.GetFileName(source));
                if (!File.Exists(source) || Path.GetFullPath(source) == Path.GetFullPath(target)) return;

                Directory.CreateDirectory(cancelFolder);
                File.Copy(source, target, overwrite);
                if (args.Count > 7) historyItem.FileIndex = historyItem.FileIndex.Replace("\"" + args[7] + "\"", "\"" + target + "\"");
                LogFileManager.Info("Copie dans le dossier d'annulation : " + target, typeof(HelperHistory));
            }
            catch (Exception ex)
            {
                LogFileManager.Error("Echec de la copie dans le dossier d'annulation de " + historyItem.Title, typeof(HelperHistory), ex);
            }
        }

        /// <summary>
        /// Sets the status of a split parent from its parts: InProgress while one runs (end date
        /// left), WaitingValidation while one waits, Success when all succeeded, Warning when some
        /// did, Error when none did.
        /// </summary>
        public static void UpdateParentItemStatusAndEndProcessing(string parentFileId, bool fromValidation, bool updateEndDate)
        {
            var children = DBHelperHistory.GetHistoryChildrenStatus(parentFileId);
            if (!children.Any()) return;

            string status;
            if (children.Any(c => RunningStatus.Contains(c.Value))) status = StatusDocument.InProgress.ToString();
            else if (children.Any(c => c.Value == StatusDocument.WaitingValidation.ToString())) status = StatusDocument.WaitingValidation.ToString();
            else if (children.All(c => SuccessStatus.Contains(c.Value))) status = StatusDocument.Success.ToString();
            else if (children.Any(c => SuccessStatus.Contains(c.Value))) status = StatusDocument.Warning.ToString();
            else status = StatusDocument.Error.ToString();

            DBHelperHistory.UpdateStatusParentHistoryItem(parentFileId, status, updateEndDate && status != StatusDocument.InProgress.ToString());
        }

        /// <summary>
        /// Once every one of the outputCount outputs of a file was skipped by its send condition
        /// (Ignored), the file went nowhere: its rows become one Warning row keeping the command
        /// line (data) for a resend.
        /// </summary>
        public static void UpdateWarningItems(int outputCount, string fileId, string data, bool fromValidation)
        {
            var statuses = DBHelperHistory.GetHistoryItemsStatus(fileId);
            if (statuses.Count < outputCount || !statuses.All(s => s == StatusDocument.Ignored.ToString())) return;

            var historyItem = DBHelperHistory.GetHistoryItem(fileId);
            DBHelperHistory.DeleteHistoryItems(fileId, historyItem.LogId);
            historyItem.Status = StatusDocument.Warning.ToString();
            historyItem.InfoMessage = "PeldaRa.Output.UnverifiedCondition";
            historyItem.FileIndex = data;
            DBHelperHistory.UpdateHistoryItem(historyItem, fromValidation);
        }

        /// <summary>Deletes the CANCEL copy of a document once no row of the file needs it (Error or WaitingValidation).</summary>
        public static void DeleteFileForHistoryItems(string fileId, string title)
        {
            try
            {
                if (DBHelperHistory.GetHistoryItemsByFileId(fileId, string.Empty).Any()) return;
                string path = Path.Combine(GescomConfiguration.Instance.SharedFolder.Path, GESCOMConst.CANCEL_FOLDER, title);
                if (File.Exists(path)) File.Delete(path);
            }
            catch (Exception ex)
            {
                LogFileManager.Error("Echec de suppression du fichier " + title, typeof(HelperHistory), ex);
            }
        }

        /// <summary>True when documents wait for validation (the notification is shown).</summary>
        public static bool DisplayNotification()
        {
            return DBHelperHistory.GetNumberOfHistoryItems(StatusDocument.WaitingValidation.ToString(), string.Empty) > 0;
        }

        /// <summary>
        /// Resends each row through GESCOMOutPut with its command line. Rows waiting for validation
        /// go to FilesToValidate. Returns false when a row cannot be sent (no command line, or its
        /// document missing or in use).
        /// </summary>
        public static bool SendFile(List<HistoryItem> historyItems)
        {
            bool result = true;
            foreach (var historyItem in historyItems)
            {
                if (historyItem.Status == StatusDocument.WaitingValidation.ToString())
                {
                    if (!FilesToValidate.Contains(historyItem.Title)) FilesToValidate.Add(historyItem.Title);
                    continue;
                }
                try
                {
                    List<string> args = GetArguments(historyItem.FileIndex);
                    if (args.Count <= 8)
                    {
                        result = false;
                        continue;
                    }
                    using (File.Open(args[7], FileMode.Open, FileAccess.Read, FileShare.None)) { }
                    GESCOMUtility.RunGESCOMOuputProcess(historyItem.FileIndex);
                }
                catch (Exception ex)
                {
                    LogFileManager.Error("Echec du renvoi de " + historyItem.Title, typeof(HelperHistory), ex);
                    result = false;
                }
            }
            return result;
        }

        /// <summary>The quoted arguments of a stored command line ("a" "b" ...).</summary>
        private static List<string> GetArguments(string commandLine)
        {
            if (string.IsNullOrEmpty(commandLine)) return new List<string>();
            return Regex.Matches(commandLine, "\"([^\"]*)\"").Cast<Match>().Select(m => m.Groups[1].Value).ToList();
        }
    }
}
