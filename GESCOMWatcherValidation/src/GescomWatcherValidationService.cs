/*
 * Runs as a Windows service that checks the validation folder under the configured shared folder
 * every second for PDF files. Each file is moved into a temporary folder and processed again from
 * its history records. The text after the last '#' in the file name is the file id. History items
 * for that id fill static fields with the zone model, physical path, output and index values, and
 * Classify reads those fields to revalidate the split, optionally check coherence, and start the
 * output process. A second timer launches a notification process when notifications are enabled.
 */
using System;
using System.IO;
using System.Linq;

using System.ServiceProcess;
using System.Timers;
using System.Threading;

using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;

using PeldaRa;
using PeldaRa.Configuration;
using PeldaRa.Input;
using PeldaRa.Process;

using GESCOMValidation;
using GESCOMBLL;
using OPI;


namespace GESCOMWatcherValidation
{
    /// <summary>
    /// Hosts both timers. All per-file state is static and shared by the methods below, so
    /// processing assumes one scan at a time; the scan handler arranges this by stopping its timer
    /// while a scan runs.
    /// </summary>
    internal class GescomWatcherValidationService : ServiceBase
    {

        #region :Fields:

        /// <summary>
        /// These paths are built from the shared folder when the service is constructed; a config
        /// change to that folder needs a restart. They are joined as the file system writes full
        /// names (Path.Combine), so that they match the scanned files' FullName on any platform.
        /// </summary>
        private string validationTempFullPath = Path.Combine(GescomConfiguration.Instance.SharedFolder.Path, GESCOMConst.ValidationTemp);
        /// <summary>
        /// The prefix that is replaced by the temporary folder path in file paths, both when moving
        /// scanned files and when reading the physical path from a history record.
        /// </summary>
        private string validationFullPath = Path.Combine(GescomConfiguration.Instance.SharedFolder.Path, GESCOMConst.VALIDATION_FOLDER);
        /// <summary>
        /// The folder a file is moved back to when its zone model cannot be found.
        /// </summary>
        private string cancelFullPath = Path.Combine(GescomConfiguration.Instance.SharedFolder.Path, GESCOMConst.CANCEL_FOLDER);
        /// <summary>
        /// One-second scan timer. It is created on the first start, reused by later calls to
        /// InitializeTimer, and disposed and cleared on stop.
        /// </summary>
        private System.Timers.Timer _timer = null;

        /// <summary>
        /// Enabled at construction with 300 * 1000 ms = 5 minutes, but its handler is attached only
        /// in InitializeTimer, so ticks before OnStart reach no handler. The interval is later
        /// replaced by the configured preference.
        /// </summary>
        private readonly System.Timers.Timer timerNotification = new System.Timers.Timer(300 * 1000) { Enabled = true };

        /// <summary>
        /// Taken from the first history item of a file. When it is non-empty, the parent item's
        /// status is updated instead of the history files being deleted.
        /// </summary>
        private static string _parentFileId;

        /// <summary>
        /// Parsed from the model's IndexMatching text; it stays false when that text is not a
        /// boolean.
        /// </summary>
        private static bool _isCoherence = false;
        /// <summary>
        /// The first field of the current history item's FileIndex, without its leading quote.
        /// Together with the output id, it decides whether Classify builds the output itself or
        /// asks ProcessManager.
        /// </summary>
        private static string _typeOutput = string.Empty;
        private static string _outputId = string.Empty;
        /// <summary>
        /// The zone model looked up by name for the current file. When it is null, the file is sent
        /// back to the cancel folder and the scan stops.
        /// </summary>
        private static ZoneModel _model = null;

        /// <summary>
        /// The index entries parsed from the tenth FileIndex field onward. Classify uses them to
        /// fill model samples and to build the output arguments.
        /// </summary>
        private static List<GESCOMValidation.IndexValidationModel> _indexesValidation;
        /// <summary>
        /// The eighth FileIndex field, with the validation folder prefix swapped for the temporary
        /// folder.
        /// </summary>
        private static string _physicalFilePath = string.Empty;
        private static string _fileId = string.Empty;
        /// <summary>
        /// The last non-empty document type id seen while parsing or classifying. It is written
        /// into every index argument passed to the output process.
        /// </summary>
        private static string _idTypeDocument = string.Empty;

