/*
 * Runs one output job from command-line arguments: it picks a sender by the output type in
 * args[0], records the send result on the document's history item, and then refreshes the parent
 * item when one is recorded. A successful send marks the item archived. A failed send marks it
 * ignored when the sender reports a condition error, and in error otherwise. Exceptions inside the
 * try block are logged and not rethrown.
 */
using System;
using PeldaRa;
using PeldaRa.Configuration;
using PeldaRa.Output;
using PeldaRa.Portal;
using OPI;

namespace GESCOMOutPut
{
    internal class Program
    {
        [STAThread]
        private static void Main(string[] args)
        {
           I18n.Init(GescomConfiguration.Instance.Preferences.Langue, GESCOMConst.DefaultLang, GESCOMConst.I18N_FILE, OPISettings.get("ProductName"));
          GESCOMUtility.InitLog4net(GESCOMConst.BIN_FOLDER, GESCOMConst.BIN_FOLDER + "\\GESCOMService.exe.config");
          
          try
          {
            LogFileManager.Debug("Lancement de GESCOMOutput.exe avec " + String.Join("_", args) + " StartIndex=" + _startIndexForArgs, typeof(Program), null);

            // Positions used: 0 output type, 2 file id, 3 log id, 4 title, 5 model, 7 file path, 8
            // validation flag; fewer than nine entries throws here and is only logged.
            string outputTypeFromBaseHistory = args[0];

            string histoLogFileId = args[2];
            string histoLogId = args[3];
            string histoTitle = args[4];
            // bool.Parse accepts "True" or "false" in any case; any other text throws
            // FormatException.
            bool fromValidation = bool.Parse(args[8]);
            
            // Comparison is ordinal and case-sensitive; an unmatched type leaves the field's
            // default SendStatus in place.
            if (outputTypeFromBaseHistory.Equals(GESCOMEnum.OutputType.Portal.ToString()))
              _sendStatus = new PortalRest().Send(args, _startIndexForArgs);
            else if (outputTypeFromBaseHistory.Equals(GESCOMEnum.OutputType.WindowsFolder.ToString()))
              _sendStatus = new OutputWindowsFolder().Send(args, _startIndexForArgs);
            else if (outputTypeFromBaseHistory.Equals(GESCOMEnum.OutputType.PortalFolderRemove.ToString()))
              _sendStatus = new SendStatus(false, I18n._("PeldaRa.Output.FolderDeletedFromConfiguration"), string.Empty, null, null, null, false);

            HistoryItem hi = new HistoryItem();
            if (_sendStatus.SendResponse)
            {
              hi.Status = Enum.GetName(typeof(GESCOMEnum.StatusDocument), GESCOMEnum.StatusDocument.InputArchived);
              hi.InfoMessage = "NorvaNor.Core.HistoricManager.HistoryElements.DocumentArchived"; // une constante
              hi.FileIndex = null;
            }
            else
            {
              //dans le cas où le fichier a été copié dans le dossier de validation
              //on ne veut pas que GESCOMCancel détecte un dossier de validation

              if (args[7].Contains(GESCOMConst.ValidationTemp))
              {
                // Every occurrence of ValidationTemp in the path is replaced, the copy overwrites
                // an existing file, and args[7] is repointed so the stored data names the cancel
                // copy.
                string setbackFile = args[7].Replace(GESCOMConst.ValidationTemp, GESCOMConst.CANCEL_FOLDER);
                System.IO.File.Copy(args[7], setbackFile, true);
                args[7] = setbackFile;
              }

              // For example, args {"Portal","a","b"} becomes "Portal" "a" "b", each quoted and
              // space-separated, stored as FileIndex for a later retry or cancel.
              string data = "\"" + String.Join("\" \"", args) + "\"";

              if (_sendStatus.ErrorFromCondition)
              {
                          
                hi.Status = Enum.GetName(typeof (GESCOMEnum.StatusDocument), GESCOMEnum.StatusDocument.Ignored);
                hi.InfoMessage = _sendStatus.LastError;
                hi.FileIndex = data;
              }
              else
              {

                LogFileManager.Debug("data for cancel : " + data, typeof (Program), null);
                hi.Status = Enum.GetName(typeof (GESCOMEnum.StatusDocument), GESCOMEnum.StatusDocument.Error);
                hi.InfoMessage = _sendStatus.LastError;
                hi.FileIndex = data;
              }
            }

            // A non-numeric log id throws here, after sending but before the history is written.
            hi.LogId = int.Parse(histoLogId);
            hi.FileId = histoLogFileId;
            hi.Title = histoTitle;

            hi.OutputType = outputTypeFromBaseHistory;

            hi.IdOutput = _sendStatus.IdOutput;
            hi.RootPathOrDmsAdress = _sendStatus.RootPathOrDmsAdress;
            hi.OutputPath = _sendStatus.OutputPath;
            hi.FileNameOrId = _sendStatus.IdNameDocument;

            hi.Model = args[5];

            DBHelperHistory.UpdateHistoryItem(hi, fromValidation);

            // If the item lookup returns null, the null-conditional yields null and the parent
            // update is skipped.
            string parentFileId = DBHelperHistory.GetHistoryItem(hi.FileId)?.ParentFileId;
            if (!string.IsNullOrEmpty(parentFileId)) HelperHistory.UpdateParentItemStatusAndEndProcessing(parentFileId, fromValidation, fromValidation);

            LogFileManager.Debug("Fin de GESCOMOutput.exe", typeof (Program), null);
          }
          catch (Exception ex)
          {
            LogFileManager.Error("", typeof(Program), ex);
          }
        }

        /// <summary>
        /// Senders receive the full args array and begin reading at index 8, which is also the
        /// from-validation flag read above.
        /// </summary>
        private static int _startIndexForArgs = 8;

        /// <summary>
        /// Used as the send result when args[0] matches no known output type.
        /// </summary>
        private static SendStatus _sendStatus = new SendStatus();
    }
}
