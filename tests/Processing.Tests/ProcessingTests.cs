/*
 * Runs the whole processing chain in process. A static initializer makes a temporary shared
 * folder, points the configuration at it, starts the watcher service through reflection and
 * initialises MainService. Each test drops a generated PDF into that folder, waits until the file
 * has gone, and reads its history row by its unique title. DocumentParserTests reaches ParsePdf by
 * reflection and checks that it gives up on a damaged file that grows during parsing.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceProcess;
using System.Threading;
using System.Threading.Tasks;
using GESCOMService;
using GESCOMWatcherService;
using PeldaRa;
using PeldaRa.Configuration;
using PeldaRa.History.Core;
using Xunit;
using Zones.Tests;
using static PeldaRa.GESCOMEnum;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Processing.Tests
{
    /// <summary>
    /// 011's watcher queues what lands in one shared folder, and 019's MainService, started behind the licence gate
    /// as the README's try does, processes it through 009 and GESCOMOutPut.exe.
    /// </summary>
    public class ProcessingTests
    {
        /// <summary>
        /// The static initializer runs Start once, before Shared is first used, so both services
        /// start once per test run.
        /// </summary>
        private static readonly string Shared = Start();

        /// <summary>
        /// Invokes a non-public instance method by name, which is how the protected OnStart of a
        /// service is reached.
        /// </summary>
        private static void Call(ServiceBase service, string method, params object[] args) =>
            service.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(service, args);

        private static string Start()
        {
            string dir = Path.Combine(Path.GetTempPath(), "shared-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(dir, GESCOMConst.TEMP_FILE));
            GescomConfiguration.Instance.SharedFolder.Path = dir;
            Call(new ErpManagerWatcherService(), "OnStart", new object[] { new string[0] });
            new MainService().Init(1, 1);
            return dir;
        }

        /// <summary>
        /// Each tuple is a page number, x and y positions and a text. One call lays out the labels
        /// and values of one invoice on the given page.
        /// </summary>
        private static (int, float, float, string)[] Invoice(int page, string client, string numero) => new (int, float, float, string)[]
        {
            (page, 50, 50, "FACTURE"), (page, 50, 100, "Client :"), (page, 110, 100, client), (page, 50, 120, "Numero :"), (page, 110, 120, numero),
            (page, 350, 140, "Date :"), (page, 390, 140, "15/03/2024"), (page, 350, 392, "Total TTC : 1 234,50 EUR")
        };

        /// <summary>Drops the PDF into the shared folder, waits until the service has processed (deleted) it, and returns its history row.</summary>
        private static HistoryItem Run(string pdf)
        {
            // A fresh title lets the filter below find only this document's row.
            string title = Guid.NewGuid().ToString("N") + ".pdf", path = Path.Combine(Shared, title);
            File.Move(pdf, path);
            // Polls every 500 ms for up to 120 times, so 60 s in all, until the service removes
            // the file.
            for (int i = 0; i < 120 && File.Exists(path); i++) Thread.Sleep(500);
            Assert.False(File.Exists(path));
            // Single expects exactly one row with this title.
            return DBHelperHistory.GetHistoryItems(DBHelperHistory.GetHistoryItemsRequest(null, "1", "10", "Status", true, new FilterObject { Title = title })).Single();
        }

        [Fact]
        public void TwoInvoicesDroppedInTheSharedFolderAreSplitSentAndRecorded()
        {
            string root = Pdf.NewOutputRoot();

            // The two invoices are concatenated onto pages 1 and 2 of one PDF.
            var parent = Run(Pdf.Make(Invoice(1, "DUPONT SA", "1001").Concat(Invoice(2, "MARTIN SARL", "1002")).ToArray()));

            // One output file is expected per invoice, named after the model, the invoice number
            // and the invoice date.
            Assert.Equal(new[] { "Facture_1001_15-03-2024.pdf", "Facture_1002_15-03-2024.pdf" },
                Directory.GetFiles(root, "*.pdf", SearchOption.AllDirectories).Select(Path.GetFileName).OrderBy(n => n));
            Assert.Equal(new[] { StatusDocument.InputArchived.ToString(), StatusDocument.InputArchived.ToString() },
                DBHelperHistory.GetHistoryChildrenStatus(parent.FileId).Select(c => c.Value));
            // The dropped file's own row reads Pending even though both of its children are
            // archived.
            Assert.Equal(StatusDocument.Pending.ToString(), parent.Status);
        }

        [Fact]
        public void PdfNoModelRecognisesEndsNotIdentified()
        {
            // A single page with none of the invoice labels.
            var row = Run(Pdf.Make((1, 50, 50, "DEVIS")));

            Assert.Equal(StatusDocument.Pending.ToString(), row.Status);
            Assert.EndsWith(ErrorMessage.DocumentNotIdentified.ToString(), row.InfoMessage);
        }

        [Fact]
        public void ModelUnderManualValidationWaitsWithItsCommandLineAndSendsNothing()
        {
            string root = Pdf.NewOutputRoot(manualValidation: true);
            try
            {
                var row = Run(Pdf.Make(Invoice(1, "DUPONT SA", "1001")));

                Assert.Equal(StatusDocument.WaitingValidation.ToString(), row.Status);
                // FileIndex is expected to start with the quoted output type, "1" and the row's
                // file id.
                Assert.StartsWith("\"WindowsFolder\" \"1\" \"" + row.FileId + "\"", row.FileIndex);
                // Exactly one file in the cancel folder is expected to appear quoted in that
                // command line.
                Assert.Single(Directory.GetFiles(Path.Combine(Shared, GESCOMConst.CANCEL_FOLDER)), f => row.FileIndex.Contains("\"" + f + "\""));
                // Nothing is expected to reach the output root while validation is pending.
                Assert.False(Directory.Exists(root));
                Assert.True(HelperHistory.DisplayNotification());
            }
            finally
            {
                // Resets the output root without manual validation for the tests that follow.
                Pdf.NewOutputRoot();
            }
        }

        [Fact]
        public void ServiceWithTheLicenceRefusedStartsNoWorker()
        {
            var service = new GESCOMService.GESCOMService();

            // The licence is not activated here, so OnStart is expected to leave the _mainService
            // field null.
            Call(service, "OnStart", new object[] { new string[0] });

            Assert.False(ActivationAPI.Security.IsProductActivated());
            Assert.Null(service.GetType().GetField("_mainService", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(service));
        }
    }

    /// <summary>009's page reader, which retries while the file grows.</summary>
    public class DocumentParserTests
    {
        [Fact]
        public async Task DamagedPdfThatGrewOnceGivesUpAfterItsAttempts()
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".pdf");
            File.WriteAllText(path, "%PDF-1.4 damaged");
            // ParsePdf is found by name on the processing assembly and invoked as a static method.
            var parse = typeof(GESCOMProcessing.GESCOMProcess).Assembly.GetType("GESCOMProcessing.Core.DocumentParser").GetMethod("ParsePdf");

            // Parsing runs on a worker thread so the test can grow the file in the meantime.
            var text = Task.Run(() => parse.Invoke(null, new object[] { path, 1 }));
            await Task.Delay(500);
            // After 500 ms the file grows once.
            File.AppendAllText(path, " grown");

            // WhenAny returning the parse task shows that the parser gave up within 30 s, and its
            // result is expected to be null.
            Assert.Same(text, await Task.WhenAny(text, Task.Delay(30000)));
            Assert.Null(await text);
        }
    }
}
