/*
 * Runs the file pipeline. Init checks the shared folder, then starts worker threads, each owning a
 * GESCOMProcess, plus a thread running GESCOMInput. The input's OnNewFile handler puts each file
 * into a synchronized queue. Workers dequeue it, write a history row, store that row's id on the
 * file and pass it to their process. All state is static, so every worker and every MainService
 * instance share it. A lost database connection pauses dequeuing while reconnection is retried,
 * and Stop clears the queues and ends the worker loops.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Sql;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Messaging;
using System.ServiceProcess;
using System.Threading;
using PeldaRa;
using PeldaRa.Configuration;
using PeldaRa.Input;
using GESCOMProcessing;
using GESCOMProcessing.Core;
using OPI;
using static PeldaRa.GESCOMEnum;

namespace GESCOMService
{
    public class MainService
    {
        /// <summary>
        /// Loop flag for WorkerProcess: set by Init and cleared by Stop.
        /// </summary>
        private static bool _isRuning;

        private static GESCOMInput _gescomInput;

        private static Queue _fileToProcess;
        private static Queue _fileToOutput;

        /// <summary>
        /// Gate for dequeuing. It is false until Init has started its threads, while a reconnect is
        /// in progress, and after the reconnect loop gives up.
        /// </summary>
        private static bool _isDatabaseConnected;

        /// <summary>
        /// Counter appended to each FileId. Interlocked.Increment gives concurrent workers distinct
        /// values.
        /// </summary>
        private static int _fileNumber;

        /// <summary>
        /// With 12 attempts and a 10 s sleep after each failure, the service waits about two
        /// minutes (plus each attempt's own connection timeout) before asking to be stopped.
        /// </summary>
        private const int MaxNumberRetryConnectdb = 12;
        private const int TimeBeforeRetry = 10; //in second

        #region Init & Start

        /// <summary>
        /// Calling Init again replaces the static queues and input, which drops anything still
        /// queued.
        /// </summary>
        public void Init(int nbFileToProcess, int nbFileToOutput)
        {
            _isRuning = true;

            _fileToProcess = new Queue();
            _fileToOutput = new Queue();
            // Synchronized wrappers make each Enqueue from the input thread and each Dequeue from
            // a worker take a lock.
            _fileToProcess = Queue.Synchronized(_fileToProcess);
            _fileToOutput = Queue.Synchronized(_fileToOutput);

            _gescomInput = new GESCOMInput();

            // The handler is attached before any input thread starts, so events raised by the
            // input find it already in place.
            _gescomInput.OnNewFile += GescomInputOnNewFile;

            SharedFolder sf = GescomConfiguration.Instance.SharedFolder;
            // Whether or not NetUseWithCredentials succeeds, the folder is checked before startup
            // goes on.
            if(sf.UseRemoteFolder.AuthorizedRemoteFolder)
            {
                //connexion forcée au partage distant
                OPI.LogFileManager.Info("NetUseWithCredentials ", typeof(SharedFolder), null);
                using (UNCAccessWithCredentials impersonation = new UNCAccessWithCredentials())
                {
                    impersonation.NetUseWithCredentials(sf.Path, sf.UseRemoteFolder.Login, sf.UseRemoteFolder.Domain, sf.UseRemoteFolder.Pwd);
                    if (!new DirectoryInfo(sf.Path).Exists)
                    {
                        // The stop request goes to the service control manager, and the exception
                        // that follows also makes OnStart fail.
                        StopService();                            
                        throw new Exception("Cannot start service, failed watching folder");
                    }
                }
            }
            else if (!new DirectoryInfo(sf.Path).Exists)
            {
                StopService();
                throw new Exception("Cannot start service, failed watching folder");
            }

            // Each pass starts one worker thread with its own GESCOMProcess, and one more thread
            // running Start on the single shared input. With the (1, 1) that OnStart passes, that
            // is one of each.
            for (int i = 1; i <= nbFileToProcess; i++)
            {
                GESCOMProcess gescomProcess = new GESCOMProcess();
                // The lost-connection handler is attached only when an ERP is selected and the
                // database connection is enabled; otherwise workers never pause for the database.
                if(GescomConfiguration.Instance.ErpSelected && GescomConfiguration.Instance.DataBaseConnexion.IsEnabled)
                    gescomProcess.OnDataBaseLostConnexion += GescomProcess_OnDataBaseLostConnexion;
                gescomProcess.Init();
                Thread workerThread = new Thread(WorkerProcess);
                workerThread.Start(gescomProcess);


                Thread thread = new Thread(_gescomInput.Start);
                thread.Start();
            }


            // Set only after the threads start, so workers that are already running sleep in 500
            // ms steps until this line.
            _isDatabaseConnected = true;
            LogFileManager.Info("Start Watch", GetType());

        }

        /// <summary>
        /// Blocks its calling thread for the whole retry loop. The early return makes any further
        /// loss event raised during a retry return at once. Success sets the flag back, and
        /// dequeuing resumes. Twelve failures leave the flag false and ask the service to stop.
        /// </summary>
        private static void GescomProcess_OnDataBaseLostConnexion(object sender, EventArgs e)
        {
            if (!_isDatabaseConnected)
                return;

            _isDatabaseConnected = false;

            // Tentatives de se reconnecter tous les TimeBeforeRetry sec
            int i = 0;
            while (i < MaxNumberRetryConnectdb)
            {
                try
                {
                    string strConnexionDB = GescomConfiguration.Instance.DataBaseConnexion.ToString();
                    // The connection is opened and closed only to test that the database is
                    // reachable.
                    SqlConnection connexion = new SqlConnection { ConnectionString = strConnexionDB };
                    connexion.Open();
                    connexion.Close();
                    _isDatabaseConnected = true;
                    return;
                }
                catch (Exception ex)
                {
                    LogFileManager.Error("Echec connexion à DB : Tentative N° " + (i + 1), typeof(MainService), ex);
                    // The sleep follows a failure only. For example, attempt 1 fails, the loop
                    // waits 10 s, then attempt 2 runs; a success at any attempt returns without
                    // sleeping.
                    Thread.Sleep(TimeBeforeRetry * 1000);
                }
                i++;

            }
            //si on n'arrive pas à se reconnecter on stop le service 
            StopService();
        }

        /// <summary>
        /// Asks the service control manager to stop the service whose name matches SERVICE_NAME,
        /// ignoring case. Any failure is logged rather than thrown.
        /// </summary>
        private static void StopService()
        {
            try
            {
                ServiceController[] serviceControllers = ServiceController.GetServices();
                var currentSvcs = serviceControllers.Where(service => service.ServiceName.Equals(GESCOMConst.SERVICE_NAME, StringComparison.InvariantCultureIgnoreCase)).ToList();
                currentSvcs[0].Stop();
            }
            catch (Exception ex)
            {
                LogFileManager.Error("Echec StopService : " + GESCOMConst.SERVICE_NAME, typeof(MainService), ex);
            }
        }

        /// <summary>
        /// Only queues the event args; the actual work is left to a worker thread.
        /// </summary>
        private static void GescomInputOnNewFile(object sender, FileInputEventArgs e)
        {
            try
            {
                LogFileManager.Info("GescomInputOnNewFile " + e.FullPath, typeof(MainService));
                _fileToProcess.Enqueue(e);
            }
            catch (Exception ex)
            {
                LogFileManager.Fatal("", typeof(MainService), ex);
            }
        }

        /// <summary>
        /// process is the GESCOMProcess given to Thread.Start. Each pass takes one file when the
        /// queue has items and the database flag is set, and otherwise sleeps 500 ms. Any exception
        /// is logged and the loop carries on, so one failing file does not end the worker.
        /// </summary>
        private static void WorkerProcess(Object process)
        {
            while (_isRuning)
            {
                try
                {
                    FileInputEventArgs fileToTreat = null;

                    if (_fileToProcess.Count > 0 && _isDatabaseConnected) fileToTreat = _fileToProcess.Dequeue() as FileInputEventArgs;
                    if (fileToTreat != null)
                    {
                        int logId = -1;
                        // Gives 20 digits: day, month and four-digit year, then hours, minutes,
                        // seconds and six fraction digits; this process's count of files follows,
                        // so two workers in the same clock tick get different ids. Because the day
                        // comes first, sorting these ids as text does not give time order.
                        fileToTreat.FileId = DateTime.Now.ToString("ddMMyyyyHHmmssffffff") + Interlocked.Increment(ref _fileNumber);
                        int pageNumber = GESCOMUtility.GetFilePageNumber(fileToTreat.FullPath);
                        HistoryItem hiHistoryItem = new HistoryItem
                        {
                            FileId = fileToTreat.FileId,
                            Title = fileToTreat.FileName,
                            ParentFileId = fileToTreat.ParentFileId,
                            Author = fileToTreat.Author,
                            PrintDate = fileToTreat.PrintDate,
                            Status = StatusDocument.InsertionSgbd.ToString(), //status : Insertion en cours
                            InfoMessage = ErrorMessage.NoError.ToString(), // message d'info 
                            OutputType = OutputType.Unknown.ToString(), //type sortie volontaire
                            NumberOfPages = pageNumber.ToString()
                        };
                        // The history row is written before processing, with an in-progress
                        // insertion status and an unknown output type. Its returned id is stored
                        // on the args handed to Process.
                        logId = DBHelperHistory.AddHistoryItem(hiHistoryItem);
                        fileToTreat.LogId = logId;

                        ((GESCOMProcess)process).Process(fileToTreat);
                    }
                    else
                        Thread.Sleep(500);
                }
                catch (Exception ex)
                {
                    LogFileManager.Fatal("", typeof(MainService), ex);
                }
            }
        }

        #endregion

        /// <summary>
        /// Clearing _isRuning lets each worker leave its loop at its next check, after finishing
        /// any file already in Process. Files still queued are dropped, not processed.
        /// </summary>
        public void Stop()
        {
            try
            {
                _fileToProcess.Clear();
                _fileToOutput.Clear();
                _isRuning = false;
                // MessageQueue.Exists is checked first, so a missing private queue causes no error
                // here.
                using (MessageQueue msmqQueue = new MessageQueue(@".\Private$\RalvoNorQueue"))
                {
                    if (MessageQueue.Exists(msmqQueue.Path))
                    {
                        msmqQueue.GetAllMessages();
                    }
                }

            }
            catch (Exception ex)
            {
                LogFileManager.Error("", GetType(), ex);
            }
        }
    }
}
