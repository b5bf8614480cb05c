/*
 * Chooses a document processor from the configured ERP, runs it on each file handed in, and then
 * acts on the error code the processor leaves in ErrorMsg. A file that finished without error is
 * deleted. A split document gets a parent history status derived from its children's statuses, and
 * is then deleted. A document with no model, or one that was not identified, is recorded as
 * Pending with an error key and deleted. Init and Process both go straight to the chosen
 * processor, and Process logs failures instead of rethrowing them.
 */
using System;
using System.Linq;
using PeldaRa;
using PeldaRa.Configuration;
using GESCOMProcessing.Core;
using GESCOMProcessing.Core.Processing;
using OPI;
using PeldaRa.Input;
using System.Collections.Concurrent;
using PeldaRa.Process;
using PeldaRa.Output;
using static PeldaRa.GESCOMEnum;

namespace GESCOMProcessing
{
    public class GESCOMProcess
    {
        public delegate void OnDataBaseLostConnexionEventHandler(object sender, EventArgs e);
        public delegate void OnFileProcessedEventHandler(object sender, ProcessedFileEventArgs e);
        public event OnDataBaseLostConnexionEventHandler OnDataBaseLostConnexion;
        /// <summary>
        /// Stays null when the ERP value is neither "SAGE" nor "Other"; Init then throws
        /// NullReferenceException, and Process logs it.
        /// </summary>
        private readonly ProcessDocument _processDocument;

        public GESCOMProcess()
        {
            switch (GescomConfiguration.GetErp())
            {
                case "SAGE":
                    _processDocument = new SoucheDocumentProcesser();
                    break;
                case "Other":
                    _processDocument = new ZoningDocumentProcesser();
                    break;
            }
        }

        public bool Init()
        {
            return _processDocument.Init();
        }

        public void Process(FileInputEventArgs fileInputEventArgs)
        {
            try
            {
                int pageNbr = GESCOMUtility.GetFilePageNumber(fileInputEventArgs.FullPath);
                _processDocument.Process(fileInputEventArgs);
                HistoryItem hi = new HistoryItem();
                // Any other error code matches no case, so the file is neither deleted nor written
                // to the history here.
                switch (_processDocument.ErrorMsg)
                {
                    case ErrorMessage.None:
                    case ErrorMessage.NoError:
                        GESCOMUtility.TryDeleteFile(fileInputEventArgs.FullPath);
                        break;
                    case ErrorMessage.DocumentSplited:
                        var status = StatusDocument.Error.ToString();
                        // The children's statuses are read again by each query below; each item
                        // pairs a child ID with a Value holding a StatusDocument name.
                        var historyChilds = DBHelperHistory.GetHistoryChildrenStatus(fileInputEventArgs.FileId);
                        // Example: child A with rows InputArchived, InputArchived and child B with
                        // row Error give Pending, because group A is entirely archived; children
                        // with only Error and Cancelled rows give Cancelled.
                        var lstGrouped = historyChilds.GroupBy(c => c.ID);
                        // Status becomes Pending if any child ID has only InputArchived rows (what
                        // GESCOMOutPut writes for an archived part) or any
                        // child row is Pending; otherwise Canceled if any row is Canceled;
                        // otherwise it stays Error.
                        if (lstGrouped.Any(groupFileId => groupFileId.All(c => c.Value == StatusDocument.InputArchived.ToString())) ||
                            DBHelperHistory.GetHistoryChildrenStatus(fileInputEventArgs.FileId).Any(s => s.Value == StatusDocument.Pending.ToString()))
                            status = StatusDocument.Pending.ToString();
                        else if (DBHelperHistory.GetHistoryChildrenStatus(fileInputEventArgs.FileId).Any(s => s.Value == StatusDocument.Cancelled.ToString()))
                            status = StatusDocument.Cancelled.ToString();
                        // The info message is a resource key ending in the error code's name, for
                        // example "...Error.DocumentSplited".
                        hi = new HistoryItem
                        {
                            LogId = fileInputEventArgs.LogId,
                            FileId = fileInputEventArgs.FileId,
                            Title = fileInputEventArgs.FileName,
                            Status = status,
                            InfoMessage = "NorvaNor.Core.HistoricManager.HistoryElements.Error." + _processDocument.ErrorMsg,
                        };
                        // The history row is written before the file is deleted, and it is what
                        // remains to show the outcome.
                        DBHelperHistory.UpdateHistoryItem(hi);
                        GESCOMUtility.TryDeleteFile(fileInputEventArgs.FullPath);
                        break;
                    case ErrorMessage.NoModel:
                    case ErrorMessage.DocumentNotIdentified:
                        // Both cases record Pending together with the error key, and the source
                        // file is deleted either way.
                        hi = new HistoryItem
                        {
                            LogId = fileInputEventArgs.LogId,
                            FileId = fileInputEventArgs.FileId,
                            Title = fileInputEventArgs.FileName,
                            Status = StatusDocument.Pending.ToString(),
                            InfoMessage = "NorvaNor.Core.HistoricManager.HistoryElements.Error." + _processDocument.ErrorMsg,
                        };
                        DBHelperHistory.UpdateHistoryItem(hi);
                        GESCOMUtility.TryDeleteFile(fileInputEventArgs.FullPath);
                        break;
                }
            }
            catch (Exception e)
            {
                LogFileManager.Error("", GetType(), e);
            }
        }

        /// <summary>
        /// Raises OnDataBaseLostConnexion only when a handler is attached, and otherwise does
        /// nothing.
        /// </summary>
        private void DataBaseLostConnection()
        {
            if (OnDataBaseLostConnexion != null)
                OnDataBaseLostConnexion(this, new EventArgs());
        }
    }
}
