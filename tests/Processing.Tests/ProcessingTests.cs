using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceProcess;
using System.Threading;
using GESCOMProcessing;
using GESCOMProcessing.Core;
using GESCOMWatcherService;
using PeldaRa;
using PeldaRa.Configuration;
using PeldaRa.Input;
using Xunit;
using Zones.Tests;
using static PeldaRa.GESCOMEnum;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Processing.Tests
{
    /// <summary>Watcher (011) to queue to input (009), processing (009) into outputs and history, service start (019).</summary>
    public class ProcessingTests
    {
        private static void Call(ServiceBase service, string method, params object[] args) =>
            service.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(service, args);

        private static string NewSharedFolder()
        {
            string dir = Path.Combine(Path.GetTempPath(), "shared-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(dir, GESCOMConst.TEMP_FILE));
            GescomConfiguration.Instance.SharedFolder.Path = dir;
            return dir;
        }

        private static (int, float, float, string)[] Invoice(int page, string client, string numero) => new (int, float, float, string)[]
        {
            (page, 50, 50, "FACTURE"), (page, 50, 100, "Client :"), (page, 110, 100, client), (page, 50, 120, "Numero :"), (page, 110, 120, numero),
            (page, 350, 140, "Date :"), (page, 390, 140, "15/03/2024"), (page, 350, 392, "Total TTC : 1 234,50 EUR")
        };

        /// <summary>A file of the shared folder with its history row, as MainService.WorkerProcess hands it to GESCOMProcess.</summary>
        private static FileInputEventArgs Queued(string dir, string pdf)
        {
            string path = Path.Combine(dir, "scan.pdf");
            File.Move(pdf, path);
            var e = new FileInputEventArgs(path, "scan.pdf") { FileId = DateTime.Now.ToString("ddMMyyyyHHmmssffffff") };
            e.LogId = DBHelperHistory.AddHistoryItem(new HistoryItem
            {
                FileId = e.FileId, Title = e.FileName, Status = StatusDocument.InsertionSgbd.ToString(),
                InfoMessage = ErrorMessage.NoError.ToString(), OutputType = OutputType.Unknown.ToString(), NumberOfPages = "1"
            });
            return e;
        }

        private static void Process(FileInputEventArgs e)
        {
            var process = new GESCOMProcess();
            Assert.True(process.Init());
            process.Process(e);
        }

        [Fact]
        public void PdfQueuedByTheWatcherReachesTheInput()
        {
            string pdf = Path.Combine(NewSharedFolder(), "scan.pdf");
            File.Copy(Pdf.Example, pdf);
            var received = new ManualResetEventSlim();
            var input = new GESCOMInput();
            input.OnNewFile += (sender, e) => { if (e.FullPath == pdf) received.Set(); };
            new Thread(input.Start) { IsBackground = true }.Start();

            var watcher = new ErpManagerWatcherService();
            Call(watcher, "OnStart", new object[] { new string[0] });
            try
            {
                Assert.True(received.Wait(TimeSpan.FromSeconds(30)));
            }
            finally
            {
                Call(watcher, "OnStop");
            }
        }

        [Fact]
        public void TwoInvoicesAreSplitSentToTheOutputFolderAndRecorded()
        {
            string dir = NewSharedFolder();
            string root = Pdf.NewOutputRoot();
            var e = Queued(dir, Pdf.Make(Invoice(1, "DUPONT SA", "1001").Concat(Invoice(2, "MARTIN SARL", "1002")).ToArray()));

            Process(e);

            Assert.Equal(new[] { "Facture_1001_15-03-2024.pdf", "Facture_1002_15-03-2024.pdf" },
                Directory.GetFiles(root, "*.pdf", SearchOption.AllDirectories).Select(Path.GetFileName).OrderBy(n => n));
            Assert.Equal(new[] { StatusDocument.InputArchived.ToString(), StatusDocument.InputArchived.ToString() },
                DBHelperHistory.GetHistoryChildrenStatus(e.FileId).Select(c => c.Value));
            var parent = DBHelperHistory.GetHistoryItem(e.FileId);
            Assert.Equal(StatusDocument.Pending.ToString(), parent.Status);
            Assert.EndsWith(ErrorMessage.DocumentSplited.ToString(), parent.InfoMessage);
            Assert.False(File.Exists(e.FullPath));
        }

        [Fact]
        public void PdfNoModelRecognisesEndsNotIdentified()
        {
            var e = Queued(NewSharedFolder(), Pdf.Make((1, 50, 50, "DEVIS")));

            Process(e);

            var row = DBHelperHistory.GetHistoryItem(e.FileId);
            Assert.Equal(StatusDocument.Pending.ToString(), row.Status);
            Assert.EndsWith(ErrorMessage.DocumentNotIdentified.ToString(), row.InfoMessage);
        }

        [Fact]
        public void ServiceWithTheLicenceRefusedStartsNoWorker()
        {
            var service = new GESCOMService.GESCOMService();

            Call(service, "OnStart", new object[] { new string[0] });

            Assert.False(ActivationAPI.Security.IsProductActivated());
            Assert.Null(service.GetType().GetField("_mainService", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(service));
        }
    }
}