        #endregion

        #region :Constructor:

        /// <summary>
        /// Only sets the service name; the timers start in OnStart.
        /// </summary>
        public GescomWatcherValidationService()
        {
            InitializeComponent();
        }

        #endregion

        #region :Events:

        /// <summary>
        /// Creates the scan timer if needed and starts both timers.
        /// </summary>
        protected override void OnStart(string[] args)
        {
            InitializeTimer();
        }

        /// <summary>
        /// Stops both timers, then disposes and clears the scan timer so that a later start creates
        /// a new one.
        /// </summary>
        protected override void OnStop()
        {
            StopTimer();
            timerNotification.Stop();
            _timer.Dispose();
            _timer = null;
        }

        #endregion

        #region :Methods:

        /// <summary>
        /// The null check lets this run before the timer exists.
        /// </summary>
        private void StopTimer()
        {
            if (_timer != null)
            {
                _timer.Stop();
                _timer.Enabled = false;
            }
        }

        private void StartTimer()
        {
            if (_timer != null)
            {
                _timer.Start();
                _timer.Enabled = true;
            }
        }

        /// <summary>
        /// Also called from the scan handler after an exception, where it restarts the timer that
        /// the handler had stopped.
        /// </summary>
        private void InitializeTimer()
        {
            if (_timer == null)
            {
                _timer = new System.Timers.Timer(1000);
                // Removing the handler before adding it means repeated calls never subscribe it
                // twice.
                _timer.Elapsed -= TimerOnElapsed;
                _timer.Elapsed += TimerOnElapsed;
                _timer.AutoReset = true;
            }
            _timer.Start();
            _timer.Enabled = true;

            // The same remove-then-add step keeps the notification handler attached once.
            timerNotification.Elapsed -= TimerNotification;
            timerNotification.Elapsed += TimerNotification;
            timerNotification.Start();
        }

