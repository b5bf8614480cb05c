/*
 * Tests GescomWatcherValidationService through reflection on its private members. Each test gets a
 * unique shared folder, set on the configuration singleton. AddValidatedPdf stages what the
 * validation window leaves behind: a PDF named name#FileId.pdf plus a history row. The scan tests
 * call AddExistingFiles and inspect the files and the service's private fields. The other tests
 * call the timer handler and the static argument quoting directly.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;
using GESCOMWatcherValidation;
using PeldaRa;
using PeldaRa.Configuration;
using PeldaRa.Input;
using Xunit;
using static PeldaRa.GESCOMEnum;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Validation.Tests
{
    /// <summary>
    /// The validation service (003) on what Mono loads of it: its scan of the validation folder up
    /// to the rows' index values (IndexValidationModel, a WPF type Mono cannot load) and its
    /// command-line quoting. Run with MONO_IOMAP=all (the service joins
    /// paths with backslashes).
    /// </summary>
    public class WatcherValidationTests : IDisposable
    {
        /// <summary>
        /// The flags cover private, public, instance and static members, so Call and Field can
        /// reach any member by name.
        /// </summary>
        private const BindingFlags Any = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static;
        /// <summary>
        /// A minimal one-page PDF, written as the content of each validated document.
        /// </summary>
        private static readonly byte[] Pdf = Encoding.ASCII.GetBytes(
            "%PDF-1.4\n1 0 obj<</Type/Catalog/Pages 2 0 R>>endobj\n2 0 obj<</Type/Pages/Kids[3 0 R]/Count 1>>endobj\n" +
            "3 0 obj<</Type/Page/Parent 2 0 R/MediaBox[0 0 595 842]>>endobj\ntrailer<</Root 1 0 R>>\n%%EOF");

        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own folder, and Dispose
        /// deletes it with everything under it.
        /// </summary>
        private readonly string _shared = Path.Combine(Path.GetTempPath(), "gescom-validation-" + Guid.NewGuid().ToString("N"));

        public WatcherValidationTests()
        {
            // The configuration is a shared singleton, which is why the assembly disables parallel
            // test runs.
            GescomConfiguration.Instance.SharedFolder.Path = _shared;
            Directory.CreateDirectory(Path.Combine(_shared, GESCOMConst.VALIDATION_FOLDER));
        }

        public void Dispose()
        {
            Directory.Delete(_shared, true);
        }

        private static object Call(object service, string method, params object[] args)
        {
            // Pass null as service for static methods, as the QuoteArgument test does.
            return typeof(GescomWatcherValidationService).GetMethod(method, Any).Invoke(service, args);
        }

        private static object Field(object service, string field)
        {
            return typeof(GescomWatcherValidationService).GetField(field, Any).GetValue(service);
        }

        /// <summary>A PDF saved by the validation window (name#FileId.pdf) and its history row.</summary>
        private string AddValidatedPdf(string name, string model, string status)
        {
            string fileId = Guid.NewGuid().ToString("N");
            // The file on disk carries #fileId, while the path recorded in the row uses the plain
            // name.pdf.
            File.WriteAllBytes(Path.Combine(_shared, GESCOMConst.VALIDATION_FOLDER, name + "#" + fileId + ".pdf"), Pdf);
            string recordedPath = Path.Combine(_shared, GESCOMConst.VALIDATION_FOLDER, name + ".pdf");
            // Every field is wrapped in double quotes and joined by one space. The order matches
            // the GESCOMOutPut arguments: output type, output id, fileId, log id, title, model, an
            // empty field, the recorded path, True, then one index descriptor.
            string fileIndex = "\"" + string.Join("\" \"", OutputType.WindowsFolder.ToString(), "1", fileId, "0", name + ".pdf", model, "", recordedPath, "True",
                "Numero=F-1==VARCHAR==1=105|108|100|18=") + "\"";
            DBHelperHistory.AddHistoryItem(new HistoryItem
            {
                FileId = fileId, Title = name + ".pdf", Author = "test", PrintDate = "2024-03-01 10:00:00", Status = status, InfoMessage = "x",
                OutputType = OutputType.WindowsFolder.ToString(), NumberOfPages = "1", Model = model, FileIndex = fileIndex
            });
            // Returned so the test can compare it with the service's _fileId or look the row up.
            return fileId;
        }

        [Fact]
        public void ScanTakesTheValidatedPdfOutOfTheValidationFolderAndReadsItsRow()
        {
            string fileId = AddValidatedPdf("facture", "Facture", StatusDocument.Error.ToString());
            var service = new GescomWatcherValidationService();

            Call(service, "AddExistingFiles");

            // The scan empties the validation folder and moves the PDF to ValidationTemp under its
            // name without the #fileId part.
            Assert.Empty(Directory.GetFiles(Path.Combine(_shared, GESCOMConst.VALIDATION_FOLDER)));
            string moved = Path.Combine(_shared, GESCOMConst.ValidationTemp, "facture.pdf");
            Assert.True(File.Exists(moved));
            Assert.Equal(fileId, Field(service, "_fileId"));
            Assert.Equal(moved, Field(service, "_physicalFilePath"));
            // The row's model name, Facture, is resolved to the shipped ZoneModel.
            Assert.Equal("Facture", ((ZoneModel)Field(service, "_model")).Name);
        }

        [Fact]
        public void ScanOfARowWhoseModelIsMissingSendsNothingPutsThePdfBackInCancelAndLeavesTheRow()
        {
            string fileId = AddValidatedPdf("inconnu", "ModeleSupprime", StatusDocument.Error.ToString());
            // The cancel folder is created first so the PDF has a destination.
            Directory.CreateDirectory(Path.Combine(_shared, GESCOMConst.CANCEL_FOLDER));
            var service = new GescomWatcherValidationService();

            Call(service, "AddExistingFiles");

            Assert.Null(Field(service, "_model"));
            Assert.False(File.Exists(Path.Combine(_shared, GESCOMConst.ValidationTemp, "inconnu.pdf")));
            Assert.True(File.Exists(Path.Combine(_shared, GESCOMConst.CANCEL_FOLDER, "inconnu.pdf")));
            // The history row is left as it was, with status still Error and InfoMessage still x.
            var row = DBHelperHistory.GetHistoryItem(fileId);
            Assert.Equal(StatusDocument.Error.ToString(), row.Status);
            Assert.Equal("x", row.InfoMessage);
        }

        [Fact]
        public void AFailedNotificationCheckLeavesTheScanTimerStoppedByARunningScan()
        {
            var service = new GescomWatcherValidationService();
            var preferences = GescomConfiguration.Instance.Preferences;
            // These preferences live on the shared singleton, so their values are saved here and
            // restored in finally.
            bool activated = preferences.IsNotificationActivated;
            int timeLaps = preferences.NotificationTimeLaps;
            Call(service, "InitializeTimer");
            // Stopping right after initializing leaves the timer in the state a running scan puts
            // it in.
            Call(service, "StopTimer");
            try
            {
                // Notifications on with the interval left at 0: setting the timer's interval throws.
                preferences.IsNotificationActivated = true;
                preferences.NotificationTimeLaps = 0;
                // The handler is called directly with a null sender and null args. An exception
                // escaping it would surface through Invoke and fail the test.
                Call(service, "TimerNotification", null, null);

                // The interval could not be set, and the handler must still not restart the timer.
                Assert.False(((System.Timers.Timer)Field(service, "_timer")).Enabled);
            }
            finally
            {
                preferences.IsNotificationActivated = activated;
                preferences.NotificationTimeLaps = timeLaps;
                Call(service, "OnStop");
            }
        }

        [Fact]
        public void OutputArgumentsAreQuotedSoThatTheyReadBackUnchanged()
        {
            // Quoting follows the Windows command-line rules. A quote is escaped with a backslash,
            // a trailing backslash is doubled before the closing quote, and other backslashes stay
            // single. So a"b gives "a\"b", c:\ gives "c:\\", and d:\x y gives "d:\x y".
            Assert.Equal("\"a\\\"b\"", Call(null, "QuoteArgument", "a\"b"));
            Assert.Equal("\"c:\\\\\"", Call(null, "QuoteArgument", "c:\\"));
            Assert.Equal("\"d:\\x y\"", Call(null, "QuoteArgument", "d:\\x y"));
        }
    }
}
