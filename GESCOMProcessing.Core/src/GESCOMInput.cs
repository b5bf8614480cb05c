/*
 * Reads a local private message queue whose message labels carry PDF file paths, and raises
 * OnNewFile for each file that exists and that PDFBox can open. A file that will not open is
 * retried a configured number of times, with a configured pause in seconds between tries. After
 * that, an error history entry is recorded and the message is dropped. Start blocks the calling
 * thread in its loop, and OnNewFile needs a handler before the first message arrives.
 */
using PeldaRa;
using PeldaRa.Configuration;
using PeldaRa.Input;
using PeldaRa.Process;
using OPI;
using System;
using System.IO;
using System.Messaging;
using java.io;
using org.apache.pdfbox.pdmodel;
using static PeldaRa.GESCOMEnum;
using System.Threading;

namespace GESCOMProcessing.Core
{
    public class GESCOMInput
    {
        public delegate void OnNewFileEventHandler(object sender, FileInputEventArgs e);
        public event OnNewFileEventHandler OnNewFile;

        public void Start()
        {
            MessageQueue mq = new MessageQueue(".\\Private$\\OBErpManagerQueue");
            // Loops forever with no delay, so if the queue does not exist this spins a CPU core.
            // Exists gets the path as opened: Mono's System.Messaging (RabbitMQ) gives mq.Path back
            // as localhost\private$\..., which its Exists does not match with .\Private$\...
            while (true)
            {
                if (MessageQueue.Exists(".\\Private$\\OBErpManagerQueue"))
                {
                    try
                    {

                        // Receive blocks until a message arrives and takes it off the queue; only
                        // its label, the file path, is used after this.
                        var m = mq.Receive();
                        var filePath = m.Label;

                        if (new FileInfo(filePath).Exists)
                        {
                            int iCountCheckFile = 0;
                            var message = string.Empty;
                            var bSuccess = false;
                            var iFileCheckTryTimes = GescomConfiguration.Instance.LoadPdfFileTryTimes;
                            var iFileCheckSleepTime = GescomConfiguration.Instance.LoadPdfFileSleepTime;
                            // Example: with 3 tries and 5 seconds, a file that keeps failing is
                            // opened at about 0, 5 and 10 seconds, and no sleep follows the last
                            // try.
                            while (!bSuccess && iCountCheckFile < iFileCheckTryTimes)
                            {
                                try
                                {
                                    iCountCheckFile++;
                                    // The document is loaded and disposed at once, only to check
                                    // that the whole file parses; a file that is still being
                                    // written fails here.
                                    using (PDDocument doc = PDDocument.load(new java.io.File(filePath)))
                                    {
                                        bSuccess = true;
                                    }
                                }
                                catch (Exception ex)
                                {
                                    message = ex.Message;
                                    LogFileManager.Error($"En attente reception de tout le fichier, tentative num = {iCountCheckFile} ", typeof(GESCOMInput), ex);
                                }
                                finally
                                {
                                    if (!bSuccess && iCountCheckFile < iFileCheckTryTimes)
                                        Thread.Sleep(iFileCheckSleepTime * 1000);
                                }

                            }

                            // With a configured try count of zero, the loop never runs and the
                            // file goes straight to the error history without any load attempt.
                            if (!bSuccess && iCountCheckFile == iFileCheckTryTimes)
                            {
                                GESCOMUtility.AddErrorHistoryItem(filePath, new FileInfo(filePath).Name, ErrorMessage.ERROR_LOAD_PDF);
                                LogFileManager.Info($"File '{filePath}' sent to cancel due to error '{message}' ", GetType());
                                // Goes back to wait for the next message without raising OnNewFile
                                // for this file.
                                continue;
                            }
                            FileInputEventArgs fileInputEventArgs = new FileInputEventArgs(filePath, new FileInfo(filePath).Name);
                            // A missing handler throws, and the outer catch logs that as fatal;
                            // the message has already been received, so that file is not handed
                            // on.
                            if (OnNewFile != null)
                                OnNewFile(this, fileInputEventArgs);
                            else
                                throw new Exception("Il faut déclarer l'évènement OnNewFile");
                        }
                        else
                            LogFileManager.Fatal("fichier non existant", typeof(GESCOMInput));
                    }
                    catch (Exception e)
                    {
                        // Catching here keeps the receive loop running after any failure in
                        // reading or dispatching a message.
                        LogFileManager.Fatal("Problème de récupération de fichiers", typeof(GESCOMInput), e);
                    }
                }
            }
        }
    }

}