        /// <summary>
        /// Returns without stopping the timer when the validation folder does not exist. Otherwise
        /// it stops the timer for the whole scan, so no tick starts a second scan over the shared
        /// static fields.
        /// </summary>
        private void TimerOnElapsed(object sender, ElapsedEventArgs elapsedEventArgs)
        {
            try
            {
                if (string.IsNullOrEmpty(WatcherPath + @"\" + GESCOMConst.VALIDATION_FOLDER) || !Directory.Exists(WatcherPath + @"\" + GESCOMConst.VALIDATION_FOLDER))
                    return;
                StopTimer();
                // FilesInDisk reads the disk again on each access, so this count and the list
                // enumerated in AddExistingFiles come from separate reads.
                if (FilesInDisk.Count > 0)
                {
                    AddExistingFiles();
                }

                StartTimer();
            }
            catch (Exception ex)
            {
                LogFileManager.Error("An error encountred on Timer elapsed for filingWatcher" + DateTime.UtcNow + "UTC", typeof(GescomWatcherValidationService), ex);
                InitializeTimer();
            }
        }

        /// <summary>
        /// Runs only when notifications are activated. It starts the notification executable when
        /// DisplayNotification allows it and no process with that name is already running, then
        /// aligns its own interval with the preference.
        /// </summary>
        private void TimerNotification(object sender, ElapsedEventArgs elapsedEventArgs)
        {
            try
            {
                #region  partie GESCOMNotification

                if (GescomConfiguration.Instance.Preferences.IsNotificationActivated)
                {
                    if (PeldaRa.HelperHistory.DisplayNotification())
                    {
                        Process[] running = System.Diagnostics.Process.GetProcessesByName(GESCOMConst.GescomNotificationProcessName);
                        LogFileManager.Info("Launched GESCOMNotification = " + running.Count(), typeof(GescomWatcherValidationService));
                        if (running.Length == 0)
                        {
                            string process = GESCOMConst.BIN_FOLDER + GESCOMConst.GESCOMNotificationExe_NAME;
                            ApplicationLoader.PROCESS_INFORMATION procInfo;
                            ApplicationLoader.StartProcessAndBypassUAC(process, out procInfo);
                        }
                    }

                    // The preference is in minutes; for example, 10 gives 10 * 60 * 1000 = 600000
                    // ms.
                    var newTimeLaps = GescomConfiguration.Instance.Preferences.NotificationTimeLaps * 60 * 1000;

                    if (timerNotification.Interval != newTimeLaps)
                    {
                        timerNotification.Interval = newTimeLaps;
                        // Runs only when the interval changed, so an unchanged preference leaves
                        // the timer as it is.
                        timerNotification.Start();
                    }

                }
                #endregion

            }
            catch (Exception ex)
            {
                LogFileManager.Error("", typeof(GescomWatcherValidationService), ex);
                // Only this timer is started again: the scan timer may be stopped by a scan in
                // progress.
                timerNotification.Start();
            }

        }

        /// <summary>
        /// Backing list that is replaced by a new list on every read of FilesInDisk.
        /// </summary>
        private static List<string> files = new List<string>();
        /// <summary>
        /// Scans the validation folder on each access and returns the full paths of top-level *.pdf
        /// files only. Subfolders and other extensions are ignored.
        /// </summary>
        public static List<string> FilesInDisk
        {
            get
            {
                files.Clear();
                var d = new DirectoryInfo(WatcherPath + "\\" + GESCOMConst.VALIDATION_FOLDER);
                files = d.GetFiles("*.pdf", SearchOption.TopDirectoryOnly).Select(p => p.FullName).ToList();
                return files;
            }
        }

        /// <summary>
        /// Clears the per-file state before each file. _parentFileId is not cleared here;
        /// GetCommonDataFromHistoryItem sets it.
        /// </summary>
        private void InitData()
        {
            _isCoherence = false;
            _typeOutput = string.Empty;
            _outputId = string.Empty;
            _model = null;
            _physicalFilePath = string.Empty;
            _fileId = string.Empty;
            _idTypeDocument = string.Empty;
            _indexesValidation = null;
        }

        /// <summary>
        /// For each PDF, this takes the id from the name, moves the file to the temporary folder,
        /// loads its history, resolves the model, classifies each item, then either updates the
        /// parent or deletes the history files, and finally deletes the temporary copy. An
        /// exception ends the rest of the scan; it is logged, and the remaining files wait for the
        /// next tick.
        /// </summary>
        private void AddExistingFiles()
        {
            try
            {
                LogFileManager.Info("Timer Elapsed : " + "Scan Folder files Count =  " + FilesInDisk.Count, typeof(Program));
                foreach (var fileValidated in FilesInDisk)
                {
                    string file = Path.GetFileNameWithoutExtension(fileValidated);
                    InitData();
                    // For "Invoice#A12", LastIndexOf gives 7 and Remove(0, 8) leaves "A12". With
                    // no '#', LastIndexOf is -1, Remove(0, 0) keeps the whole name, and that name
                    // becomes the id.
                    var fileId = file.Remove(0, file.LastIndexOf("#") + 1);
                    // Removes "#A12" from the full path, giving ".../Invoice.pdf". Replace removes
                    // every occurrence of that text.
                    var newPath = fileValidated.Replace("#" + fileId, "");
                    if (!Directory.Exists(validationTempFullPath)) Directory.CreateDirectory(validationTempFullPath);
                    // The file keeps its name without the id, but now sits under the temporary
                    // folder. Later steps rebuild this same path to move or delete it.
                    GESCOMUtility.MoveFile(fileValidated, newPath.Replace(validationFullPath, validationTempFullPath));

                    LogFileManager.Error("AddExistingFiles  MoveFile(" + fileValidated + "," + newPath + ".Replace(" + validationFullPath + "," + validationTempFullPath + ")", typeof(Program));

                    // The id is empty only when the name ends with '#'. In that case the moved
                    // file stays in the temporary folder and is not processed.
                    if (!string.IsNullOrEmpty(fileId))
                    {
                        var historyItems = PeldaRa.DBHelperHistory.GetHistoryItemWithDataByFileId(fileId);
                        // If any item is not WaitingValidation, the WaitingValidation items are
                        // dropped; if all are waiting, all are kept. For example, statuses
                        // {WaitingValidation, Validé} keep only the Validé item. An empty list
                        // passes All, so nothing is removed.
                        if (!historyItems.All(h => h.Status == GESCOMEnum.StatusDocument.WaitingValidation.ToString()))
                        {
                            historyItems.RemoveAll(h => h.Status == GESCOMEnum.StatusDocument.WaitingValidation.ToString());

                        }
                        // get the common documents for all files which are in historyItems
                        GetCommonDataFromHistoryItem(historyItems.FirstOrDefault());
                        if (_model == null)
                        {
                            LogFileManager.Error("", typeof(GescomWatcherValidationService), new Exception("Le modéle n'existe pas"));
                            // The file goes back to CANCEL, where it waited for validation. This
                            // return ends the whole scan; the remaining files wait for the next tick.
                            GESCOMUtility.MoveFile(newPath.Replace(validationFullPath, validationTempFullPath), newPath.Replace(validationFullPath, cancelFullPath));
                            return;
                        }

                        // Each item is classified in turn. GetOutputDataFromHistoryItem overwrites
                        // the output and index fields for each item, while the model and path come
                        // from the first item.
                        foreach (var item in historyItems)
                        {
                            GetOutputDataFromHistoryItem(item);
                            Classify(item);
                        }
                        if (!string.IsNullOrEmpty(_parentFileId))
                        {
                            /* Check if all FileId/ParentFileId are Identical => launch SPLITTING
                                    + EndProcessing = True */
                            PeldaRa.HelperHistory.UpdateParentItemStatusAndEndProcessing(_parentFileId, true, true);
                        }
                        else
                        {
                            // Runs only when the first item has no parent id.
                            PeldaRa.HelperHistory.DeleteFileForHistoryItems(_fileId, historyItems.FirstOrDefault().Title);
                        }

                        // The temporary copy is deleted after all items are handled, whatever
                        // their outcome.
                        PeldaRa.GESCOMUtility.DeleteFile(newPath.Replace(validationFullPath, validationTempFullPath));
                    }


                }
            }
            catch (Exception ex)
            {
                LogFileManager.Error("AddExistingFilesToQueue Excepion: ", typeof(Program), ex);
            }

        }

        /// <summary>
        /// Copies validated values into the model zones and revalidates the split. On failure, the
        /// item is marked rejected with error output. When the model requires index matching, a
        /// coherence check can also reject the item. Otherwise the output is built and one output
        /// process runs per processed file. Exceptions are only logged, and garbage collection runs
        /// in every case.
        /// </summary>
        private void Classify(HistoryItem item)
        {
            try
            {
                // A non-numeric page count throws here. The exception is caught below and the item
                // is left unchanged.
                int numberOfPages = int.Parse(item.NumberOfPages);
                PeldaRa.GESCOMEnum.ErrorMessage errorMessage = PeldaRa.GESCOMEnum.ErrorMessage.Undefined;

                List<PeldaRa.Input.Index> indexes = new List<PeldaRa.Input.Index>();


                foreach (var zoneIndex in _model.Zones)
                {
                    // A zone's Value is matched against an index Name. A match overwrites the
                    // zone's Sample on the model object itself, so the values remain for the next
                    // item of the same file.
                    var index = _indexesValidation.FirstOrDefault(x => x.Name == zoneIndex.Value);
                    if (index != null)
                        zoneIndex.Sample = index.Value;
                    indexes.Add(new PeldaRa.Input.Index("", zoneIndex.Sample, zoneIndex.Value, false, false, zoneIndex.IsControl, zoneIndex.Page));
                }

                //run un split 

                bool checkPage = PeldaRa.Process.ProcessManager.RevalidateSplit(_physicalFilePath, numberOfPages, _model, ref errorMessage, indexes);
                // A failed page check saves the item as rejected, with the error message appended
                // to the resource key.
                if (!checkPage)
                {
                    item.Status = GESCOMEnum.StatusDocument.Rejeté.ToString();
                    item.InfoMessage = "NorvaNor.Core.HistoricManager.HistoryElements.Error." + errorMessage;
                    item.OutputType = GESCOMEnum.OutputType.ErrorOutput.ToString();
                    PeldaRa.DBHelperHistory.UpdateHistoryItem(item, true);

                    return;
                }

                // bool.Parse accepts only "true" or "false" in any case; other text throws and
                // ends classification through the catch.
                if (bool.Parse(_model.IndexMatching))
                {
                    var coherenceVerifier = new CoherenceVerifier();
                    bool? isCoherent = coherenceVerifier.Verify(_model, _fileId, _physicalFilePath, out errorMessage, false);
                    // A null result is neither accepted nor rejected, so processing continues as
                    // if coherent.
                    if (isCoherent.HasValue)
                    {
                        // The validated values are applied to the zone samples again after
                        // verification.
                        foreach (var zoneIndex in _model.Zones)
                        {
                            var index = _indexesValidation.FirstOrDefault(x => x.Name == zoneIndex.Value);
                            if (index != null)
                                zoneIndex.Sample = index.Value;
                        }

                        if (isCoherent == false)
                        {
                            LogFileManager.Info("Consistency is not verified :" + errorMessage, typeof(GescomWatcherValidationService));
                            item.Status = GESCOMEnum.StatusDocument.Rejeté.ToString();
                            item.InfoMessage = "NorvaNor.Core.HistoricManager.HistoryElements.Error." + errorMessage;
                            item.OutputType = GESCOMEnum.OutputType.ErrorOutput.ToString();
                            PeldaRa.DBHelperHistory.UpdateHistoryItem(item, true);
                            // Deletes a file of the same name at the shared folder's root, not the
                            // copy under the temporary folder.
                            PeldaRa.GESCOMUtility.TryDeleteFile(Path.Combine(GescomConfiguration.Instance.SharedFolder.Path, Path.GetFileName(_physicalFilePath)));
                            LogFileManager.Error("Classify Path.Combine(" + GescomConfiguration.Instance.SharedFolder.Path + "," + Path.GetFileName(_physicalFilePath) + ")", typeof(Program));
                            return;
                        }
                    }
                }


                var fileInput = new FileInputEventArgs(_physicalFilePath, Path.GetFileName(_physicalFilePath), _fileId);
                fileInput.LogId = item.LogId;
                fileInput.ParentFileId = item.ParentFileId;


                List<PeldaRa.Process.ProcessedFileEventArgs> processedFiles = null;
                // With both values known, a single processed file is built from all validated
                // indexes; otherwise ProcessManager derives the processed files from the model.
                if (!string.IsNullOrEmpty(_outputId) && !string.IsNullOrEmpty(_typeOutput))
                {
                    var indexesAll = _indexesValidation.Select(zoneIndex => new PeldaRa.Input.Index(zoneIndex.Name, zoneIndex.Value, zoneIndex.IdMetadata, zoneIndex.Type.ToString(), _idTypeDocument)).ToList();

                    var processedFile = new ProcessedFileEventArgs(fileInput, indexesAll, _outputId, PeldaRa.GESCOMUtility.ConvertStringToEnum(_typeOutput), _model.Name);
                    processedFiles = new List<ProcessedFileEventArgs> { processedFile };
                }
                else if (string.IsNullOrEmpty(_outputId) || string.IsNullOrEmpty(_typeOutput))
                    processedFiles = PeldaRa.Process.ProcessManager.GetProcessedFiles(_model, fileInput);

                // A null or empty result sends nothing for this item.
                if (processedFiles != null && processedFiles.Any())
                {
                    // Counts processed files from 1. The first one keeps the item's own LogId, and
                    // each later one gets a new Validé history item and its log id; for example,
                    // three processed files add two items.
                    int i = 1;
                    foreach (var processedFile in processedFiles)
                    {
                        // Copies each DMS index id back into the validated entry with the same
                        // name, and keeps the last non-empty document type id.
                        foreach (var zoneIndex in _indexesValidation)
                        {
                            var index = processedFile.Indexes.FirstOrDefault(x => x.Name == zoneIndex.Name);

                            if (index != null)
                            {
                                zoneIndex.IdMetadata = index.IdIndexDms;
                                if (!string.IsNullOrEmpty(index.IdTypeDocument)) _idTypeDocument = index.IdTypeDocument;
                            }
                        }

                        processedFile.FileInput.FileId = _fileId;
                        if (i > 1 && i <= processedFiles.Count)
                        {
                            HistoryItem hi = new HistoryItem()
                            {
                                FileId = _fileId,
                                Title = fileInput.FileName,
                                ParentFileId = fileInput.ParentFileId,
                                Author = fileInput.Author,
                                PrintDate = fileInput.PrintDate,
                                Status = GESCOMEnum.StatusDocument.Validé.ToString(),
                                InfoMessage = GESCOMEnum.ErrorMessage.Undefined.ToString(),
                                OutputType = GESCOMEnum.OutputType.GESCOMOutput.ToString(),
                                NumberOfPages = numberOfPages.ToString()
                            };

                            processedFile.FileInput.LogId = PeldaRa.DBHelperHistory.AddHistoryItem(hi);
                        }

                        // Argument order here must match the parameter order of RunGescomExe.
                        RunGescomExe(
                            processedFile.OutputType.ToString(),
                            processedFile.IdOutput,
                            processedFile.FileInput.FileId,
                            processedFile.FileInput.LogId,
                            Path.GetFileName(processedFile.FileInput.FileName),
                            _model.Name,
                            string.Empty,
                            processedFile.FileInput.FullPath,
                          _indexesValidation.ToList());
                        // Incremented after the output runs, so the history-item branch applies
                        // from the second processed file on.
                        i++;
                    }
                }



            }
            catch (Exception ex)
            {
                LogFileManager.Error("Un erreur est survenu lors de l'execution de la méthode ClassifyFromHistory", typeof(Program), ex);
            }
            finally
            {
                PeldaRa.GESCOMUtility.CollectGarbage();
            }
        }
        /// <summary>
        /// Builds a command line of nine fixed quoted arguments, the last always "True", followed
        /// by one quoted argument per index. It then hands the command line to
        /// RunGESCOMOuputProcess. Failures are logged and not passed on.
        /// </summary>
        private void RunGescomExe(string outputType, string idOutput, string fileId, int logId, string fileName, string modelName, string portalDirectory, string fullPath, List<GESCOMValidation.IndexValidationModel> indexes)
        {
            try
            {
                LogFileManager.Debug("Begin  RunGescomExe:", typeof(Program));
                string arguments = QuoteArgument(outputType) + " ";
                arguments += QuoteArgument(idOutput) + " ";
                arguments += QuoteArgument(fileId) + " ";
                arguments += QuoteArgument(logId.ToString()) + " ";
                arguments += QuoteArgument(fileName) + " ";
                arguments += QuoteArgument(modelName) + " ";
                arguments += QuoteArgument(portalDirectory) + " ";
                arguments += QuoteArgument(fullPath) + " ";
                arguments += QuoteArgument(true.ToString()) + " ";

                // Each index becomes one argument of nine '='-joined parts: name, cleaned value,
                // metadata id, type, document type id, page, then three coordinate strings. A '='
                // inside a value therefore adds extra parts.
                arguments = indexes.Aggregate(arguments, (current, index) => current + (QuoteArgument(index.Name + "=" + GESCOMUtility.RemoveSpecialErpCaracter(index.Value) + "=" + index.IdMetadata + "=" + index.Type + "=" + _idTypeDocument + "=" + index.Page + "=" + index.ZoneValueCoordinates + "=" + index.KeyWordCoordinates + "=" + index.RegexSearchZoneCoordinates) + " "));
                LogFileManager.Debug("Paramétres de GescomExe:" + arguments, typeof(Program));
                PeldaRa.GESCOMUtility.RunGESCOMOuputProcess(arguments);
                LogFileManager.Debug("End  RunGescomExe:", typeof(Program));
            }
            catch (Exception ex)
            {
                LogFileManager.Error("", typeof(Program), ex);
            }

        }
        /// <summary>
        /// Quotes a value following Windows command-line parsing. Backslashes are kept as written
        /// unless a quote follows: before an embedded quote they are doubled and one more is added,
        /// and before the closing quote they are doubled. For example, a\"b becomes "a\\\"b", and
        /// C:\dir\ becomes "C:\dir\\". A null value gives "".
        /// </summary>
        private static string QuoteArgument(string value)
        {
            var sb = new System.Text.StringBuilder("\"");
            int backslashes = 0;
            foreach (char c in value ?? string.Empty)
            {
                if (c == '\\')
                {
                    backslashes++;
                    continue;
                }
                sb.Append('\\', c == '"' ? backslashes * 2 + 1 : backslashes);
                sb.Append(c);
                backslashes = 0;
            }
            sb.Append('\\', backslashes * 2);
            sb.Append('"');
            return sb.ToString();
        }

        /// <summary>
        /// Reads the fields shared by all items of a file from the first item's FileIndex: the file
        /// id (third field), the model name (sixth) and the physical path (eighth). A null item
        /// throws, and the exception is caught and logged. That item, or one with an empty
        /// FileIndex, leaves the model null, so the caller sends the file back.
        /// </summary>
        private void GetCommonDataFromHistoryItem(HistoryItem historyItem)
        {
            // Splitting on quote-space-quote turns "GED" "12" "A12" into "GED, 12 and A12", so the
            // first field keeps its leading quote and the last keeps its trailing one.
            string[] splitSeparator = { "\" \"" };
            try
            {

                _parentFileId = historyItem.ParentFileId;
                var dataTab = historyItem.FileIndex;
                var tab = !string.IsNullOrEmpty(dataTab) ? dataTab.Split(splitSeparator, StringSplitOptions.None).ToList() : null;
                if (tab == null) return;
                //--------------------------------
                _fileId = tab[2];
                var modelName = tab[5];

                _physicalFilePath = tab[7].Replace(validationFullPath, validationTempFullPath);

                _model = ZoneModel.GetModelByName(modelName);
                if (_model == null) return;
                bool.TryParse(_model.IndexMatching, out _isCoherence);

            }
            catch (Exception ex)
            {
                LogFileManager.Error("", typeof(Program), ex);
            }

        }

        /// <summary>
        /// Reads the output type and id from the first two fields. Each field from the tenth on is
        /// parsed as name=value=dmsId=type=docTypeId, optionally followed by page and coordinates.
        /// An entry with fewer than five parts, or an unknown type name, throws; the exception is
        /// caught, and the entries parsed so far are kept.
        /// </summary>
        private void GetOutputDataFromHistoryItem(HistoryItem historyItem)
        {
            string[] splitSeparator = { "\" \"" };
            try
            {
                // These values are declared once per item, so a date format or decimal separators
                // found for one entry stay on the following entries of other types.
                var formatDate = string.Empty;
                bool isMultiple = false;
                bool isControl = false;
                var decimalSeparator = ",";
                var decimalThousandSeparator = " ";

                // An item with no FileIndex keeps no output or indexes of the previous item, so
                // Classify fails on it and sends nothing.
                _typeOutput = string.Empty;
                _outputId = string.Empty;
                _indexesValidation = null;
                var dataTab = historyItem.FileIndex;
                var tab = !string.IsNullOrEmpty(dataTab) ? dataTab.Split(splitSeparator, StringSplitOptions.None).ToList() : null;
                if (tab == null) return;

                // This drops the leading quote of the first field; the closing quote of the last
                // field is dropped in the loop below.
                _typeOutput = tab[0].Substring(1, tab[0].Length - 1);
                _outputId = tab[1];

                if (_indexesValidation == null) _indexesValidation = new List<GESCOMValidation.IndexValidationModel>();
                _indexesValidation.Clear();

                // Starts at the tenth field; fields three to nine are not read in this method.
                for (int j = 9; j < tab.Count; j++)
                {
                    if (j == tab.Count - 1) tab[j] = tab[j].Substring(0, tab[j].Length - 1);
                    var nameIndex = tab[j].Split('=')[0];
                    var value = tab[j].Split('=')[1];
                    var idIndexDms = tab[j].Split('=')[2];
                    var type = tab[j].Split('=')[3];
                    var idTypeDocument = tab[j].Split('=')[4];
                    var page = 1;
                    var zoneValueCoordinates = string.Empty;
                    var keyWordCoordinates = string.Empty;

                    // Page and coordinates are read only when there are more than 7 fields (up to
                    // the keyword coordinates); otherwise the page stays 1 and the coordinates
                    // stay empty.
                    if (tab[j].Split('=').Length > 7)
                    {
                        // A page that is not a number becomes 0, because TryParse sets its output
                        // to 0 on failure.
                        int.TryParse(tab[j].Split('=')[5], out page);
                        zoneValueCoordinates = tab[j].Split('=')[6];
                        keyWordCoordinates = tab[j].Split('=')[7];
                    }

                    if (!string.IsNullOrEmpty(idTypeDocument)) _idTypeDocument = idTypeDocument;


                    if (_model != null)
                    {
                        // Types are compared with enum names; Enum.Parse below throws on a type
                        // name that is not in the enum.
                        if (type == PeldaRa.DMSType.DATE.ToString())
                            formatDate = _model.Zones.FirstOrDefault(x => x.Value == nameIndex)?.DateFormat;
                        if (type == PeldaRa.DMSType.DECIMAL.ToString())
                        {
                            decimalSeparator = _model.Zones.FirstOrDefault(x => x.Value == nameIndex)?.DecimalSymbol;
                            decimalThousandSeparator = _model.Zones.FirstOrDefault(x => x.Value == nameIndex)?.DigitGroupingSymbol;
                        }

                        // The zone is found by Value equal to the entry name; with no such zone,
                        // both flags are false.
                        isMultiple = _model.Zones.FirstOrDefault(x => x.Value == nameIndex)?.IsMultiple ?? false;
                        isControl = _model.Zones.FirstOrDefault(x => x.Value == nameIndex)?.IsControl ?? false;
                    }

                    _indexesValidation.Add(new IndexValidationModel()
                    {
                        Name = nameIndex,
                        Value = value,
                        Type = (PeldaRa.DMSType)Enum.Parse(typeof(PeldaRa.DMSType), type),
                        IdMetadata = idIndexDms,
                        DateFormat = formatDate,
                        DecimalSeparator = decimalSeparator,
                        DecimalThousandSeparator = decimalThousandSeparator,
                        Page = page,
                        ZoneValueCoordinates = zoneValueCoordinates,
                        KeyWordCoordinates = keyWordCoordinates,
                        IsMultiple = isMultiple,
                        IsControl = isControl
                    });
                }
            }
            catch (Exception ex)
            {
                LogFileManager.Error("", typeof(Program), ex);
            }

        }


        /// <summary>
        /// Read from the configuration on each access, unlike the folder paths fixed at
        /// construction.
        /// </summary>
        public static string WatcherPath
        {
            get { return GescomConfiguration.Instance.SharedFolder.Path; }
        }

        #endregion

        #region Générerd Code

        private System.ComponentModel.IContainer components = null;
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The service name comes from a constant here, while the installer reads its name from the
        /// configuration file.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            this.ServiceName = GESCOMConst.WATCHER_SERVICE_Validation_NAME;
        }

        #endregion
    }
}
