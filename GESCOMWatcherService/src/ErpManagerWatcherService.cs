/*
 * Runs as a Windows service that polls a shared folder for PDF files and posts each new file's
 * full path as a message to a private MSMQ queue. OnStart opens or creates the queue and arms a
 * 3-second timer. Each tick stops the timer, drops from the waiting list any path no longer on
 * disk, and sends paths that are not yet waiting and not locked. It then re-arms the timer unless
 * the service is stopping. The waiting list is the only record of what was sent, so a path is
 * posted once for as long as its file stays in the folder, and OnStop and the tick share one lock.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.ServiceProcess;
using System.IO;
using System.Timers;
using System.ComponentModel.Design;
using System.Messaging;
using System.Threading;
using PeldaRa;
using PeldaRa.Configuration;
using OPI;

namespace GESCOMWatcherService
{
    public class ErpManagerWatcherService : ServiceBase
    {
        /// <summary>
        /// Folder to scan, read once from configuration in the constructor; when it is empty or
        /// does not exist, each tick does nothing but re-arm the timer.
        /// </summary>
        private string watcherPath = string.Empty;
        /// <summary>
        /// Scratch list reused each tick to collect waiting paths whose files are gone, because
        /// filesInWait cannot be changed while it is being enumerated.
        /// </summary>
        private List<string> filesToDelete = new List<string>();
        /// <summary>
        /// Each get rescans the top level of the folder for *.pdf and returns full paths. With
        /// remote access enabled it first connects with the configured login, domain and password,
        /// and returns null when any of these is empty or the connection does not succeed.
        /// </summary>
        public List<string> FilesInDisk
        {
            get
            {
                LogFileManager.Info("Recupération du sharedFolder", this.GetType());
                var sharedFolder = GescomConfiguration.Instance.SharedFolder;
                List<string> listFiles = null;
                if (sharedFolder.UseRemoteFolder.AuthorizedRemoteFolder)
                {
                    if (!string.IsNullOrEmpty(sharedFolder.UseRemoteFolder.Login) && !string.IsNullOrEmpty(sharedFolder.UseRemoteFolder.Pwd) &&
                        !string.IsNullOrEmpty(sharedFolder.UseRemoteFolder.Domain))
                    {
                        LogFileManager.Info("NetUseWithCredentials ", typeof(SharedFolder));
                        using (var remoteAccess = new UNCAccessWithCredentials())
                        {
                            if (remoteAccess.NetUseWithCredentials(sharedFolder.Path, sharedFolder.UseRemoteFolder.Login, sharedFolder.UseRemoteFolder.Domain, sharedFolder.UseRemoteFolder.Pwd))
                            {
                                var di = new DirectoryInfo(watcherPath);
                                listFiles = di.GetFiles("*.pdf", SearchOption.TopDirectoryOnly).Select(p => p.FullName).ToList();
                            }
                        }
                    }
                }
                else
                {
                    var di = new DirectoryInfo(watcherPath);
                    listFiles = di.GetFiles("*.pdf", SearchOption.TopDirectoryOnly).Select(p => p.FullName).ToList();
                }
                return listFiles;
            }
            set
            {
                // The list is read from the shared folder on each get: there is nothing to keep.
            }
        }
        /// <summary>
        /// Paths already sent to the queue. A path leaves this list only when its file disappears
        /// from the folder or the service stops, so a file that is removed and later re-created
        /// under the same name is sent again.
        /// </summary>
        private List<string> filesInWait = new List<string>();

        public List<string> FilesInWait
        {
            get { return filesInWait; }
            set { filesInWait = value; }
        }

        private System.Messaging.MessageQueue mq;
        private System.Timers.Timer _timer;
        private readonly object _sync = new object();
        /// <summary>
        /// Marked volatile because OnStop sets it outside the lock while a tick may be reading it
        /// on a timer thread.
        /// </summary>
        private volatile bool _stopped;
        private IContainer components = null;

        public ErpManagerWatcherService()
        {
            InitializeComponent();
            GESCOMUtility.InitLog4net(GESCOMConst.BIN_FOLDER, GESCOMConst.BIN_FOLDER + "\\GESCOMWatcherService.exe.config");
            watcherPath = GescomConfiguration.Instance.SharedFolder.Path;
            LogFileManager.Info("Dossier Input: " + watcherPath, this.GetType());

        }

        private void InitializeTimer()
        {
            // Dropping any previous timer first keeps at most one timer alive, so ticks from an
            // old timer cannot run alongside the new one.
            StopTimer();

            // Example: 1000 * 3 = 3000 ms, so the first tick comes 3 seconds after arming. Because
            // each tick disposes the timer and arms a new one when it is done, the next tick comes
            // 3 seconds after that tick finishes, not on a fixed beat.
            _timer = new System.Timers.Timer(1000 * 3) // timer period (in milliseconds)
            {
                Enabled = true // Should the timer start when it is initialized?
            };

            // Avoid registering TimerOnElapsed to _timer.Elapsed delegate multiple times, in case InitializeTimer is called consecutively without StopTimer
            _timer.Elapsed -= TimerOnElapsed;
            _timer.Elapsed += TimerOnElapsed;

            _timer.Start();
        }

        private void StopTimer()
        {
            if (_timer != null)
            {
                _timer.Elapsed -= TimerOnElapsed;
                _timer.Stop();
                _timer.Enabled = false;
                _timer.Dispose();
                _timer = null;
            }
        }


        private void TimerOnElapsed(object sender, ElapsedEventArgs elapsedEventArgs)
        {
          
            // The lock covers the whole try/catch/finally, so OnStop waits until a running tick,
            // including its re-arm, has finished.
            lock (_sync)
            try
            {
                if (_stopped || string.IsNullOrEmpty(watcherPath) || !Directory.Exists(watcherPath)) return;

                // Stopping the timer at the start of the tick keeps a second tick from overlapping
                // while sends and their one-second pauses are still running.
                StopTimer();

                filesToDelete.Clear();
                // FilesInDisk rescans the folder on each access, so this loop reads the folder
                // once per waiting path.
                foreach (string filePath in filesInWait)
                {
                    // Clear file waiting
                    if (!FilesInDisk.Contains(filePath))
                    {
                        filesToDelete.Add(filePath);
                    }
                }

                // Removal happens in a second pass because removing from filesInWait inside the
                // loop above would invalidate its enumerator.
                foreach (string filePath in filesToDelete)
                {
                    filesInWait.Remove(filePath);
                }

                AddExistingFilesToQueue(watcherPath);
            }
            catch (Exception ex)
            {
                LogFileManager.Error("An error encountred on Timer elapsed for filingWatcher" + DateTime.UtcNow + "UTC", this.GetType(), ex);
            }
            finally
            {
                // Re-arming only when not stopped matters because OnStop sets _stopped before
                // taking the lock, so a tick that was running when the stop began does not start a
                // new timer.
                if (!_stopped) InitializeTimer();
            }
        }

        /// <summary>
        /// Returns true when the file cannot be opened for exclusive read-write access, which is
        /// the case while another process still has it open. Any other failure, such as a missing
        /// file or denied access, also counts as locked, so the file is simply tried again on a
        /// later tick. The read-only flag is cleared first so that flag alone does not make the
        /// open fail.
        /// </summary>
        private bool IsFileLocked(string fullPath)
        {
            FileStream stream = null;

            try
            {
                LogFileManager.Info("Check if file still used by other process: " + fullPath, this.GetType());
                FileInfo fileInfo = new FileInfo(fullPath);
                fileInfo.IsReadOnly = false;
                stream = File.Open(fullPath, FileMode.Open);

                LogFileManager.Info("File ready !: " + fullPath, this.GetType());
            }
            catch (Exception ex)
            {
                LogFileManager.Error("Failed: File is used by other process  " + fullPath, this.GetType(), ex);
                return true;
            }
            finally
            {
                if (stream != null)
                    stream.Close();
            }

            return false;
        }

        protected override void OnStart(string[] args)
        {
            try
            {
                LogFileManager.Info("OnStart wathcerService", this.GetType());

                // If the queue cannot be opened or created, the service stops itself and the timer
                // is never armed.
                if (!CheckQueue())
                {
                    LogFileManager.Error("Problème MSMQ", this.GetType(), null);
                    Stop();
                }

                else
                {
                    _stopped = false;
                    InitializeTimer();

                }
            }
            catch (Exception ex)
            {
                LogFileManager.Error("Problème démarrage du service", typeof(ErpManagerWatcherService), ex);
            }



        }

        /// <summary>
        /// Opens the private queue when it exists; otherwise it creates the queue and grants the
        /// everyone group full control. Any failure is logged and reported as false, and the queue
        /// kept in mq is used for all later sends.
        /// </summary>
        private bool CheckQueue()
        {

            try
            {
                GESCOMUtility.CheckForMsmq();

                if (MessageQueue.Exists(@".\Private$\OBErpManagerQueue"))
                    mq = new MessageQueue(@".\Private$\OBErpManagerQueue");
                else
                {
                    mq = MessageQueue.Create(@".\Private$\OBErpManagerQueue");
                    mq.SetPermissions(GESCOMUtility.GetEveryOneGroupName(), MessageQueueAccessRights.FullControl, AccessControlEntryType.Allow);
                }
                return true;
            }
            catch (Exception ex)
            {
                LogFileManager.Error("", this.GetType(), ex);

                return false;
            }


        }

        /// <summary>
        /// For each PDF path in the folder that is not yet waiting and not locked, sends a message
        /// whose body and label are the full path, then records the path as waiting. Example: with
        /// a.pdf waiting and a.pdf and b.pdf on disk, only b.pdf is sent, after a one-second pause.
        /// </summary>
        private void AddExistingFilesToQueue(string sharedFolder)
        {
            try
            {
                if (System.IO.Directory.Exists(sharedFolder))
                {
                    // FilesInDisk is read three times here, so the count that is logged and the
                    // list that is enumerated come from separate scans.
                    if (FilesInDisk.Any())
                    {
                        LogFileManager.Info("Timer Elapsed : Scan Folder files Count =  " + FilesInDisk.Count, this.GetType());
                        foreach (var pdfFile in FilesInDisk)
                        {
                            if (!FilesInWait.Contains(pdfFile))
                            {
                                if (IsFileLocked(pdfFile)) continue;
                                Thread.Sleep(1000);

                                var m = new Message();
                                m.Body = pdfFile;
                                m.Label = pdfFile;
                                // Recoverable messages are stored on disk by MSMQ, so they survive
                                // a restart of the queue service.
                                m.Recoverable = true;
                                mq.Send(m);
                                LogFileManager.Info("Add existing file to queue: " + pdfFile, this.GetType());

                                // The path is added only after the send returns. If Send throws,
                                // the outer catch ends the pass and the path is tried again on the
                                // next tick.
                                FilesInWait.Add(pdfFile);

                            }
                        }
                    }
                }


            }
            catch (Exception ex)
            {
                LogFileManager.Error("AddExistingFilesToQueue Excepion: ", this.GetType(), ex);
            }

        }

        /// <summary>
        /// _stopped is set before the lock so a running tick does not re-arm. The lock then waits
        /// for that tick, after which the timer is disposed and the waiting list emptied, so the
        /// next start resends every PDF still in the folder.
        /// </summary>
        protected override void OnStop()
        {
            _stopped = true;
            lock (_sync)
            {
                StopTimer();
                FilesInWait.Clear();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.ServiceName = GESCOMConst.WATCHER_SERVICE_NAME;
        }
    }
}
