/*
 * Cuts an incoming PDF into runs of consecutive pages that match the same zone model, then
 * archives each run. Process asks the reference finder about every page and calls SplitAndArchive
 * whenever the matched model changes. SplitAndArchive copies a run into a temporary file when it
 * does not cover the whole document, then either records it as unidentified or passes it to
 * ArchiveDocument. ArchiveDocument reads index values, optionally checks consistency, and launches
 * outputs or queues them for manual validation, writing each outcome to the history. ErrorMsg is
 * shared by every step and keeps whatever status was written last.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using GESCOMBLL;
using PeldaRa;
using PeldaRa.Configuration;
using PeldaRa.Input;
using PeldaRa.Process;
using GESCOMProcessing.Core.ReferenceFinder;
using OPI;

namespace GESCOMProcessing.Core.Processing
{
    internal class ZoningDocumentProcesser : ProcessDocument
    {
        private List<ZoneModel> _models;
        private IReferenceFinder _referenceFinder;
        private int _documentNbrPage;
        /// <summary>
        /// Split appends the piece's file name straight after this string, so any separator between
        /// folder and file name must come from this value.
        /// </summary>
        private string _tmpFolder = GescomConfiguration.Instance.SharedFolder.Path + "\\" + GESCOMConst.TEMP_FILE;

        public override bool Init()
        {
            // Process calls Init before every page, so models and finder are rebuilt each time; a
            // false return (no models) is ignored there.
            _models = ZoneModel.GetModels();
            _referenceFinder = new ZoningReferenceFinder(_models);
            return _models.Count > 0;
        }

        public override void Process(FileInputEventArgs fileInputEventArgs)
        {
            ErrorMsg = GESCOMEnum.ErrorMessage.None;
            ZoneModel currentModel = null;
            int firstPage = 1;
            int page = 1;
            bool docIdentified = false;
            // Stored in a field because SplitAndArchive compares each run against it to decide
            // whether splitting is needed.
            _documentNbrPage = GESCOMUtility.GetDocumentPageNbr(fileInputEventArgs.FullPath);
            FileInfo inputFile = new FileInfo(fileInputEventArgs.FullPath);

            while (page <= _documentNbrPage)
            {
                // Only a file that exists but whose length cannot be read fails; a missing file
                // passes. On failure the pages not yet archived are left unprocessed and ErrorMsg
                // stays FileAccessError.
                if (!CheckFileAccess(inputFile))
                    return;

                Init();
                LogFileManager.Info("Recherche du type de document", GetType(), null);
                ZoneModel foundModel = (ZoneModel)_referenceFinder.FindReferences(fileInputEventArgs.FullPath, page);
                // A page that matches no model joins the current run without changing it.
                if (foundModel != null)
                {
                    // A run ends when the new match has a different variable identifier, or when
                    // the first match comes after unmatched leading pages. Example with 5 pages:
                    // page 1 unmatched, pages 2–3 model A, pages 4–5 model B. Page 2 archives page
                    // 1 as unidentified; page 4 archives pages 2–3 with A; the final call archives
                    // 4–5 with B.
                    if ((docIdentified && !foundModel.ModelsHaveSameVariableIdentifier(currentModel))
                        || (!docIdentified && firstPage == 1 && page != 1))
                    {
                        // currentModel is null only before any match, and in that case
                        // docIdentified is false, so SplitAndArchive never archives with this
                        // model.
                        ZoneModel modelToArchive = currentModel ?? foundModel;
                        SplitAndArchive(firstPage, page - 1, docIdentified, fileInputEventArgs, modelToArchive);
                        firstPage = page;
                    }
                    docIdentified = true;
                    currentModel = foundModel;
                }
                page++;
            }

            // Closes the last run. If no page matched, the whole document goes through unsplit as
            // not identified; with zero pages the range 1..0 is empty and nothing happens.
            SplitAndArchive(firstPage, _documentNbrPage, docIdentified, fileInputEventArgs, currentModel);
            // Overwrites any status left by the last archive, so a document cut into several
            // pieces always reports DocumentSplited.
            if (firstPage > 1)
                ErrorMsg = GESCOMEnum.ErrorMessage.DocumentSplited;
        }

        private void SplitAndArchive(int firstPage, int lastPage, bool docIdentified, FileInputEventArgs fileInputEventArgs, ZoneModel model)
        {
            // Guards against an empty range, as in the zero-page case.
            if (lastPage < firstPage)
                return;

            string newFileName = fileInputEventArgs.FullPath;
            if (firstPage != 1 || lastPage != _documentNbrPage)
            {
                newFileName = Split(firstPage, lastPage, fileInputEventArgs.FullPath);
                // The first cut makes the incoming file the parent of every piece; later pieces
                // keep that same ParentFileId.
                if (string.IsNullOrEmpty(fileInputEventArgs.ParentFileId))
                    fileInputEventArgs.ParentFileId = fileInputEventArgs.FileId;
            }

            if (docIdentified)
            {
                Archive(newFileName, model, fileInputEventArgs);
            }
            else
            {
                ErrorMsg = GESCOMEnum.ErrorMessage.DocumentNotIdentified;
                // An unsplit, unparented document gets no history row here; only ErrorMsg carries
                // the result back.
                if (!string.IsNullOrEmpty(fileInputEventArgs.ParentFileId))
                    GESCOMUtility.AddErrorHistoryItem(Path.GetFullPath(newFileName), Path.GetFileName(newFileName), ErrorMsg, fileInputEventArgs.ParentFileId, null);
            }

            // The parent's history status is refreshed after every piece, not only after the last
            // one.
            if (!string.IsNullOrEmpty(fileInputEventArgs.ParentFileId))
                HelperHistory.UpdateParentItemStatusAndEndProcessing(fileInputEventArgs.ParentFileId, false, true);
        }

        private void Archive(string newFileName, ZoneModel model, FileInputEventArgs fileInputEventArgs)
        {
            try
            {
                // A variable model whose variable value was not read from the page is not
                // archived.
                if (string.IsNullOrEmpty(model.VariableValue) && model.IsModelVariable)
                {
                    ErrorMsg = GESCOMEnum.ErrorMessage.VariableValueNotFound;
                    if (!string.IsNullOrEmpty(fileInputEventArgs.ParentFileId))
                        GESCOMUtility.AddErrorHistoryItem(Path.GetFullPath(newFileName), Path.GetFileName(newFileName), ErrorMsg, fileInputEventArgs.ParentFileId, model.Name);
                }
                else
                {
                    ArchiveDocument(Path.GetFullPath(newFileName), Path.GetFileName(newFileName), fileInputEventArgs, model);
                }
            }
            catch (Exception ex)
            {
                LogFileManager.Error("Une erreur est survenue lors de l'archivage du document", GetType(), ex);
            }
        }

        private string Split(int firstPage, int lastPage, string fullPath)
        {
            // The name is the tmp folder, the source name without extension, "_", and a timestamp
            // down to fractions of a second, e.g. "scan" becomes "scan_" + ddMMyyyyHHmmssffffff +
            // ".pdf".
            string newFilePath = _tmpFolder + Path.GetFileNameWithoutExtension(Path.GetFileName(fullPath)) + "_" + DateTime.Now.ToString("ddMMyyyyHHmmssffffff") + ".pdf";
            try
            {
                GESCOMUtility.ExtractPages(fullPath, newFilePath, firstPage, lastPage);
            }
            catch (Exception ex)
            {
                LogFileManager.Error("Une erreur est survenue lors du split du document", GetType(), ex);
            }
            // The path is returned even if extraction threw, so the caller carries on with it.
            return newFilePath;
        }

        private bool CheckFileAccess(FileInfo inputFile)
        {
            bool accessible = true;
            if (inputFile.Exists)
            {
                try
                {
                    // Reading Length makes the file system query the file; an exception here is
                    // taken as the file being locked or unreadable.
                    long length = inputFile.Length;
                }
                catch (Exception ex)
                {
                    LogFileManager.Error("", GetType(), ex);
                    ErrorMsg = GESCOMEnum.ErrorMessage.FileAccessError;
                    accessible = false;
                }
            }
            return accessible;
        }

        private void ArchiveDocument(string filePath, string fileName, FileInputEventArgs fileInputEventArgs, ZoneModel model)
        {
            int logId = 0;
            HistoryItem historyItem = null;
            try
            {
                int pageCount = GESCOMUtility.GetFilePageNumber(filePath);
                // The third argument is a timestamp in the same format used for split file names.
                FileInputEventArgs splitFile = new FileInputEventArgs(filePath, fileName, DateTime.Now.ToString("ddMMyyyyHHmmssffffff"))
                {
                    ParentFileId = fileInputEventArgs.ParentFileId
                };
                historyItem = new HistoryItem
                {
                    FileId = splitFile.FileId,
                    Title = splitFile.FileName,
                    ParentFileId = splitFile.ParentFileId,
                    Author = splitFile.Author,
                    PrintDate = splitFile.PrintDate,
                    Status = GESCOMEnum.StatusDocument.InProgress.ToString(),
                    InfoMessage = GESCOMEnum.ErrorMessage.None.ToString(),
                    OutputType = GESCOMEnum.OutputType.Archive.ToString(),
                    NumberOfPages = pageCount.ToString(),
                    Model = model.Name
                };

                // A piece with a parent gets its own history row; otherwise the piece is the
                // original file, so it reuses the original FileId and LogId instead of adding a
                // row.
                if (fileInputEventArgs.ParentFileId != null)
                {
                    logId = DBHelperHistory.AddHistoryItem(historyItem);
                }
                else
                {
                    splitFile.ParentFileId = null;
                    splitFile.FileId = fileInputEventArgs.FileId;
                    logId = fileInputEventArgs.LogId;
                    historyItem.FileId = splitFile.FileId;
                    historyItem.ParentFileId = splitFile.ParentFileId;
                }
                splitFile.LogId = logId;

                string data = null;
                bool isValid = true;
                // Multi-page pieces of a split go through RevalidateSplit, which sets ErrorMsg by
                // reference; every other case reads index values with the flag set to true before
                // the normal read below.
                if (historyItem.ParentFileId != null && pageCount > 1)
                {
                    isValid = ProcessManager.RevalidateSplit(filePath, pageCount, model, ref ErrorMsg, null);
                }
                else
                {
                    ErrorMsg = ProcessManager.GetIndexValues(filePath, model, true, pageCount);
                    if (ErrorMsg != GESCOMEnum.ErrorMessage.None)
                    {
                        EndProcessingWithError(historyItem, splitFile.LogId, GESCOMEnum.StatusDocument.Error.ToString(), data, splitFile.FullPath);
                        return;
                    }
                }

                if (!isValid)
                {
                    EndProcessingWithError(historyItem, splitFile.LogId, GESCOMEnum.StatusDocument.Error.ToString(), data, splitFile.FullPath);
                    return;
                }

                ErrorMsg = ProcessManager.GetIndexValues(filePath, model, false, pageCount);
                if (ErrorMsg != GESCOMEnum.ErrorMessage.None)
                {
                    EndProcessingWithError(historyItem, splitFile.LogId, GESCOMEnum.StatusDocument.Error.ToString(), data, splitFile.FullPath);
                    return;
                }

                bool isConsistent = true;
                // bool.Parse throws for any text other than True/False, which ends in the catch
                // block and an Error status.
                if (bool.Parse(model.IndexMatching))
                {
                    CoherenceVerifier verifier = new CoherenceVerifier();
                    // Not decided (null) counts as consistent, as in the validation service.
                    isConsistent = verifier.Verify(model, splitFile.FileId, splitFile.FullPath, out ErrorMsg, true) != false;
                }

                if (!isConsistent)
                {
                    LogFileManager.Info("Consistency is not verified :" + ErrorMsg, GetType(), null);
                    // The cancelled piece is referenced under the shared folder's cancel folder by
                    // its own file name.
                    string cancelPath = Path.Combine(GescomConfiguration.Instance.SharedFolder.Path, GESCOMConst.CANCEL_FOLDER, Path.GetFileName(splitFile.FullPath));
                    string dataZonesCoordinates = string.Empty;
                    // Coordinates of each index zone are joined as X|Y|Width|Height plus the
                    // separator, e.g. rectangles (1,2,3,4) and (5,6,7,8) give
                    // "1|2|3|4<sep>5|6|7|8<sep>".
                    List<Index> indexes = model.Zones
                        .Where(item => item.TypeZone == TypeZone.Index)
                        .Select(zoneIndex => new Index(
                            zoneIndex.Value,
                            zoneIndex.Sample,
                            string.Empty,
                            zoneIndex.ERPType.ToString(),
                            string.Empty,
                            zoneIndex.IsControl,
                            zoneIndex.Page,
                            zoneIndex.ZonesCoordinate.Aggregate(dataZonesCoordinates, (current, t) => current + t.X + "|" + t.Y + "|" + t.Width + "|" + t.Height + GESCOMConst.IdentiferMultiValuesSeparator),
                            zoneIndex.KeyWordCoordinates,
                            zoneIndex.RegexSearchZoneCoordinates))
                        .ToList();

                    // Builds quoted, space-separated fields in the same positions as
                    // CreateArgsForGescomOutput, with empty values where no output exists yet and
                    // the cancel path in the file-path position.
                    data = "\"" + string.Empty + "\" ";
                    data = data + "\"" + string.Empty + "\" ";
                    data = data + "\"" + splitFile.FileId + "\" ";
                    data = data + "\"" + splitFile.LogId + "\" ";
                    data = data + "\"" + string.Empty + "\" ";
                    data = data + "\"" + model.Name + "\" ";
                    data = data + "\"" + string.Empty + "\" ";
                    data = data + "\"" + cancelPath + "\" ";
                    data = data + "\"" + false.ToString() + "\" ";
                    data = indexes.Aggregate(data, (current, t) => current + "\"" + t.Name + "=" + t.Sample + "=" + t.IdIndexDms + "=" + t.Description + "=" + t.IdTypeDocument + "=" + t.Page + "=" + t.ZoneValueCoordinates + "=" + t.KeyWordCoordinates + "=" + t.RegexZoneCoordinates + "\" ");
                    // Cancelled status is stored with these fields, and the piece is deleted.
                    EndProcessingWithError(historyItem, splitFile.LogId, GESCOMEnum.StatusDocument.Cancelled.ToString(), data, splitFile.FullPath);
                    return;
                }

                // An exception thrown here reaches the catch block below and is recorded as Error.
                List<ProcessedFileEventArgs> processedFiles = ProcessingFileWithAutoWF(model, splitFile);
                if (processedFiles != null && processedFiles.Count() > 0)
                {
                    int outputIndex = 1;
                    foreach (ProcessedFileEventArgs processedFile in processedFiles)
                    {
                        processedFile.FileInput.FileId = splitFile.FileId;
                        // The first output reuses the row obtained above; each further output adds
                        // a new history row from the same item.
                        if (outputIndex <= processedFiles.Count && outputIndex > 1)
                            logId = DBHelperHistory.AddHistoryItem(historyItem);

                        processedFile.FileInput.LogId = logId;
                        string args = CreateArgsForGescomOutput(processedFile);
                        // A model under manual validation records the output as waiting, with the
                        // command line that is run once the document is validated.
                        if (bool.Parse(model.UseManualValidation))
                        {
                            historyItem.LogId = logId;
                            historyItem.Status = GESCOMEnum.StatusDocument.WaitingValidation.ToString();
                            historyItem.FileIndex = args;
                            DBHelperHistory.UpdateHistoryItem(historyItem, false);
                        }
                        else
                        {
                            LogFileManager.Info("Start Output " + processedFile.PortalFileName + " :: " + args, typeof(ZoningDocumentProcesser), null);
                            GESCOMUtility.RunGESCOMOuputProcess(args);
                        }
                        outputIndex++;
                        data = args;
                        // Called once per output with the total count and the latest arguments.
                        HelperHistory.UpdateWarningItems(processedFiles.Count, splitFile.FileId, data, false);
                    }
                    // When the document was not split, filePath is the incoming file itself, so
                    // the original is deleted here.
                    GESCOMUtility.TryDeleteFile(filePath);
                }
            }
            catch (Exception ex)
            {
                LogFileManager.Error("Erreur lors de l'archivage du document splitté", GetType(), ex);
                // If the failure came before the history item was built, such as while counting
                // pages, it is only logged.
                if (historyItem != null)
                    EndProcessingWithError(historyItem, logId, GESCOMEnum.StatusDocument.Error.ToString(), null, filePath);
            }
        }

        private void EndProcessingWithError(HistoryItem historyItem, int logId, string status, string data, string fullPath)
        {
            historyItem.LogId = logId;
            historyItem.Status = status;
            // The stored message is a fixed key prefix followed by the name of the current
            // ErrorMsg value.
            historyItem.InfoMessage = "NorvaNor.Core.HistoricManager.HistoryElements.Error." + ErrorMsg;
            historyItem.FileIndex = data;
            historyItem.IdOutput = null;
            DBHelperHistory.UpdateHistoryItem(historyItem, false);
            // Every error path also removes the file given, whether piece or original.
            GESCOMUtility.TryDeleteFile(fullPath);
        }

        private string CreateArgsForGescomOutput(ProcessedFileEventArgs processedFileEventArgs)
        {
            // Argument order: output type, output id, file id, log id, file name, model name,
            // portal directory, output path, "False", then one field per index joined with "=".
            string args = QuoteArgument(processedFileEventArgs.OutputType.ToString());
            args = args + QuoteArgument(processedFileEventArgs.IdOutput);
            args = args + QuoteArgument(processedFileEventArgs.FileInput.FileId);
            args = args + QuoteArgument(processedFileEventArgs.FileInput.LogId.ToString());
            args = args + QuoteArgument(processedFileEventArgs.FileInput.FileName);
            args = args + QuoteArgument(processedFileEventArgs.ModelName);
            if (string.IsNullOrEmpty(processedFileEventArgs.PortalFileName))
                processedFileEventArgs.PortalFileName = processedFileEventArgs.FileInput.FileName;
            args = args + QuoteArgument(processedFileEventArgs.PortalDirectory);
            // Keeps the directory of FilePath but takes only the file-name part of PortalFileName,
            // e.g. "C:\out\a.pdf" with "sub\b.pdf" gives "C:\out\b.pdf".
            args = args + QuoteArgument(Path.Combine(Path.GetDirectoryName(processedFileEventArgs.FilePath), Path.GetFileName(processedFileEventArgs.PortalFileName)));
            args = args + QuoteArgument(false.ToString());
            args = processedFileEventArgs.Indexes.Aggregate(args, (current, t) => current + QuoteArgument(t.Name + "=" + t.Sample + "=" + t.IdIndexDms + "=" + t.Description + "=" + t.IdTypeDocument + "=" + t.Page + "=" + t.ZoneValueCoordinates + "=" + t.KeyWordCoordinates + "=" + t.RegexZoneCoordinates));
            return args;
        }

        private static string QuoteArgument(string value)
        {
            // Null becomes an empty quoted field, so the argument positions stay fixed.
            if (value == null)
                return "\"\" ";
            // Follows Windows command-line quoting: backslashes right before a quote are doubled
            // and the quote escaped, e.g. a\"b becomes a\\\"b.
            string escaped = Regex.Replace(value, @"(\\*)""", @"$1$1\""");
            // Trailing backslashes are doubled so they do not escape the closing quote, e.g.
            // C:\dir\ becomes "C:\dir\\".
            escaped = Regex.Replace(escaped, @"(\\+)$", @"$1$1");
            return "\"" + escaped + "\" ";
        }

        /// <summary>
        /// A failure is logged and passed on, so the caller records the document in error.
        /// </summary>
        private List<ProcessedFileEventArgs> ProcessingFileWithAutoWF(ZoneModel model, FileInputEventArgs fileInputEventArgs)
        {
            try
            {
                return ProcessManager.GetProcessedFiles(model, fileInputEventArgs);
            }
            catch (Exception ex)
            {
                LogFileManager.Error("Erreur lors du processing du document", GetType(), ex);
                throw;
            }
        }
    }
}
